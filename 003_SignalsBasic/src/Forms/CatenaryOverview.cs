/*
 * Draws the catenary plan as an SVG graphic and recolours each catenary group by its power state.
 * Connect subscribes to every catenary group in the simulation, pairs each with the SVG group of
 * the same ID in an index, and applies its current state, so the graphic must already be loaded by
 * LoadGraphic. Update sets the colour and line width, then raises UpdateRequired, which renders at
 * once unless Locked holds it back until unlock. Toolbar buttons and the mouse wheel scale the
 * view in five percent steps, and a user close only hides the window.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Common.svgops;
using Common.svgops.Elements;

using Common.Helpers;

using Signals_Basic.Properties;

using SimpleSignals.Simulation;
using SimpleSignals.Infrastructure;

using Group = Common.svgops.Elements.Group;

namespace Signals_Basic.Forms
{
	public partial class CatenaryOverview : Form
	{
		#region Class properties

		/// <summary>
		/// Bounds are checked before each step, so the scale can pass MAXZOOM by one step, e.g. 3.7
		/// × 1.05 = 3.885.
		/// </summary>
		private const float MAXZOOM = 3.75f;
		private const float MINZOOM = 0.05f;
		private const float ZOOMSTEP = 0.05f;
		private const float DEFAULTSCALE = 0.25f;

		private const float PRIMARY_SCALE_FACTOR = 4f;

		private Sim simulation;

		private SVGraphic graphic;
		private readonly Cursor hand;
		private readonly Cursor grab;

		private Dictionary<CatenaryGroup, Group> index;

		private readonly Color NORMAL_SCHEMATIC_COLOR = System.Drawing.Color.FromArgb(50, 50, 50);
		private Color UNPOWERED_SCHEMATIC_COLOR = System.Drawing.Color.FromArgb(255, 255, 0);
		private readonly Color BACKGROUND = System.Drawing.Color.FromArgb(0, 0, 0);

		private float scale = DEFAULTSCALE;
		public float Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>
		/// Created on first use, so Connect can add to it without separate setup.
		/// </summary>
		private Dictionary<CatenaryGroup, Group> Index
		{
			get
			{
				if (index == null)
				{
					index = new Dictionary<CatenaryGroup, Group>();
				}
				return index;
			}
		}

		private bool updateRequired = false;
		/// <summary>
		/// Setting true while unlocked renders and clears the flag at once, so the flag only stays
		/// true while Locked.
		/// </summary>
		private bool UpdateRequired
		{
			get
			{
				return updateRequired;
			}
			set
			{
				if (updateRequired != value)
				{
					updateRequired = value;
					if (!Locked && updateRequired)
					{
						Render();
						updateRequired = false;
					}
				}
			}
		}

		private bool locked = false;
		/// <summary>
		/// Lifting the lock renders once if an update was requested while it was held.
		/// </summary>
		public bool Locked
		{
			get
			{
				return locked;
			}
			set
			{
				// if we changed lock state to false (verified by this state check)...
				if (Locked && !value)
				{
					// ... change the state ...
					locked = value;
					if (UpdateRequired)
					{
						Render();
						UpdateRequired = false;
					}
				}
				// otherwise (we're raising the lock ) ...
				else
				{
					// lock
					locked = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Saved location and size are applied only when RememberWorkspace is set and each value
		/// passes Is.Valid. The wheel handler is attached to the form itself.
		/// </summary>
		public CatenaryOverview(SimpleSignals.Simulation.Sim simulation)
		{
			InitializeComponent();

			this.simulation = simulation;

			panel.BackColor = BACKGROUND;

			hand = CustomCursors.CreateCursor(Properties.Resources.hand, 0, 0);
			grab = CustomCursors.CreateCursor(Properties.Resources.grab, 0, 0);

			if (Settings.Default.RememberWorkspace)
			{
				if (Is.Valid(Settings.Default.CatenaryOverviewLocation))
				{
					this.Location = Settings.Default.CatenaryOverviewLocation;
				}
				if (Is.Valid(Settings.Default.CatenaryOverviewSize))
				{
					this.Size = Settings.Default.CatenaryOverviewSize;
				}
			}

			this.panel.Cursor = hand;

			this.Scale = DEFAULTSCALE;

			this.CenterCanvas();

			this.MouseWheel += new MouseEventHandler(panel_MouseWheel);
		}

		private void CenterCanvas()
		{
		}

		/// <summary>
		/// For each catenary group, subscribes to power changes, looks up the SVG group whose ID
		/// matches, and applies the group's current state.
		/// </summary>
		public void Connect()
		{
			for (int i = 0; i < simulation.catenaryGroups.Count; i++)
			{
				simulation.catenaryGroups[i].onPowerChange += new OnCatenaryPowerChange(CatenaryOverview_onPowerChange);

				var match = graphic.Groups.Find(delegate(Group group)
				{
					return (group.ID == ((SimpleSignals.Simulation.Group)(simulation.catenaryGroups[i])).ID);
				});

				// Groups without an SVG counterpart stay out of the index, and Update then ignores
				// them; the key check lets a repeated Connect skip groups already indexed.
				if (match != null && !Index.ContainsKey(simulation.catenaryGroups[i]))
				{
					this.Index.Add(simulation.catenaryGroups[i], match);
				}

				this.Update(simulation.catenaryGroups[i]);
			}
		}
		/// <summary>
		/// Removing with a new delegate instance works because delegates compare equal by target
		/// and method.
		/// </summary>
		public void Disconnect()
		{
			for (int i = 0; i < simulation.catenaryGroups.Count; i++)
			{
				simulation.catenaryGroups[i].onPowerChange -= new OnCatenaryPowerChange(CatenaryOverview_onPowerChange);
			}
			simulation = null;
		}

		private void CatenaryOverview_onPowerChange(CatenaryGroup group)
		{
			Update(group);
		}
		/// <summary>
		/// A powered group draws dark grey at width 1; an unpowered group draws in its own UIColor
		/// at width 2, so outages stand out.
		/// </summary>
		private void Update(CatenaryGroup group)
		{
			if (index.ContainsKey(group))
			{
				if (group.Powered)
				{
					index[group].DrawColor = NORMAL_SCHEMATIC_COLOR;
					index[group].LineWidth = 1;
				}
				else
				{
					index[group].DrawColor = group.UIColor;
					index[group].LineWidth = 2;
				}
				UpdateRequired = true;
			}
		}

		private void LoadGraphic()
		{
			XmlDataDocument svg = new XmlDataDocument();

			string str;

				// The plan is held as a byte array in the panel resources and decoded as UTF-8
				// text before parsing.
				str = System.Text.Encoding.UTF8.GetString((byte[])simulation.rmPanel.GetObject("catenary_plan"));
			svg.LoadXml(str);

			// The SVG is read at four times its size.
			graphic = new SVGraphic(svg, PRIMARY_SCALE_FACTOR);

			// aim to centre the signals - at least... I think that's what I'm doing here...

			graphic.ZoomPoint = new PointF(-graphic.CanvasHalfWidth, -graphic.CanvasHalfHeight);
		}

		private void SetLoadTime(long milliseconds)
		{
		}
		private void MainForm_Shown(object sender, EventArgs e)
		{
			Render();
		}
		private void Render()
		{
		}
		/// <summary>
		/// Window geometry is saved on every close when RememberWorkspace is set.
		/// </summary>
		private void CatenaryOverview_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (Settings.Default.RememberWorkspace)
			{
				Settings.Default.CatenaryOverviewSize = Size;
				Settings.Default.CatenaryOverviewLocation = Location;
			}

			// only when closed by the user pressing the upper right X button
			if (e.CloseReason == CloseReason.UserClosing)
			{
				// A close by the user is cancelled and the form hidden, so it can be shown again;
				// other close reasons proceed.
				e.Cancel = true; // set Cancel property of FormClosingEventArgs as true
				this.Hide(); // hide the form
			}
		}

		#region pan controls

		private bool dragging = false;
		public bool Dragging
		{
			get
			{
				return dragging;
			}
			set
			{
				if (dragging != value)
				{
					dragging = value;
				}
			}
		}
		private Point dragPoint;
		
		public Point DragPoint
		{
			get
			{
				return dragPoint;
			}
			set
			{
				dragPoint = value;
			}
		}
		#endregion

		/// <summary>
		/// Records where the drag began and shows the grab cursor.
		/// </summary>
		private void canvas_MouseDown(object sender, MouseEventArgs e)
		{
			this.Dragging = true;
			this.DragPoint = e.Location;

			panel.Cursor = grab;
		}

		private void canvas_MouseLeave(object sender, EventArgs e)
		{
			this.Dragging = false;
			panel.Cursor = Cursors.Default;
		}

		private void canvas_MouseUp(object sender, MouseEventArgs e)
		{
			Dragging = false;
			panel.Cursor = hand;
		}

		private void canvas_MouseMove(object sender, MouseEventArgs e)
		{
			
		}

		private void panel_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void panel_MouseUp(object sender, MouseEventArgs e)
		{
			Dragging = false;
			panel.Cursor = hand;
		}

		private void panel_MouseMove(object sender, MouseEventArgs e)
		{
		}
		
		#region toolstrip handlers
		/// <summary>
		/// Zooms in by five percent, e.g. 0.25 becomes 0.2625.
		/// </summary>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			if (Scale < MAXZOOM)
			{
				Scale *= (1f + ZOOMSTEP);

				Render();
			}
			
		}

		/// <summary>
		/// Zooms out by five percent, e.g. 0.25 becomes 0.2375.
		/// </summary>
		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			if (Scale > MINZOOM)
			{
				Scale *= (1f - ZOOMSTEP);

				Render();
			}
		}

		#endregion

		private void panel_SizeChanged(object sender, EventArgs e)
		{
			CenterCanvas();
		}

		private void toolStrip1_MouseEnter(object sender, EventArgs e)
		{
			panel.Cursor = Cursors.Default;
		}

		private void canvas_MouseEnter(object sender, EventArgs e)
		{
			panel.Cursor = hand;
		}

		private void panel_MouseEnter(object sender, EventArgs e)
		{
			panel.Cursor = hand;
		}

		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// Delta counts 120 per wheel notch, so one notch up multiplies by 1.05, one notch down by
		/// 0.95, and two notches reported together by 1.10 or 0.90.
		/// </summary>
		private void panel_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
			{
				if (Scale < 3.75f)
				{
					Scale *= (1f + (ZOOMSTEP * ((float)e.Delta / 120)));

					Render();
				}
			}
			else
			{
				if (Scale > MINZOOM)
				{
					Scale *= (1f + (ZOOMSTEP * ((float)e.Delta / 120)));
					Render();
				}
			}
		}
	}
}
