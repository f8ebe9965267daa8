/*
 * Tests the shared helpers: localized text lookup with macros, comma-separated resource parsing,
 * and two SVG readers that parse groups and paint them onto a bitmap.
 */
using System.Drawing;
using System.Xml;
using Common.Helpers;
using Common.Parsing;
using Xunit;

// The tests share the program's settings file and Windows Forms, which run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class CommonTests
    {
        /// <summary>
        /// One item sits inside a Group element, and the count of 2 shows that nested items are
        /// read too.
        /// </summary>
        const string Language = "<Languages><Language code=\"en\"><Item id=\"1\">Open</Item><Group><Item id=\"89\">Train TRAIN crashed at STACK</Item></Group></Language></Languages>";

        [Fact]
        public void LocalizationLooksUpNestedItemsAndFillsMacros()
        {
            var loc = new LocalizationAgent(Language, "en");
            Assert.Equal(2, loc.Count);
            Assert.Equal("Open", loc.Get(1, "Open"));
            // An unknown id given a fallback text returns it between ??? marks, while the same id
            // with no text throws.
            Assert.Equal("???Save???", loc.Get(2, "Save"));
            // Each name in the item's text is replaced by its paired value: TRAIN by 1234 and
            // STACK by North.
            Assert.Equal("Train 1234 crashed at North", loc.Get(89, StringHelper.Macro("TRAIN", "1234", "STACK", "North")));
            Assert.ThrowsAny<System.Exception>(() => loc.Get(2));
        }

        [Fact]
        public void ParserSplitsRowsDropsCommentsAndKeepsEmptyFields()
        {
            // Lines split on CRLF or LF, and a line starting with # after leading spaces is
            // dropped. A semicolon starts a new row, and an empty field between commas is kept as
            // an empty string.
            var rows = Parser.ParseCommaSeparatedResource("# header\r\nA,1,,x\r\n  # indented comment\nB;C,2");
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "A", "1", "", "x" }, rows[0]);
            Assert.Equal(new[] { "B" }, rows[1]);
            Assert.Equal(new[] { "C", "2" }, rows[2]);
        }

        /// <summary>
        /// The group id uses _x5F_ for an underscore, which the readers turn back into TRACK_1.
        /// </summary>
        const string Svg = "<svg width=\"40px\" height=\"20px\"><g id=\"TRACK_x5F_1\"><polygon fill=\"#FF0000\" points=\"0,0 20,0 20,20 0,20\"/><line x1=\"0\" y1=\"10\" x2=\"40\" y2=\"10\"/></g></svg>";

        [Fact]
        public void VectorGraphicReadsGroupsAndDrawsAtTheZoomPoint()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Svg);
            var graphic = new Common.VectorUI.VectorGraphic(doc, 0.5f);
            // Bounds stay 40 by 20 even though the graphic is built with scale 0.5.
            Assert.Equal(new Rectangle(0, 0, 40, 20), graphic.Bounds);
            Assert.Equal("TRACK_1", graphic.Groups[0].ID);
            Assert.Equal(2, graphic.Groups[0].Elements.Count);
            graphic.Groups[0].FillColor = Color.Blue;
            using (var bitmap = new Bitmap(40, 20))
            using (var g = Graphics.FromImage(bitmap))
            {
                graphic.CanvasHalfWidth = 20;
                graphic.CanvasHalfHeight = 10;
                graphic.ZoomPoint = new PointF(-20, -10);
                Common.VectorUI.Render.ToGraphics(graphic, g, 1f);
                // Pixel (5,3) lies inside the 20 by 20 square and must show the replaced fill.
                // Pixel (30,2) is right of the square and above the line at y 10, so it must stay
                // transparent.
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(5, 3).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(30, 2).A);
            }
        }

        [Fact]
        public void SvgOpsGraphicFillsPolygonsInTheirColour()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Svg);
            var graphic = new Common.svgops.SVGraphic(doc, 1f);
            Assert.Equal("TRACK_1", graphic.Groups[0].ID);
            using (var bitmap = new Bitmap(40, 20))
            using (var g = Graphics.FromImage(bitmap))
            {
                graphic.CanvasHalfWidth = 20;
                graphic.CanvasHalfHeight = 10;
                graphic.ZoomPoint = new PointF(-20, -10);
                Common.svgops.Render.ToGraphics(graphic, g, 1f);
                // No fill is set in code here, so the polygon is painted in the colour of its own
                // fill attribute.
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 3).ToArgb());
            }
        }
    }
}
