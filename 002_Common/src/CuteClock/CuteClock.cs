/*
 * A clock-face user control that draws only a rotating seconds hand over a background image, with
 * an optional centred caption. Setting Time compares its hour, minute and second with the previous
 * value and, on any change, redraws through Update and DrawSeconds. DrawSeconds renders each
 * second's face once, blending the rotated hand onto a copy of the background with StraightCopy,
 * and caches the result by second. It then puts the cached bitmap into the picture box. Changing
 * Text forces a redraw so the caption shows or hides.
 */
namespace CuteClock
{
	using Common.CuteClock;
	
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public class CuteClock : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Face shown before the first hand is drawn.
		/// </summary>
		Image baseImage;
		/// <summary>
		/// Full-image rectangle at the origin, sized to the background, used as both source and
		/// destination area when drawing and blending.
		/// </summary>
		Rectangle std;
		/// <summary>
		/// Finished faces keyed by second 0..59, created on first use and kept until Dispose.
		/// </summary>
		Dictionary<int, Bitmap> handImages;

		string text;
		public override string Text
		{
			get { return text; }
			set
			{
				// Only a real change redraws, so setting the same caption again costs nothing.
				if (text != value)
				{
					text = value;
					ForceUpdate();
				}
			}
		}

		public CuteClock()
		{
		}

		public void Dispose()
		{
			// Releases the cached faces and the picture box, and swallows any exception.
			try
			{
				foreach (Bitmap b in handImages.Values)
					b.Dispose();
				main.Image.Dispose();

				main.Dispose();
			}
			catch (Exception) { }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		public CuteClock(Control parent, DateTime startTime, Color background)
		{
			// Sizes the picture box and this control to the background, so the rotation centre in
			// DrawSeconds, (Width/2, Height/2), is the middle of the face.
			InitializeComponent();

			BackColor = background;
			Parent = parent;

			handImages = new Dictionary<int, Bitmap>();

			main.Width = ClockImages.clock_bg_.Width;
			main.Height = ClockImages.clock_bg_.Height;

			Width = main.Width;
			Height = main.Height;


			std = new Rectangle(0, 0, ClockImages.clock_bg_.Width, ClockImages.clock_bg_.Height);

			baseImage = new Bitmap(ClockImages.clock_bg_);
			main.Image = baseImage;

			// Time is set last because its setter draws and needs handImages and std. The field
			// starts with hour, minute and second at zero, so a start time of exactly 00:00:00
			// draws nothing until the second changes.
			LastUpdate = DateTime.Now;
			Time = startTime;
		}

		DateTime lastUpdate = DateTime.MinValue;
		public DateTime LastUpdate
		{
			get { return lastUpdate; }
			set { lastUpdate = value; }
		}

		DateTime time;
		public DateTime Time
		{
			get { return time; }
			set
			{
				DateTime newTime = value;
				DateTime origTime = time;

				bool hours = false;
				bool minutes = false;
				bool seconds = false;

				if (origTime.Second != newTime.Second)
					seconds = true;
				if (origTime.Minute != newTime.Minute)
					minutes = true;
				if (origTime.Hour != newTime.Hour)
					hours = true;

				time = value;

				try
				{
                    // The third argument parses as (seconds || minutes) ? true : hours. When the
                    // first two are false, hours must be true, so every change reaches
                    // DrawSeconds.
                    if (hours || minutes || seconds)
                        Update(hours, minutes ? true : hours, seconds || minutes ? true : hours);
				}
				catch (Exception) { }
			}
		}

		#region Update routines
		/// <summary>
		/// Only the seconds flag draws; hours and minutes do nothing on their own.
		/// </summary>
		public void Update(bool hours, bool minutes, bool seconds)
		{
			try
			{
				if(seconds) {
					DrawSeconds();
					main.Invalidate();
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Redraws even when the time is unchanged, which the Text setter relies on to update the
		/// caption.
		/// </summary>
		public void ForceUpdate()
		{
			try
			{
					DrawSeconds();
					main.Invalidate();
			}
			catch (Exception) { }
		}

		void DrawSeconds()
		{
			try {
					// tmsp.Seconds equals time.Second, 0..59, so the cache holds at most 60 faces.
					TimeSpan tmsp = new TimeSpan(time.Hour, time.Minute, time.Second);
					if (!handImages.ContainsKey(tmsp.Seconds))
					{
						Bitmap secondImage = new Bitmap(ClockImages.clock_bg_);
							// The hand is first drawn alone on a transparent canvas the size of
							// the control, then alpha-blended onto the background copy.
							Bitmap image = new Bitmap(Width, Height);
							using (Graphics g = Graphics.FromImage(image))
							{
								// 6 degrees per second, clockwise. For example, second 15 gives
								// 90.015 degrees, about a quarter turn.
								float rotation = (float)(tmsp.Seconds * 6.001f);
								// Translate, rotate and translate back make the rotation pivot on
								// the image centre instead of the top-left corner.
								g.TranslateTransform(Width / 2f, Height / 2f);
								g.RotateTransform(rotation);
								g.TranslateTransform(-Width / 2f, -Height / 2f);

								g.DrawImage(ClockImages.clock_seconds_, std);
							}

							StraightCopy(image, std, secondImage, std);
							handImages.Add(tmsp.Seconds, secondImage);
					}

					// The cached bitmap is swapped in rather than redrawn, and the caller's
					// Invalidate repaints it.
					main.Image = handImages[tmsp.Seconds];

					if (!String.IsNullOrEmpty(Text))
					{
						this.pauseLabel.Text = Text;
						// Centres the label over the picture box using the label's current Width
						// and Height.
						this.pauseLabel.Left = (main.Width - pauseLabel.Width) / 2 + main.Left;
						this.pauseLabel.Top = (main.Height - pauseLabel.Height) / 2 + main.Top;

						pauseLabel.Visible = true;
					}
					else
					{
						pauseLabel.Visible = false;
					}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Blends src onto dest in place. Each colour byte becomes s * a + d * da * (1 - a), where
		/// a is the source alpha and da the dest alpha, both scaled to 0..1. The loops use srcRect
		/// Width and Height as end coordinates, which fits the origin rectangles used here, and
		/// assume 4 bytes per pixel with alpha in byte 3.
		/// </summary>
		public static unsafe void StraightCopy(Bitmap src, Rectangle srcRect, Bitmap dest, Rectangle destRect)
		{
			BitmapData destData = dest.LockBits(
					new Rectangle(new Point(0, 0), dest.Size),
					ImageLockMode.ReadWrite, dest.PixelFormat);
			BitmapData srcData = src.LockBits(
					new Rectangle(new Point(0, 0), src.Size),
					ImageLockMode.ReadWrite, src.PixelFormat);

			int xpos, ypos, srcpos, destpos;

			byte* s, d;

			ypos = destRect.Y;

			for (int y = srcRect.Y; y < srcRect.Height; y++)
			{
				s = (byte*)((IntPtr)(void*)srcData.Scan0 + (y * srcData.Stride));
				d = (byte*)((IntPtr)(void*)destData.Scan0 + (ypos * destData.Stride));

				xpos = destRect.X;

				destpos = xpos * 4;
				srcpos = srcRect.X * 4;

				for (int x = srcRect.X; x < srcRect.Width; x++)
				{
					double srcAlph = s[srcpos + 3] / 255d;
					// A fully transparent source pixel leaves dest unchanged and skips all four
					// bytes.
					if (srcAlph != 0)
					{
						// Example: source alpha 128 gives a ≈ 0.502, and with dest alpha 255 the
						// dest weight is ≈ 0.498, so source 200 over dest 100 gives 100.4 + 49.8 ≈
						// 150. The dest alpha byte is never written.
						double destAlph = (d[destpos + 3] / 255d) * (1d - srcAlph);
						d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
						d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
						d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
						destpos++; srcpos++;
					}
					else
					{
						srcpos += 4; destpos += 4;
					}
				}

				ypos++;
			}

			src.UnlockBits(srcData);
			dest.UnlockBits(destData);
		}

		/// <summary>
		/// Same blend as StraightCopy without the zero-alpha skip, so a transparent source pixel
		/// still rescales dest by its own alpha; a dest alpha of 128 roughly halves that pixel's
		/// colour bytes.
		/// </summary>
		public static unsafe void StraightCopyThreaded(Bitmap src, Rectangle srcRect, Bitmap dest, Rectangle destRect)
		{
			BitmapData destData = dest.LockBits(
					new Rectangle(new Point(0, 0), dest.Size),
					ImageLockMode.ReadWrite, dest.PixelFormat);
			BitmapData srcData = src.LockBits(
					new Rectangle(new Point(0, 0), src.Size),
					ImageLockMode.ReadWrite, src.PixelFormat);

			int xpos, ypos, srcpos, destpos;

			byte* s, d;

			ypos = destRect.Y;

			for (int y = srcRect.Y; y < srcRect.Height; y++)
			{
				s = (byte*)((IntPtr)(void*)srcData.Scan0 + (y * srcData.Stride));
				d = (byte*)((IntPtr)(void*)destData.Scan0 + (ypos * destData.Stride));

				xpos = destRect.X;

				destpos = xpos * 4;
				srcpos = srcRect.X * 4;

				for (int x = srcRect.X; x < srcRect.Width; x++)
				{
					byte na = s[srcpos + 3];
					double srcAlph = s[srcpos + 3] / 255d;
					double destAlph = (d[destpos + 3] / 255d) * (1d - srcAlph);
					d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
					d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
					d[destpos] = (byte)((s[srcpos++] * srcAlph) + (d[destpos++] * destAlph));
					destpos++; srcpos++;
				}

				ypos++;
			}

			src.UnlockBits(srcData);
			dest.UnlockBits(destData);
		}

		/// <summary>
		/// Writes bytes 0, 0, 0, 255 to every pixel, which in 32-bit BGRA order is opaque black,
		/// and assumes 4 bytes per pixel.
		/// </summary>
		public static unsafe void ClearTransparent(Bitmap src)
		{
			BitmapData srcData = src.LockBits(
					new Rectangle(new Point(0, 0), src.Size),
					ImageLockMode.ReadWrite, src.PixelFormat);

			byte* s;
			int srcpos;

			for (int y = 0; y < src.Height; y++)
			{
				s = (byte*)((IntPtr)(void*)srcData.Scan0 + (y * srcData.Stride));

				srcpos = 0;

				for (int x = 0; x < src.Width; x++)
				{
					s[srcpos++] = 0;
					s[srcpos++] = 0;
					s[srcpos++] = 0;
					s[srcpos++] = 255;
				}
			}

			src.UnlockBits(srcData);
		}
		#endregion

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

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
			this.main = new System.Windows.Forms.PictureBox();
			this.pauseLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.main)).BeginInit();
			this.SuspendLayout();
			// 
			// main
			// 
			this.main.Location = new System.Drawing.Point(0, 0);
			this.main.Name = "main";
			this.main.Size = new System.Drawing.Size(216, 204);
			this.main.TabIndex = 0;
			this.main.TabStop = false;
			// 
			// pauseLabel
			// 
			this.pauseLabel.AutoSize = true;
			this.pauseLabel.BackColor = System.Drawing.Color.White;
			this.pauseLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pauseLabel.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.pauseLabel.ForeColor = System.Drawing.Color.Maroon;
			this.pauseLabel.Location = new System.Drawing.Point(58, 82);
			this.pauseLabel.Name = "pauseLabel";
			this.pauseLabel.Padding = new System.Windows.Forms.Padding(3);
			this.pauseLabel.Size = new System.Drawing.Size(97, 31);
			this.pauseLabel.TabIndex = 1;
			this.pauseLabel.Text = "{paused}";
			this.pauseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// CuteClock
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pauseLabel);
			this.Controls.Add(this.main);
			this.Name = "CuteClock";
			this.Size = new System.Drawing.Size(256, 256);
			((System.ComponentModel.ISupportInitialize)(this.main)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.PictureBox main;
		private System.Windows.Forms.Label pauseLabel;
		#endregion
    }
}
