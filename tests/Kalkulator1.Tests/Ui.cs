using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kalkulator1.Tests
{
    /// <summary>
    /// Drives the program's own windows from a test: opens the sample protocol through
    /// ProtocolsList (behind the licence check, with an OU string), answers message boxes and
    /// reaches the form's members.
    /// </summary>
    static class Ui
    {
        public const string SaveName = "TEST2024-120101-1-RDA-1-1.xml";
        public const string OU = "TEST2024-120101-P-1";
        public static readonly string WorkPath = Path.GetTempPath() + "SOLLATEC";
        public static string SavePath { get { return WorkPath + "/saves/" + SaveName; } }

        /// <summary>Texts of the message boxes answered so far.</summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>Answers for the next message boxes; OK once they run out.</summary>
        public static readonly Queue<DialogResult> Replies = new Queue<DialogResult>();

        private static Timer answering;

        /// <summary>The sample's values (name, value, ...) that keep every rule and note.</summary>
        public static readonly string[] Happy =
        {
            "field_1_1", "100", "field_1_2", "80", "field_1_3", "5", "field_1_4", "75", "field_1_4a", "40", "field_1_4b", "35",
            "field_1_7e", "5", "field_1_8", "80", "field_1_8a", "5", "field_1_9", "0",
            "Kandydtat1_1", "30", "Kandydtat2_1", "10", "Kandydtat1_2", "20", "Kandydtat2_2", "15"
        };

        /// <summary>Types the happy values, then the changes (name, value, ...), into a step's panel.</summary>
        public static Panel Fill(Form form, string panel, params string[] changes)
        {
            Panel p = Find<Panel>(form, panel);
            string[] all = Happy.Concat(changes).ToArray();
            for (int i = 0; i < all.Length; i += 2)
                p.Controls[all[i]].Text = all[i + 1];
            return p;
        }

        public static void Next(Form form)
        {
            Find<Button>(form, "buttonNext").PerformClick();
        }

        /// <summary>Walks the sample with the happy values in steps 1 and 2 to the committee page.</summary>
        public static void ToCommittee(Form form)
        {
            foreach (string panel in new[] { "Form1panel", "Form2panel" })
            {
                Fill(form, panel);
                Next(form);
            }
            Next(form);
        }

        /// <summary>The sample's save file as it is on disk.</summary>
        public static XmlDocument Saved()
        {
            XmlDocument save = new XmlDocument();
            save.Load(SavePath);
            return save;
        }

        /// <summary>A fresh work folder and a list window that has made its folders.</summary>
        public static ProtocolsList NewList(bool fresh = true)
        {
            if (fresh && Directory.Exists(WorkPath))
                Directory.Delete(WorkPath, true);
            Messages.Clear();
            Replies.Clear();
            if (answering == null)
            {
                answering = new Timer { Interval = 50 };
                answering.Tick += (s, e) => answerMessage();
                answering.Start();
            }
            return new ProtocolsList();
        }

        /// <summary>
        /// Opens a protocol in a fresh list as the list does once a licence is chosen and runs
        /// body on the shown form from its message loop.
        /// </summary>
        public static void Open(Action<ProtocolForm> body, string ou = OU, bool fresh = true, string saveName = SaveName)
        {
            ProtocolsList list = NewList(fresh);
            bool shown = Show(list, saveName, ou, body);
            list.Dispose();
            Assert.True(shown, "the form did not open: " + string.Join(" | ", Messages));
        }

        /// <summary>
        /// Opens saveName through list.openProtocol, runs body on the shown form and closes it;
        /// rethrows what body threw and tells whether the form was shown.
        /// </summary>
        public static bool Show(ProtocolsList list, string saveName, string ou, Action<ProtocolForm> body)
        {
            Exception failure = null;
            bool shown = false;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ProtocolForm form = Application.OpenForms.OfType<ProtocolForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                shown = true;
                try { body?.Invoke(form); }
                catch (Exception x) { failure = x; }
                finally { form.Close(); }
            };
            timer.Start();
            try { list.openProtocol(saveName, ou, ""); }
            finally { timer.Dispose(); }
            if (failure != null)
                throw new Exception("in the form: " + failure.Message, failure);
            return shown;
        }

        /// <summary>Runs act once a visible form of type T is open.</summary>
        public static void When<T>(Action<T> act) where T : Form
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        private static void answerMessage()
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
            if (box == null)
                return;
            Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            box.DialogResult = Replies.Count > 0 ? Replies.Dequeue() : DialogResult.OK;
        }

        /// <summary>Lets the message loop run (message boxes get answered) for a while.</summary>
        public static void Pump(int milliseconds = 200)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).First();
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }
    }
}
