/*
 * Checks that every window of the program can load its designer resources, and that the settings
 * window shows the page of the chosen tree node.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Signals_Basic;
using Signals_Basic.Forms;
using Xunit;

namespace Tests
{
    public class FormResourcesTests
    {
        /// <summary>
        /// Full type names, looked up in the assembly of Main.
        /// </summary>
        static readonly string[] Windows =
        {
            "Signals_Basic.Main", "Signals_Basic.NoteForm", "Signals_Basic.Forms.EditSettings", "Signals_Basic.Forms.SimConfig",
            "Signals_Basic.Forms.MovementOrdersForm", "Signals_Basic.Forms.CheatWindow", "Signals_Basic.Forms.TechnicianCommForm",
            "Signals_Basic.Forms.LoadScenario", "Signals_Basic.Forms.ConsistViewerForm", "Signals_Basic.Forms.UncoupleSelectionForm",
            "Signals_Basic.Forms.PredictTheFuture", "Signals_Basic.Forms.ExitConfirmForm", "Signals_Basic.Forms.CatenaryOverview",
            "Signals_Basic.Forms.SalaryViewer", "Signals_Basic.Forms.MagnifierForm", "Signals_Basic.Forms.FeedbackWindow",
            "SimpleSignals.UI.CommunicationsForm", "SimpleSignals.UI.TransceiverCommPanel", "SimpleSignals.VectorUI.VectorPanel",
            "RssFeedList.RssFeedList", "ErrorReporter.Reporter"
        };

        /// <summary>
        /// Each window reads its layout through ComponentResourceManager, which throws when the
        /// resources are not embedded under the window's full type name.
        /// </summary>
        [Fact]
        public void EveryWindowFindsItsLayoutResources()
        {
            foreach (string name in Windows)
            {
                // Passing true makes GetType throw for a name that no longer resolves, so a
                // renamed window fails here.
                Type type = typeof(Main).Assembly.GetType(name, true);
                // The invariant culture, with createIfNotExists and tryParents set, loads the
                // neutral resources that the designer code reads.
                Exception error = Record.Exception(() => new ComponentResourceManager(type).GetResourceSet(CultureInfo.InvariantCulture, true, true));
                // The message names the window and carries the exception.
                Assert.True(error == null, name + ": " + error);
            }
        }

        /// <summary>
        /// The first start opens the settings on the language page; choosing a node of the tree
        /// shows that node's page.
        /// </summary>
        [Fact]
        public void SettingsShowThePageOfTheChosenNode()
        {
            // The using block disposes the window even when an assertion fails.
            using (var settings = new EditSettings(new Main(), true))
            {
                settings.Show();
                Assert.True(settings.Controls.Find("languagePanel", true)[0].Visible);
                var tree = (TreeView)settings.Controls.Find("settingsTree", true)[0];
                // Setting SelectedNode raises the tree's selection events, which switch the
                // visible panel.
                tree.SelectedNode = tree.Nodes.Find("soundNode", true)[0];
                Assert.True(settings.Controls.Find("soundPanel", true)[0].Visible);
                Assert.False(settings.Controls.Find("languagePanel", true)[0].Visible);
                settings.Close();
            }
        }
    }
}
