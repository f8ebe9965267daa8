using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace Common.VectorUI
{
    /// <summary>
    /// Reads SVG attribute values: sizes, ids, point lists, colours, text transforms and rects.
    /// </summary>
    public static class Parse
    {
        static float Number(string text)
        {
            return Convert.ToSingle(text, CultureInfo.InvariantCulture.NumberFormat);
        }

        // "800", "800px" or "800.5px" gives 800.
        public static int ToPixelSize(string size)
        {
            return (int)Number(Regex.Match(size, @"-?[0-9.]+").Value);
        }

        // Drawing programs write characters not allowed in an id as _xHH_, e.g. "TRACK_x5F_1" is "TRACK_1".
        public static string CleanID(string id)
        {
            return Regex.Replace(id, "_x([0-9A-Fa-f]{2})_", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        // "x1,y1 x2,y2 ..." (commas or spaces) gives the points, each coordinate times scaleFactor.
        public static List<PointF> Points(string points, float scaleFactor)
        {
            List<PointF> result = new List<PointF>();
            string[] numbers = points.Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < numbers.Length; i += 2)
                result.Add(new PointF(Number(numbers[i]) * scaleFactor, Number(numbers[i + 1]) * scaleFactor));
            return result;
        }

        // "#RRGGBB", "#RGB" or a colour name.
        public static System.Drawing.Color Color(string color)
        {
            if (color.Length == 4 && color[0] == '#')
                color = "#" + color[1] + color[1] + color[2] + color[2] + color[3] + color[3];
            return ColorTranslator.FromHtml(color);
        }

        // "matrix(a b c d e f)" gives the translation (e, f) times scaleFactor.
        public static PointF Matrix(string transform, float scaleFactor)
        {
            string[] numbers = transform.Substring(transform.IndexOf('(') + 1).TrimEnd(')', ' ')
                .Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return new PointF(Number(numbers[4]) * scaleFactor, Number(numbers[5]) * scaleFactor);
        }

        public static RectangleF Rect(XmlNode node, float scaleFactor)
        {
            XmlElement rect = (XmlElement)node;
            Func<string, float> value = name => rect.HasAttribute(name) ? Number(rect.GetAttribute(name)) * scaleFactor : 0f;
            return new RectangleF(value("x"), value("y"), value("width"), value("height"));
        }
    }
}
