/*
 * Shows a technician dialog whose layout depends on the simulation's state. The constructor checks
 * the simulation for a pending power cut, a pending power resume, a switch reset flag or a
 * scheduled switch reset. If any is found, the form shrinks to a 230-pixel client height and shows
 * the "away" picture, its label and only the OK button. Otherwise it grows to 370 pixels and shows
 * the instructions with Proceed and Cancel; Proceed swaps that view for the post-instruction text
 * and OK. Each view is built by moving panels into the flow layout, and each button group is
 * re-centred whenever its panel resizes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SimpleSignals.Simulation;

namespace Signals_Basic.Forms
{
    public class TechnicianCommForm : Form
    {
        private System.ComponentModel.IContainer components;
        private PictureBox techPresent;
        private Label introductionLabel;
        private TextBox instructionBox;
        private Button proceedButton;
        private Button cancelButton;
        private Button okButton;
        private TextBox pleaseWaitInstructions;
        private PictureBox techAway;
        private Common.Widgets.BorderPanel panelPostInstruction;
        private Common.Widgets.BorderPanel preInstructionPanel;
        private Panel okPanel;
        private Panel proceedCancelPanel;
        private FlowLayoutPanel mainLayout;
        private Label techAwayLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TechnicianCommForm));
            this.techPresent = new System.Windows.Forms.PictureBox();
            this.introductionLabel = new System.Windows.Forms.Label();
            this.instructionBox = new System.Windows.Forms.TextBox();
            this.proceedButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.pleaseWaitInstructions = new System.Windows.Forms.TextBox();
            this.techAway = new System.Windows.Forms.PictureBox();
            this.panelPostInstruction = new Common.Widgets.BorderPanel();
            this.preInstructionPanel = new Common.Widgets.BorderPanel();
            this.okPanel = new System.Windows.Forms.Panel();
            this.proceedCancelPanel = new System.Windows.Forms.Panel();
            this.mainLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.techAwayLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.techPresent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.techAway)).BeginInit();
            this.panelPostInstruction.SuspendLayout();
            this.preInstructionPanel.SuspendLayout();
            this.okPanel.SuspendLayout();
            this.proceedCancelPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // techPresent
            // 
            this.techPresent.AccessibleDescription = null;
            this.techPresent.AccessibleName = null;
            resources.ApplyResources(this.techPresent, "techPresent");
            this.techPresent.BackColor = System.Drawing.Color.Transparent;
            this.techPresent.BackgroundImage = null;
            this.techPresent.Font = null;
            this.techPresent.Image = Properties.Resources.technician1;
            this.techPresent.ImageLocation = null;
            this.techPresent.Name = "techPresent";
            this.techPresent.TabStop = false;
            // 
            // introductionLabel
            // 
            this.introductionLabel.AccessibleDescription = null;
            this.introductionLabel.AccessibleName = null;
            resources.ApplyResources(this.introductionLabel, "introductionLabel");
            this.introductionLabel.AutoEllipsis = true;
            this.introductionLabel.BackColor = System.Drawing.Color.Transparent;
            this.introductionLabel.Name = "introductionLabel";
            // 
            // instructionBox
            // 
            this.instructionBox.AccessibleDescription = null;
            this.instructionBox.AccessibleName = null;
            resources.ApplyResources(this.instructionBox, "instructionBox");
            this.instructionBox.BackColor = System.Drawing.Color.FromArgb(255, 255, 90);
            this.instructionBox.BackgroundImage = null;
            this.instructionBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.instructionBox.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.instructionBox.Name = "instructionBox";
            this.instructionBox.ReadOnly = true;
            this.instructionBox.TabStop = false;
            // 
            // proceedButton
            // 
            this.proceedButton.AccessibleDescription = null;
            this.proceedButton.AccessibleName = null;
            resources.ApplyResources(this.proceedButton, "proceedButton");
            this.proceedButton.BackgroundImage = null;
            this.proceedButton.Name = "proceedButton";
            this.proceedButton.UseVisualStyleBackColor = true;
            this.proceedButton.Click += new System.EventHandler(this.proceedButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.AccessibleDescription = null;
            this.okButton.AccessibleName = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BackgroundImage = null;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // pleaseWaitInstructions
            // 
            this.pleaseWaitInstructions.AccessibleDescription = null;
            this.pleaseWaitInstructions.AccessibleName = null;
            resources.ApplyResources(this.pleaseWaitInstructions, "pleaseWaitInstructions");
            this.pleaseWaitInstructions.BackColor = System.Drawing.Color.FromArgb(255, 255, 90);
            this.pleaseWaitInstructions.BackgroundImage = null;
            this.pleaseWaitInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pleaseWaitInstructions.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.pleaseWaitInstructions.Name = "pleaseWaitInstructions";
            this.pleaseWaitInstructions.ReadOnly = true;
            this.pleaseWaitInstructions.TabStop = false;
            // 
            // techAway
            // 
            this.techAway.AccessibleDescription = null;
            this.techAway.AccessibleName = null;
            resources.ApplyResources(this.techAway, "techAway");
            this.techAway.BackColor = System.Drawing.Color.Transparent;
            this.techAway.BackgroundImage = null;
            this.techAway.Font = null;
            this.techAway.Image = Properties.Resources.technician_is_gone;
            this.techAway.ImageLocation = null;
            this.techAway.Name = "techAway";
            this.techAway.TabStop = false;
            // 
            // panelPostInstruction
            // 
            this.panelPostInstruction.AccessibleDescription = null;
            this.panelPostInstruction.AccessibleName = null;
            resources.ApplyResources(this.panelPostInstruction, "panelPostInstruction");
            this.panelPostInstruction.BackColor = System.Drawing.Color.FromArgb(255, 255, 90);
            this.panelPostInstruction.BackgroundImage = null;
            this.panelPostInstruction.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panelPostInstruction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPostInstruction.BorderWidth = 1;
            this.panelPostInstruction.Controls.Add(this.pleaseWaitInstructions);
            this.panelPostInstruction.Font = null;
            this.panelPostInstruction.Name = "panelPostInstruction";
            // 
            // preInstructionPanel
            // 
            this.preInstructionPanel.AccessibleDescription = null;
            this.preInstructionPanel.AccessibleName = null;
            resources.ApplyResources(this.preInstructionPanel, "preInstructionPanel");
            this.preInstructionPanel.BackColor = System.Drawing.Color.FromArgb(255, 255, 90);
            this.preInstructionPanel.BackgroundImage = null;
            this.preInstructionPanel.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.preInstructionPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.preInstructionPanel.BorderWidth = 1;
            this.preInstructionPanel.Controls.Add(this.instructionBox);
            this.preInstructionPanel.Font = null;
            this.preInstructionPanel.Name = "preInstructionPanel";
            // 
            // okPanel
            // 
            this.okPanel.AccessibleDescription = null;
            this.okPanel.AccessibleName = null;
            resources.ApplyResources(this.okPanel, "okPanel");
            this.okPanel.BackColor = System.Drawing.Color.Transparent;
            this.okPanel.BackgroundImage = null;
            this.okPanel.Controls.Add(this.okButton);
            this.okPanel.Font = null;
            this.okPanel.Name = "okPanel";
            this.okPanel.Resize += new System.EventHandler(this.okPanel_Resize);
            // 
            // proceedCancelPanel
            // 
            this.proceedCancelPanel.AccessibleDescription = null;
            this.proceedCancelPanel.AccessibleName = null;
            resources.ApplyResources(this.proceedCancelPanel, "proceedCancelPanel");
            this.proceedCancelPanel.BackColor = System.Drawing.Color.Transparent;
            this.proceedCancelPanel.BackgroundImage = null;
            this.proceedCancelPanel.Controls.Add(this.cancelButton);
            this.proceedCancelPanel.Controls.Add(this.proceedButton);
            this.proceedCancelPanel.Font = null;
            this.proceedCancelPanel.Name = "proceedCancelPanel";
            this.proceedCancelPanel.Resize += new System.EventHandler(this.proceedCancelPanel_Resize);
            // 
            // mainLayout
            // 
            this.mainLayout.AccessibleDescription = null;
            this.mainLayout.AccessibleName = null;
            resources.ApplyResources(this.mainLayout, "mainLayout");
            this.mainLayout.BackColor = System.Drawing.Color.Transparent;
            this.mainLayout.BackgroundImage = null;
            this.mainLayout.Font = null;
            this.mainLayout.Name = "mainLayout";
            // 
            // techAwayLabel
            // 
            this.techAwayLabel.AccessibleDescription = null;
            this.techAwayLabel.AccessibleName = null;
            resources.ApplyResources(this.techAwayLabel, "techAwayLabel");
            this.techAwayLabel.AutoEllipsis = true;
            this.techAwayLabel.BackColor = System.Drawing.Color.Transparent;
            this.techAwayLabel.Name = "techAwayLabel";
            // 
            // TechnicianCommForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.techAwayLabel);
            this.Controls.Add(this.mainLayout);
            this.Controls.Add(this.proceedCancelPanel);
            this.Controls.Add(this.okPanel);
            this.Controls.Add(this.preInstructionPanel);
            this.Controls.Add(this.panelPostInstruction);
            this.Controls.Add(this.techAway);
            this.Controls.Add(this.introductionLabel);
            this.Controls.Add(this.techPresent);
            this.DoubleBuffered = true;
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = null;
            this.Name = "TechnicianCommForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TechnicianCommForm_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.techPresent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.techAway)).EndInit();
            this.panelPostInstruction.ResumeLayout(false);
            this.panelPostInstruction.PerformLayout();
            this.preInstructionPanel.ResumeLayout(false);
            this.preInstructionPanel.PerformLayout();
            this.okPanel.ResumeLayout(false);
            this.proceedCancelPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SimpleSignals.Simulation.Sim Simulation
        {
            get { return this.simulation; }
            set { this.simulation = value; }
        }
        private SimpleSignals.Simulation.Sim simulation;
        public bool TechnicianPresent
        {
            get { return technicianPresent; }
        }

        private bool technicianPresent;

        public TechnicianCommForm(SimpleSignals.Simulation.Sim simulation)
        {
            InitializeComponent();
            this.simulation = simulation;
            // Stretches the flow layout from its top edge down to the bottom of the client area,
            // before the client height is set below.
            this.mainLayout.Height = this.ClientSize.Height - this.mainLayout.Location.Y;
            if (TechNotAvailable())
            {
                this.ClientSize = new Size(this.ClientSize.Width, 230);
                this.technicianPresent = false;
                SetTechnicianAway();
                return;
            }
            this.ClientSize = new Size(this.ClientSize.Width, 370);
            this.technicianPresent = true;
            SetPreInstructions();
        }
        private bool TechNotAvailable()
        {
            // Any time below DateTime.MaxValue counts as scheduled, so a single pending power or
            // switch event, or SwitchReset being set, makes the technician unavailable.
            return simulation.TimeToCutPower < DateTime.MaxValue || simulation.TimeToResumePower < DateTime.MaxValue ||
                    simulation.SwitchReset || simulation.TimeToResetSwitches < DateTime.MaxValue;
        }
        private void TechnicianCommForm_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rec = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            // Fills the whole form with a vertical gradient, light grey at the top and darker grey
            // at the bottom.
            Brush brush = new LinearGradientBrush(rec, Color.FromArgb(240, 240, 240), Color.FromArgb(217, 217, 217), LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(brush, rec);
        }
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it was opened with ShowDialog; OK below
            // works the same way.
            DialogResult = DialogResult.Cancel;
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
        private void proceedButton_Click(object sender, EventArgs e)
        {
            // Proceed does not close the dialog. It switches to the post-instruction view, which
            // then closes through OK.
            SetPostInstructions();
        }
        private void SetPreInstructions()
        {
            SuspendLayout();
            this.techAwayLabel.Visible = false;
            this.techAway.Visible = false;
            // Adding a control to the flow layout moves it off the form, and the order of the Add
            // calls is the order in which the layout places them.
            this.mainLayout.Controls.Add(preInstructionPanel);
            this.mainLayout.Controls.Add(proceedCancelPanel);
            this.okPanel.Visible = false;
            this.panelPostInstruction.Visible = false;
            CenterProceedCancelButtons();
            ResumeLayout();
        }
        private void SetPostInstructions()
        {
            SuspendLayout();
            // Removes the pre-instruction panel and the Proceed/Cancel panel from the window,
            // because the layout is now their only parent.
            this.mainLayout.Controls.Clear();
            this.introductionLabel.Visible = false;
            this.panelPostInstruction.Visible = true;
            // The 50-pixel top margin puts space between the instruction panel and the OK button.
            this.okPanel.Margin = new Padding(0, 50, 0, 0);
            this.okPanel.Visible = true;
            this.mainLayout.Controls.Add(this.panelPostInstruction);
            this.mainLayout.Controls.Add(okPanel);
            CenterOkButton();
            ResumeLayout();
        }
        private void SetTechnicianAway()
        {
            SuspendLayout();
            this.techPresent.Visible = false;
            this.techAwayLabel.Visible = true;
            this.introductionLabel.Visible = false;
            this.preInstructionPanel.Visible = false;
            this.proceedCancelPanel.Visible = false;
            this.panelPostInstruction.Visible = false;
            // OK is the only control in the layout. Its position relies on the Resize handler
            // calling CenterOkButton.
            this.mainLayout.Controls.Add(okPanel);
            ResumeLayout();
        }
        private void okPanel_Resize(object sender, EventArgs e)
        {
            CenterOkButton();
        }
        private void proceedCancelPanel_Resize(object sender, EventArgs e)
        {
            CenterProceedCancelButtons();
        }
        private void CenterOkButton()
        {
            // Integer division drops half a pixel when the leftover width or height is odd.
            okButton.Location = new Point((okPanel.Width - okButton.Width) / 2,
                                          (okPanel.Height - okButton.Height) / 2);
        }
        private void CenterProceedCancelButtons()
        {
            // Splits the free width into three equal gaps: left of Cancel, between the buttons,
            // and right of Proceed. Example: a 300-pixel panel with two 75-pixel buttons gives a
            // gap of 50, so Cancel sits at x=50 and Proceed at x=175.
            int gap = (proceedCancelPanel.Width - cancelButton.Width - proceedButton.Width) / 3;
            int buttonsLocY = (proceedCancelPanel.Height - proceedButton.Height) / 2;
            cancelButton.Location = new Point(gap, buttonsLocY);
            proceedButton.Location = new Point(2 * gap + cancelButton.Width, buttonsLocY);
        }
    }
}
