using System.Collections.Generic;
using System.Windows.Forms;

namespace Kalkulator1.validation
{
    /// <summary>
    /// Holds validation messages under (control name, error key) at three levels: 1 hard error,
    /// 2 hard warning, 3 soft warning. An empty message removes the key at that level only.
    /// </summary>
    public class SOLLATECErrorProvider
    {
        //index 0 hard errors, 1 hard warnings, 2 soft warnings
        private Dictionary<string, Dictionary<string, SOLLATECValue>>[] levels =
        {
            new Dictionary<string, Dictionary<string, SOLLATECValue>>(),
            new Dictionary<string, Dictionary<string, SOLLATECValue>>(),
            new Dictionary<string, Dictionary<string, SOLLATECValue>>()
        };

        /// <summary>
        /// Sets (or with "" removes) a hard error of the control under key.
        /// </summary>
        public void SetErrorWithCount(Control c, string message, string key, string step)
        {
            SetErrorWithCount(c, message, 1, key, step);
        }

        /// <summary>
        /// Sets (or with "" removes) an entry of the control under key at level 2 (hard warning)
        /// or 3 (soft warning); any other level means 1 (hard error).
        /// </summary>
        public void SetErrorWithCount(Control c, string message, int level, string key, string step)
        {
            int index = (level == 2 || level == 3) ? level - 1 : 0;
            Dictionary<string, Dictionary<string, SOLLATECValue>> map = levels[index];
            Dictionary<string, SOLLATECValue> entries;
            bool found = map.TryGetValue(c.Name, out entries);
            if (message != "")
            {
                if (!found)
                {
                    entries = new Dictionary<string, SOLLATECValue>();
                    map.Add(c.Name, entries);
                }
                entries[key] = new SOLLATECValue(message, step);
            }
            else if (found && entries.Remove(key))
            {
                // Rebuilt after a removal, so that entries set later still come last.
                if (entries.Count == 0)
                {
                    map.Remove(c.Name);
                    levels[index] = new Dictionary<string, Dictionary<string, SOLLATECValue>>(map);
                }
                else
                {
                    map[c.Name] = new Dictionary<string, SOLLATECValue>(entries);
                }
            }
        }

        /// <summary>
        /// True while the control holds an entry at any level.
        /// </summary>
        public bool hasError(Control c)
        {
            return levels[0].ContainsKey(c.Name) || levels[1].ContainsKey(c.Name) || levels[2].ContainsKey(c.Name);
        }

        public bool hasWarning()
        {
            return levels[2].Count > 0;
        }

        public bool hasHardWarning()
        {
            return levels[1].Count > 0;
        }

        public void clearErrors()
        {
            for (int i = 0; i < levels.Length; i++)
                levels[i] = new Dictionary<string, Dictionary<string, SOLLATECValue>>();
        }

        public Dictionary<string, Dictionary<string, SOLLATECValue>> getErrors()
        {
            return copy(levels[0]);
        }

        public Dictionary<string, Dictionary<string, SOLLATECValue>> getHardWarnings()
        {
            return copy(levels[1]);
        }

        public Dictionary<string, Dictionary<string, SOLLATECValue>> getWarnings()
        {
            return copy(levels[2]);
        }

        /// <summary>
        /// Snapshot of one level in insertion order, so callers may change the provider while
        /// they walk it.
        /// </summary>
        private static Dictionary<string, Dictionary<string, SOLLATECValue>> copy(Dictionary<string, Dictionary<string, SOLLATECValue>> map)
        {
            Dictionary<string, Dictionary<string, SOLLATECValue>> result = new Dictionary<string, Dictionary<string, SOLLATECValue>>();
            foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> entry in map)
                result.Add(entry.Key, new Dictionary<string, SOLLATECValue>(entry.Value));
            return result;
        }
    }
}
