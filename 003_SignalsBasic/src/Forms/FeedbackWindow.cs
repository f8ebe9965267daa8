/*
 * Shows a topmost dialog with no control box. It has an icon, a coloured title, a message and one
 * button that closes it. The constructor picks the icon and title colour from the feedback type.
 * It then paints a light-grey vertical gradient into a bitmap the size of the form and uses that
 * as the background.
 */
namespace Signals_Basic.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Signals_Basic.Properties;
	using MajorFeedback;

	public class FeedbackWindow : Form
	{
		private IContainer components = null;

		#region Private data

		private PictureBox pictureBox1;
		private Label message;
		private Button button;
		private Label title;
		private Color titleColor;

		#endregion

		#region Destructor

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Most text, sizes and positions come from the form's resources through ApplyResources.
		/// Layout is suspended until every control has been configured and added.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FeedbackWindow));
			this.message = new Label();
			this.button = new Button();
			this.title = new Label();
			this.pictureBox1 = new PictureBox();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			//
			// message
			//
			this.message.BackColor = Color.Transparent;
			resources.ApplyResources(this.message, "message");
			this.message.Name = "message";
			//
			// button
			//
			resources.ApplyResources(this.button, "button");
			this.button.Name = "button";
			this.button.UseVisualStyleBackColor = true;
			this.button.Click += new EventHandler(this.button_Click);
			//
			// title
			//
			resources.ApplyResources(this.title, "title");
			this.title.BackColor = Color.Transparent;
			this.title.ForeColor = Color.DarkRed;
			this.title.Name = "title";
			//
			// pictureBox1
			//
			this.pictureBox1.BackColor = Color.Transparent;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			//
			// this
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ControlBox = false;
			this.Controls.Add(this.title);
			this.Controls.Add(this.button);
			this.Controls.Add(this.message);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Name = "FeedbackWindow";
			this.TopMost = true;
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Closing here is the only way the dialog is dismissed, because ControlBox is false.
		/// </summary>
		private void button_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		#endregion

		#region public methods and constructors

		public FeedbackWindow(string title, string buttonText, string message, FeedbackType type)
		{
			InitializeComponent();

			this.SuspendLayout();

			// For any other type, no image is set and titleColor keeps its default value.
			switch (type)
			{
				case FeedbackType.Warning:
					this.pictureBox1.Image = Resources.warning;
					this.titleColor = Color.FromArgb(0xee, 0xc3, 0x26);
					break;
				case FeedbackType.Severe:
					this.pictureBox1.Image = Resources.severe;
					this.titleColor = Color.FromArgb(0xb0, 0, 0);
					break;
				case FeedbackType.Acceptable:
					this.pictureBox1.Image = Resources.acceptable;
					this.titleColor = Color.FromArgb(0x13, 0x93, 0);
					break;
				default:
					break;
			}

			// Set up the background image
			this.BackgroundImage = new Bitmap(this.Width, this.Height);
			// The bitmap is created after InitializeComponent has applied the resource size, so it
			// matches the final form size. The gradient runs from (0,0) down to the client height,
			// going from #EEEEEE to #DCDCDC.
			Graphics backBuffer = Graphics.FromImage(this.BackgroundImage);
			LinearGradientBrush back = new LinearGradientBrush(new Point(0, 0), new Point(0, this.ClientRectangle.Height),
				Color.FromArgb(0xee, 0xee, 0xee), Color.FromArgb(0xdc, 0xdc, 0xdc));
			backBuffer.FillRectangle(back, this.ClientRectangle);
			backBuffer.Dispose();

			// The title is coloured only after the switch, so the type's colour replaces the
			// DarkRed set in InitializeComponent.
			this.title.ForeColor = titleColor;
			this.title.Text = title;
			this.button.Text = buttonText;
			this.message.Text = message;

			this.ResumeLayout();
		}
		#endregion

	}
}
