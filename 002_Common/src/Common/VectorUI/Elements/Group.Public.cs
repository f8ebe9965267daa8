/*
 * A group is a named tree node of vector UI elements that holds child groups and elements. Setting
 * its draw or fill colour pushes the same colour down through every child group and element,
 * recursively.
 */
namespace Common.VectorUI.Elements
{
	using System.Collections.Generic;
	using System.Drawing;

	public class Group
	{
		List<Group> subGroups;
		public List<Group> SubGroups
		{
		 // Both lists are created on first read, so a getter returns null only if null was
		 // assigned through the setter.
		 get { if (subGroups == null) subGroups = new List<Group>(); return subGroups; }
		 set { subGroups = value; }
		}

		List<Element> elements;
		public List<Element> Elements
		{
		 get { if (elements == null) elements = new List<Element>(); return elements; }
		 set { elements = value; }
		}

		string id = null;
		public string ID
		{
 get { return id; }
 set { id = value; }
		}

		Color drawColor;
		public Color DrawColor
		{
 get { return drawColor; }
 set { drawColor = value;
 // The subGroups field is tested instead of the property, so a colour change does not create an
 // empty list. Elements is read through the property, so its list is created if it is missing.
 if (subGroups != null)
 foreach (Group group in subGroups)
 group.DrawColor = value;
 foreach (Element element in Elements)
 element.Color = value;
}
		}

		Color fillColor;
		public Color FillColor
		{
 get { return fillColor; }
 set { fillColor = value;
 if (subGroups != null)
 foreach (Group group in subGroups)
 group.FillColor = value;
 foreach (Element element in Elements) element.Fill = value; }
		}

		public Group(string ID) { this.ID = ID; }

		public override string ToString()
		{
			return ID == null ? " -- " : ID;
		}
	}

}
