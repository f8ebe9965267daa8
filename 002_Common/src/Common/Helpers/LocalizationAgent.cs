/*
 * Loads one language's numbered strings from an XML document into an id-to-text table and serves
 * them by id. The constructor maps the language argument to an enum value and picks the first
 * Language element whose code attribute equals that value. LoadLanguage then walks it recursively,
 * collecting each Item element as an id and its trimmed text. Any exception during loading is
 * swallowed, so a bad document leaves the table empty or partly filled instead of failing
 * construction. The Get overloads differ only on a missing id: one returns a marked fallback, the
 * others throw.
 */
namespace Common.Helpers {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    
    public class LocalizationAgent {
        
        private Dictionary<uint, string> dictionary;
        
        private LocalizationAgent.LanguageCode code;
        
        private string list;
        
        public Dictionary<uint, string> Dictionary {
            get {
                return this.dictionary;
            }
        }
        
        public string Language {
            get {
                return this.code.ToString();
            }
        }
        
        public Dictionary<uint, string>.Enumerator Enumerator() {
            return this.dictionary.GetEnumerator();
        }
        
        /// <summary>
        /// Strings other than "en", "nl" and "de" leave code at its default, the first enum member
        /// en, so "fr" or "EN" loads the English section.
        /// </summary>
        public LocalizationAgent(string xmlData, string language) {
            this.dictionary = new Dictionary<uint, string>();
            if ((language == "en")) {
                this.code = LocalizationAgent.LanguageCode.en;
            }
            if ((language == "nl")) {
                this.code = LocalizationAgent.LanguageCode.nl;
            }
            if ((language == "de")) {
                this.code = LocalizationAgent.LanguageCode.de;
            }
            try {
                XmlDataDocument dataDoc = new XmlDataDocument();
                // With no resolver, external resources such as DTDs are not fetched while loading.
                dataDoc.XmlResolver = null;
                dataDoc.LoadXml(xmlData);
                XmlNodeList nodes = dataDoc.GetElementsByTagName("Language");
                XmlNode correctLanguage = null;
                foreach (XmlNode node in nodes) {
                    // A Language element without a code attribute makes Attributes["code"] null
                    // and throws here, which the catch below turns into an empty table.
                    if ((node.Attributes["code"].Value == this.code.ToString())) {
                        correctLanguage = node;
                        break;
                    }
                }
                if ((correctLanguage == null)) {
                    throw new Exception((("Unable to locate language \'" + language) 
                                    + "\'.  Verify language data."));
                }
                this.LoadLanguage(correctLanguage);
            }
            catch (Exception ) {
                return;
            }
        }
        
        /// <summary>
        /// Built on first read and cached, so later changes made through the Dictionary property
        /// don't show; each line is id, tab, text.
        /// </summary>
        public string List {
            get {
                if ((this.list == null)) {
                    StringBuilder b = new StringBuilder();
                    foreach (KeyValuePair<uint, string> kvp in this.dictionary) {
                        b.Append(kvp.Key.ToString());
                        b.Append("\t");
                        b.AppendLine(kvp.Value);
                    }
                    this.list = b.ToString();
                }
                return this.list;
            }
        }
        
        public int Count {
            get {
                return this.dictionary.Count;
            }
        }
        
        /// <summary>
        /// Children not named Item are descended into, so Items nested under grouping elements at
        /// any depth are collected; text nodes have no children and add nothing. A missing or
        /// non-numeric id attribute throws.
        /// </summary>
        private void LoadLanguage(XmlNode correctLanguage) {
            foreach (XmlNode node in correctLanguage.ChildNodes) {
                if ((node.Name == "Item")) {
                    uint id = Convert.ToUInt32(node.Attributes["id"].Value);
                    // A repeated id throws instead of overwriting the first text.
                    if (this.dictionary.ContainsKey(id)) {
                        throw new Exception(("Language ID #" + (id + " defined more than once!")));
                    }
                    this.dictionary.Add(id, node.InnerText.Trim());
                }
                else {
                    this.LoadLanguage(node);
                }
            }
        }
        
        /// <summary>
        /// With no id 7, Get(7, "Save") returns "???Save???", so a missing translation stays
        /// visible on screen.
        /// </summary>
        public string Get(uint index, string defaultString) {
            if (this.dictionary.ContainsKey(index)) {
                return this.dictionary[index];
            }
            else {
                return ("???" + (defaultString + "???"));
            }
        }
        
        public string Get(uint index) {
            if (this.dictionary.ContainsKey(index)) {
                return this.dictionary[index];
            }
            else {
                throw new Exception(((("Cannot locate translation.  \r\n\r\nLanguage: " + this.code) 
                                + ("\r\nIndex: " + index))));
            }
        }
        
        /// <summary>
        /// The stored text and macros are passed to StringHelper.MacroReplace; a missing id throws
        /// as in the overload above.
        /// </summary>
        public string Get(uint index, Dictionary<string, string> macros) {
            if (this.dictionary.ContainsKey(index)) {
                return StringHelper.MacroReplace(this.dictionary[index], macros);
            }
            else {
                throw new Exception(((("Cannot locate translation.  \r\n\r\nLanguage: " + this.code) 
                                + ("\r\nIndex: " + index))));
            }
        }
        
        /// <summary>
        /// Gives, for example, "Language: nl   Items: 42".
        /// </summary>
        public override string ToString() {
            return ((("Language: " + (this.code + "   Items: ")) 
                        + this.Count));
        }
        
        /// <summary>
        /// Member names double as the code attribute values in the XML, compared through ToString.
        /// </summary>
        public enum LanguageCode {
            
            en,
            
            de,
            
            nl,
        }
    }
}
