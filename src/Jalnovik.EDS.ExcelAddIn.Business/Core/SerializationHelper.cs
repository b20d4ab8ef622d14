/*
 * Turns a list text such as a ParaTo cell into key-value pairs.
 */
using System;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Parses "Key>Value,Key>Value" into a dictionary.
        /// </summary>
        public static Dictionary<string, string> ParseParaTo(string text, string itemSeparator, string valueSeparator)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // With "," and ">", " a>1, b ,, c>x>y" gives a=1, b="" and c="x>y". Empty items are
            // skipped, and a repeated key keeps its last value.
            foreach (string item in text.Split(itemSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] pair = item.Split(valueSeparator, 2, StringSplitOptions.TrimEntries);
                result[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
            }

            return result;
        }
    }
}
