/*
 * Turns a text resource into rows of comma-separated fields. Line breaks and semicolons both end a
 * row, empty rows are dropped, rows whose trimmed text starts with # are skipped as comments, and
 * each remaining row is split on commas. The helpers run in that order, called only through
 * ParseCommaSeparatedResource.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Common.Parsing
{
    public class Parser
    {
        private static string[] StringToArray(string text)
        {
            StringBuilder builder = new StringBuilder(text);
            // A null text leaves the builder empty, so the split yields an empty array and the
            // parse returns an empty list.
            if (text != null)
            {
                for (int index = 0; index < text.Length; index++)
                {
                    if (((builder[index] == '\r') || (builder[index] == '\n')))
                    {
                        builder[index] = ';';
                    }
                }
            }
            char[] separator = new char[] { ';' };
            // RemoveEmptyEntries drops blank rows; for example "a\r\nb" becomes "a;;b" and splits
            // to {a, b}.
            return builder.ToString().Split(separator, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] StripComments(string[] data)
        {
            List<string> list = new List<string>();
            foreach (string str in data)
            {
                // Leading whitespace is ignored, so "  # note" counts as a comment.
                if (!str.Trim().StartsWith("#"))
                {
                    list.Add(str);
                }
            }
            return list.ToArray();
        }

        private static List<List<string>> ChainedList(string[] raw)
        {
            List<List<string>> list = new List<List<string>>();
            char[] separator = new char[] { ',' };
            foreach (string str in raw)
            {
                List<string> collection = new List<string>();
                // Empty fields are kept and none are trimmed, so "a,,b" gives three entries.
                collection.AddRange(str.Split(separator));
                list.Add(collection);
            }
            return list;
        }

        public static List<List<string>> ParseCommaSeparatedResource(string text)
        {
            return ChainedList(StripComments(StringToArray(text)));
        }
    }
}
