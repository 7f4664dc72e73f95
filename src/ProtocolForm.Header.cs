/*
 * Builds the header block of the protocol form and then loads per-instance settings that the rest
 * of the form reads. The save file name is split into jns, obwod, inst and okreg, which pick one
 * obw, inst and okr in the header document. The definition's header pages are then walked section
 * by section and row by row. Labels, text boxes, masked boxes and Edytuj buttons are placed on
 * protocolHeader with a moving left/top cursor. Each input is filled from the save document first,
 * else from a default or from the matched header data. A wait panel covers the whole run, and a
 * missing node ends it with a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;



namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {

        /// <summary>
        /// Reads savePath, header, protocolDefinition, save and instJNS without assigning any of
        /// them, so all must be set before the call. Each call starts headerField afresh but adds
        /// controls to protocolHeader without removing existing ones. Fields such as jns, obwod,
        /// inst, okreg, instId, okregId, naklad and the lwyb values are written here for later use.
        /// </summary>
        private void getHeader()
        {
            
            // The panel stays shown through the whole build. It is hidden at the end, and also
            // inside each catch before that catch's message box appears.
            wait.setWaitPanel("Trwa ładowanie nagłówka protokołu", "Proszę czekać");
            wait.setVisible(true);

            // Gets, in creation order, the names of the header controls that carry values: every
            // editable input and each Edytuj button, but not a read-only box shown without a
            // button.
            headerField = new List<String>();
            // Prefix of the window title; it is completed once the identifiers have been cut from
            // the file name.
            String text = "Protokół dla ";

            try
            {
                // protocolDefinition must have a protokol_info root. Without one this is null, the
                // page loop below throws NullReferenceException, and the second catch reports it.
                XmlNode protocolNode = protocolDefinition.SelectSingleNode("/protokol_info");
                // jnsNode is the one jns element of the header data. Every lookup below treats its
                // children as obw nodes, their children as inst nodes and theirs as okr nodes.
                XmlNode jnsNode = header.SelectSingleNode("/akcja_wyborcza/jns");
                // Layout cursor in protocolHeader pixels. left goes back to 0 for each title and
                // each row and moves right across a row; top only grows.
                int left = 0;
                int top = 0;

                // Usable width, 20 pixels narrower than the panel; each row divides this among its
                // columns.
                int width = protocolHeader.Size.Width - 20;

                // Taken once for the data-ost-aktualizacji date field and left null when the
                // attribute is absent. A missing akcja_wyborcza element throws here instead, and
                // the build ends in the NullReferenceException catch.
                XmlNode dataAktualizacjiNode = header.SelectSingleNode("/akcja_wyborcza").Attributes.GetNamedItem("data-ost-aktualizacji");

                // Only the file name, the last backslash-separated part of savePath, carries the
                // identifiers.
                String[] pathSegments = savePath.Split('\\');
                String pathString = pathSegments[pathSegments.Length - 1];
                // The name needs at least six dash-separated parts, and index 4 is not read.
                // Example: "x-Jns12-Obw3-InstAB-y-Okr7 (1).xml" gives jns "12", obwod "3", inst
                // "AB" and a raw okreg "7 (1).xml", which the next lines trim. Fewer parts raise
                // IndexOutOfRangeException, which neither catch here takes.
                String[] parts = pathString.Split('-');
                jns = parts[1].Replace("Jns", "");
                obwod = parts[2].Replace("Obw", "");
                inst = parts[3].Replace("Inst", "");
                okreg = parts[5].Replace("Okr", "");

                // Cutting at the first space drops any suffix such as " (1).xml", and removing
                // ".xml" covers the plain case. So both "7 (1).xml" and "7.xml" end as "7".
                string[] okrpart = okreg.Split(' ');
                okreg = okrpart[0].Replace(".xml", "");
                


                // With the example name the title becomes "Protokół dla 12 AB: obwod-3, okręg-7",
                // so inst comes before obwod and okreg.
                text = text + jns + " " + inst + ": obwod-" + obwod + ", okręg-" + okreg;


                // The version text from instalClass is appended in brackets after the identifiers.
                this.Text = text + " ("+ instalClass.Version.getVersion() +")";

                // Looks for the obw whose nr equals obwod. Inside it, the inst matching both inst
                // and instJNS sets instId, and inside that the okr whose nr equals okreg sets
                // okregId. Every child at each level must carry the attribute read, since a
                // missing one throws NullReferenceException. With several matches the last one
                // wins; with none, instId and okregId keep what they held before.
                foreach (XmlNode obwNode in jnsNode)
                {


                    if (obwNode.Attributes["nr"].InnerText == obwod)
                    {
                        foreach (XmlNode obwInstNode in obwNode)
                        {

                            // instJNS is compared here but never assigned in this method, so it
                            // has to hold the expected value already.
                            if (obwInstNode.Attributes["kod"].InnerText == inst && obwInstNode.Attributes["inst_jns"].InnerText == instJNS)
                            {

                                instId = obwInstNode.Attributes["id"].InnerText;

                                foreach (XmlNode okregNode in obwInstNode)
                                {
                                    if (okregNode.Attributes["nr"].InnerText == okreg)
                                    {
                                        okregId = okregNode.Attributes["id"].InnerText;
                                    }
                                }

                            }
                        }
                    }
                }

           
                // Each child of protokol_info is a page, read in document order. The first page
                // whose type isn't header stops the loop, so header pages must come first, and
                // later header pages are not drawn. A page without a type attribute throws
                // NullReferenceException.
                foreach (XmlNode pageDef in protocolNode)
                {
                 
                    if (pageDef.Attributes.GetNamedItem("type").Value == "header")
                    {
                        // Below a page are section nodes holding title and row definitions. After
                        // each section the cursor drops another 30 pixels, leaving a gap between
                        // sections.
                        foreach (XmlNode mainNode in pageDef)
                        {
                            foreach (XmlNode definitionNode in mainNode)
                            {
                                // A title spans the full width and wraps at it. top then moves
                                // down by its wrapped height plus 30, so the next element starts
                                // below it.
                                if (definitionNode.Name == "title")
                                {
                                    left = 0;
                                    // Only bold="true" switches to the bold font; any other value,
                                    // or no attribute, keeps the regular 10-point font.
                                    XmlNode boldAttr = definitionNode.Attributes.GetNamedItem("bold");
                                    Label label = new Label();
                                    label.Text = definitionNode.InnerText;
                                    label.AutoSize = true;
                                    label.MaximumSize = new Size(width, 0);
                                    label.Font = new Font(myfont, 10f);
                                    label.Padding = new Padding(10, 0, 10, 0);
                                    if (boldAttr != null && boldAttr.Value == "true")
                                    {
                                        label.Font = new Font(myfont, 10f, FontStyle.Bold);

                                    }
                                    // Placed at the left edge of the current line, since left was
                                    // reset above.
                                    label.Location = new Point(left, top);
                                    protocolHeader.Controls.Add(label);
                                    top += label.Height + 30;
                                }

                                // A row splits the width into equal columns, one per child item.
                                // Each item holds a label and, when it has save_as, an input to
                                // its right.
                                if (definitionNode.Name == "row")
                                {
                                    left = 0;
                                    // scale_count can only add columns. A larger number leaves
                                    // empty space at the row's right end, while a smaller or
                                    // unparsable value is ignored through the empty catch.
                                    // Example: width 980 with 4 items and scale_count 5 gives
                                    // columns of 196 instead of 245.
                                    XmlNode scale_count = definitionNode.Attributes.GetNamedItem("scale_count");
                                    int count = definitionNode.ChildNodes.Count;
                                    if (scale_count != null)
                                    {
                                        try
                                        {
                                            int scale_temp = Convert.ToInt32(scale_count.Value);
                                            if (scale_temp > count)
                                            {
                                                count = scale_temp;
                                            }
                                        }
                                        catch (Exception e) { }
                                    }
                                    // Integer division drops the remainder, so a few pixels at the
                                    // right may stay unused. A row with no children and no
                                    // scale_count makes count 0 and raises DivideByZeroException
                                    // here.
                                    int widthItem = width / count;
                                    // 85 is the least width an input gets. maxLabelHeight starts
                                    // at 20, so a row of one-line labels still moves top by 25.
                                    int widthField = 85;
                                    int maxLabelHeight = 20;
                                    // Items are laid out left to right, and each one moves left by
                                    // the full width of the columns it takes.
                                    for (int i = 0; i < definitionNode.ChildNodes.Count; i++)
                                    {
                                        // name and valueName are read through .Value below with no
                                        // null test, so every item needs both. The other
                                        // attributes are optional and checked where used.
                                        XmlNode name = definitionNode.ChildNodes[i].Attributes.GetNamedItem("name");
                                        XmlNode valueName = definitionNode.ChildNodes[i].Attributes.GetNamedItem("valueName");
                                        XmlNode saveAs = definitionNode.ChildNodes[i].Attributes.GetNamedItem("save_as");
                                        XmlNode valueType = definitionNode.ChildNodes[i].Attributes.GetNamedItem("valueType");
                                        XmlNode valueDefault = definitionNode.ChildNodes[i].Attributes.GetNamedItem("valueDefault");
                                        XmlNode enable = definitionNode.ChildNodes[i].Attributes.GetNamedItem("enable");
                                        XmlNode scale = definitionNode.ChildNodes[i].Attributes.GetNamedItem("scale");

                                        // Per-item copies, so a scaled item does not change the
                                        // widths of the items after it.
                                        int currentWidthItem = widthItem;
                                        int currentWidthField = widthField;

                                        // scale lets one item take several columns by multiplying
                                        // both its column width and its base field width. Example:
                                        // columns of 196 with scale 2 give 392 and 170. A value of
                                        // 1 or less, or one that doesn't parse, keeps the item at
                                        // one column.
                                        int tmpscale = 1;
                                        if (scale != null)
                                        {
                                            try
                                            {
                                                tmpscale = Convert.ToInt32(scale.Value);
                                            }
                                            catch (Exception e) { }
                                        }

                                        if (tmpscale > 1)
                                        {
                                            currentWidthItem = widthItem * tmpscale;
                                            currentWidthField = widthField * tmpscale;
                                        }

                                        // The label's name is built from valueName with a Lab_
                                        // prefix, so every label in the header gets a distinct
                                        // name only if the valueNames differ.
                                        Label label = new Label();
                                        label.Name = "Lab_" + valueName.Value;
                                        label.Text = name.Value;
                                        label.AutoSize = true;
                                        // The label may only wrap within what the column leaves
                                        // after the base field width, e.g. 196 - 85 = 111 pixels.
                                        // Being AutoSize, it shrinks to its text when that is
                                        // shorter.
                                        label.MaximumSize = new Size(currentWidthItem - currentWidthField, 0);
                                        label.Font = new Font(myfont, 9f);
                                        label.Location = new Point(left, top);
                                        label.Padding = new Padding(10, 0, 10, 0);

                                        // Added before its final width is known. The size checks
                                        // below read label.Size, which AutoSize has already worked
                                        // out from text and font.
                                        protocolHeader.Controls.Add(label);                                        

                                        // An item without save_as gets no input, so its label may
                                        // use the whole column.
                                        if (saveAs == null)
                                        {
                                            label.MaximumSize = new Size(currentWidthItem, 0);
                                        }

                                        // When the label is narrower than its allowance, the field
                                        // grows into the spare room. Example: a 196 column with a
                                        // 60-wide label gives a 136 field instead of 85.
                                        if ((currentWidthItem - label.Size.Width) > currentWidthField)
                                        {
                                            currentWidthField = currentWidthItem - label.Size.Width;
                                        }
                                        

                                        // Moves the cursor to where the field starts, right after
                                        // the label. The later left += currentWidthField brings
                                        // left to the column's right edge, so each item moves left
                                        // by currentWidthItem. In the example, 196 - 136 = 60,
                                        // then 60 + 136 = 196.
                                        left += currentWidthItem - currentWidthField;
                                        // The row's height follows its tallest label, since labels
                                        // may wrap to several lines.
                                        if(label.Height > maxLabelHeight) {
                                            maxLabelHeight = label.Height;
                                        }

                                        // An item with both valueType and save_as becomes an
                                        // editable input. save_as names the control, and that name
                                        // is the key for the saved value, for typeValidation and
                                        // for headerField.
                                        if (valueType != null && saveAs != null)
                                        {
                                            // The three date and time kinds get a MaskedTextBox so
                                            // only digits fit between fixed separators; every
                                            // other valueType gets a plain TextBox.
                                            if (valueType.Value == "date" || valueType.Value == "time" || valueType.Value == "dateTime")
                                            {
                                                MaskedTextBox textbox = new MaskedTextBox();
                                                // The field width is taken again as what the label
                                                // leaves, here whenever that exceeds the base 85.
                                                if ((currentWidthItem - label.Size.Width) > widthField)
                                                {
                                                    currentWidthField = currentWidthItem - label.Size.Width;
                                                }
                                                textbox.Size = new Size(currentWidthField, 20);
                                                textbox.Name = saveAs.Value;
                                                // These click and focus-loss handlers are the same
                                                // ones the plain TextBox gets; the read-only display
                                                // boxes further down get neither.
                                                textbox.MouseClick += Control_SHead_MouseClick;
                                                textbox.LostFocus += LostFocus;
                                                textbox.Location = new Point(left, top);
                                                // The saved value is applied first in this masked
                                                // branch, and again after the defaults at the end of
                                                // it, so it wins over them as it does in the plain
                                                // TextBox branch.
                                                XmlNode tempNode = save.SelectSingleNode("/save/header/" + textbox.Name);
                                                if (tempNode != null)
                                                {
                                                    textbox.Text = tempNode.InnerText;
                                                }

                                                // A date default is taken here only in its full
                                                // form: two digits, dash, two digits, dash, four
                                                // digits.
                                                string pattern = "^[0-9]{2}-[0-9]{2}-[0-9]{4}$";
                                                // date_Validated is wired to Validated, which fires
                                                // after the box has passed validation and focus has
                                                // moved on.
                                                if (valueType.Value == "date")
                                                {
                                                    textbox.Mask = "00-00-0000";
                                                    textbox.Validated += new EventHandler(date_Validated);
                                                    // A default in any other shape is skipped at this
                                                    // point. The block after the three kinds still
                                                    // applies a non-empty default when nothing was
                                                    // saved.
                                                    if (valueDefault != null && valueDefault.Value != "" && Regex.IsMatch(valueDefault.Value, pattern))
                                                    {
                                                        textbox.Text = valueDefault.Value;
                                                    }
                                                    // When the header document carries
                                                    // data-ost-aktualizacji, this field takes its date
                                                    // from there and later steps don't overwrite it. The
                                                    // value is split on spaces and dashes, and its first
                                                    // three pieces are written in reverse, so
                                                    // "AAAA-BB-CC hh:mm" becomes "CC-BB-AAAA" to fit the
                                                    // 00-00-0000 mask.
                                                    if (valueName.Value == "data-ost-aktualizacji" && dataAktualizacjiNode != null)
                                                    {
                                                        String[] data = dataAktualizacjiNode.Value.Split(new char[] { ' ', '-' });
                                                        textbox.Text = data[2] + "-" + data[1] + "-" + data[0];
                                                    }
                                                    // If the name is already registered, Add throws
                                                    // ArgumentException. The catch drops it, so the kind
                                                    // recorded first for that name stays.
                                                    try
                                                    {
                                                        typeValidation.Add(textbox.Name, "date");
                                                    }
                                                    catch (ArgumentException) { }
                                                }
                                                // Same steps as the date kind, with the 00:00 mask
                                                // and a default that must be two digits, a colon and
                                                // two digits.
                                                if (valueType.Value == "time")
                                                {
                                                    textbox.Mask = "00:00";
                                                    textbox.Validated += new EventHandler(time_Validated);
                                                    if (valueDefault != null && valueDefault.Value != "" && Regex.IsMatch(valueDefault.Value, "^[0-9]{2}:[0-9]{2}$"))
                                                    {
                                                        textbox.Text = valueDefault.Value;
                                                    }
                                                    try
                                                    {
                                                        typeValidation.Add(textbox.Name, "time");
                                                    }
                                                    catch (ArgumentException) { }
                                                }
                                                // Date and time in one box. The default must have
                                                // the full two-two-four digits, space, two-two
                                                // digits shape to be taken here.
                                                if (valueType.Value == "dateTime")
                                                {
                                                    textbox.Mask = "00-00-0000 00:00";
                                                    textbox.Validated += new EventHandler(dateTime_Validated);
                                                    if (valueDefault != null && valueDefault.Value != "" && Regex.IsMatch(valueDefault.Value, "^[0-9]{2}-[0-9]{2}-[0-9]{4} [0-9]{2}:[0-9]{2}$"))
                                                    {
                                                        textbox.Text = valueDefault.Value;
                                                    }
                                                    try
                                                    {
                                                        typeValidation.Add(textbox.Name, "dateTime");
                                                    }
                                                    catch (ArgumentException) { }
                                                }
                                                // The mask set above clears a text set before it,
                                                // so the saved value is applied here once more. A
                                                // field with nothing saved gets a non-empty
                                                // valueDefault, whether or not it matched the
                                                // pattern. A date taken from "data-ost-aktualizacji"
                                                // is kept.
                                                if (!(valueName.Value == "data-ost-aktualizacji" && dataAktualizacjiNode != null))
                                                {
                                                    if (tempNode != null)
                                                    {
                                                        textbox.Text = tempNode.InnerText;
                                                    }
                                                    else if (valueDefault != null && valueDefault.Value != "")
                                                    {
                                                        textbox.Text = valueDefault.Value;
                                                    }
                                                }
                                                // Listed in headerField only after every step has
                                                // set its text, and added to the panel last.
                                                headerField.Add(textbox.Name);
                                                protocolHeader.Controls.Add(textbox);
                                            }
                                            else
                                            {
                                                // A plain TextBox serves every valueType other than
                                                // the three date and time kinds. Only number, text
                                                // and char add validation; other kinds accept any
                                                // text.
                                                TextBox textbox = new TextBox();
                                                textbox.Size = new Size(currentWidthField, 20);
                                                textbox.Name = saveAs.Value;
                                                textbox.Location = new Point(left, top);
                                                textbox.MouseClick += Control_SHead_MouseClick;
                                                textbox.LostFocus += LostFocus;

                                                // number_Validated is wired to Validated, which
                                                // fires after focus has already left the box, so it
                                                // can react to the value but not keep focus there.
                                                if (valueType.Value == "number")
                                                {
                                                    textbox.Validated += new EventHandler(number_Validated);
                                                    typeValidation.Add(textbox.Name, "number");
                                                }
                                                // text and char share one "text" kind. Its handler
                                                // is on Validating, whose CancelEventArgs can keep
                                                // focus in the box until the value is accepted.
                                                if (valueType.Value == "text" || valueType.Value == "char")
                                                {
                                                    textbox.Validating += new CancelEventHandler(text_Validated);
                                                    try
                                                    {
                                                        typeValidation.Add(textbox.Name, "text");
                                                    }
                                                    catch (ArgumentException) { }
                                                }
                                                // Added before its text is set. Below, the saved
                                                // value wins over valueDefault. With nothing saved,
                                                // any header value found for the valueName replaces
                                                // valueDefault.
                                                protocolHeader.Controls.Add(textbox);

                                                if (valueDefault != null && valueDefault.Value != "")
                                                {
                                                    textbox.Text = valueDefault.Value;
                                                }

                                                // The save document keeps each field under an
                                                // element named by save_as, so a field whose save_as
                                                // changes no longer finds its earlier value.
                                                XmlNode tempNode = save.SelectSingleNode("/save/header/" + textbox.Name);
                                                if (tempNode != null)
                                                {
                                                    textbox.Text = tempNode.InnerText;
                                                }
                                                else
                                                {
                                                    // These four valueNames copy the jns element's
                                                    // attribute of the same name. If that attribute is
                                                    // absent the read throws NullReferenceException, and
                                                    // the build stops in the second catch.
                                                    if (valueName.Value == "jns_kod" || valueName.Value == "nameGmina" || valueName.Value == "namePowiat" || valueName.Value == "nameWojewodztwo")
                                                    {
                                                        textbox.Text = jnsNode.Attributes.GetNamedItem(valueName.Value).Value;
                                                    }
                                                    // nr and algorytmOkreg come from the file name
                                                    // parts, not from the header document.
                                                    if (valueName.Value == "nr")
                                                    {
                                                        textbox.Text = obwod;
                                                    }
                                                    if (valueName.Value == "algorytmOkreg")
                                                    {
                                                        textbox.Text = okreg;
                                                    }
                                                    // The OKW values come from the okr reached through
                                                    // obwod, inst plus instJNS, and okreg, with each
                                                    // level matched by element name and attribute. Nodes
                                                    // lacking an attribute are skipped rather than
                                                    // throwing. When the target attribute is absent, the
                                                    // box keeps the default or empty text it had.
                                                    if (valueName.Value == "algorytmOKW")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    // An inst must match both its kod and its inst_jns,
                                                                    // so two inst elements sharing a kod under one obw
                                                                    // are told apart by inst_jns.
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedziba") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedziba").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Same okr lookup as algorytmOKW, reading siedzibaL
                                                    // instead of siedziba.
                                                    if (valueName.Value == "algorytmOKW_L")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedzibaL") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedzibaL").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Same okr lookup again, reading siedzibaR.
                                                    if (valueName.Value == "algorytmOKW_R")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedzibaR") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedzibaR").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Reads the seat of the obw itself. Any jns child
                                                    // whose nr equals obwod counts here, since the
                                                    // element name isn't checked, and a later match
                                                    // replaces an earlier one.
                                                    if (valueName.Value == "siedzibaObwod")
                                                    {
                                                        foreach (XmlNode obwodNode in jnsNode)
                                                        {
                                                            if (obwodNode.Attributes.GetNamedItem("nr") != null && obwodNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                if (obwodNode.Attributes.GetNamedItem("siedziba") != null)
                                                                {
                                                                    textbox.Text = obwodNode.Attributes.GetNamedItem("siedziba").Value;
                                                                }

                                                            }
                                                        }
                                                    }
                                                    // lmandatow of the matched okr is copied as text;
                                                    // nothing checks that it is a number.
                                                    if (valueName.Value == "liczbamandatow")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {
                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("lmandatow") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("lmandatow").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // wyborRady, organNazwa and nazwaRadyDopel read the
                                                    // matched inst rather than an okr. wyborRady keeps
                                                    // nazwaRadyMian as written.
                                                    if (valueName.Value == "wyborRady")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("nazwaRadyMian") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("nazwaRadyMian").Value;
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // organNazwa is upper-cased with ToUpper, which
                                                    // follows the current culture's casing rules.
                                                    if (valueName.Value == "organNazwa")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("organNazwa") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("organNazwa").Value.ToUpper();
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Same inst lookup, reading nazwaRadyDopel and
                                                    // upper-casing it like organNazwa.
                                                    if (valueName.Value == "nazwaRadyDopel")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("nazwaRadyDopel") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("nazwaRadyDopel").Value.ToUpper();
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                                // By this point the box shows its starting value,
                                                // whether saved, computed or default.
                                                headerField.Add(textbox.Name);

                                            }
                                        }
                                        // No valueType but a save_as makes a display field. It is
                                        // filled from the saved value or the same computed sources
                                        // as a plain input, then disabled. It has no valueDefault,
                                        // validation, click or focus handlers, and no
                                        // typeValidation entry.
                                        if (valueType == null && saveAs != null)
                                        {
                                            if (valueName != null)
                                            {
                                                var textbox = new TextBox();
                                                // Starts empty, so a display field with neither a
                                                // saved value nor a matching source stays blank.
                                                textbox.Text = "";
                                                // Here the width falls back to 85 when the label
                                                // leaves less, instead of keeping a width set above.
                                                if ((currentWidthItem - label.Size.Width) > widthField)
                                                {
                                                    currentWidthField = currentWidthItem - label.Size.Width;
                                                }
                                                else
                                                {
                                                    currentWidthField = widthField;
                                                }
                                                textbox.Size = new Size(currentWidthField, 20);
                                                textbox.Name = saveAs.Value;
                                                textbox.Location = new Point(left, top);
                                                // The saved value comes first; the computed sources
                                                // below run only when the save document has no
                                                // element for this name.
                                                XmlNode tempNode = save.SelectSingleNode("/save/header/" + textbox.Name);
                                                if (tempNode != null)
                                                {
                                                    textbox.Text = tempNode.InnerText;
                                                }
                                                else
                                                {
                                                    // Same sources as the editable TextBox: jns
                                                    // attributes by name, then obwod and okreg from the
                                                    // file name. A missing jns attribute throws
                                                    // NullReferenceException here as well.
                                                    if (valueName.Value == "jns_kod" || valueName.Value == "nameGmina" || valueName.Value == "namePowiat" || valueName.Value == "nameWojewodztwo")
                                                    {
                                                        textbox.Text = jnsNode.Attributes.GetNamedItem(valueName.Value).Value;
                                                    }
                                                    if (valueName.Value == "nr")
                                                    {
                                                        textbox.Text = obwod;
                                                    }
                                                    if (valueName.Value == "algorytmOkreg")
                                                    {
                                                        textbox.Text = okreg;
                                                    }
                                                    // algorytmOKW, _L and _R read siedziba, siedzibaL
                                                    // and siedzibaR from the okr matched on obwod, inst,
                                                    // instJNS and okreg. The box stays empty when any
                                                    // level or attribute is missing.
                                                    if (valueName.Value == "algorytmOKW")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedziba") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedziba").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Same okr lookup as above, reading siedzibaL.
                                                    if (valueName.Value == "algorytmOKW_L")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedzibaL") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedzibaL").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Same okr lookup, reading siedzibaR.
                                                    if (valueName.Value == "algorytmOKW_R")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("siedzibaR") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("siedzibaR").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Any jns child whose nr equals obwod supplies
                                                    // siedziba, with no element-name check; a later
                                                    // match replaces an earlier one.
                                                    if (valueName.Value == "siedzibaObwod")
                                                    {
                                                        foreach (XmlNode obwodNode in jnsNode)
                                                        {
                                                            if (obwodNode.Attributes.GetNamedItem("nr") != null && obwodNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                if (obwodNode.Attributes.GetNamedItem("siedziba") != null)
                                                                {
                                                                    textbox.Text = obwodNode.Attributes.GetNamedItem("siedziba").Value;
                                                                }

                                                            }
                                                        }
                                                    }
                                                    // lmandatow of the matched okr, copied as text.
                                                    if (valueName.Value == "liczbamandatow")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {
                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {
                                                                        foreach (XmlNode okrNode in instNode)
                                                                        {
                                                                            if (okrNode.Name == "okr" && okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                                                            {
                                                                                if (okrNode.Attributes.GetNamedItem("lmandatow") != null)
                                                                                {
                                                                                    textbox.Text = okrNode.Attributes.GetNamedItem("lmandatow").Value;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // wyborRady, organNazwa and nazwaRadyDopel come from
                                                    // the inst element, and only the last two are
                                                    // upper-cased, as in the editable branch.
                                                    if (valueName.Value == "wyborRady")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("nazwaRadyMian") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("nazwaRadyMian").Value;
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // organNazwa of the matched inst, upper-cased.
                                                    if (valueName.Value == "organNazwa")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("organNazwa") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("organNazwa").Value.ToUpper();
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // nazwaRadyDopel of the matched inst, upper-cased.
                                                    if (valueName.Value == "nazwaRadyDopel")
                                                    {
                                                        foreach (XmlNode obwNode in jnsNode)
                                                        {
                                                            if (obwNode.Name == "obw" && obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                                                            {

                                                                foreach (XmlNode instNode in obwNode)
                                                                {
                                                                    if (instNode.Name == "inst" && instNode.Attributes.GetNamedItem("kod") != null && instNode.Attributes.GetNamedItem("kod").Value == inst && instNode.Attributes.GetNamedItem("inst_jns") != null && instNode.Attributes.GetNamedItem("inst_jns").Value == instJNS)
                                                                    {

                                                                        if (instNode.Attributes.GetNamedItem("nazwaRadyDopel") != null)
                                                                        {
                                                                            textbox.Text = instNode.Attributes.GetNamedItem("nazwaRadyDopel").Value.ToUpper();
                                                                        }


                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                                // Disabled whatever its text came from. With
                                                // enable="hand" an Edytuj button wired to EditSystem
                                                // is placed beside it; without it the box stays
                                                // read-only.
                                                textbox.Enabled = false;
                                                // enable="hand" narrows the box by 95 pixels to fit
                                                // an 85-wide button plus a 10-pixel gap, keeping 85
                                                // as the least box width. Example: a 392 column with
                                                // a 100-wide label gives a 197 box, with the button
                                                // starting 197 pixels after the box's left edge.
                                                if (enable != null && enable.Value == "hand")
                                                {
                                                    if ((currentWidthItem - label.Size.Width - 95) > widthField)
                                                    {
                                                        currentWidthField = currentWidthItem - label.Size.Width - 95;
                                                    }
                                                    else
                                                    {
                                                        currentWidthField = widthField;
                                                    }
                                                    textbox.Size = new Size(currentWidthField, 20);
                                                    Button button = new Button();
                                                    // The button's name is btn_ plus the box name.
                                                    // headerField records this button name rather than
                                                    // the box.
                                                    button.Name = "btn_" + textbox.Name;
                                                    button.Text = "Edytuj";
                                                    button.Size = new Size(85, 20);
                                                    button.Click += EditSystem;
                                                    button.Visible = true;
                                                    // The offset repeats the width computed above, so
                                                    // the button sits right after the box when that
                                                    // width exceeded 85.
                                                    button.Location = new Point(left + (currentWidthItem - label.Size.Width - 95), top);
                                                    // The 95 belongs to this column too, so the advance
                                                    // below ends at the column's right edge.
                                                    left += 95;
                                                    protocolHeader.Controls.Add(textbox);
                                                    protocolHeader.Controls.Add(button);
                                                    headerField.Add(button.Name);
                                                    // headerField2 holds a single name, so when several
                                                    // hand-editable fields exist only the last one built
                                                    // remains there.
                                                    headerField2 = textbox.Name;
                                                }
                                                else
                                                {
                                                    // Without enable="hand" the disabled box is added
                                                    // but not listed in headerField.
                                                    protocolHeader.Controls.Add(textbox);
                                                }
                                            }



                                        }
                                        // Closes the item: left now sits at the column's right
                                        // edge. An item without save_as still moves left by the
                                        // field width, so its whole column is used.
                                        left += currentWidthField;
                                    }
                                    // The next row starts 5 pixels under the tallest label of this
                                    // one; input heights are not counted.
                                    top += (maxLabelHeight + 5);
                                }
                            }
                            top += 30;
                        }

                    }
                    else
                    {
                        break;

                    }
                }

                // A second pass over the same obw, inst and okr path reads settings that never
                // appear as fields. It runs only if the layout above finished without an
                // exception.
                foreach (XmlNode obwNode in jnsNode)
                {
                    if (obwNode.Attributes.GetNamedItem("nr") != null && obwNode.Attributes.GetNamedItem("nr").Value == obwod)
                    {
                        // typ_obwodu, when present, sets typeObw; otherwise typeObw keeps its
                        // earlier value.
                        XmlNode typ_obwoduNode = obwNode.Attributes.GetNamedItem("typ_obwodu");
                        if (typ_obwoduNode != null)
                        {
                            typeObw = typ_obwoduNode.Value;
                        }
                        foreach (XmlNode instNode in obwNode)
                        {
                            XmlNode item = instNode.Attributes.GetNamedItem("kod");
                            // inst_jns is read through .Value with no null test, so an inst whose
                            // kod matches but which lacks inst_jns throws NullReferenceException.
                            if (item != null && item.Value == inst && instNode.Attributes["inst_jns"].Value == instJNS)
                            {
                                // naklad accepts one to three digits, capped at 100: "45" stays
                                // "45" and "250" becomes "100". A missing or non-numeric value
                                // leaves naklad as it was.
                                XmlNode nakladNode = instNode.Attributes.GetNamedItem("naklad");
                                if (nakladNode != null)
                                {
                                    if (Regex.IsMatch(nakladNode.Value, "^[0-9]{1,3}$"))
                                    {
                                        int nakladt = Convert.ToInt32(nakladNode.Value);
                                        if(nakladt >= 0 && nakladt <= 100) {
                                            naklad = nakladNode.Value;
                                        } else {
                                            naklad = "100";
                                        }

                                    }
                                }

                                // plusminus is taken only if it has at most two digits and is
                                // otherwise reset to "0", so "150" becomes "0".
                                XmlNode plusminusNode = instNode.Attributes.GetNamedItem("plusminus");
                                if (plusminusNode != null && Regex.IsMatch(plusminusNode.Value, "^[0-9]{0,2}$"))
                                {
                                    plusminus = plusminusNode.Value;
                                }
                                else
                                {
                                    plusminus = "0";

                                }

                                // plus and minus accept a run of digits of any length and reset to
                                // "0" when missing or not numeric.
                                XmlNode plusNode = instNode.Attributes.GetNamedItem("plus");
                                if (plusNode != null && Regex.IsMatch(plusNode.Value, "^[0-9]+$"))
                                {
                                    plus = plusNode.Value;
                                }
                                else
                                {
                                    plus = "0";

                                }
                                XmlNode minusNode = instNode.Attributes.GetNamedItem("minus");
                                if (minusNode != null && Regex.IsMatch(minusNode.Value, "^[0-9]+$"))
                                {
                                    minus = minusNode.Value;
                                }
                                else
                                {
                                    minus = "0";

                                }

                                foreach (XmlNode okrNode in instNode)
                                {
                                    // Within the matched inst, the okr whose nr equals okreg
                                    // supplies correspondence and the lwyb counts. Children
                                    // without nr are skipped.
                                    if (okrNode.Attributes.GetNamedItem("nr") != null && okrNode.Attributes.GetNamedItem("nr").Value == okreg)
                                    {
                                        // koresp "0" clears correspondence and any other value
                                        // sets it; without the attribute, correspondence keeps its
                                        // earlier value.
                                        XmlNode korespNode = okrNode.Attributes.GetNamedItem("koresp");
                                        if (korespNode != null)
                                        {
                                            if (korespNode.Value == "0")
                                            {
                                                correspondence = false;
                                            }
                                            else
                                            {
                                                correspondence = true;
                                            }
                                        }
                                        // lwyb, lwybA and lwybB accept digits only and stay
                                        // unchanged otherwise, unlike plus and minus, which reset
                                        // to "0".
                                        XmlNode lwybNode = okrNode.Attributes.GetNamedItem("lwyb");
                                        if (lwybNode != null)
                                        {
                                            if (Regex.IsMatch(lwybNode.Value, "^[0-9]+$"))
                                            {
                                                lwyb = lwybNode.Value;
                                            }

                                        }
                                        XmlNode lwybANode = okrNode.Attributes.GetNamedItem("lwybA");
                                        if (lwybANode != null)
                                        {
                                            if (Regex.IsMatch(lwybANode.Value, "^[0-9]+$"))
                                            {
                                                lwybA = lwybANode.Value;
                                            }
                                        }
                                        XmlNode lwybBNode = okrNode.Attributes.GetNamedItem("lwybB");
                                        if (lwybBNode != null)
                                        {
                                            if (Regex.IsMatch(lwybBNode.Value, "^[0-9]+$"))
                                            {
                                                lwybB = lwybBNode.Value;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Controls added before the failure stay on protocolHeader. Only the panel is
                // hidden and the message shown; the method then goes on to set focus.
                wait.setVisible(false);
                MessageBox.Show("Nieprawidłowy XML: " + e.Message, "Błąd");
            }
            catch (NullReferenceException e)
            {

                // Any node or attribute read above without a null test lands here, whichever
                // document it came from, so the message names the header file as the cause even
                // when another document was at fault.
                wait.setVisible(false);
                MessageBox.Show("Podanno inny xml niz header. " + e.Message, "Bład");
            }

            // Runs after a normal build and after either caught exception, so focus is set even on
            // a partly built header.
            setFirstFocus();
             // Hides the panel on the normal path; after a catch it is already hidden and this has
             // no further effect.
             wait.setVisible(false);
        }


    }
}
