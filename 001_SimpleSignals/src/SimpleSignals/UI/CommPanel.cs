/*
 * A WinForms control that draws simulation elements and passes mouse presses and releases to them.
 * Call elements are drawn on their own canvas and all other elements on one shared bitmap.
 * Elements added through AddElement are drawn at once and redrawn on each state change, which is
 * then passed on to onElementChange subscribers. An element's bitmap is found by looking up its
 * state name in elementIndices and using the result as an index into the image list; hit-testing
 * uses that bitmap's size. Mouse input is ignored while the simulation timer is paused, and a
 * press is refused with a message while the communication system is locked to another element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common;
using SimpleSignals.Simulation;
using Common.Helpers;

namespace SimpleSignals.UI
{
	public partial class CommPanel : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Along with the element, the handler also receives the state the element had before the
        /// change.
        /// </summary>
        public delegate void OnElementChange(object sender, EventArgs e, Element.ElementState previous);
        public delegate void OnUserMessage(string message);

        public event OnElementChange onElementChange;
        public event OnUserMessage onUserMessage;

        /// <summary>
        /// The constructor gives this same list instance to commSystem.elements, so elements added
        /// here are also in the communication system's list.
        /// </summary>
        public List<Element> elements;
        private List<Bitmap> images;
        /// <summary>
        /// Keys are ElementState names from ToString(), and values are indexes into images; a state
        /// with no key makes BitmapWithState throw KeyNotFoundException.
        /// </summary>
        private Dictionary<String, int> elementIndices;
   
        public PictureBox canvas;
        private Color background;

        /// <summary>
        /// Holds the name of the font the platform resolves for the generic sans-serif family;
        /// every label in Draw is created with it.
        /// </summary>
        string FONTNAME = new Font(FontFamily.GenericSansSerif, FONTSIZE, GraphicsUnit.Pixel).Name;

        private const int FONTSIZE = 9;
        private PrivateFontCollection fonts;

        public Comm.CommSystem commSystem;
        private Sim simulation;
        
        public Comm.CommSystem CommunicationSystem
        {
            get { return commSystem; }
            set { commSystem = value; }
        }

		/// <summary>
		/// The elements parameter is the bitmap list that is stored in images, while the panel's
		/// own element list starts empty.
		/// </summary>
		public CommPanel(Control parent, Size size, Color background, List<Bitmap> elements, Dictionary<String, int> elementIndices, Sim simulation)
		{
			InitializeComponent();
			
			this.simulation = simulation;
			
			this.Size = size;
			this.background = background;
			
			this.Parent = parent;
			
            this.elements = new List<Element>();
            this.elementIndices = elementIndices;

            images = elements;

            InitBase(background, size);

            fonts = new PrivateFontCollection();

            // CommConversation.commSystem is static, so the panel constructed last sets the system
            // every conversation uses.
            commSystem = new SimpleSignals.Comm.CommSystem(simulation);

            commSystem.elements = this.elements;
            SimpleSignals.Comm.CommConversation.commSystem = commSystem;
        }

		public void Unload()
		{
			// Handlers are detached before each element unloads, so no late state change can
			// redraw on a canvas that is being disposed.
			foreach(Element e in elements)
			{
				e.onElementStateChange -= element_onElementStateChange;
				e.Unload();
			}
			
			elements.Clear();
			
			// The image is disposed before the canvas that shows it, and any failure, such as an
			// uncreated canvas, is swallowed.
			try
			{canvas.Image.Dispose();}
			catch{}
			
			try
			{canvas.Dispose();}
			catch{}
		}
		
		/// <summary>
		/// The argument must be a byte array, or the cast throws InvalidCastException; the array is
		/// pinned so its address stays fixed for AddMemoryFont.
		/// </summary>
		public void AddFont(Object font)
		{
			byte[] fontb = (byte[])font;
			
			GCHandle fontHandle = GCHandle.Alloc(font, GCHandleType.Pinned);
			
			fonts.AddMemoryFont(fontHandle.AddrOfPinnedObject(), fontb.Length);
		}
		
		/// <summary>
		/// Creates the shared canvas at the panel's size and fills it with the background color
		/// before any element is drawn.
		/// </summary>
		private void InitBase(Color color, Size size)
		{
			canvas = new PictureBox();
			canvas.Parent = this;
			canvas.Size = size;
			canvas.Image = new Bitmap(size.Width, size.Height);

            Graphics g = Graphics.FromImage(canvas.Image);
            g.Clear(color);
            g.Dispose();

            canvas.MouseDown += canvas_MouseDown;  
            canvas.MouseUp += canvas_MouseUp;
            canvas.MouseEnter += canvas_MouseEnter;
		}

        /// <summary>
        /// The first non-Call element in list order whose bitmap contains the point receives the
        /// release, so list order decides which of two overlapping elements wins; releases skip the
        /// lock check that presses apply.
        /// </summary>
        public void canvas_MouseUp(object sender, MouseEventArgs e)
        {
			if(!simulation.timer.Paused)
			{
	            Element pressing = null;

	            foreach (Element element in elements)
	            {
	                if (element.Type != Element.ElementType.Call && Within(e.Location, element))
	                {
	                    pressing = element; 
	                    break;
	                }
	            }

	            if (pressing != null)
	            {
	                pressing.Release(e.Button); 
	            }
			}
        }

        private void canvas_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both edges are inclusive, so a 40x20 bitmap at (10,10) accepts X from 10 to 50 and Y
        /// from 10 to 30, and the bitmap is the one for the element's current state.
        /// </summary>
        public bool Within(Point p, Element element)
        {
            if (p.X >= element.Location.X && p.X <=
                element.Location.X + BitmapWithState (element.State).Width)
            {
                if (p.Y >= element.Location.Y && p.Y <= element.Location.Y + BitmapWithState(element.State).Height)
                {
                    return true;
                }
            }

            return false;
        }

        public void canvas_MouseDown(object sender, MouseEventArgs e)
        {
			if(!simulation.timer.Paused)
			{
	            Element pressing = null;

	            foreach (Element element in elements)
	            {
	                if (Within(e.Location, element) && element.Type != Element.ElementType.Call)
	                {
	                    pressing = element;
	                    break;
	                }
	            }

	            if (pressing != null)
	            {
	                // A press is accepted when the system is unlocked, or when the locked-to
	                // element is the pressed element or its Top or Bottom.
	                if (commSystem.Locked && commSystem.unlockedElement != pressing.Top && commSystem.unlockedElement != pressing.Bottom && commSystem.unlockedElement != pressing)
	                {
	                    OnMessage(simulation.Loc.Get(65u, "Please Finish The Current Conversation."));
	                }
	                else
	                {
	                    pressing.Press(e.Button);
	                    // Sending an empty string clears any earlier refusal message shown to the
	                    // user.
	                    OnMessage("");
	                }
	            }
			}
        }

        protected virtual void OnChange(Element element, EventArgs e, Element.ElementState previous)
        {
            if (null != onElementChange)
            {
                onElementChange(element, e, previous);
            }
        }

        protected virtual void OnMessage(string message)
        {
            if (null != onUserMessage)
            {
                onUserMessage(message);
            }
        }

        public void AddElement(Element element)
        {
            elements.Add(element);
			element.onElementStateChange += element_onElementStateChange;  
			Draw(element);
        }
		
		/// <summary>
		/// The element is redrawn before the change is forwarded, so listeners see the updated
		/// canvas; a sender that is not an Element makes Draw fail on null.
		/// </summary>
		void element_onElementStateChange (object sender, EventArgs e, Element.ElementState previous)
		{
			Draw(sender as Element);
            OnChange(sender as Element, new EventArgs(), previous);
		}

        private void Draw(Element element)
        {
            Graphics g;
            
            if (element.Type == Element.ElementType.Call)
            {
                g = Graphics.FromImage(element.canvas.Image);
            }
            else
            {
                g = Graphics.FromImage(canvas.Image);
            }

            Bitmap bitmap = BitmapWithState(element.State);

            // Only the new bitmap's rectangle is cleared, so anything left by a larger earlier
            // bitmap outside that area stays.
            g.FillRectangle(new SolidBrush(background), new Rectangle(element.Location, bitmap.Size));
            g.DrawImageUnscaled(bitmap, element.Location); 
            
            // Turns off antialiasing, so the small pixel-sized labels are drawn in hard single-bit
            // pixels.
            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            
			switch(element.Type)
			{
				case Element.ElementType.Call:
				{
					using (Font font = new Font(FONTNAME, FONTSIZE, GraphicsUnit.Pixel))
					{
						DrawString(g, "Wekken", font, element, bitmap, 5);
					}
					
					break;
				}
				case Element.ElementType.Neighbour:
				{
					using (Font font = new Font(FONTNAME, FONTSIZE, GraphicsUnit.Pixel))
					{
						DrawString(g, element.Name.TitleCase(), font, element, bitmap, 5);
					}
					
					break;
				}
				case Element.ElementType.Signal:
				{
					using (Font font = new Font(FONTNAME, FONTSIZE, GraphicsUnit.Pixel))
					{
						// Signal, Track and Block elements get two labels, the first 60 pixels and
						// the second 5 pixels above the bitmap bottom; Track names are drawn
						// without title-casing.
						DrawString(g, element.Name.TitleCase(), font, element, bitmap, 60);
						DrawString(g, element.NameB.TitleCase(), font, element, bitmap, 5);
					}
					
					break;
				}
                case Element.ElementType.Track:
                {
                    using (Font font = new Font(FONTNAME, FONTSIZE, GraphicsUnit.Pixel))
                    {
                        DrawString(g, element.Name, font, element, bitmap, 60);
                        DrawString(g, element.NameB, font, element, bitmap, 5);
                    }

                    break;
                }
                case Element.ElementType.Block:
                {
                    using (Font font = new Font(FONTNAME, FONTSIZE, GraphicsUnit.Pixel))
                    {
                        DrawString(g, element.Name.TitleCase(), font, element, bitmap, 60);
                        DrawString(g, element.NameB.TitleCase(), font, element, bitmap, 5);
                    }

                    break;
                }
			}

            g.Dispose();
            
            // Only the canvas that was drawn on is invalidated, so only that PictureBox repaints.
            if (element.Type == Element.ElementType.Call)
            {
                element.canvas.Invalidate();
            }
            else
            {
                canvas.Invalidate();
            }
        }
        
        /// <summary>
        /// Centers the text over the bitmap and sets its bottom offset pixels above the bitmap's
        /// bottom edge. For example, with a bitmap of 41x80 at (100,0), text 20x11 and offset 5, X
        /// is 20 - 10 + 100 = 110, because the width halving uses integer division, and Y is 0 + 80
        /// - 11 - 5 = 64.
        /// </summary>
        private void DrawString(Graphics g, string label, Font f, Element element, Bitmap bmp, int offset)
        {
            SizeF size = g.MeasureString(label, f);

            g.DrawString(label, f, new SolidBrush(Color.Black),
                                   new PointF(((bmp.Width / 2) - (size.Width / 2)) + element.Location.X, element.Location.Y +
                                            bmp.Height - size.Height - offset));
        }
        
		private Bitmap BitmapWithState(Element.ElementState state)
		{
			return images[elementIndices[state.ToString()]];
		}
	}
}
