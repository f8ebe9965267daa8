/***************************************************************************

	Currently, Vector UI is used only for display rendering purposes.

***************************************************************************/
using Common.Helpers;
using Common.VectorUI;
using SimpleSignals.Simulation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using Common.VectorUI.Elements;

namespace SimpleSignals.VectorUI {
	public class VectorPanel : Form {



		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox canvas;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripButton toolStripButton3;
		private System.Windows.Forms.Panel panel;





		#region Form designer code


		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Only a managed dispose releases the designer container, and the base call always
			// runs so the form's own resources are released too.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a toolstrip with three image buttons (zoom in, zoom out, center) and a filling,
		/// auto-scrolling panel that hosts a 2500 by 1250 canvas. The constructor sizes its bitmap
		/// from this canvas, and LoadGraphic takes the graphic's half-extents from it, so changing
		/// the size here changes both.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleSignals.VectorUI.VectorPanel));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.panel = new System.Windows.Forms.Panel();
			this.canvas = new System.Windows.Forms.PictureBox();
			this.toolStrip1.SuspendLayout();
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.canvas)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(688, 25);
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolstrip";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton1.Image = global::SimpleSignals.Properties.Resources.zoom_in;
			this.toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton1.Text = "Zoom In";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = global::SimpleSignals.Properties.Resources.zoom_out;
			this.toolStripButton2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton2.Text = "Zoom Out";
			this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Image = global::SimpleSignals.Properties.Resources.arrow_out;
			this.toolStripButton3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton3.Text = "Center";
			this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
			// 
			// panel
			// 
			this.panel.AutoScroll = true;
			this.panel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel.Controls.Add(this.canvas);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 25);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(688, 386);
			this.panel.TabIndex = 4;
			this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
			this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			this.panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel_MouseUp);
			this.panel.SizeChanged += new System.EventHandler(this.panel_SizeChanged);
			this.panel.MouseEnter += new System.EventHandler(this.panel_MouseEnter);
			// 
			// canvas
			// 
			this.canvas.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.canvas.BackColor = System.Drawing.Color.Black;
			this.canvas.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.canvas.Location = new System.Drawing.Point(88, 34);
			this.canvas.Name = "canvas";
			this.canvas.Size = new System.Drawing.Size(2500, 1250);
			this.canvas.TabIndex = 1;
			this.canvas.TabStop = false;
			this.canvas.MouseLeave += new System.EventHandler(this.canvas_MouseLeave);
			this.canvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseMove);
			this.canvas.MouseClick += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseClick);
			this.canvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseDown);
			this.canvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.canvas_MouseUp);
			this.canvas.MouseEnter += new System.EventHandler(this.canvas_MouseEnter);
			// 
			// VectorPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(688, 411);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "VectorPanel";
			this.Text = "Prototype Vector Layout";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VectorPanel_FormClosed);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.canvas)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		#endregion

		/// <summary>
		/// Zoom limits are tested before a step is applied, so the scale can end a little past
		/// them: from 5.7 one wheel notch gives 6.27, and from 0.21 one zoom-out click gives 0.189.
		/// </summary>
		private const float MAXZOOM = 5.75f;

		private const float MINZOOM = 0.2f;
		/// <summary>
		/// Fraction of scale change for each standard wheel notch of 120 delta units.
		/// </summary>
		private const float ZOOMSTEP = 0.1f;
		private const float DEFAULTSCALE = 1f;

		private int renderNumber = 0;

		bool debugoutput = true;

		private BackgroundWorker renderingWorker = null;

		private const float PRIMARY_SCALE_FACTOR = 0.5f;

		#region VECTOR RENDERING (DEFINING COLOUR CODES)

		//colours	signal frame					
		Color SIGNAL_FRAME_DEFAULT_COLOR = Color.Transparent;
		Color SIGNAL_FRAME_DEFAULT_FILLCOLOR = Color.Transparent;
		Color SIGNAL_FRAME_ACTIVATED_COLOR = Color.FromArgb(0, 255, 0);
		Color SIGNAL_FRAME_ACTIVATED_FILLCOLOR = Color.FromArgb(0, 0, 0, 0);
		Color SIGNAL_FRAME_ACTIVATED_SHUNT_COLOR = Color.FromArgb(255, 255, 255);
		Color SIGNAL_FRAME_ACTIVATED_SHUNT_FILLCOLOR = Color.FromArgb(0, 0, 0, 0);
		Color SIGNAL_FRAME_PROCEED_COLOR = Color.Transparent;
		Color SIGNAL_FRAME_PROCEED_FILLCOLOR = Color.Transparent;
		Color SIGNAL_FRAME_DANGER_COLOR = Color.FromArgb(255, 0, 0);
		Color SIGNAL_FRAME_DANGER_FILLCOLOR = Color.FromArgb(255, 0, 0);

		Color NORMAL_SCHEMATIC_COLOR = Color.FromArgb(100, 100, 100);
		/// <summary>
		/// Used both as the panel background and to clear the bitmap at the start of every render.
		/// </summary>
		Color NORMAL_BACKGROUND_COLOR = Color.FromArgb(10, 10, 10);
		Color TRACK_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);
		Color TRACK_ROUTE_COLOR = Color.FromArgb(0, 200, 0);

		Color SWITCH_BASE_DEFAULT_COLOR = Color.FromArgb(100, 100, 100);
		Color SWITCH_BASE_ROUTE_COLOR = Color.FromArgb(0, 200, 0);
		Color SWITCH_BASE_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);

		Color SWITCH_NORMAL_DEFAULT_COLOR = Color.FromArgb(100, 100, 100);
		Color SWITCH_NORMAL_ROUTE_COLOR = Color.FromArgb(0, 200, 0);
		Color SWITCH_NORMAL_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);
		Color SWITCH_NORMAL_DARK_COLOR = Color.Transparent;

		Color SWITCH_REVERSE_DEFAULT_COLOR = Color.FromArgb(100, 100, 100);
		Color SWITCH_REVERSE_ROUTE_COLOR = Color.FromArgb(0, 200, 0);
		Color SWITCH_REVERSE_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);
		Color SWITCH_REVERSE_DARK_COLOR = Color.Transparent;

		Color SWITCH_NORMAL1_DEFAULT_COLOR = Color.FromArgb(100, 100, 100);
		Color SWITCH_NORMAL1_ROUTE_COLOR = Color.FromArgb(0, 200, 0);
		Color SWITCH_NORMAL1_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);

		Color SWITCH_REVERSE1_DEFAULT_COLOR = Color.FromArgb(100, 100, 100);
		Color SWITCH_REVERSE1_ROUTE_COLOR = Color.FromArgb(0, 200, 0);
		Color SWITCH_REVERSE1_OCCUPIED_COLOR = Color.FromArgb(255, 255, 0);

		Color SWITCH_STATIC_COLOR = Color.FromArgb(150, 150, 150);

		Color SIGNAL_INDICATION_DEFAULT_COLOR = Color.FromArgb(150, 0, 0);
		Color SIGNAL_INDICATION_DEFAULT_FILLCOLOR = Color.FromArgb(150, 0, 0);
		Color SIGNAL_INDICATION_ACTIVATED_COLOR = Color.FromArgb(255, 0, 0);
		Color SIGNAL_INDICATION_ACTIVATED_FILLCOLOR = Color.FromArgb(255, 0, 0);
		Color SIGNAL_INDICATION_PROCEED_COLOR = Color.FromArgb(0, 255, 0);
		Color SIGNAL_INDICATION_PROCEED_FILLCOLOR = Color.FromArgb(0, 255, 0);
		Color SIGNAL_INDICATION_PROCEED_FLEETED_COLOR = Color.FromArgb(0, 255, 0);
		Color SIGNAL_INDICATION_PROCEED_FLEETED_FILLCOLOR = Color.Transparent;
		Color SIGNAL_INDICATION_PROCEED_SHUNT_COLOR = Color.FromArgb(255, 255, 255);
		Color SIGNAL_INDICATION_PROCEED_SHUNT_FILLCOLOR = Color.FromArgb(255, 255, 255);
		/// <summary>
		/// Equal to the background colour, so a signal with a danger label draws its lamp in the
		/// background colour.
		/// </summary>
		Color SIGNAL_INDICATION_DANGER_COLOR = Color.FromArgb(10, 10, 10);
		Color SIGNAL_INDICATION_DANGER_FILLCOLOR = Color.FromArgb(10, 10, 10);

		#endregion


		/// <summary>
		/// Current drawing scale passed to the vector renderer, where 1 is the default size.
		/// </summary>
		private float scale = DEFAULTSCALE;

		public float Scale {
			get { return scale; }
			set {
				scale = (value);
			}
		}

		/// <summary>
		/// Open-hand cursor for hovering and closed-hand cursor for dragging, both built from
		/// embedded images with the hotspot at 0,0.
		/// </summary>
		private readonly Cursor hand, grab;
		private Sim simulation;
		private VectorGraphic graphic;
		/// <summary>
		/// Each map links a simulation element to its group in the loaded graphic. Only elements
		/// whose group was found are added, and the render and handler methods index these maps
		/// directly.
		/// </summary>
		private readonly Dictionary<Switch, Common.VectorUI.Elements.Group> switchIndex;
		private readonly Dictionary<Track, Common.VectorUI.Elements.Group> trackIndex;
		private readonly Dictionary<Signal, Common.VectorUI.Elements.Group> signalIndex;
		private bool updateRequired = false;
		private int lockCount = 0;

		/// <summary>
		/// Setting this true while unlocked renders at once and clears the flag again, so it stays
		/// true only while locked. Because the setter acts only on a change, any number of requests
		/// made during a lock collapse into one pending render.
		/// </summary>
		private bool UpdateRequired {
			get { return updateRequired; }
			set {
				if (updateRequired != value) {
					updateRequired = value;
					if (!Locked && updateRequired) {
						Render();
						updateRequired = false;
					}
				}
			}
		}

		/// <summary>
		/// A drop from locked to zero performs the pending render, if any, and clears the flag; any
		/// other value is stored as given. Example: Init raises it from 0 to 1, element updates
		/// leave UpdateRequired true, and setting it back to 0 renders once.
		/// </summary>
		private int LockCount {
			get { return lockCount; }
			set {
				if (Locked && value == 0) {
					lockCount = 0;
					if (UpdateRequired) {
						Render();
						UpdateRequired = false;
					}
				} else lockCount = value;
			}
		}

		private bool Locked {
			get { return lockCount > 0; }
		}

		private bool dragging = false;
		/// <summary>
		/// Offset of the grab point inside the canvas, in canvas pixels; the canvas and panel
		/// handlers both store and read it in this form.
		/// </summary>
		private Point dragPoint;





		#region Public interfaces

		public bool Dragging {
			get { return dragging; }
			set {
				if (dragging != value) {
					dragging = value;
					if (!dragging) {
						// Ending a drag turns the canvas's displacement from its centred position
						// into a ZoomPoint shift, redraws, and snaps the canvas back to centre.
						// Example: with a 688 by 386 panel the centred location is (-906, -432);
						// if the canvas was dragged to (-806, -432) the offset is (-100, 0), so
						// ZoomPoint.X grows by 100 at scale 1 or by 50 at scale 2.
						var currentpos = new Point((panel.Width - (canvas.Width)) / 2, (panel.Height - (canvas.Height)) / 2);
						var canvaspos = canvas.Location;
						var point = new Point(currentpos.X - canvaspos.X, currentpos.Y - canvaspos.Y);

						graphic.ZoomPoint = new PointF(graphic.ZoomPoint.X - (point.X / Scale), graphic.ZoomPoint.Y - (point.Y / Scale));
						Render();
						CenterCanvas();
					}
				}
			}
		}

		public Point DragPoint {
			get { return dragPoint; }
			set {
				dragPoint = value;
			}
		}

		#endregion

		/// <summary>
		/// Order matters here: the canvas must exist before its bitmap is sized from it, the
		/// graphic must be loaded before Connect searches its groups, and Connect must fill the
		/// indexes before Init colours the indexed elements.
		/// </summary>
		public VectorPanel(Sim simulation)
		{
			this.InitializeComponent();

			this.renderingWorker = new BackgroundWorker();
			this.renderingWorker.DoWork += renderInThread;
			this.renderingWorker.RunWorkerCompleted += renderComplete;

			panel.BackColor = this.NORMAL_BACKGROUND_COLOR;


			this.simulation = simulation;

			hand = CustomCursors.CreateCursor(Properties.Resources.hand, 0, 0);
			grab = CustomCursors.CreateCursor(Properties.Resources.grab, 0, 0);
			panel.Cursor = hand;
			this.Scale = 1f;

			// The bitmap matches the canvas size and is cleared and redrawn by every Render.
			this.canvas.Image = new Bitmap(canvas.Width, canvas.Height);
			this.CenterCanvas();
			// The wheel is hooked on the form itself rather than on the panel or canvas.
			this.MouseWheel += panel_MouseWheel;

			switchIndex = new Dictionary<Switch, Common.VectorUI.Elements.Group>();
			trackIndex = new Dictionary<Track, Common.VectorUI.Elements.Group>();
			signalIndex = new Dictionary<Signal, Common.VectorUI.Elements.Group>();
			LoadGraphic();
			Connect();

			Init();
		}		


		/// <summary>
		/// Called through the simulation's lock and unlock events, so a batch of simulation changes
		/// produces a single redraw when the count returns to zero.
		/// </summary>
		void unlockPanel() { this.LockCount--; }
		void lockPanel() { this.LockCount++; }

		private void renderComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			this.simulation.Console.Write("Render #" + this.renderNumber + " Done!");
			this.renderNumber++;
			if (this.UpdateRequired && this.Locked == false && this.renderingWorker.IsBusy == false)
			{
				this.simulation.Console.Write("Awaiting re-render...");
				this.renderingWorker.RunWorkerAsync();
			}
		}

		private void renderInThread(object sender, DoWorkEventArgs e) {
			this.simulation.Console.Write("Starting Render #" + this.renderNumber + "...");
			this.Render();
		}

		/// <summary>
		/// Colours every indexed element from the simulation's current state while holding a lock,
		/// so the individual updates yield one render when the lock is released. Elements without a
		/// group are skipped.
		/// </summary>
		private void Init() {
			LockCount++;
			foreach (var sw in simulation.switches) {
				if (switchIndex.ContainsKey(sw))
					RenderSwitch(sw);
			}
			foreach (var trk in simulation.tracks) {
				if (trackIndex.ContainsKey(trk))
					RenderTrack(trk);
			}

			foreach (var sig in simulation.signals)
			{
				if (signalIndex.ContainsKey(sig))
					RenderSignal(sig);
			}
			LockCount--;
		}


		~VectorPanel() {
		}

		#region scaling and centering functions

		/// <summary>
		/// Each 120-unit notch scales by 1.1 when zooming in and by 0.9 when zooming out, and a 240
		/// delta gives 1.2. The redraw is called directly rather than through UpdateRequired, so it
		/// also happens while the panel is locked.
		/// </summary>
		private void panel_MouseWheel(object sender, MouseEventArgs e) {
			if (e.Delta > 0)
			{
				if (this.Scale < MAXZOOM)
				{
					this.Scale *= 1.0f + (ZOOMSTEP * ((float)e.Delta / 120.0f));
                    this.Render();
				}
			}
			else
			{
				if (this.Scale > MINZOOM)
				{
					this.Scale *= 1.0f + (ZOOMSTEP * ((float)e.Delta / 120.0f));
                    this.Render();
				}
			}
		}

		private void toolStripButton1_Click(object sender, EventArgs e) {

			if (this.Scale < MAXZOOM) {
				this.Scale *= 1.10f;	//zoom into the track diagram 10% closer
				// The redraw goes through UpdateRequired, so a click during a simulation lock
				// redraws only when the lock is released.
				this.UpdateRequired = true;
			}
		}

		private void toolStripButton2_Click(object sender, EventArgs e) {
			if (this.Scale > MINZOOM) {
				this.Scale *= 0.90f;	//zoom out by 10%
				this.UpdateRequired = true;
			}
		}

		private void toolStripButton3_Click(object sender, EventArgs e) {

			// Restores the view that LoadGraphic sets up: ZoomPoint at minus the canvas
			// half-extents and the default scale. The canvas position itself is not changed here.
			this.graphic.ZoomPoint = new PointF(-this.graphic.CanvasHalfWidth, -this.graphic.CanvasHalfHeight);
			this.Scale = DEFAULTSCALE;
			this.UpdateRequired = true;
		}
		private void canvas_MouseClick(object sender, MouseEventArgs e) {

			Dragging = true;
			DragPoint = e.Location;
			panel.Cursor = grab;
		}

		/// <summary>
		/// DragPoint is the cursor position relative to the canvas, so later moves keep that point
		/// under the cursor.
		/// </summary>
		private void canvas_MouseDown(object sender, MouseEventArgs e) {
			Dragging = true;
			DragPoint = e.Location;
			panel.Cursor = grab;
		}

		private void canvas_MouseEnter(object sender, EventArgs e) {
			panel.Cursor = hand;
		}

		/// <summary>
		/// Leaving the canvas ends any drag, which commits the pan through the Dragging setter.
		/// </summary>
		private void canvas_MouseLeave(object sender, EventArgs e) {
			Dragging = false;
			panel.Cursor = Cursors.Default;
		}

		private void canvas_MouseMove(object sender, MouseEventArgs e) {
			if (!Dragging)
				return;
			var currentpos = e.Location;
			// New location is the old location plus the cursor position in the canvas minus
			// DragPoint. For example, a canvas at (-906, -432) grabbed at (500, 300) with the
			// cursor now at (520, 300) moves to (-886, -432).
			currentpos.Offset(canvas.Location.X, canvas.Location.Y);
			var dragpos = DragPoint;
			currentpos.Offset(-dragpos.X, -DragPoint.Y);
			canvas.Location = currentpos;
		}

		private void canvas_MouseUp(object sender, MouseEventArgs e) {
			Dragging = false;
			panel.Cursor = hand;
		}
		#endregion

		private void panel_MouseDown(object sender, MouseEventArgs e)
		{
			Dragging = true;
			panel.Cursor = grab;
			var point = e.Location;
			var canvaspos = canvas.Location;
			// Converts the panel point to canvas-relative coordinates, so DragPoint means the same
			// thing as in canvas_MouseDown.
			point.Offset(-canvaspos.X, -canvaspos.Y);
			DragPoint = point;
		}

		

		private void panel_MouseEnter(object sender, EventArgs e)
		{
			panel.Cursor = hand;
		}

		private void panel_MouseMove(object sender, MouseEventArgs e)
		{
			if (!Dragging)
				return;
			var point = e.Location;
			var dragpoint = DragPoint;
			// Panel coordinates minus the canvas-relative grab offset give the canvas location
			// that keeps the grabbed point under the cursor.
			point.Offset(-dragpoint.X, -DragPoint.Y);
			canvas.Location = point;
		}

		private void panel_MouseUp(object sender, MouseEventArgs e)
		{
			Dragging = false;
			panel.Cursor = hand;
		}

		private void panel_SizeChanged(object sender, EventArgs e)
		{
			// Recentres the canvas whenever the panel is resized with the form.
			CenterCanvas();

		}


		#region VECTOR RENDERING
		/// <summary>
		/// Draws the whole graphic synchronously into the canvas bitmap at the current scale, then
		/// invalidates the PictureBox so it repaints from the updated image. Element colours must
		/// already be set on the groups before this runs.
		/// </summary>
		private void Render() {
			using (var graphics = System.Drawing.Graphics.FromImage(this.canvas.Image))
            {
				graphics.Clear(NORMAL_BACKGROUND_COLOR);
				Common.VectorUI.Render.ToGraphics(graphic, graphics, this.scale);
            }
			canvas.Invalidate();			
		}

		//Render a lone signal
		private void RenderSignal(Signal sig) {
			// Only subgroups with the ID INDICATION or FRAME are coloured, and any others keep
			// their colours. The final UpdateRequired either renders now or defers the render
			// while locked.
			foreach (var group in signalIndex[sig].SubGroups) {
				if (group.ID == "INDICATION")
					RenderSignalIndication(sig, group);
				if (group.ID == "FRAME")
					RenderSignalFrame(sig, group);
			}
			UpdateRequired = true;
		}

		//Render the signal indication (lamp signals only for now)
		private void RenderSignalIndication(Signal sig, Common.VectorUI.Elements.Group subGroup) {
			// Checks run in priority order: a danger label overrides activation, and activation
			// overrides any proceed aspect. Any other aspect falls through to the default dim red.
			if (sig.HasDangerLabel()) {
				subGroup.DrawColor = SIGNAL_INDICATION_DANGER_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_DANGER_FILLCOLOR;
			}
			else if (sig.IsActivated) {
				subGroup.DrawColor = SIGNAL_INDICATION_ACTIVATED_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_ACTIVATED_FILLCOLOR;
			}
			else if (sig.SignalAspect == Signal.VisualAspect.Proceed) {
				subGroup.DrawColor = SIGNAL_INDICATION_PROCEED_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_PROCEED_FILLCOLOR;
			}
			else if (sig.SignalAspect == Signal.VisualAspect.TurnedUpProceed) {
				subGroup.DrawColor = SIGNAL_INDICATION_PROCEED_FLEETED_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_PROCEED_FLEETED_FILLCOLOR;
			}
			else if (sig.SignalAspect == Signal.VisualAspect.TurnedDownProceed) {
				subGroup.DrawColor = SIGNAL_INDICATION_PROCEED_SHUNT_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_PROCEED_SHUNT_FILLCOLOR;
			}
			else {
				subGroup.DrawColor = SIGNAL_INDICATION_DEFAULT_COLOR;
				subGroup.FillColor = SIGNAL_INDICATION_DEFAULT_FILLCOLOR;
			}
		}

		//Render the signal frame (all signals)
		private void RenderSignalFrame(Signal sig, Common.VectorUI.Elements.Group subGroup) {
			// A danger label fills the frame red, and activated aspects outline it in green, or
			// white for the turned-down variant. Proceed and all other cases leave it transparent.
			if (sig.HasDangerLabel()) {
				subGroup.DrawColor = SIGNAL_FRAME_DANGER_COLOR;
				subGroup.FillColor = SIGNAL_FRAME_DANGER_FILLCOLOR;
			}
			else if (sig.SignalAspect == Signal.VisualAspect.Activated || sig.SignalAspect == Signal.VisualAspect.TurnedUpActivated) {
				subGroup.DrawColor = SIGNAL_FRAME_ACTIVATED_COLOR;
				subGroup.FillColor = SIGNAL_FRAME_ACTIVATED_FILLCOLOR;
			}
			else if (sig.SignalAspect == Signal.VisualAspect.TurnedDownActivated) {
				subGroup.DrawColor = SIGNAL_FRAME_ACTIVATED_SHUNT_COLOR;
				subGroup.FillColor = SIGNAL_FRAME_ACTIVATED_SHUNT_FILLCOLOR;
			}
			else if (sig.IsProceed) {
				subGroup.DrawColor = SIGNAL_FRAME_PROCEED_COLOR;
				subGroup.FillColor = SIGNAL_FRAME_PROCEED_FILLCOLOR;
			}
			else {
				subGroup.DrawColor = SIGNAL_FRAME_DEFAULT_COLOR;
				subGroup.FillColor = SIGNAL_FRAME_DEFAULT_FILLCOLOR;
			}
		}

		//Render a lone track
		private void RenderTrack(Track track) {
			// Occupancy takes precedence over routing; any RouteCount above zero shows the route
			// colour until the track is occupied.
			if (track.Occupied)
				trackIndex[track].DrawColor = this.TRACK_OCCUPIED_COLOR;
			else if (track.RouteCount > 0)
				trackIndex[track].DrawColor = this.TRACK_ROUTE_COLOR;
			else
				trackIndex[track].DrawColor = this.NORMAL_SCHEMATIC_COLOR;
			UpdateRequired = true;
		}

		//Render a switch consisting of multiple groups and subgroups
		private void RenderSwitch(Switch sw) {
			// Each subgroup ID selects its colouring method through independent ifs, so a subgroup
			// with any other ID is left unchanged.
			foreach (var group in switchIndex[sw].SubGroups) {
				if (group.ID == "BASE")
					RenderSwitchBase(sw, group);
				if (group.ID == "NORMAL")
					RenderSwitchNormal(sw, group);
				if (group.ID == "REVERSE")
					RenderSwitchReverse(sw, group);
				if (group.ID == "NORMAL1")
					RenderSwitchNormal1(sw, group);
				if (group.ID == "REVERSE1")
					RenderSwitchReverse1(sw, group);
				if (group.ID == "STATIC")
					RenderSwitchStatic(sw, group);
			}
			UpdateRequired = true;
		}

		//Render the static components of a switch
		private void RenderSwitchStatic(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			subGroup.DrawColor = SWITCH_STATIC_COLOR;
		}

		//Render the diverging component of a switch set up in a wye configuration
		private void RenderSwitchReverse1(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			// The wye diverging leg shows route or occupancy only while the switch is commanded
			// reverse and holds a route; occupancy without a route keeps the default colour.
			if (sw.CommandedState == Switch.State.Reverse) {
				if (sw.LinkedTrackOccupied && sw.Route > 0)
					subGroup.DrawColor = SWITCH_REVERSE1_OCCUPIED_COLOR;
				else if (sw.Route > 0)
					subGroup.DrawColor = SWITCH_REVERSE1_ROUTE_COLOR;
				else
					subGroup.DrawColor = SWITCH_REVERSE1_DEFAULT_COLOR;
			}
			else subGroup.DrawColor = SWITCH_REVERSE1_DEFAULT_COLOR;
		}

		//Render the non-diverging component of a switch set up in a wye configuration
		private void RenderSwitchNormal1(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			// Mirror of the reverse leg: colour follows the route only while the switch is
			// commanded normal.
			if (sw.CommandedState == Switch.State.Normal) {
				if (sw.LinkedTrackOccupied && sw.Route > 0)
					subGroup.DrawColor = SWITCH_NORMAL1_OCCUPIED_COLOR;
				else if (sw.Route > 0)
					subGroup.DrawColor = SWITCH_NORMAL1_ROUTE_COLOR;
				else
					subGroup.DrawColor = SWITCH_NORMAL1_DEFAULT_COLOR;
			}
			else
				subGroup.DrawColor = SWITCH_NORMAL1_DEFAULT_COLOR;
		}

		//Render the diverging component of a switch
		private void RenderSwitchReverse(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			// The leg is drawn transparent unless the real-life state is exactly Reverse, which
			// also hides it during either transition. When it is shown, occupancy wins over the
			// lock colour.
			if (sw.SwitchStateRealLife != Switch.State.Reverse || sw.SwitchStateRealLife == Switch.State.GoingToReverse || sw.SwitchStateRealLife == Switch.State.GoingToNormal) {
				subGroup.DrawColor = SWITCH_REVERSE_DARK_COLOR;
				return;
			}
			if (sw.LinkedTrackOccupied)
				subGroup.DrawColor = SWITCH_REVERSE_OCCUPIED_COLOR;
			else if (sw.Locked)
				subGroup.DrawColor = SWITCH_REVERSE_ROUTE_COLOR;
			else
				subGroup.DrawColor = SWITCH_REVERSE_DEFAULT_COLOR;
		}

		//Render the non-diverging component of a switch
		private void RenderSwitchNormal(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			// The leg is drawn transparent unless the real-life state is exactly Normal, so it is
			// hidden during transitions; when shown, occupancy wins over the lock colour.
			if (sw.SwitchStateRealLife != Switch.State.Normal || sw.SwitchStateRealLife == Switch.State.GoingToNormal || sw.SwitchStateRealLife == Switch.State.GoingToReverse) {
				subGroup.DrawColor = SWITCH_NORMAL_DARK_COLOR;
				return;
			}
			if (sw.LinkedTrackOccupied)
				subGroup.DrawColor = SWITCH_NORMAL_OCCUPIED_COLOR;
			else if (sw.Locked)
				subGroup.DrawColor = SWITCH_NORMAL_ROUTE_COLOR;
			else
				subGroup.DrawColor = SWITCH_NORMAL_DEFAULT_COLOR;
		}

		//Render the base component of a switch
		private void RenderSwitchBase(Switch sw, Common.VectorUI.Elements.Group subGroup) {
			// The base ignores switch position. The occupied colour needs both linked occupancy
			// and a route; otherwise it shows the route colour or the default.
			if (sw.LinkedTrackOccupied && sw.Route > 0)
				subGroup.DrawColor = SWITCH_BASE_OCCUPIED_COLOR;
			else if (sw.Route > 0)
				subGroup.DrawColor = SWITCH_BASE_ROUTE_COLOR;
			else subGroup.DrawColor = SWITCH_BASE_DEFAULT_COLOR;
		}
		#endregion

		#region Graphical Control Methods

		private void CenterCanvas() {
            // These are integer halves of the size difference; with the canvas larger than the
            // panel they are negative, for example (688 - 2500) / 2 = -906.
            this.canvas.Location = new Point((this.panel.Width - (this.canvas.Width)) / 2, (this.panel.Height - (this.canvas.Height)) / 2);
		}

		#endregion

		#region File (de)serialization and XML loading methods

		private void LoadGraphic()
        {
			XmlDataDocument xmlDoc = new XmlDataDocument();
			// The layout is read as a UTF-8 byte array stored under the resource name
			// vector_layout in the simulation's panel resource manager, and the cast requires that
			// type.
			string test = System.Text.Encoding.UTF8.GetString((byte[]) this.simulation.rmPanel.GetObject("vector_layout"));
			xmlDoc.LoadXml(test);

			// The graphic is built at half scale. Its half-extents come from the 2500 by 1250
			// canvas, giving 1250 and 625, and the initial ZoomPoint (-1250, -625) is the one the
			// Center button restores.
			graphic = new VectorGraphic(xmlDoc, 0.5f);
			graphic.CanvasHalfHeight = this.canvas.Height / 2;
			graphic.CanvasHalfWidth = this.canvas.Width / 2;
			graphic.ZoomPoint = new PointF(-graphic.CanvasHalfWidth, -graphic.CanvasHalfHeight);
		}
		private void SetLoadTime(long p)
		{
		}
		#endregion

		#region simulation linking

		/// <summary>
		/// Each element is linked by finding a group whose ID is a type prefix plus the element's
		/// Description, such as SWITCH_ followed by it. Elements with no matching group get no
		/// index entry and no handlers, and Dictionary.Add throws if the same element object is
		/// listed twice.
		/// </summary>
		private void Connect() {
			// The simulation's lock and unlock events drive LockCount through lockPanel and
			// unlockPanel.
			simulation.lockAuxUI += new LockAuxiliaryUI(lockPanel);
			simulation.unlockAuxUI += new LockAuxiliaryUI(unlockPanel);
			foreach (Switch sw in simulation.switches) {
                Common.VectorUI.Elements.Group group = FindSwitch(sw);
				if (group != null) {
					switchIndex.Add(sw, group);
					sw.onSwitchRouteIncr += new SwitchRouteIncr(switch_Route_Increase);
					sw.onSwitchRouteDecr += new SwitchRouteDecr(switch_Route_Decrease);
					sw.lockchange += new SwitchLockChange(switch_Lock_Change);
					sw.nonStaticChangeRealLife += new SwitchStateRealLifeChange(switch_YardState_Change);
					sw.switchLinkedTrackOccChange += new SwitchLinkedTrackOccChange(switch_LinkedTrack_Occ_Change);
				}
			}

			foreach (Track track in simulation.tracks) {
                Common.VectorUI.Elements.Group group = FindTrack(track);
				if (group != null) {
					trackIndex.Add(track, group);
					track.OnOccupy += new OnTrackOccupy(On_Track_Occupy);
					track.OnDeoccupy += new OnTrackOccupy(On_Track_Deoccupy);
					track.OnDeRoute += new OnTrackDeRoute(On_Track_DeRoute);
					track.OnRoute += new OnTrackRoute(On_Track_Route);
				}
			}

			foreach (Signal sig in simulation.signals) {
                Common.VectorUI.Elements.Group group = FindSignal(sig);
				if (group != null) {
					signalIndex.Add(sig, group);
					sig.onLogAspectChange += new LogAspectChange(On_Signal_Aspect_Change);
					sig.onWarningChange += new OnWarningChange(On_Signal_Warning_Change);
				}
			}
		}

		/// <summary>
		/// Removal works with new delegate instances because delegates compare equal when they
		/// share the same target and method. Handlers are removed for each indexed element, then
		/// the indexes are cleared and the simulation reference is dropped.
		/// </summary>
		private void Disconnect() {

			foreach (var pair in switchIndex) {
				Switch sw = pair.Key;
				sw.onSwitchRouteIncr -= new SwitchRouteIncr(switch_Route_Increase);
				sw.onSwitchRouteDecr -= new SwitchRouteDecr(switch_Route_Decrease);
				sw.lockchange -= new SwitchLockChange(switch_Lock_Change);
				sw.nonStaticChangeRealLife -= new SwitchStateRealLifeChange(switch_YardState_Change);
				sw.switchLinkedTrackOccChange -= new SwitchLinkedTrackOccChange(switch_LinkedTrack_Occ_Change);
			}
			foreach (var pair in trackIndex) {
				Track trk = pair.Key;
				trk.OnOccupy -= new OnTrackOccupy(On_Track_Occupy);
				trk.OnDeoccupy -= new OnTrackOccupy(On_Track_Deoccupy);
				trk.OnDeRoute -= new OnTrackDeRoute(On_Track_DeRoute);
				trk.OnRoute -= new OnTrackRoute(On_Track_Route);
			}
			foreach (var pair in signalIndex) {
				Signal sig = pair.Key;
				sig.onLogAspectChange -= new LogAspectChange(On_Signal_Aspect_Change);
				sig.onWarningChange -= new OnWarningChange(On_Signal_Warning_Change);
			}
			trackIndex.Clear();
			switchIndex.Clear();
			signalIndex.Clear();
			simulation = null;
		}

        private Common.VectorUI.Elements.Group FindSwitch(Switch sw) { return FindGroup("SWITCH_" + sw.Description); }
        private Common.VectorUI.Elements.Group FindTrack(Track trk) { return FindGroup("TRACK_" + trk.Description); }
        private Common.VectorUI.Elements.Group FindSignal(Signal sig) { return FindGroup("SIGNAL_" + sig.Description); }

        private Common.VectorUI.Elements.Group FindGroup(string toMatch)
		{
			// Returns the first group in graphic.Groups whose ID equals toMatch, or null when none
			// does, which Connect treats as an element that is not drawn.
			return graphic.Groups.Find(delegate (Common.VectorUI.Elements.Group group) { return group.ID == toMatch; });
		}

		#region simulation event handlers

		/// <summary>
		/// Every simulation event funnels into the element's render method, which recolours its
		/// groups and requests a redraw.
		/// </summary>
		private void On_Signal_Aspect_Change(Signal signal, Signal.VisualAspect aspect) {
			RenderSignal(signal);
		}

		private void On_Signal_Warning_Change(object sender, EventArgs e) {
			RenderSignal(sender as Signal);
		}

		private void On_Track_Occupy(object sender, EventArgs e) {
			RenderTrack((Track)sender);
		}

		private void On_Track_Deoccupy(object sender, EventArgs e) {
			RenderTrack((Track)sender);
		}

		private void On_Track_DeRoute(object sender, EventArgs e) {
			RenderTrack((Track)sender);
		}

		private void On_Track_Route(object sender, EventArgs e) {
			RenderTrack((Track)sender);
		}

		private void switch_LinkedTrack_Occ_Change(object sender) {
			RenderSwitch(sender as Switch);
		}

		private void switch_YardState_Change(object sender, SwitchStateChangeArgs e) {
			RenderSwitch(sender as Switch);
		}

		private void switch_Lock_Change(object sender, EventArgs e) {
			RenderSwitch(sender as Switch);
		}

		private void switch_Route_Decrease(object sender) {
			RenderSwitch(sender as Switch);
		}

		private void switch_Route_Increase(object sender) {
			RenderSwitch(sender as Switch);
		}
		#endregion

		#endregion

		private void VectorPanel_FormClosed(object sender, FormClosedEventArgs e) {
			// Closing the form unhooks the panel from the element events it subscribed to in
			// Connect.
			Disconnect();
		}
	}
}
