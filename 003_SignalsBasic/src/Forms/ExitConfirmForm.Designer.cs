namespace Signals_Basic.Forms
{
    partial class ExitConfirmForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExitConfirmForm));
            this.quitButton = new System.Windows.Forms.Button();
            this.quitWithSaveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.quitQuestionLabel = new System.Windows.Forms.Label();
            this.quitPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.cannotSaveLabel = new System.Windows.Forms.Label();
            this.quitPanel.SuspendLayout();
            this.cancelPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // quitButton
            // 
            this.quitButton.AccessibleDescription = null;
            this.quitButton.AccessibleName = null;
            resources.ApplyResources(this.quitButton, "quitButton");
            this.quitButton.BackgroundImage = null;
            this.quitButton.Name = "quitButton";
            this.quitButton.UseVisualStyleBackColor = true;
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // quitWithSaveButton
            // 
            this.quitWithSaveButton.AccessibleDescription = null;
            this.quitWithSaveButton.AccessibleName = null;
            resources.ApplyResources(this.quitWithSaveButton, "quitWithSaveButton");
            this.quitWithSaveButton.BackgroundImage = null;
            this.quitWithSaveButton.Name = "quitWithSaveButton";
            this.quitWithSaveButton.UseVisualStyleBackColor = true;
            this.quitWithSaveButton.Click += new System.EventHandler(this.quitWithSaveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // quitQuestionLabel
            // 
            this.quitQuestionLabel.AccessibleDescription = null;
            this.quitQuestionLabel.AccessibleName = null;
            resources.ApplyResources(this.quitQuestionLabel, "quitQuestionLabel");
            this.quitQuestionLabel.BackColor = System.Drawing.Color.Transparent;
            this.quitQuestionLabel.Name = "quitQuestionLabel";
            // 
            // quitPanel
            // 
            this.quitPanel.AccessibleDescription = null;
            this.quitPanel.AccessibleName = null;
            resources.ApplyResources(this.quitPanel, "quitPanel");
            this.quitPanel.BackColor = System.Drawing.Color.Transparent;
            this.quitPanel.BackgroundImage = null;
            this.quitPanel.Controls.Add(this.quitButton);
            this.quitPanel.Controls.Add(this.quitWithSaveButton);
            this.quitPanel.Font = null;
            this.quitPanel.Name = "quitPanel";
            // 
            // cancelPanel
            // 
            this.cancelPanel.AccessibleDescription = null;
            this.cancelPanel.AccessibleName = null;
            resources.ApplyResources(this.cancelPanel, "cancelPanel");
            this.cancelPanel.BackColor = System.Drawing.Color.Transparent;
            this.cancelPanel.BackgroundImage = null;
            this.cancelPanel.Controls.Add(this.cancelButton);
            this.cancelPanel.Font = null;
            this.cancelPanel.Name = "cancelPanel";
            // 
            // cannotSaveLabel
            // 
            this.cannotSaveLabel.AccessibleDescription = null;
            this.cannotSaveLabel.AccessibleName = null;
            resources.ApplyResources(this.cannotSaveLabel, "cannotSaveLabel");
            this.cannotSaveLabel.BackColor = System.Drawing.Color.Transparent;
            this.cannotSaveLabel.Name = "cannotSaveLabel";
            // 
            // ExitConfirmForm
            // 
            this.AcceptButton = this.quitButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = null;
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.cannotSaveLabel);
            this.Controls.Add(this.cancelPanel);
            this.Controls.Add(this.quitPanel);
            this.Controls.Add(this.quitQuestionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExitConfirmForm";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExitConfirmForm_Paint);
            this.quitPanel.ResumeLayout(false);
            this.cancelPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button quitButton;
        private System.Windows.Forms.Button quitWithSaveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label quitQuestionLabel;
        private System.Windows.Forms.FlowLayoutPanel quitPanel;
        private System.Windows.Forms.FlowLayoutPanel cancelPanel;
        private System.Windows.Forms.Label cannotSaveLabel;
    }
}
