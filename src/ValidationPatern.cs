using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Kalkulator1
{
    /// <summary>
    /// One cross-field rule of the validation definition. Left and right are arithmetic
    /// expressions over field names, numbers, + - * / and parentheses, compared with the rule's
    /// operation. A variable template stands for the sum of the fields expanded from it.
    /// </summary>
    public class ValidationPatern
    {
        private string forValue = "";
        private string left = "";
        private string right = "";
        private string note = "";
        private string id = "";
        private Operation operation = Operation.Null;
        private ErrorType errorType = ErrorType.Null;
        private List<string> fieldNames = new List<string>();
        private List<bool> fieldVariables = new List<bool>();
        private Dictionary<string, List<string>> variables = new Dictionary<string, List<string>>();
        private List<string> lastVariable;

        //evaluation state of valid()
        private Dictionary<string, string> values;
        private List<string> tokens;
        private int position;

        /// <summary>
        /// Registers a variable template; the fields added next with fromVariable=true are its
        /// expansion.
        /// </summary>
        public void addVariable(string templateName)
        {
            if (!variables.ContainsKey(templateName))
                variables.Add(templateName, new List<string>());
            lastVariable = variables[templateName];
        }

        /// <summary>
        /// Adds a field under its literal name.
        /// </summary>
        public void addField(string name, string from)
        {
            addField(name, from, false);
        }

        /// <summary>
        /// Adds a field; with fromVariable it also belongs to the last registered template.
        /// </summary>
        public void addField(string name, string from, bool fromVariable)
        {
            fieldNames.Add(name);
            fieldVariables.Add(fromVariable);
            if (fromVariable && lastVariable != null && !lastVariable.Contains(name))
                lastVariable.Add(name);
        }

        public void SetValidationPatern(string forValue, string left, string right, string note, string id, Operation operation, ErrorType errorType)
        {
            this.forValue = forValue;
            this.left = left;
            this.right = right;
            this.note = note;
            this.id = id;
            this.operation = operation;
            this.errorType = errorType;
        }

        public string getId()
        {
            return id;
        }

        public int getFieldsCount()
        {
            return fieldNames.Count;
        }

        public string getNameField(int i)
        {
            return fieldNames[i];
        }

        /// <summary>
        /// True when field i was expanded from a variable template.
        /// </summary>
        public bool containVariables(int i)
        {
            return fieldVariables[i];
        }

        public ErrorType getErrorType()
        {
            return errorType;
        }

        public string getNote()
        {
            return note;
        }

        /// <summary>
        /// Checks the rule against {name, text} pairs (the first pair of a name wins, "" counts
        /// as 0). Returns true when the rule holds, when the operation is Null, and when it cannot
        /// be evaluated (unknown name, non-numeric text, division by zero, bad expression).
        /// Never throws.
        /// </summary>
        public bool valid(List<string[]> fields)
        {
            if (operation == Operation.Null)
                return true;
            try
            {
                values = new Dictionary<string, string>();
                foreach (string[] field in fields)
                {
                    if (!values.ContainsKey(field[0]))
                        values.Add(field[0], field[1]);
                }
                double l = evaluate(left);
                double r = evaluate(right);
                if (double.IsNaN(l) || double.IsNaN(r) || double.IsInfinity(l) || double.IsInfinity(r))
                    return true;
                switch (operation)
                {
                    case Operation.Equal:
                        return Math.Abs(l - r) < 1e-9;
                    case Operation.Different:
                        return Math.Abs(l - r) >= 1e-9;
                    case Operation.Less:
                        return l < r;
                    case Operation.LessOrEqual:
                        return l <= r;
                    case Operation.More:
                        return l > r;
                    case Operation.MoreOrEqual:
                        return l >= r;
                }
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Value of a whole expression; throws when it cannot be evaluated.
        /// </summary>
        private double evaluate(string text)
        {
            tokens = tokenize(text);
            position = 0;
            double value = sum();
            if (position != tokens.Count)
                throw new FormatException("Nieoczekiwany element: " + tokens[position]);
            return value;
        }

        /// <summary>
        /// Splits an expression into operators, parentheses and whole names or numbers, so that
        /// a name that is a prefix of another is never cut out of it.
        /// </summary>
        private static List<string> tokenize(string text)
        {
            List<string> result = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char ch = text[i];
                if (char.IsWhiteSpace(ch))
                {
                    i++;
                }
                else if ("+-*/()".IndexOf(ch) >= 0)
                {
                    result.Add(ch.ToString());
                    i++;
                }
                else if (isNameChar(ch))
                {
                    int start = i;
                    while (i < text.Length && isNameChar(text[i]))
                        i++;
                    //decimal part of a number: digits, '.' or ',', digits
                    if (Regex.IsMatch(text.Substring(start, i - start), "^[0-9]+$") && i + 1 < text.Length
                        && (text[i] == '.' || text[i] == ',') && char.IsDigit(text[i + 1]))
                    {
                        i++;
                        while (i < text.Length && char.IsDigit(text[i]))
                            i++;
                    }
                    result.Add(text.Substring(start, i - start));
                }
                else
                {
                    throw new FormatException("Niedozwolony znak: " + ch);
                }
            }
            return result;
        }

        private static bool isNameChar(char ch)
        {
            return char.IsLetterOrDigit(ch) || ch == '_' || ch == '%';
        }

        private double sum()
        {
            double value = product();
            while (position < tokens.Count && (tokens[position] == "+" || tokens[position] == "-"))
            {
                string op = tokens[position++];
                double next = product();
                value = op == "+" ? value + next : value - next;
            }
            return value;
        }

        private double product()
        {
            double value = unary();
            while (position < tokens.Count && (tokens[position] == "*" || tokens[position] == "/"))
            {
                string op = tokens[position++];
                double next = unary();
                if (op == "*")
                {
                    value = value * next;
                }
                else
                {
                    if (next == 0)
                        throw new DivideByZeroException();
                    value = value / next;
                }
            }
            return value;
        }

        private double unary()
        {
            if (position < tokens.Count && tokens[position] == "-")
            {
                position++;
                return -unary();
            }
            return operand();
        }

        /// <summary>
        /// A parenthesised expression, a variable template (sum of its expanded fields present
        /// in the input), a field name, or a number literal.
        /// </summary>
        private double operand()
        {
            if (position >= tokens.Count)
                throw new FormatException("Brak operandu");
            string token = tokens[position++];
            if (token == "(")
            {
                double value = sum();
                if (position >= tokens.Count || tokens[position] != ")")
                    throw new FormatException("Brak nawiasu zamykającego");
                position++;
                return value;
            }
            List<string> expanded;
            string text;
            if (variables.TryGetValue(token, out expanded))
            {
                double total = 0;
                bool found = false;
                foreach (string name in expanded)
                {
                    if (values.TryGetValue(name, out text))
                    {
                        total += number(text);
                        found = true;
                    }
                }
                if (!found)
                    throw new FormatException("Brak pól zmiennej: " + token);
                return total;
            }
            if (values.TryGetValue(token, out text))
                return number(text);
            if (Regex.IsMatch(token, "^[0-9]+([.,][0-9]+)?$"))
                return number(token);
            throw new FormatException("Nieznana nazwa: " + token);
        }

        /// <summary>
        /// Number in a field's text; "" gives 0, other non-numeric text throws.
        /// </summary>
        private static double number(string text)
        {
            text = text.Trim();
            if (text == "")
                return 0;
            return double.Parse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
