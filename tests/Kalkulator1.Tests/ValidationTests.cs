/*
 * Tests the validation classes without a form. ValidationPatern rules compare two arithmetic
 * expressions over named fields. The SOLLATECErrorProvider keeps error and warning entries per
 * field and level. Errors builds XML lists of codes, and ValidationRange holds a field's bounds. A
 * rule is built by registering its fields, plus a variable template where one is used, then
 * setting the two expressions and the operation; valid then evaluates it on a list of name/text
 * pairs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Kalkulator1;
using Kalkulator1.validation;
using Xunit;

namespace Kalkulator1.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Registers every field with "calculator" as its second argument, then sets the rule with
        /// key W01, the note "note", the given operation and ErrorType.HardError.
        /// </summary>
        private static ValidationPatern rule(string left, Operation op, string right, params string[] fieldNames)
        {
            ValidationPatern patern = new ValidationPatern();
            foreach (string name in fieldNames)
                patern.addField(name, "calculator");
            patern.SetValidationPatern("", left, right, "note", "W01", op, ErrorType.HardError);
            return patern;
        }

        /// <summary>
        /// Turns flat name/text pairs into the list of two-element arrays that valid takes.
        /// </summary>
        private static List<string[]> values(params string[] nameText)
        {
            List<string[]> list = new List<string[]>();
            for (int i = 0; i < nameText.Length; i += 2)
                list.Add(new[] { nameText[i], nameText[i + 1] });
            return list;
        }

        [Fact]
        public void RuleOverSeveralFieldsAddsAndSubtracts()
        {
            // 80 - 5 = 75, and 71 + 2 * (3 - 1) = 75, so the rule holds; with 72 the right side is
            // 76 and it fails. This shows that multiplication and parentheses are applied before
            // the sums.
            ValidationPatern patern = rule("field_1_2 - field_1_3", Operation.Equal, "field_1_4 + 2 * (field_1_5 - 1)", "field_1_2", "field_1_3", "field_1_4", "field_1_5");
            Assert.True(patern.valid(values("field_1_2", "80", "field_1_3", "5", "field_1_4", "71", "field_1_5", "3")));
            Assert.False(patern.valid(values("field_1_2", "80", "field_1_3", "5", "field_1_4", "72", "field_1_5", "3")));
            // A leading minus works: -6 + 10 = 4.
            Assert.True(rule("-a + 10", Operation.Equal, "4", "a").valid(values("a", "6")));
        }

        /// <summary>
        /// Each row gives the result for a = b = 5 and for a = 4 &lt; b = 5; Null holds in both
        /// cases and More holds in neither.
        /// </summary>
        [Theory]
        [InlineData(Operation.Equal, true, false)]
        [InlineData(Operation.Different, false, true)]
        [InlineData(Operation.Less, false, true)]
        [InlineData(Operation.LessOrEqual, true, true)]
        [InlineData(Operation.More, false, false)]
        [InlineData(Operation.MoreOrEqual, true, false)]
        [InlineData(Operation.Null, true, true)]
        public void EachOperationCompares(Operation op, bool whenEqual, bool whenLess)
        {
            ValidationPatern patern = rule("a", op, "b", "a", "b");
            Assert.Equal(whenEqual, patern.valid(values("a", "5", "b", "5")));
            Assert.Equal(whenLess, patern.valid(values("a", "4", "b", "5")));
        }

        [Fact]
        public void VariableTemplateIsTheSumOfItsExpandedFields()
        {
            ValidationPatern patern = new ValidationPatern();
            patern.addField("field_1_4", "calculator");
            // The template KandydtatX_Y is registered as a variable, and the fields added with
            // true afterwards are the ones it covers.
            patern.addVariable("KandydtatX_Y");
            patern.addField("Kandydtat1_1", "calculator", true);
            patern.addField("Kandydtat2_1", "calculator", true);
            patern.addField("Kandydtat1_2", "calculator", true);
            patern.SetValidationPatern("", "field_1_4", "KandydtatX_Y", "", "W04", Operation.Equal, ErrorType.HardError);
            // The template stands on the right side, so containVariables is true for 1 and false
            // for 0.
            Assert.True(patern.containVariables(1));
            Assert.False(patern.containVariables(0));
            // The template stands for the sum of its fields: 30 + 20 + 10 = 60 matches field_1_4 =
            // 60 but not 61.
            Assert.True(patern.valid(values("field_1_4", "60", "Kandydtat1_1", "30", "Kandydtat2_1", "20", "Kandydtat1_2", "10")));
            Assert.False(patern.valid(values("field_1_4", "61", "Kandydtat1_1", "30", "Kandydtat2_1", "20", "Kandydtat1_2", "10")));
        }

        [Fact]
        public void NamePrefixOfAnotherIsNotConfused()
        {
            // field_1_4 is a prefix of field_1_4a and field_1_4b, so values must be matched to
            // whole names: 10 = 7 + 3 holds, and 10 against 7 + 4 = 11 fails.
            ValidationPatern patern = rule("field_1_4", Operation.Equal, "field_1_4a+field_1_4b", "field_1_4", "field_1_4a", "field_1_4b");
            Assert.True(patern.valid(values("field_1_4", "10", "field_1_4a", "7", "field_1_4b", "3")));
            Assert.False(patern.valid(values("field_1_4", "10", "field_1_4a", "7", "field_1_4b", "4")));
        }

        /// <summary>
        /// The left side is either an unknown name, a division by zero, a trailing operator, an
        /// unclosed parenthesis or a field holding "abc"; in each case valid returns true.
        /// </summary>
        [Theory]
        [InlineData("missing")]
        [InlineData("a / 0")]
        [InlineData("a +")]
        [InlineData("(a")]
        [InlineData("text")]
        public void NotEvaluableGivesTrue(string left)
        {
            ValidationPatern patern = rule(left, Operation.More, "a", "a", "text");
            Assert.True(patern.valid(values("a", "5", "text", "abc")));
        }

        [Fact]
        public void ErrorProviderKeepsLevelsApartAndRemovesOneKey()
        {
            SOLLATECErrorProvider provider = new SOLLATECErrorProvider();
            TextBox box = new TextBox();
            box.Name = "field_1_2";
            // The box gets two errors, ErrorNull and W01, at the default level, and one entry with
            // the same key ErrorNull at level 3.
            provider.SetErrorWithCount(box, "error", "ErrorNull", "1");
            provider.SetErrorWithCount(box, "error 2", "W01", "1");
            provider.SetErrorWithCount(box, "warning", 3, "ErrorNull", "1");

            // An empty message at level 2 removes nothing here: both errors stay, and the level-3
            // entry counts as a warning but not as a hard one.
            provider.SetErrorWithCount(box, "", 2, "ErrorNull", "1");
            Assert.Equal(2, provider.getErrors()["field_1_2"].Count);
            Assert.True(provider.hasWarning());
            Assert.False(provider.hasHardWarning());

            // An empty message at the default level removes only the ErrorNull error; the level-3
            // ErrorNull is kept apart and keeps its message "warning".
            provider.SetErrorWithCount(box, "", "ErrorNull", "1");
            Assert.Equal(new[] { "W01" }, provider.getErrors()["field_1_2"].Keys);
            Assert.Equal("warning", provider.getWarnings()["field_1_2"]["ErrorNull"].getMessage());

            // With no errors left, hasError is still true while the level-3 entry stands; once
            // that is removed too, hasError turns false.
            provider.SetErrorWithCount(box, "", "W01", "1");
            Assert.Empty(provider.getErrors());
            Assert.True(provider.hasError(box));
            provider.SetErrorWithCount(box, "", 3, "ErrorNull", "1");
            Assert.False(provider.hasError(box));
            Assert.Empty(provider.getWarnings());
        }

        [Fact]
        public void ErrorsXmlIsEmptyOrEscapedAndWellFormed()
        {
            Errors errors = new Errors();
            // An empty Errors gives an empty string for every list.
            Assert.Equal("", errors.getHardErrorXml());
            Assert.Equal("", errors.getHardWarningXml());
            Assert.Equal("", errors.getSoftErrorXml());

            errors.addHardError("ErrorNull");
            errors.addHardError("a<b&\"c\"");
            // ErrorNull is added twice but appears once, so the hard list holds two codes.
            errors.addHardError("ErrorNull");
            errors.addSoftError("W03");
            XmlDocument doc = new XmlDocument();
            // The list is wrapped in a root element to be parsed. That it loads and gives back
            // a<b&"c" unchanged shows the characters were escaped.
            doc.LoadXml("<root>" + errors.getHardErrorXml() + "</root>");
            XmlNodeList codes = doc.SelectNodes("/root/error");
            Assert.Equal(2, codes.Count);
            Assert.Equal("ErrorNull", codes[0].InnerText);
            Assert.Equal("a<b&\"c\"", codes[1].InnerText);
            Assert.Equal("", errors.getHardWarningXml());
            // The soft error goes only to its own list, and the hard warning list stays empty.
            Assert.Equal("<error>W03</error>", errors.getSoftErrorXml());
        }

        [Fact]
        public void RangeWithOneBoundHasNoUpperLimit()
        {
            // With one bound, that value is the minimum and the maximum is int.MaxValue; with (0,
            // 0) both bounds stay 0.
            ValidationRange range = new ValidationRange("field_1_1", 5);
            Assert.Equal(5, range.getMin());
            Assert.Equal(int.MaxValue, range.getMax());
            ValidationRange none = new ValidationRange("field_1_1", 0, 0);
            Assert.True(none.getMin() == 0 && none.getMax() == 0);
        }
    }
}
