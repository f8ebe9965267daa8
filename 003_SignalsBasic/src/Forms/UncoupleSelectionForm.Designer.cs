namespace Signals_Basic.Forms
{
partial class UncoupleSelectionForm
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UncoupleSelectionForm));
        this.leftScrollWindow = new System.Windows.Forms.ScrollableControl();
        this.leftConsistPictureBox = new System.Windows.Forms.PictureBox();
        this.leftArrow = new System.Windows.Forms.PictureBox();
        this.rightArrow = new System.Windows.Forms.PictureBox();
        this.rightScrollWindow = new System.Windows.Forms.ScrollableControl();
        this.rightConsistPictureBox = new System.Windows.Forms.PictureBox();
        this.doneButton = new System.Windows.Forms.Button();
        this.leftScrollWindow.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.leftConsistPictureBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.leftArrow)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.rightArrow)).BeginInit();
        this.rightScrollWindow.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.rightConsistPictureBox)).BeginInit();
        this.SuspendLayout();
        //
        // leftScrollWindow
        //
        this.leftScrollWindow.AccessibleDescription = null;
        this.leftScrollWindow.AccessibleName = null;
        resources.ApplyResources(this.leftScrollWindow, "leftScrollWindow");
        this.leftScrollWindow.BackColor = System.Drawing.Color.White;
        this.leftScrollWindow.BackgroundImage = null;
        this.leftScrollWindow.Controls.Add(this.leftConsistPictureBox);
        this.leftScrollWindow.Font = null;
        this.leftScrollWindow.Name = "leftScrollWindow";
        //
        // leftConsistPictureBox
        //
        this.leftConsistPictureBox.AccessibleDescription = null;
        this.leftConsistPictureBox.AccessibleName = null;
        resources.ApplyResources(this.leftConsistPictureBox, "leftConsistPictureBox");
        this.leftConsistPictureBox.BackColor = System.Drawing.Color.White;
        this.leftConsistPictureBox.BackgroundImage = null;
        this.leftConsistPictureBox.Font = null;
        this.leftConsistPictureBox.ImageLocation = null;
        this.leftConsistPictureBox.Name = "leftConsistPictureBox";
        this.leftConsistPictureBox.TabStop = false;
        this.leftConsistPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConsistPictureBox_MouseMove);
        this.leftConsistPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConsistPictureBox_MouseDown);
        //
        // leftArrow
        //
        this.leftArrow.AccessibleDescription = null;
        this.leftArrow.AccessibleName = null;
        resources.ApplyResources(this.leftArrow, "leftArrow");
        this.leftArrow.BackgroundImage = null;
        this.leftArrow.Font = null;
        this.leftArrow.Image = global::Signals_Basic.Properties.Resources.left_arrow_large;
        this.leftArrow.ImageLocation = null;
        this.leftArrow.Name = "leftArrow";
        this.leftArrow.TabStop = false;
        //
        // rightArrow
        //
        this.rightArrow.AccessibleDescription = null;
        this.rightArrow.AccessibleName = null;
        resources.ApplyResources(this.rightArrow, "rightArrow");
        this.rightArrow.BackgroundImage = null;
        this.rightArrow.Font = null;
        this.rightArrow.Image = global::Signals_Basic.Properties.Resources.right_arrow_large;
        this.rightArrow.ImageLocation = null;
        this.rightArrow.Name = "rightArrow";
        this.rightArrow.TabStop = false;
        //
        // rightScrollWindow
        //
        this.rightScrollWindow.AccessibleDescription = null;
        this.rightScrollWindow.AccessibleName = null;
        resources.ApplyResources(this.rightScrollWindow, "rightScrollWindow");
        this.rightScrollWindow.BackColor = System.Drawing.Color.White;
        this.rightScrollWindow.BackgroundImage = null;
        this.rightScrollWindow.Controls.Add(this.rightConsistPictureBox);
        this.rightScrollWindow.Font = null;
        this.rightScrollWindow.Name = "rightScrollWindow";
        //
        // rightConsistPictureBox
        //
        this.rightConsistPictureBox.AccessibleDescription = null;
        this.rightConsistPictureBox.AccessibleName = null;
        resources.ApplyResources(this.rightConsistPictureBox, "rightConsistPictureBox");
        this.rightConsistPictureBox.BackColor = System.Drawing.Color.White;
        this.rightConsistPictureBox.BackgroundImage = null;
        this.rightConsistPictureBox.Font = null;
        this.rightConsistPictureBox.ImageLocation = null;
        this.rightConsistPictureBox.Name = "rightConsistPictureBox";
        this.rightConsistPictureBox.TabStop = false;
        this.rightConsistPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConsistPictureBox_MouseMove);
        this.rightConsistPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConsistPictureBox_MouseDown);
        //
        // doneButton
        //
        this.doneButton.AccessibleDescription = null;
        this.doneButton.AccessibleName = null;
        resources.ApplyResources(this.doneButton, "doneButton");
        this.doneButton.BackColor = System.Drawing.SystemColors.Control;
        this.doneButton.BackgroundImage = null;
        this.doneButton.Font = null;
        this.doneButton.Name = "doneButton";
        this.doneButton.UseVisualStyleBackColor = false;
        this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
        //
        // UncoupleSelectionForm
        //
        this.AccessibleDescription = null;
        this.AccessibleName = null;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.BackgroundImage = null;
        this.Controls.Add(this.rightScrollWindow);
        this.Controls.Add(this.leftScrollWindow);
        this.Controls.Add(this.doneButton);
        this.Controls.Add(this.rightArrow);
        this.Controls.Add(this.leftArrow);
        this.Font = null;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Icon = null;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "UncoupleSelectionForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.leftScrollWindow.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.leftConsistPictureBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.leftArrow)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.rightArrow)).EndInit();
        this.rightScrollWindow.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.rightConsistPictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.ScrollableControl leftScrollWindow;
    private System.Windows.Forms.PictureBox leftConsistPictureBox;
    private System.Windows.Forms.PictureBox leftArrow;
    private System.Windows.Forms.PictureBox rightArrow;
    private System.Windows.Forms.ScrollableControl rightScrollWindow;
    private System.Windows.Forms.PictureBox rightConsistPictureBox;
    private System.Windows.Forms.Button doneButton;
}
}
