namespace Signals_Basic.Forms {
	partial class GenericTextWindow {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		internal System.Windows.Forms.TextBox mainText;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.mainText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.mainText.BackColor = System.Drawing.Color.White;
			this.mainText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mainText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.mainText.HideSelection = false;
			this.mainText.Location = new System.Drawing.Point(0, 0);
			this.mainText.MaxLength = 2000000000;
			this.mainText.Multiline = true;
			this.mainText.Name = "mainText";
			this.mainText.ReadOnly = true;
			this.mainText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.mainText.Size = new System.Drawing.Size(449, 327);
			this.mainText.TabIndex = 0;
			this.mainText.WordWrap = false;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(449, 327);
			this.Controls.Add(this.mainText);
			this.DoubleBuffered = true;
			this.Name = "GenericTextWindow";
			this.ShowIcon = false;
			this.Text = "GenericTextWindow";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
