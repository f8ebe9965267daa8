/*
 * Shows an enlarged or reduced view of part of the simulation panel's canvas, centered on the
 * simulation's MagnifyCenter, and lets the user zoom with toolbar buttons or the mouse wheel and
 * pan by dragging. A workspace-space rectangle, window, is recomputed from the canvas size and
 * magnification whenever the center, zoom or form size changes. Copy then scales that region into
 * the form's own bitmap and, below 1x, overlays colored ellipses for occupied tracks, lit announce
 * buttons and active signals, followed by a magnification label. The form listens to the
 * simulation's center-changed and draw events and redraws only when a drawn region overlaps its
 * window. Presses on hit points are mapped back to workspace coordinates and forwarded to the
 * simulation, while presses elsewhere start a drag whose accumulated center is committed when the
 * drag ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Common.Helpers;
using SimpleSignals;
using SimpleSignals.Simulation;
using SimpleSignals.UI.Buttons;

namespace Signals_Basic.Forms
{
    public partial class MagnifierForm : Form
    {
        /// <summary>
        /// Cursors built from resource images in the constructor: hand is shown over areas that are
        /// not hit points, and grab is shown while dragging.
        /// </summary>
        private Cursor hand;
        private Cursor grab;

        /// <summary>
        /// A point at (int.MinValue, int.MinValue) means "no value" for both fields: no previous
        /// drag sample for PrevMouseLocation, and no pending center for tempMagnifyCenter.
        /// </summary>
        private Point PrevMouseLocation = new Point(int.MinValue, int.MinValue);
        private Point tempMagnifyCenter = new Point(int.MinValue, int.MinValue);
        /// <summary>
        /// Pixel sizes of three resource bitmaps, keyed "track", "signal" and "announce".
        /// GatherBitmapSizes fills it and every visible Copy reads it, so it must be filled before
        /// the first redraw.
        /// </summary>
        private Dictionary<string, Size> bitmapSizes;
        private bool dragging;
        private Font magnificationFont = new Font(FontFamily.GenericSansSerif, 14, GraphicsUnit.Pixel);
        private bool mouseDown;
        /// <summary>
        /// Scale from workspace pixels to magnifier pixels, so 0.5 means one canvas pixel covers
        /// two workspace pixels. Through ZoomIn and ZoomOut it takes the values 0.25, 0.375, 0.5,
        /// 0.75, 1, 1.5, 2, 2.5, 3 and then whole numbers up to 8.
        /// </summary>
        private double magnification = 0.5;
        private Sim simulation;
        /// <summary>
        /// The workspace rectangle currently shown. Its size is the canvas size divided by
        /// magnification, and it is centered on the magnify center.
        /// </summary>
        private Rectangle window;
        /// <summary>
        /// While true, Copy draws nothing. The constructor sets it around the assignment of the
        /// restored Size.
        /// </summary>
        public bool bypassCopy;

        /// <summary>
        /// Acts only when the value changes, so the repeated assignments from MouseMove do nothing
        /// extra. Ending a drag writes the pending center to the simulation, redraws and clears the
        /// sentinel. Starting a drag switches the cursor to grab.
        /// </summary>
        private bool Dragging
        {
            get { return dragging; }
            set
            {
                if (dragging != value)
                {
                    dragging = value;
                    if (dragging == false)
                    {
                        // A press and release without two move samples leaves the sentinel in
                        // place, so the simulation's center is not touched.
                        if (tempMagnifyCenter != new Point(int.MinValue, int.MinValue))
                        {
                            simulation.MagnifyCenter = tempMagnifyCenter;
                            Copy();
                        }
                        tempMagnifyCenter = new Point(int.MinValue, int.MinValue);
                    }
                    else
                    {
                        canvas.Cursor = grab;
                    }
                }
            }
        }
        private bool MouseDown
        {
            get { return mouseDown; }
            set { mouseDown = value; }
        }

        /// <summary>
        /// Setting this recomputes window around the current center and redraws at once, so each
        /// zoom step already refreshes the view.
        /// </summary>
        public double Magnification
        {
            get { return magnification; }
            set
            {
                magnification = value;
                CalculateWindow(simulation.MagnifyCenter);
                Copy();
            }
        }

        /// <summary>
        /// Order matters here: simulation must be assigned before GatherBitmapSizes and
        /// CalculateWindow, because both read it. The canvas bitmap is created only after
        /// InitializeComponent and any restored size have set the canvas dimensions.
        /// </summary>
        public MagnifierForm(Sim simulation)
        {
            InitializeComponent();
            // Saved location and size are applied only when RememberWorkspace is on, and each one
            // only if it passes Is.Valid.
            if (global::Signals_Basic.Properties.Settings.Default.RememberWorkspace)
            {
                if (Is.Valid(global::Signals_Basic.Properties.Settings.Default.MagnifierLocation))
                    Location = global::Signals_Basic.Properties.Settings.Default.MagnifierLocation;
                if (Is.Valid(global::Signals_Basic.Properties.Settings.Default.MagnifierSize))
                {
                    bypassCopy = true;
                    Size = global::Signals_Basic.Properties.Settings.Default.MagnifierSize;
                    bypassCopy = false;
                }
            }
            MouseWheel += MagnifierForm_MouseWheel;
            
            this.simulation = simulation;
            GatherBitmapSizes();
            simulation.OnMagnifyCenterChanged += simulation_OnMagnifyCenterChanged;
            simulation.OnDrawOccurred += simulation_OnDrawOccurred;
            // Copy draws into canvas.Image, so the bitmap must exist before the first redraw. Its
            // size matches the canvas, which gives the scaled window a full-canvas target.
            canvas.Image = new Bitmap(canvas.Width, canvas.Height);
            CalculateWindow(simulation.MagnifyCenter);

            hand = CustomCursors.CreateCursor(Properties.Resources.hand, 0, 0);
            grab = CustomCursors.CreateCursor(Properties.Resources.grab, 0, 0);
            canvas.Cursor = Cursors.Default;

        }

        /// <summary>
        /// Exceptions from unsubscribing are swallowed, so the reference is cleared in every case.
        /// MagnifierForm_SizeChanged skips its work once simulation is null.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                this.simulation.OnMagnifyCenterChanged -=
                    simulation_OnMagnifyCenterChanged;
                this.simulation.OnDrawOccurred -=
                    simulation_OnDrawOccurred;
            }
            catch { }
            this.simulation = null;
        }

        /// <summary>
        /// Any positive wheel delta zooms in one step, and a zero or negative delta zooms out one
        /// step.
        /// </summary>
        private void MagnifierForm_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                ZoomIn();
            }
            else
                ZoomOut();
        }

        /// <summary>
        /// Redraws only when the redrawn panel region overlaps the visible window, so a change far
        /// outside the view costs nothing.
        /// </summary>
        private void simulation_OnDrawOccurred(Rectangle rectangle)
        {
            if (window.IntersectsWith(rectangle))
            {
                Copy();
            }
        }

        private void simulation_OnMagnifyCenterChanged(Point location)
        {
            CalculateWindow(location);
            Copy();
        }

        /// <summary>
        /// Example: a 400x300 canvas at magnification 0.5 gives an 800x600 window. Centered on
        /// (1000,500), its left edge is 600 and its top edge is 200.
        /// </summary>
        private void CalculateWindow(Point location)
        {
            int width = (int)Math.Round((double)(canvas.Width / Magnification));
            int height = (int)Math.Round((double)(canvas.Height / Magnification));
            int left = location.X - width / 2;
            int top = location.Y - height / 2;
            window = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Maps workspace coordinates to canvas coordinates by subtracting the window origin and
        /// scaling, truncating toward zero. With the window above, workspace (700,300) maps to
        /// canvas (50,50).
        /// </summary>
        private Point CalculatePoint(Point location)
        {
            return new Point((int)((location.X - window.X) * Magnification), (int)((location.Y - window.Y) * Magnification));
        }

        /// <summary>
        /// A compute all the points, convert from canvas space to -> workspace space. 
        /// Allow user to move cell on magnify canvas.
        /// </summary>
        /// <param name="location">MouseEventArgs.Location.</param>
        /// <returns>Converted Point</returns>
        private Point CalculateReversePoint(Point location)
        {
            // Inverse of CalculatePoint apart from rounding. With the window at (600,200) and
            // magnification 0.5, canvas (50,50) maps back to workspace (700,300).
            return new Point((int)(Math.Round(location.X / Magnification) + window.X), 
                (int)(Math.Round(location.Y / Magnification) + window.Y));
        }

        /// <summary>
        /// Size and location are saved only when RememberWorkspace is on. A close by the user is
        /// cancelled and the form hidden, so this instance and its subscriptions stay alive; other
        /// close reasons let the form close.
        /// </summary>
        private void MagnifierForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Properties.Settings.Default.RememberWorkspace)
            {
                Properties.Settings.Default.MagnifierSize = Size;
                Properties.Settings.Default.MagnifierLocation = Location;
            }
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Copy draws only while the form is visible, so nothing is painted before this event; it
        /// renders the first frame.
        /// </summary>
        private void MagnifierForm_Shown(object sender, EventArgs e)
        {
            Copy();
        }

        /// <summary>
        /// Public entry point that recomputes the window from the current center and redraws.
        /// </summary>
        public void ForceUpdate()
        {
            CalculateWindow(simulation.MagnifyCenter);
            Copy();
        }

        /// <summary>
        /// Does nothing while bypassCopy is set or the form is hidden. Otherwise it repaints the
        /// whole bitmap: the panel image first, then the overlays, then the label.
        /// </summary>
        private void Copy()
        {
            if (!bypassCopy && Visible)
            {
                // The bitmap is cleared to transparent, so the PictureBox back color shows
                // wherever the source image does not cover the window.
                Graphics g = Graphics.FromImage(canvas.Image);
                g.Clear(Color.Transparent);
                // Nearest-neighbor interpolation at 1x and above keeps enlarged pixels sharp, and
                // bicubic smooths the image when it is shrunk.
                if (magnification >= 1.0)
                {
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                }
                else
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                }

                // Scales the window region of the panel's image to fill the whole canvas.
                g.DrawImage(simulation.panel.canvas.Image, new Rectangle(0, 0, canvas.Width, canvas.Height), window, GraphicsUnit.Pixel);

                Size size = bitmapSizes["track"];
                // The occupancy ellipse is twice the track bitmap size times magnification. For
                // example, a 10x4 bitmap at 0.5 gives a 10x4 ellipse.
                SizeF trackSize = new SizeF((float)(size.Width * magnification * 2.0), (float)(bitmapSizes["track"].Height * magnification * 2.0));
                bool useDraw = true;
                if ((magnification < 1.0) || useDraw)
                {
                    foreach (Track track in simulation.tracks)
                    {
                        // Yellow ellipses are drawn only below 1x and only for occupied tracks
                        // whose X and Y are both strictly positive. Each mirror of such a track
                        // gets its own ellipse at the mirror's location.
                        if (track.Occupied && (track.Location.X > 0 && track.Location.Y > 0) && (magnification < 1.0))
                        {
                            Point tl = CalculateTrackTopLeft(CalculatePoint(track.Location));
                            DrawOccLight(tl, trackSize, g);

                            foreach (Track.Mirror mirror in track.Mirrors)
                            {
                                Point mtl = CalculateTrackTopLeft(CalculatePoint(mirror.location));
                                DrawOccLight(mtl, trackSize, g);
                            }
                        }
                        if (track.HasCatenary && !track.CatenaryPowered && (track.Location.X > 0 && track.Location.Y > 0) && useDraw)
                        {
                            Point btl = CalculateTrackTopLeft(CalculatePoint(track.Location));
                            DrawBlueOccLight(btl, trackSize, g);
                        }
                    }
                }

                Size size2 = bitmapSizes["announce"];
                // Announce and signal ellipses use the bitmap size times magnification, without
                // the doubling used for tracks.
                SizeF announceSize = new SizeF((float)(size2.Width * magnification), (float)(bitmapSizes["announce"].Height * magnification));
                if (magnification < 1.0)
                {
                    foreach (AnnounceButton announceButton in simulation.announcebuttons)
                    {
                        // Only buttons in the Announce or Lit state get an orange ellipse.
                        if (announceButton.State == AnnounceButton.AnnounceButtonState.Announce || (announceButton.State == AnnounceButton.AnnounceButtonState.Lit))
                        {
                            DrawAnnounceLight(CalculateAnnounceTopLeft(CalculatePoint(announceButton.Location)), announceSize, g);
                        }
                    }
                }

                Size size3 = bitmapSizes["signal"];
                SizeF signalSize = new SizeF((float)(size3.Width * magnification), (float)(bitmapSizes["signal"].Height * magnification));
                if (magnification < 1.0)
                {
                    foreach (Signal signal in simulation.signals)
                    {
                        // Normal and TurnedDown draw nothing, and so does any aspect not tested
                        // below. Unlike tracks, signals at coordinate 0 are still drawn.
                        if ((signal.SignalAspect != Signal.VisualAspect.Normal) && (signal.SignalAspect != Signal.VisualAspect.TurnedDown))
                        {
                            if (signal.Location.X >= 0 && signal.Location.Y >= 0)
                            {
                                if (((signal.SignalAspect == Signal.VisualAspect.Activated)
                                    || (signal.SignalAspect == Signal.VisualAspect.TurnedUpActivated))
                                    || (signal.SignalAspect == Signal.VisualAspect.TurnedDownActivated))
                                {
                                    // All three Activated variants are drawn red.
                                    DrawSignalLight(CalculateSignalTopLeft(CalculatePoint(signal.Location)), signalSize, g, Color.Red);
                                }
                                if ((signal.SignalAspect == Signal.VisualAspect.Proceed) || (signal.SignalAspect == Signal.VisualAspect.TurnedDownProceed))
                                {
                                    DrawSignalLight(CalculateSignalTopLeft(CalculatePoint(signal.Location)), signalSize, g, Color.FromArgb(0x10, 0xea, 0x10));
                                }
                                // When simulation.flop is set, this aspect uses the same color as
                                // Proceed, and otherwise Color.Green, so the light alternates
                                // between draws whenever flop changes.
                                if (signal.SignalAspect == Signal.VisualAspect.TurnedUpProceed)
                                {
                                    if (simulation.flop)
                                    {
                                        DrawSignalLight(CalculateSignalTopLeft(CalculatePoint(signal.Location)), signalSize, g, Color.FromArgb(0x10, 0xea, 0x10));
                                    }
                                    else
                                    {
                                        DrawSignalLight(CalculateSignalTopLeft(CalculatePoint(signal.Location)), signalSize, g, Color.Green);
                                    }
                                }
                            }
                        }
                    }
                }

                // Label format depends on magnification: below 1 it shows two decimals ("0.25x"),
                // from 1 up to 3 one decimal ("1.5x"), and from 3 up none ("4x").
                string str = magnification.ToString("0.00");
                if ((magnification >= 1.0) && (magnification < 3.0))
                {
                    str = magnification.ToString("0.0");
                }
                if (magnification >= 3.0)
                {
                    str = magnification.ToString("0");
                }
                str = str + "x";
                SizeF ef3 = g.MeasureString(str, magnificationFont);
                // A white box the size of the measured text is drawn in the bottom-left corner,
                // and the text is drawn on it in the canvas back color.
                g.FillRectangle(Brushes.White, new Rectangle(new Point(0, canvas.Height - ((int)Math.Floor((double)ef3.Height))), ef3.ToSize()));
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.DrawString(str, magnificationFont, new SolidBrush(canvas.BackColor), new PointF(0f, canvas.Height - ef3.Height));
                // The bitmap was changed in place rather than replaced, so the PictureBox is
                // explicitly asked to repaint.
                g.Dispose();
                canvas.Invalidate();
            }
        }

        /// <summary>
        /// The ellipse is centered on p, with its size taken from the scaled bitmap size.
        /// </summary>
        private void DrawSignalLight(Point p, SizeF size, Graphics g, Color color)
        {
            g.FillEllipse(new SolidBrush(color), new RectangleF(((float)p.X) - (size.Width / 2f), ((float)p.Y) - (size.Height / 2f), size.Width, size.Height));
        }

        /// <summary>
        /// Moves p right and down by half the scaled bitmap size, giving the center of a bitmap
        /// whose top-left corner is at p. For example, a 16x16 bitmap at 0.5 shifts p by (4,4). X
        /// halves the rounded width with integer division, while Y rounds the halved height, so odd
        /// sizes can differ by one pixel.
        /// </summary>
        private Point CalculateSignalTopLeft(Point p)
        {
            return new Point(p.X + ((int)Math.Round((double)(bitmapSizes["signal"].Width * magnification))) / 2,
                p.Y + ((int)Math.Round(bitmapSizes["signal"].Height * magnification / 2.0)));
        }
        /// <summary>
        /// Same offset as CalculateSignalTopLeft, using the announce bitmap size.
        /// </summary>
        private Point CalculateAnnounceTopLeft(Point p)
        {
            return new Point(p.X + ((int)Math.Round((double)(bitmapSizes["announce"].Width * magnification))) / 2, p.Y + ((int)Math.Round(bitmapSizes["announce"].Height * magnification / 2.0)));
        }
        private void DrawAnnounceLight(Point p, SizeF size, Graphics g)
        {
            g.FillEllipse(Brushes.Orange, new RectangleF(((float)p.X) - (size.Width / 2f), ((float)p.Y) - (size.Height / 2f), size.Width, size.Height));
        }

        private void DrawOccLight(Point p, SizeF size, Graphics g)
        {
            g.FillEllipse(Brushes.Yellow, new RectangleF(((float)p.X) - (size.Width / 2f), ((float)p.Y) - (size.Height / 2f), size.Width, size.Height));
        }

        /////Cant Draw this light yet
        private void DrawBlueOccLight(Point p, SizeF size, Graphics g)
        {
        }

        /// <summary>
        /// Same offset as CalculateSignalTopLeft, using the track bitmap size.
        /// </summary>
        private Point CalculateTrackTopLeft(Point p)
        {
            return new Point(p.X + ((int)Math.Round((double)(bitmapSizes["track"].Width * magnification))) / 2, p.Y + ((int)Math.Round(bitmapSizes["track"].Height * magnification / 2.0)));
        }

        /// <summary>
        /// Loads three named bitmaps from simulation.rmSystem and keeps only their sizes. The
        /// dictionary is rebuilt on every call, so a second call does not hit duplicate keys.
        /// </summary>
        private void GatherBitmapSizes()
        {
            bitmapSizes = new Dictionary<string, Size>();
            Bitmap o= (Bitmap)simulation.rmSystem.GetObject("track_occupied");
            bitmapSizes.Add("track", o.Size);
            o= (Bitmap)simulation.rmSystem.GetObject("startbutton_0_normal");
            bitmapSizes.Add("signal", o.Size);
            o= (Bitmap)simulation.rmSystem.GetObject("announcementon");
            bitmapSizes.Add("announce", o.Size);
        }

        private void MagnifierForm_ResizeEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The zoom-in toolbar button takes the same single step as a positive wheel notch.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// The zoom-out toolbar button takes the same single step as a negative wheel notch.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        /// <summary>
        /// Function ZoomIn use to trigger the user Increase Private Variable magnification. Some if statement to limit zoom levels.
        /// </summary>
        private void ZoomIn()
        {
            // Each step assigns Magnification, so later tests would see the new value; flag limits
            // each call to one step. For example, 0.375 becomes 0.5 and stops there rather than
            // also gaining 0.25. At 8 or above nothing changes.
            bool flag = false;
            if (Magnification < 0.5)
            {
                Magnification += 0.125;
                flag = true;
            }
            if ((Magnification < 1.0) && !flag)
            {
                Magnification += 0.25;
                flag = true;
            }
            if ((Magnification < 3.0) && !flag)
            {
                Magnification += 0.5;
                flag = true;
            }
            if (!flag && (Magnification < 8.0))
            {
                Magnification += 1.0;
            }
            CalculateWindow(simulation.MagnifyCenter);
            Copy();
        }
        /// <summary>
        /// Function ZoomOut use to trigger the user Decrease Private Variable magnification. Some if statement to limit zoom levels.
        /// </summary>
        private void ZoomOut()
        {
            bool flag = false;
            // Step sizes mirror ZoomIn, so each step reverses exactly: 0.5 becomes 0.375, 1.0
            // becomes 0.75, 3.0 becomes 2.5 and 8 becomes 7. At 0.25 or below, and above 8,
            // nothing changes.
            if (Magnification <= 0.25)
            {
                flag = true;
            }
            if ((Magnification <= 0.5) && !flag)
            {
                Magnification -= 0.125;
                flag = true;
            }
            if ((Magnification <= 1.0) && !flag)
            {
                Magnification -= 0.25;
                flag = true;
            }
            if ((Magnification <= 3.0) && !flag)
            {
                Magnification -= 0.5;
                flag = true;
            }
            if ((Magnification <= 8.0) && !flag)
            {
                Magnification -= 1.0;
                flag = true;
            }
            CalculateWindow(simulation.MagnifyCenter);
            Copy();
        }

        /// <summary>
        /// Set by a press that misses every hit point and cleared on release or leave. MouseMove
        /// drags only while both this and MouseDown are true.
        /// </summary>
        private bool dragAuthorization;
        /// <summary>
        /// True if you can drag the loco around on the magifying glass.
        /// </summary>
        public bool DragAuthorization
        {
            get { return dragAuthorization; }
            set { dragAuthorization = value; }
        }

        
        /// <summary>
        /// A press on a hit point is forwarded to the simulation as if it came from the panel
        /// canvas, with its position converted to workspace coordinates. Any other press authorizes
        /// a drag instead.
        /// </summary>
        private void canvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (simulation.IsHitPoint(CalculateReversePoint(e.Location)))
            {
                Point p = CalculateReversePoint(e.Location);
                simulation.TriggerMouseDown(simulation.panel.canvas, new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
            }
            //Fixes Cursor problem, when dragging on the magnifyer.
            else
            {
                DragAuthorization = true;
            }
            MouseDown = true;
        }

        /// <summary>
        /// Clearing Dragging commits any pending center. The cursor is then chosen by hit test, and
        /// the drag sample is reset so the next drag starts fresh.
        /// </summary>
        private void canvas_MouseUp(object sender, MouseEventArgs e)
        {
            DragAuthorization = false;
            MouseDown = false;
            Dragging = false;
            if (simulation.IsHitPoint(CalculateReversePoint(e.Location)))
            {
                canvas.Cursor = Cursors.Arrow;
            }
            else
            {
                canvas.Cursor = hand;
            }
            PrevMouseLocation = new Point(int.MinValue, int.MinValue);
        }

        /// <summary>
        /// Leaving the canvas ends a drag the same way a release does, including committing the
        /// pending center.
        /// </summary>
        private void canvas_MouseLeave(object sender, EventArgs e)
        {
            DragAuthorization = false;
            MouseDown = false;
            Dragging = false;
            PrevMouseLocation = new Point(int.MinValue, int.MinValue);
        }
        /// <summary>
        /// During an authorized drag the center is updated. Otherwise the cursor shows an arrow
        /// over hit points and the hand elsewhere.
        /// </summary>
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {

            if (MouseDown && DragAuthorization)
            {
                Dragging = true;
                UserDefineCenter(e.Location);
            }
            else
            {
                Dragging = false;
                if (simulation.IsHitPoint(CalculateReversePoint(e.Location)))
                {
                    canvas.Cursor = Cursors.Arrow;
                }
                else
                {
                    canvas.Cursor = hand;
                }
            }
        }

        /// <summary>
        /// This function Defines the users Center for the Magnify box.
        /// </summary>
        /// <param name="canvasLocation">MouseEventArgs.Location</param>
        private void UserDefineCenter(Point canvasLocation)
        {
            // The first sample of a drag only records the position. Later samples move the pending
            // center opposite to the mouse, scaled to workspace units. For example, at 0.5 a move
            // from (100,100) to (90,100) adds 20 to X. The view is recalculated only when Dragging
            // turns false.
            if (PrevMouseLocation == new Point(int.MinValue, int.MinValue))
            {
                PrevMouseLocation = canvasLocation;
            }
            else
            {
                if (tempMagnifyCenter == new Point(int.MinValue, int.MinValue))
                {
                    // Seeded from the simulation's current center on the first movement of a drag.
                    tempMagnifyCenter = simulation.MagnifyCenter;
                }
                //Simple calculation to allow the user to manuever.
                //((Distance Between mouse Clicks) / by Magnification => Center + Result)
                tempMagnifyCenter = new Point(tempMagnifyCenter.X + (int)Math.Round((PrevMouseLocation.X - canvasLocation.X) / Magnification),
                    tempMagnifyCenter.Y + (int)Math.Round((PrevMouseLocation.Y - canvasLocation.Y) / Magnification));

                //Assigns the previous Location before the last MouseClick Event.
                PrevMouseLocation = canvasLocation;
            }
        }


        private void MagnifierForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void MagnifierForm_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// On Magnify resize events, dispose of canvas image, and recreate for proper display.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MagnifierForm_SizeChanged(object sender, EventArgs e)
        {
            // Skipped while simulation is null, which holds during the constructor's size restore
            // and after Disconnect. The new bitmap matches the resized canvas, and the window is
            // recomputed for that new size.
            if (simulation != null)
            {
                if (canvas.Image != null)
                    canvas.Image.Dispose();
                canvas.Image = new Bitmap(canvas.Width, canvas.Height);
                CalculateWindow(simulation.MagnifyCenter);
                Copy();
            }
        }



        /// <summary>
        /// The Magnification setter recalculates the window around the reset center and redraws.
        /// </summary>
        private void resetButton_Click(object sender, EventArgs e)
        {
            //Reset Magnify center.
            simulation.MagnifyCenter = simulation.DefaultMagnifyCenter;
            Magnification = .5;
            Copy();
        }
    }
}
