/*
 * Node in a tree of svg groups holding child groups and drawable elements in order. Both lists are
 * created on first read of their property, so a new Group never returns null from them. Setting
 * DrawColor or LineWidth stores the value and pushes it through the whole subtree, overwriting
 * every nested group and element; elements added afterwards keep their own values.
 */
namespace Common.svgops.Elements {
    using System.Collections.Generic;
    using System.Drawing;

    public class Group {
        private List<Group> subGroups;

        private List<Element> elements;

        private string id;

        private Color drawColor;

        private int lineWidth;

        public List<Group> SubGroups {
            get {
                if ((this.subGroups == null)) {
                    this.subGroups = new List<Group>();
                }
                return this.subGroups;
            }
            set {
                this.subGroups = value;
            }
        }

        public List<Element> Elements {
            get {
                if ((this.elements == null)) {
                    this.elements = new List<Element>();
                }
                return this.elements;
            }
            set {
                this.elements = value;
            }
        }

        public string ID {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        public Color DrawColor {
            get {
                return this.drawColor;
            }
            set {
                this.drawColor = value;
                // Reads the field, not the property, so a leaf group doesn't allocate an empty
                // list just to walk it; the Elements loop below does create one.
                if ((this.subGroups != null)) {
                    foreach (Group group in this.subGroups) {
                        group.DrawColor = value;
                    }
                }
                foreach (Element element in this.Elements) {
                    element.Color = value;
                }
            }
        }

        public int LineWidth {
            get {
                return this.lineWidth;
            }
            set {
                this.lineWidth = value;
                if ((this.subGroups != null)) {
                    foreach (Group group in this.subGroups) {
                        group.LineWidth = value;
                    }
                }
                foreach (Element element in this.Elements) {
                    element.LineWidth = value;
                }
            }
        }

        /// <summary>
        /// ID may be null, in which case ToString shows " -- ".
        /// </summary>
        public Group(string ID) {
            this.ID = ID;
        }

        public override string ToString() {
            return (this.ID ?? " -- ");
        }
    }
}
