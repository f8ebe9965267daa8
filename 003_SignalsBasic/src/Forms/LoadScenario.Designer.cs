namespace Signals_Basic.Forms
{
    partial class LoadScenario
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadScenario));
            this.scenarioBox = new System.Windows.Forms.ListBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.startButton = new System.Windows.Forms.Button();
            this.additionalResourcesButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.instructionsBox = new System.Windows.Forms.TextBox();
            this.startTimeText = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.purposeText = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cannotLoadImage = new System.Windows.Forms.PictureBox();
            this.cannotLoadText = new System.Windows.Forms.Label();
            this.cannotLoadPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.cannotLoadImage)).BeginInit();
            this.cannotLoadPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // scenarioBox
            // 
            this.scenarioBox.AccessibleDescription = null;
            this.scenarioBox.AccessibleName = null;
            resources.ApplyResources(this.scenarioBox, "scenarioBox");
            this.scenarioBox.BackgroundImage = null;
            this.scenarioBox.FormattingEnabled = true;
            this.scenarioBox.Name = "scenarioBox";
            this.scenarioBox.SelectedIndexChanged += new System.EventHandler(this.scenarioBox_SelectedIndexChanged);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.Font = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Name = "label4";
            // 
            // startButton
            // 
            this.startButton.AccessibleDescription = null;
            this.startButton.AccessibleName = null;
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.BackgroundImage = null;
            this.startButton.Font = null;
            this.startButton.Name = "startButton";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.button2_Click);
            // 
            // additionalResourcesButton
            // 
            this.additionalResourcesButton.AccessibleDescription = null;
            this.additionalResourcesButton.AccessibleName = null;
            resources.ApplyResources(this.additionalResourcesButton, "additionalResourcesButton");
            this.additionalResourcesButton.BackgroundImage = null;
            this.additionalResourcesButton.Font = null;
            this.additionalResourcesButton.Name = "additionalResourcesButton";
            this.additionalResourcesButton.UseVisualStyleBackColor = true;
            this.additionalResourcesButton.Click += new System.EventHandler(this.additionalResourcesButton_Click);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // instructionsBox
            // 
            this.instructionsBox.AccessibleDescription = null;
            this.instructionsBox.AccessibleName = null;
            resources.ApplyResources(this.instructionsBox, "instructionsBox");
            this.instructionsBox.BackgroundImage = null;
            this.instructionsBox.Name = "instructionsBox";
            // 
            // startTimeText
            // 
            this.startTimeText.AccessibleDescription = null;
            this.startTimeText.AccessibleName = null;
            resources.ApplyResources(this.startTimeText, "startTimeText");
            this.startTimeText.BackColor = System.Drawing.Color.Transparent;
            this.startTimeText.Font = null;
            this.startTimeText.Name = "startTimeText";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // purposeText
            // 
            this.purposeText.AccessibleDescription = null;
            this.purposeText.AccessibleName = null;
            resources.ApplyResources(this.purposeText, "purposeText");
            this.purposeText.BackColor = System.Drawing.Color.Transparent;
            this.purposeText.Font = null;
            this.purposeText.Name = "purposeText";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // cannotLoadImage
            // 
            this.cannotLoadImage.AccessibleDescription = null;
            this.cannotLoadImage.AccessibleName = null;
            resources.ApplyResources(this.cannotLoadImage, "cannotLoadImage");
            this.cannotLoadImage.BackColor = System.Drawing.Color.Transparent;
            this.cannotLoadImage.BackgroundImage = null;
            this.cannotLoadImage.Font = null;
            this.cannotLoadImage.Image = global::Signals_Basic.Properties.Resources.severe_sm;
            this.cannotLoadImage.ImageLocation = null;
            this.cannotLoadImage.Name = "cannotLoadImage";
            this.cannotLoadImage.TabStop = false;
            // 
            // cannotLoadText
            // 
            this.cannotLoadText.AccessibleDescription = null;
            this.cannotLoadText.AccessibleName = null;
            resources.ApplyResources(this.cannotLoadText, "cannotLoadText");
            this.cannotLoadText.BackColor = System.Drawing.Color.Transparent;
            this.cannotLoadText.Name = "cannotLoadText";
            // 
            // cannotLoadPanel
            // 
            this.cannotLoadPanel.AccessibleDescription = null;
            this.cannotLoadPanel.AccessibleName = null;
            resources.ApplyResources(this.cannotLoadPanel, "cannotLoadPanel");
            this.cannotLoadPanel.BackColor = System.Drawing.SystemColors.Window;
            this.cannotLoadPanel.BackgroundImage = null;
            this.cannotLoadPanel.Controls.Add(this.cannotLoadText);
            this.cannotLoadPanel.Controls.Add(this.cannotLoadImage);
            this.cannotLoadPanel.Font = null;
            this.cannotLoadPanel.Name = "cannotLoadPanel";
            this.cannotLoadPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // LoadScenario
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.cannotLoadPanel);
            this.Controls.Add(this.additionalResourcesButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.instructionsBox);
            this.Controls.Add(this.startTimeText);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.purposeText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.scenarioBox);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadScenario";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.LoadScenario_Paint);
            this.Activated += new System.EventHandler(this.LoadScenario_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.cannotLoadImage)).EndInit();
            this.cannotLoadPanel.ResumeLayout(false);
            this.cannotLoadPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListBox scenarioBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Button additionalResourcesButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox instructionsBox;
        private System.Windows.Forms.Label startTimeText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label purposeText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox cannotLoadImage;
        private System.Windows.Forms.Label cannotLoadText;
        private System.Windows.Forms.Panel cannotLoadPanel;
    }
}
