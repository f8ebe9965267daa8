namespace Common.Helpers {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// String utilities shared by the interface texts: macros (placeholder words replaced by values),
    /// title case, word wrapping and small checks.
    /// </summary>
    public static class StringHelper {
        
        /// <summary>
        /// Builds a macro dictionary from name/value pairs, e.g. Macro("TRAIN", "1234").
        /// </summary>
        public static Dictionary<string, string> Macro(params string[] nameValuePairs) {
            Dictionary<string, string> macros = new Dictionary<string, string>();
            for (int i = 0; (i + 1) < nameValuePairs.Length; i += 2) {
                macros[nameValuePairs[i]] = nameValuePairs[i + 1];
            }
            return macros;
        }
        
        /// <summary>
        /// Replaces each macro name in the text by its value; the longest names go first.
        /// </summary>
        public static string MacroReplace(string text, Dictionary<string, string> macros) {
            if (text == null || macros == null) {
                return text;
            }
            List<string> names = new List<string>(macros.Keys);
            names.Sort((a, b) => b.Length.CompareTo(a.Length));
            foreach (string name in names) {
                text = text.Replace(name, macros[name] ?? string.Empty);
            }
            return text;
        }
        
        public static string TitleCase(this string text) {
            if (text == null) {
                return null;
            }
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
        }
        
        /// <summary>
        /// Breaks the text into lines of at most width characters, at spaces where there are any.
        /// </summary>
        public static string Wrap(string text, int width) {
            if (text == null || width < 1) {
                return text;
            }
            StringBuilder result = new StringBuilder();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n')) {
                int lineLength = 0;
                foreach (string word in paragraph.Split(' ')) {
                    if (lineLength > 0 && lineLength + 1 + word.Length > width) {
                        result.Append(Environment.NewLine);
                        lineLength = 0;
                    }
                    else if (lineLength > 0) {
                        result.Append(' ');
                        lineLength++;
                    }
                    result.Append(word);
                    lineLength += word.Length;
                }
                result.Append(Environment.NewLine);
            }
            return result.ToString(0, result.Length - Environment.NewLine.Length);
        }
        
        public static string StripXMLComments(string xml) {
            return Regex.Replace(xml, "<!--.*?-->", string.Empty, RegexOptions.Singleline);
        }
        
        public static bool IsGuid(string text) {
            Guid guid;
            return text != null && Guid.TryParse(text, out guid);
        }
        
        public static bool IsEmptyGuid(string text) {
            Guid guid;
            return Guid.TryParse(text, out guid) && guid == Guid.Empty;
        }
    }
}
