/*
 * Checks XMLTree path lookups: coordinate offsets read for an end button, and string lookups by
 * element name, id attribute and enum name.
 */
using System.Drawing;
using System.Xml;
using Common.Helpers;
using Common.Wrappers;
using SimpleSignals;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;
using Xunit;

namespace Tests
{
    public class XMLTreeTests
    {
        static XMLTree Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return new XMLTree(doc);
        }

        [Fact]
        public void EndButtonPlacesLabelAndHookByTheDangerLabelTree()
        {
            XMLTree tree = Load("<DangerLabels><EndButton><Up_X> 5 </Up_X><Up_Y>-7</Up_Y><Down_X>1</Down_X><Down_Y>30</Down_Y></EndButton>"
                + "<EndButtonHook><Down_X>2</Down_X><Down_Y>3</Down_Y></EndButtonHook></DangerLabels>");
            var button = new EndButton(1, "EB1", new Point(100, 50), false, DangerLabel.OrientationType.Up, null, null);
            // Up orientation reads Up_X and Up_Y with spaces trimmed: 100 + 5 = 105 and 50 - 7 =
            // 43.
            Assert.Equal(new Point(105, 43), button.LabelLocation(tree));
            // The hook uses the Down values of EndButtonHook even for an Up button: 100 + 2 and 50
            // + 3.
            Assert.Equal(new Point(102, 53), button.HookLocation(tree));
        }

        const string Sounds = "<Sounds><Signal><Type id=\"0\"><Proceed>sig0_proceed</Proceed></Type><Type id=\"1\"><Proceed>sig1_proceed</Proceed><On>sig1_on</On></Type></Signal>"
            + "<Sound><SwitchFlag>switch_flag</SwitchFlag><Signal><Proceed>nested</Proceed></Signal></Sound></Sounds>";

        [Fact]
        public void LooksUpByIdAndEnumSkipsALeadingRootNameAndGivesNullForUnknownPaths()
        {
            XMLTree tree = Load(Sounds);
            // An Int step selects the Type child whose id attribute has that value.
            Assert.Equal("sig1_proceed", tree.GetString("Signal", new Int(1), "Proceed"));
            Assert.Equal("sig0_proceed", tree.GetString(new object[] { "Signal", new Int(0), "Proceed" }));
            // An enum step matches the element named after the value, here On.
            Assert.Equal("sig1_on", tree.GetString("Signal", new Int(1), Section.SectionLightState.On));
            Assert.Equal("nested", tree.GetString("Sound", "Signal", "Proceed"));
            // A leading root name is skipped, so this lookup equals the next one.
            Assert.Equal("switch_flag", tree.GetString("Sounds", "Sound", "SwitchFlag"));
            Assert.Equal("switch_flag", tree.GetString("Sound", "SwitchFlag"));
            // Unknown ids, absent elements and a root name anywhere but first all give null.
            Assert.Null(tree.GetString("Signal", new Int(2), "Proceed"));
            Assert.Null(tree.GetString("Signal", new Int(0), Section.SectionLightState.On));
            Assert.Null(tree.GetString("Sound", "Sounds", "SwitchFlag"));
        }
    }
}
