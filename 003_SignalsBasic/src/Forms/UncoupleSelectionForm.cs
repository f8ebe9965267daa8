using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SimpleSignals;
using SimpleSignals.Vehicles;
using Direction = SimpleSignals.Vehicles.Direction;
using SimpleSignals.Simulation;

namespace Signals_Basic.Forms
{
/// <summary>
/// The class for the the Uncouple Form.
/// </summary>
public partial class UncoupleSelectionForm : System.Windows.Forms.Form
{
    #region Consist drawing constants

    /// <summary>
    /// Border width of the selected vehicles on the graphical display of the consist
    /// </summary>
    private const int BORDER_WIDTH = 3;

    /// <summary>
    /// The width of the coupler between vehicles shown on the graphical display of the consist
    /// </summary>
    private const int COUPLER_WIDTH = 2;

    /// <summary>
    /// The height of the vehicle blocks that make up the graphical display of the consist
    /// </summary>
    private const int VEHICLE_HEIGHT = 42;

    /// <summary>
    /// The padding for the text on the vehicle blocks that make up the graphical display of the consist
    /// </summary>
    private const int VEHICLE_TEXT_MARGIN = 8;

    /// <summary>
    /// The height of the unit labels
    /// </summary>
    private const int VEHICLE_TOP_MARGIN = 20;

    /// <summary>
    /// The top margin of the consist displayed graphically
    /// </summary>
    private const int TOP_MARGIN = 8;

    /// <summary>
    /// The bottom margin of the consist displayed graphically
    /// </summary>
    private const int VEHICLE_BOTTOM_MARGIN = 20;

    /// <summary>
    /// The width (horizontal) of the arrows shown when the user is moving their mouse around the consist
    /// </summary>
    private const int HOVER_ARROW_WIDTH = 16;

    /// <summary>
    /// The height (vertical) of the arrows shown when the user is moving their mouse around the consist
    /// </summary>
    private const int HOVER_ARROW_HEIGHT = 25;

    /// <summary>
    /// The width (horizontal) of the arrows shown when the form is first displayed and the original
    /// coupling position is drawn
    /// </summary>
    private const int ORIGINAL_ARROW_WIDTH = 16;

    /// <summary>
    /// The height (vertical) of the arrows shown when the form is first dispalyed and the original
    /// coupling position is drawn
    /// </summary>
    private const int ORIGINAL_ARROW_HEIGHT = 25;

    #endregion // Consist drawing constants

    #region Fields

    private Sim simulation;
    private string trainID;
    private Direction direction;
    private RollingStockList vehicles;
    /// <summary>
    /// Keys are vehicle indices in the rolling stock list, not drawing order. Rectangles are in
    /// bitmap pixels.
    /// </summary>
    private Dictionary<int, Rectangle> vehicleRectangles;
    private double pixPerM;
    private double totalWidth;
    private int originalIndex;
    /// <summary>
    /// Both indices count couplings as OriginalPoint does. When the list's reference direction is
    /// Left, that count runs from the other end of the list.
    /// </summary>
    private int selectedIndex;

    #endregion // Fields

    #region Properties

    /// <summary>
    /// The simulation this form belongs to
    /// </summary>
    public Sim Simulation
    {
        get { return simulation; }
        set { simulation = value; }
    }

    /// <summary>
    /// The ID of the train being uncoupled
    /// </summary>
    public string TrainID
    {
        get { return trainID; }
        set { trainID = value; }
    }

    /// <summary>
    /// Which direction faces up the consist list
    /// </summary>
    public Direction Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    /// <summary>
    /// The consist information
    /// </summary>
    public RollingStockList Vehicles
    {
        get { return vehicles; }
        set { vehicles = value; }
    }

    /// <summary>
    /// The drawn rectangles of the vehicles, keyed by vehicle index
    /// </summary>
    public Dictionary<int, Rectangle> VehicleRectangles
    {
        get { return vehicleRectangles; }
        set { vehicleRectangles = value; }
    }

    /// <summary>
    /// The scale of the drawing in pixels per meter
    /// </summary>
    public double PixPerM
    {
        get { return pixPerM; }
        set { pixPerM = value; }
    }

    /// <summary>
    /// The total width in pixels of the drawn consist
    /// </summary>
    public double TotalWidth
    {
        get { return totalWidth; }
        set { totalWidth = value; }
    }

    /// <summary>
    /// The picture box on which the consist is drawn, depending on the direction
    /// </summary>
    private PictureBox ConsistPictureBox
    {
        get
        {
            // Every drawing and sizing call goes through this property. Direction must therefore
            // be set before anything is drawn, and must not change afterwards, or later calls land
            // on the other picture box.
            if (Direction == Direction.Left)
            {
                return leftConsistPictureBox;
            }

            return rightConsistPictureBox;
        }
    }

    /// <summary>
    /// The index of the original coupling point. Setting it draws the original arrow.
    /// </summary>
    public int OriginalIndex
    {
        get { return originalIndex; }
        set
        {
            originalIndex = value;
            DrawOriginal();
        }
    }

    /// <summary>
    /// The index of the selected coupling point. Setting it redraws the arrows.
    /// </summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            // Assigning the value already stored does nothing, so no erase or redraw takes place.
            if (selectedIndex != value)
            {
                selectedIndex = value;
                // Erasing clears the whole top strip, which holds both arrows. The original arrow
                // is repainted before the selected one so the selected arrow stays on top when
                // both point at the same coupling.
                EraseSelected();
                DrawOriginal();
                DrawSelected();
            }
        }
    }

    #endregion // Properties

    #region Consist Display Colors
    /// <summary>
    /// The color of the graphical rectangles representing empty vehicles with no traction or pantograph
    /// capabilities (think tank cars and other typical unmotorized freight vehicles)
    /// </summary>
    private readonly Color NOTRACTION_NOPANTO_EMPTY = Color.FromArgb(200, 200, 200);

    /// <summary>
    /// The color of the graphical rectangles representing loaded vehicles with no traction or pantograph
    /// capabilities (think tank cars and other typical unmotorized freight vehicles)
    /// </summary>
    private readonly Color NOTRACTION_NOPANTO_LOADED = Color.FromArgb(255, 0, 0);

    /// <summary>
    /// The color of the graphical rectangles representing vehicles with traction but without pantograph
    /// capabilities - IE: Cab Cars, Steam Locomotives
    /// </summary>
    private readonly Color HASTRACTION_NOPANTO = Color.FromArgb(255, 255, 60);

    /// <summary>
    /// The color of the graphical rectangles representing vehicles with traction but without pantograph
    /// capabilities - IE: Cab Cars, Steam Locomotives - and are more than 25 scaled meters long.
    /// </summary>
    private readonly Color HASTRACTION_NOPANTO_ISTRAINSET = Color.FromArgb(220, 255, 60);

    /// <summary>
    /// The color of the graphical rectangles representing vehicles with both traction and pantograph
    /// capabilities - Electric Locomotives
    /// </summary>
    private readonly Color HASTRACTION_HASPANTO = Color.FromArgb(255, 255, 60);

    /// <summary>
    /// The color of the graphical rectangles representing vehicles with both traction and pantograph
    /// capabilities - Electric Locomotives - and are more than 25 scaled meters long.
    /// </summary>
    private readonly Color HASTRACTION_HASPANTO_ISTRAINSET = Color.FromArgb(220, 255, 60);

    /// <summary>
    /// These vehicles require a special border. This color is the border color.
    /// </summary>
    private readonly Color HASTRACTION_HASPANTO_BORDER = Color.FromArgb(100, 100, 255);

    /// <summary>
    /// The color to draw the text on the graphical rectangles representing the vehicles (the descriptions)
    /// </summary>
    private readonly Color CONSIST_TEXT_COLOR = Color.FromArgb(50, 50, 50);

    /// <summary>
    /// The color of the arrows shown when drawing the mouse-over consist
    /// </summary>
    private readonly Color COUPLE_ARROW_COLOR = Color.FromArgb(0, 73, 238);

    /// <summary>
    /// The color of the arrows shown when drawing the original coupling point
    /// </summary>
    private readonly Color ORIGINAL_ARROW_COLOR = Color.FromArgb(246, 191, 191);

    /// <summary>
    /// The color of the arrows shown when drawing the selected coupler
    /// </summary>
    private readonly Color SELECTED_ARROW_COLOR = Color.FromArgb(218, 0, 0);
    #endregion

    #region Consist Display Fonts

    /// <summary>
    /// The font for the descriptions of the vehicles
    /// </summary>
    private readonly Font CONSIST_FONT = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);

    /// <summary>
    /// The font for the numbering of the vehicles
    /// </summary>
    private readonly Font CONSIST_VEHICLE_NUMBER_FONT = new Font(FontFamily.GenericSansSerif, 8);

    #endregion

    #region Privates

    /// <summary>
    /// The hovered index. This will be passed out of the method that displays this form if the
    /// user clicks OK.
    /// </summary>
    private int hoveredIndex = -1;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="simulation">Required so we can determine the StoppedSpeed threshhold</param>
    /// <param name="direction">Which direction faces up the consist list?</param>
    /// <param name="vehicles">The consist information</param>
    /// <param name="currentIndex">The location of the coupler indicator arrows</param>
    public UncoupleSelectionForm(
        Sim simulation,
        Direction direction,
        RollingStockList vehicles,
        int currentIndex,
        string title)
    {
       InitializeComponent();
        Simulation = simulation;
        // The dictionary must exist before ShowConsist, because drawing adds one rectangle per
        // vehicle index to it.
        VehicleRectangles = new Dictionary<int, Rectangle>();
        ShowConsist(direction, vehicles);
        // This must follow ShowConsist: the setter draws at once into the bitmap and looks up
        // rectangles that only exist after the vehicles are drawn.
        OriginalIndex = currentIndex;
        // This follows OriginalIndex because the setter whitens the top strip and then repaints
        // both arrows. The selected arrow goes on last, over the pale original one.
        SelectedIndex = currentIndex;
        this.Text = title;
    }

    /// <summary>
    /// Draws the consist vehicles
    /// </summary>
    /// <param name="direction">Which direction faces up the consist list?</param>
    /// <param name="vehicles">The consist information</param>
    private void ShowConsist(
        Direction direction,
        RollingStockList vehicles)
    {
        // Direction is assigned first because ConsistPictureBox and the layout both depend on it.
        Direction = direction;
        Vehicles = vehicles;
        ConfigureForm();
    }

    /// <summary>
    /// Draws the consist vehicles
    /// </summary>
    private void ConfigureForm()
    {
        // Drawing comes first because PostDrawConfig scrolls to the maximum, and that range is
        // fixed by the AutoScrollMinSize set while drawing.
        DrawVehicles();
        PostDrawConfig();
    }

    /// <summary>
    /// Post-drawing further method calls to configure the form (how it looks, what to show)
    /// </summary>
    private void PostDrawConfig()
    {
        SetArrows();

        if (Direction == Direction.Right)
        {
            leftScrollWindow.Visible = false;
            rightScrollWindow.Visible = true;
            rightScrollWindow.Top = TOP_MARGIN;
            // The scroll window sits at y = 8 and vehicles start 20 px down the bitmap, so the
            // arrow at y = 28 lines up with the top of the vehicles.
            rightArrow.Top = TOP_MARGIN + VEHICLE_TOP_MARGIN;
            // Need to set value of scroll bar twice - one time is not enough.
            rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
            rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
        }
        else
        {
            rightScrollWindow.Visible = false;
            leftScrollWindow.Visible = true;
            leftScrollWindow.Top = TOP_MARGIN;
            leftArrow.Top = TOP_MARGIN + VEHICLE_TOP_MARGIN;
        }
    }

    /// <summary>
    /// Draws the consist
    /// </summary>
    private void DrawVehicles()
    {
        // This must run before the picture box is sized, since the width comes from TotalWidth. It
        // also disposes any existing image.
        PreCalculateVehicles();

        // Dispose of the image if it was previously created
        if (ConsistPictureBox.Image != null)
        {
            ConsistPictureBox.Image.Dispose();
            ConsistPictureBox.Image = null;
        }

        // Set the new width and height of the picture box
        ConsistPictureBox.Width = (int) Math.Ceiling(TotalWidth);
        // 20 px arrow strip above, 42 px vehicles, 20 px hover strip below: 82 px in all.
        ConsistPictureBox.Height = VEHICLE_TOP_MARGIN + VEHICLE_HEIGHT + VEHICLE_BOTTOM_MARGIN;

        // Create a new bitmap as the image
        ConsistPictureBox.Image = new Bitmap(ConsistPictureBox.Width, ConsistPictureBox.Height);

        if (Direction == Direction.Right)
        {
            // The picture box is right-aligned in its window, and AutoScrollMinSize lets the
            // window scroll back over the part that overflows to the left.
            ConsistPictureBox.Left = rightScrollWindow.Width - ConsistPictureBox.Width;
            rightScrollWindow.AutoScrollMinSize = new Size(ConsistPictureBox.Width, 0);
        }

        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);

        // Undrawn pixels are transparent, so the white BackColor of the picture box shows through.
        g.Clear(Color.Transparent);

        int currentX = 0;

        // Drawing runs from the last index down to 0. The last vehicle in the list is therefore at
        // x = 0, and index i + 1 always lies left of index i.
        for (int i = vehicles.CarCount - 1; i >= 0; i--)
        {
            DrawVehicle(ref currentX, g, i);
        }

        g.Dispose();
    }

    /// <summary>
    /// Draws an individual vehicle
    /// </summary>
    /// <param name="g">The graphics object on which to draw</param>
    /// <param name="i">The vehicle index in the RollingStockList object</param>
    /// <param name="currentX">The location at which to draw this vehicle (left value of the rectangle)</param>
    private void DrawVehicle(ref int currentX, Graphics g, int i)
    {
        // Create and save the rectangle associated with this vehicle to be drawn
        Rectangle vehicleRectangle = new Rectangle(
            currentX,
            VEHICLE_TOP_MARGIN,
            (int) Math.Ceiling(vehicles[i].Length * PixPerM),
            VEHICLE_HEIGHT);
        // Dictionary.Add throws if the index is already present, so the dictionary has to be empty
        // whenever the vehicles are drawn.
        VehicleRectangles.Add(i, vehicleRectangle);

        bool isSpecialBorder = false;

        Brush rectangleFillBrush = null;

        // We're going to use a color depending on whether the car has traction and pantographs
        if (!vehicles[i].HasTraction && !vehicles[i].HasPantograph)
        {
            if (vehicles[i].Loaded)
            {
                rectangleFillBrush = new HatchBrush(HatchStyle.Percent20, NOTRACTION_NOPANTO_LOADED, NOTRACTION_NOPANTO_EMPTY);
            }
            else
            {
                rectangleFillBrush = new SolidBrush(NOTRACTION_NOPANTO_EMPTY);
            }
        }
        else if (vehicles[i].HasTraction && !vehicles[i].HasPantograph)
        {
            // Vehicles of 25 m or more get the train-set colour.
            if (vehicles[i].Length < 25)
            {
                rectangleFillBrush = new SolidBrush(HASTRACTION_NOPANTO);
            }
            else
            {
                rectangleFillBrush = new SolidBrush(HASTRACTION_NOPANTO_ISTRAINSET);
            }
        }
        else
        {
            // Special border
            isSpecialBorder = true;

            // This branch is reached by any vehicle with a pantograph, with or without traction.
            // Only these get the border.
            if (vehicles[i].Length < 25)
            {
                rectangleFillBrush = new SolidBrush(HASTRACTION_HASPANTO);
            }
            else
            {
                rectangleFillBrush = new SolidBrush(HASTRACTION_HASPANTO_ISTRAINSET);
            }
        }

        // Create colors & fonts
        SizeF vehicleDescriptionSize = g.MeasureString(vehicles[i].Description, CONSIST_FONT);
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        SolidBrush textBrush;

        // Draw
        if (isSpecialBorder)
        {
            SolidBrush borderBrush = new SolidBrush(HASTRACTION_HASPANTO_BORDER);
            // The whole rectangle is filled in the border colour, then an inset fill leaves
            // BORDER_WIDTH showing on each side. With a 42 px height the inner fill is 36 px high,
            // and 6 px narrower.
            g.FillRectangle(borderBrush, vehicleRectangle);
            g.FillRectangle(rectangleFillBrush,
                new Rectangle(
                    vehicleRectangle.X + BORDER_WIDTH,
                    vehicleRectangle.Y + BORDER_WIDTH,
                    vehicleRectangle.Width - (2 * BORDER_WIDTH),
                    vehicleRectangle.Height - (2 * BORDER_WIDTH)));
            borderBrush.Dispose();
        }
        else
        {
            g.FillRectangle(rectangleFillBrush, vehicleRectangle);
        }

        rectangleFillBrush.Dispose();

        textBrush = new SolidBrush(CONSIST_TEXT_COLOR);
        // The description is centred both ways inside the vehicle rectangle, using the size
        // measured above.
        g.DrawString(
            vehicles[i].Description,
            CONSIST_FONT,
            textBrush,
            new PointF((vehicleRectangle.Width - vehicleDescriptionSize.Width) / (float) 2 + vehicleRectangle.X,
                (vehicleRectangle.Height - vehicleDescriptionSize.Height) / (float) 2 + vehicleRectangle.Y));

        int vehicleNumber = i;

        if (vehicles.ReferenceDirection == Direction.Left)
        {
            // With a Left reference direction the numbering runs the other way. For 5
            // vehicles, index 4 (drawn at x = 0) shows as 1 and index 0 shows as 5. Otherwise
            // index i shows as i + 1.
            vehicleNumber = vehicles.CarCount - i - 1;
        }

        vehicleNumber += 1;

        // y = 23 puts the number 3 px below the top of the vehicle (VEHICLE_TOP_MARGIN is 20), and
        // x is 3 px in from the vehicle's left edge.
        g.DrawString(
            vehicleNumber.ToString(),
            CONSIST_VEHICLE_NUMBER_FONT,
            textBrush,
            new PointF((float) (currentX + 3), (float) 23.0));

        // The step is the rectangle width plus the coupler gap. This matches the sum in
        // TotalPixelWidth, so the first vehicle in the list ends at the right edge of the bitmap.
        currentX += vehicleRectangle.Width + COUPLER_WIDTH;

        textBrush.Dispose();
    }

    /// <summary>
    /// This method calculates the pixel per meter and total width of the drawn consist
    /// </summary>
    private void PreCalculateVehicles()
    {
        // If there is no image on the picture box, create one. This is a temporary
        // solution to avoid having to pass the graphics object around to all the
        // drawing methods.
        if (ConsistPictureBox.Image == null)
        {
            // MeasureString needs a Graphics object, and a 1×1 bitmap is enough to get one.
            ConsistPictureBox.Image = new Bitmap(1, 1);
        }

        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        PixPerM = CalculatePixelPerMeter(g);
        TotalWidth = TotalPixelWidth(PixPerM);

        g.Dispose();
        // The measuring image is removed so DrawVehicles creates a bitmap of the full size. Any
        // image that was already there is gone after this call.
        ConsistPictureBox.Image.Dispose();
        ConsistPictureBox.Image = null;
    }

    /// <summary>
    /// Calculates the combine width in pixels of all the vehicles
    /// </summary>
    /// <param name="pxPerMeter">The current scale of the drawing</param>
    /// <returns></returns>
    private double TotalPixelWidth(double pxPerMeter)
    {
        double totalPixelWidth = 0;

        // For each vehicle in the current vehicle consist to be drawn
        for (int i = 0; i < vehicles.CarCount; i++)
        {
            // Each width is rounded up exactly as in DrawVehicle. Example at 4.5 px/m: 20 m gives
            // 90 and 15 m gives ceil(67.5) = 68, so 90 + 2 + 68 + 2 - 2 = 160.
            totalPixelWidth += Math.Ceiling(vehicles[i].Length * pxPerMeter) + COUPLER_WIDTH;
        }

        // This drops the gap after the last vehicle. With no vehicles the result is
        // -COUPLER_WIDTH.
        totalPixelWidth -= COUPLER_WIDTH;

        return totalPixelWidth;
    }

    /// <summary>
    /// Calculates the scale in pixels of the given area
    /// </summary>
    /// <param name="g">A graphics object on which we will calculate the scale</param>
    /// <returns>A double representing the scale</returns>
    private double CalculatePixelPerMeter(Graphics g)
    {
        double calculatedPixPerMeter = 0;

        for (int i = 0; i < vehicles.CarCount; i++)
        {
            SizeF vehicleDescription = g.MeasureString(vehicles[i].Description, CONSIST_FONT);
            double vehicleDescriptionPixelLength = vehicleDescription.Width + 2.0 * VEHICLE_TEXT_MARGIN;
            // A description 60 px wide on a 19 m vehicle needs (60 + 2 × 8) / 19 = 4 px/m.
            double vehiclePixPerMeter = vehicleDescriptionPixelLength / vehicles[i].Length;

            if (vehiclePixPerMeter > calculatedPixPerMeter)
            {
                calculatedPixPerMeter = vehiclePixPerMeter;
            }
        }

        // The largest ratio is kept so every description fits inside its vehicle with
        // VEHICLE_TEXT_MARGIN on each side. With no vehicles the scale is 0.
        return calculatedPixPerMeter;
    }

    /// <summary>
    /// Calculates which arrows need to be visible (how much)
    /// </summary>
    private void SetArrows()
    {
        if (Direction == Direction.Left)
        {
            leftArrow.Visible = true;
            rightArrow.Visible = false;
        }
        else
        {
            leftArrow.Visible = false;
            rightArrow.Visible = true;
        }
    }

    /// <summary>
    /// Click event handler for the Done button
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">EventArgs</param>
    private void doneButton_Click(
        object sender,
        EventArgs e)
    {
        DialogResult = DialogResult.OK;
        this.Close();
    }
    #endregion // Privates


    #region Consist graphical UI mouse over code

    /// <summary>
    /// Event handler for MouseMove inside the consist picturebox. Allows us to know where the mouse
    /// is and what to do about it.
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Mouse event args</param>
    private void ConsistPictureBox_MouseMove(
        object sender,
        MouseEventArgs e)
    {
        CalculateHoveredIndex(e.Location);
    }

    /// <summary>
    /// If the user is moving their mouse in the consist graphical display, the arrow indicator should follow
    /// their cursor. The location of this arrow is determined by the index of the couplers graphic the cursor
    /// is closest to (hovered index = ~ highlighted coupling point).
    /// </summary>
    public int HoveredIndex
    {
        get { return hoveredIndex; }
        set
        {
            if (value != hoveredIndex)
            {
                // The old arrow is erased before the new index is stored. Only a change of value
                // erases.
                EraseHoverPointer();
                hoveredIndex = value;

                // -1 means no coupling is under the mouse, so the strip is left blank.
                if (hoveredIndex >= 0)
                {
                    DrawHoverPointer();
                }
            }
        }
    }

    /// <summary>
    /// Erases the mouse hover pointer/arrows by drawing a rectangle of white over that part of the image.
    /// </summary>
    private void EraseHoverPointer()
    {
        // The white rectangle starts at y = 62, the bottom of the vehicles, and reaches past the
        // bitmap edge, so the whole lower strip is cleared.
        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        SolidBrush brush = new SolidBrush(Color.White);
        // this is a bit shotgun. may be bad for performance.
        g.FillRectangle(
            brush,
            new Rectangle(
                0,
                VEHICLE_TOP_MARGIN + VEHICLE_HEIGHT,
                ConsistPictureBox.Width,
                ConsistPictureBox.Height - VEHICLE_TOP_MARGIN + VEHICLE_HEIGHT));
        g.Dispose();
        ConsistPictureBox.Invalidate();
    }

    /// <summary>
    /// Erases the selected coupling arrows by drawing a rectangle of white over that part of the image.
    /// </summary>
    private void EraseSelected()
    {
        // The top strip, y = 0 to 20, holds both the original and the selected arrow, so this
        // erases both.
        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        SolidBrush brush = new SolidBrush(Color.White);
        // this is a bit shotgun. may be bad for performance.
        g.FillRectangle(
            brush,
            new Rectangle(
                0,
                0,
                ConsistPictureBox.Width,
                VEHICLE_TOP_MARGIN));
        g.Dispose();
        ConsistPictureBox.Invalidate();
    }

    /// <summary>
    /// Draws an arrow at the given index to indicate where the original coupling was(red)
    /// </summary>
    private void DrawOriginal()
    {
        // The triangle points down: its tip is at (8, 25) and its base lies along y = 0.
        PointF[] newOriginalPointer = new PointF[3]; // This defines the arrow shape we'll use for the of the arrows
        newOriginalPointer[0] = new PointF(ORIGINAL_ARROW_WIDTH / 2, ORIGINAL_ARROW_HEIGHT);
        newOriginalPointer[1] = new PointF(0, 0);
        newOriginalPointer[2] = new PointF(ORIGINAL_ARROW_WIDTH, 0);

        // OriginalPoint reads the dictionary, so an index outside 0 to CarCount - 2 throws
        // KeyNotFoundException.
        PointF[] original = Offset(newOriginalPointer, OriginalPoint(OriginalIndex));

        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        SolidBrush brush = new SolidBrush(ORIGINAL_ARROW_COLOR);
        g.PageUnit = GraphicsUnit.Pixel;
        g.SmoothingMode = SmoothingMode.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

        g.FillPolygon(brush, original, FillMode.Winding);

        g.Dispose();
        brush.Dispose();
        ConsistPictureBox.Invalidate();
    }

    /// <summary>
    /// Draws an arrow at the given index
    /// </summary>
    private void DrawSelected()
    {
        PointF[] selectedPointer = new PointF[3]; // This defines the arrow shape we'll use for the of the arrows
        selectedPointer[0] = new PointF(ORIGINAL_ARROW_WIDTH / 2, ORIGINAL_ARROW_HEIGHT);
        selectedPointer[1] = new PointF(0, 0);
        selectedPointer[2] = new PointF(ORIGINAL_ARROW_WIDTH, 0);

        // This uses the same shape as the original arrow, so a selected arrow at the original
        // coupling covers the pale one completely.
        PointF[] selected = Offset(selectedPointer, OriginalPoint(SelectedIndex));

        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        SolidBrush brush = new SolidBrush(SELECTED_ARROW_COLOR);
        g.PageUnit = GraphicsUnit.Pixel;
        g.SmoothingMode = SmoothingMode.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

        g.FillPolygon(brush, selected, FillMode.Winding);

        g.Dispose();
        brush.Dispose();
        ConsistPictureBox.Invalidate();
    }

    /// <summary>
    /// Draws an arrow at the given index to indicate where the coupling should occur if accepted
    /// </summary>
    private void DrawHoverPointer()
    {
        PointF[] hoverPointer = new PointF[3]; // This defines the arrow shape we'll use for the of the arrows
        // The hover triangle points up, with its tip at (8, 0), towards the vehicles above it.
        hoverPointer[0] = new PointF(HOVER_ARROW_WIDTH / 2, 0);
        hoverPointer[1] = new PointF(0, HOVER_ARROW_HEIGHT);
        hoverPointer[2] = new PointF(HOVER_ARROW_WIDTH, HOVER_ARROW_HEIGHT);

        // CouplePoint takes raw dictionary keys, unlike OriginalPoint, which may count from the
        // other end.
        PointF[] pointer = Offset(hoverPointer, CouplePoint(HoveredIndex));

        Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
        SolidBrush brush = new SolidBrush(COUPLE_ARROW_COLOR);
        g.PageUnit = GraphicsUnit.Pixel;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        g.SmoothingMode = SmoothingMode.HighQuality;

        g.FillPolygon(brush, pointer, FillMode.Winding);

        g.Dispose();
        brush.Dispose();
        ConsistPictureBox.Invalidate();
    }

    /// <summary>
    /// Offsets a list of points by a passed-in value
    /// </summary>
    /// <param name="hoverPointer">The original list of points</param>
    /// <param name="point">The value to offset each point by</param>
    /// <returns>A list of points which have all been offset</returns>
    private PointF[] Offset(PointF[] hoverPointer, PointF point)
    {
        PointF[] pointer = new PointF[hoverPointer.Length];
        for (int i = 0; i < hoverPointer.Length; i++)
        {
            // Copies are made so the template array is left untouched. PointF is a struct, so the
            // += below changes the array element in place.
            pointer[i] = new PointF(hoverPointer[i].X, hoverPointer[i].Y);
            pointer[i].X += point.X;
            pointer[i].Y += point.Y;
        }

        return pointer;
    }

    /// <summary>
    /// Helper function - uses the VehicleRectangles collection to get the rectangles of the
    /// vehicles we're uncoupling and return the point where the arrow that results from uncoupling
    /// should point. You can do this by taking the rightmost point (+) the width of the
    /// arrow (defined in this class) for the vehicle on the left and the leftmost point (-) the arrow
    /// width for the vehicle on the right, add those together, divide by the number of arrows (2),
    /// and you have the point at which that arrow should point towards.
    /// </summary>
    /// <param name="hovered">The hover index</param>
    /// <returns>The point at which the uncouple arrow should point</returns>
    private PointF CouplePoint(int hovered)
    {
        // Get the rectangles of the two vehicles:
        Rectangle leftRectangle = VehicleRectangles[hovered];
        // Key hovered + 1 must exist. Because drawing runs from high index to low, that vehicle
        // lies to the left of vehicle hovered.
        Rectangle rightRectangle = VehicleRectangles[hovered + 1];

        // Get the X and Y values, make correction for arrow width for X, return new PointF object:
        float x = rightRectangle.Right + ((float) (leftRectangle.Left - rightRectangle.Right) / (float) 2) - (HOVER_ARROW_WIDTH / 2);
        // Example: vehicle hovered + 1 ends at x = 90 and vehicle hovered starts at 92, so x = 90
        // + 1 - 8 = 83. The tip then sits at 91, the middle of the gap, at y = 62, the bottom of
        // the vehicles.
        return new PointF(x, (float) leftRectangle.Bottom);
    }


    /// <summary>
    /// Helper function - uses the VehicleRectangles collection to get the rectangles of the
    /// vehicles we're uncoupling and return the point where the arrow that results from uncoupling
    /// should point. You can do this by taking the rightmost point (+) the width of the
    /// arrow (defined in this class) for the vehicle on the left and the leftmost point (-) the arrow
    /// width for the vehicle on the right, add those together, divide by the number of arrows (2),
    /// and you have the point at which that arrow should point towards.
    /// Modified version of CouplePoint that determines orientation and shows the correct selectable
    /// area..
    /// </summary>
    /// <param name="hovered">The hover index</param>
    /// <returns>The point at which the uncouple arrow should point</returns>
    private PointF OriginalPoint(int hovered)
    {
        int leftIndex = hovered;

        int rightIndex = hovered + 1;

        // With a Left reference direction, coupling k lies between keys CarCount - k - 1 and
        // CarCount - k - 2. For 5 vehicles, k = 0 gives keys 4 and 3, the two leftmost.
        if (vehicles.ReferenceDirection == Direction.Left)
        {
            leftIndex = vehicles.CarCount - hovered - 1;
            rightIndex = vehicles.CarCount - hovered - 2;
        }

        // Get the rectangles of the two vehicles:
        Rectangle leftRectangle = VehicleRectangles[leftIndex];
        Rectangle rightRectangle = VehicleRectangles[rightIndex];

        // Get the X and Y values, make correction for arrow width for X, return new PointF object:
        float x;

        // Both branches take the point halfway between the Right edge of one rectangle and the
        // Left edge of the other, less half the arrow width. Direction only decides which
        // rectangle supplies which edge.
        if (Direction == Direction.Left)
        {
            x = leftRectangle.Right + ((float) (rightRectangle.Left - leftRectangle.Right) / (float) 2) - (ORIGINAL_ARROW_WIDTH / 2);
        }
        else
        {
            x = rightRectangle.Right + ((float) (leftRectangle.Left - rightRectangle.Right) / (float) 2) - (ORIGINAL_ARROW_WIDTH / 2);
        }

        // The arrow is 25 px tall and its tip is at its bottom, so the tip touches the vehicle top
        // at y = 20. The top 5 px fall above the bitmap.
        PointF point = new PointF(x, (float) (leftRectangle.Top - ORIGINAL_ARROW_HEIGHT));
        return point;
    }

    /// <summary>
    /// Helper function to calculate the index of the hovered point from the mouse coordinates. During
    /// testing, it was found that when the mouse was exactly between two points, two arrows would
    /// appear. The way the for loop works makes both evaluate to true, with the arrow assignments
    /// reversed. This function allows us to know if the mouse is exactly in the middle of two arrows
    /// in which case we shouldn't take any action.
    /// </summary>
    /// <param name="point">The point struct representing mouse coordinates</param>
    private void CalculateHoveredIndex(Point point)
    {
        // If we're hovering over a point that's
        // in the middle of two arrows, do nothing.
        // We only want one arrow to appear. Also,
        // don't worry if the point is less than the
        // last rectangle because it defines a
        // pointer between the point before it and
        // the point at Count like any other.
        bool isValid = true;

        // The first matching coupling wins. The spans between neighbouring centres do not overlap,
        // so at most one can match.
        for (int i = 0; i < VehicleRectangles.Count; i++)
        {
            // Only pairs i and i + 1 are tested, so the last index is never a coupling on its own.
            if (i + 1 < VehicleRectangles.Count && IsValidCouplingPoint(point, VehicleRectangles[i], VehicleRectangles[i + 1]))
            {
                isValid = false;
                HoveredIndex = i;
                break;
            }
        }

        if (isValid)
        {
            // No match gives -1. That includes a consist of a single vehicle and a mouse left of
            // the first centre or right of the last.
            HoveredIndex = -1;
        }
    }

    /// <summary>
    /// If we are hovering above either the left or the right consist arrow, we want to
    /// run the drawhoverpointer method, which will draw the arrow above the consist where
    /// appropriate.
    /// </summary>
    /// <param name="point">The mouse-over point struct</param>
    /// <param name="rectangleA">The rectangle of the point to the left of the point under the mouse</param>
    /// <param name="rectangleB">The rectangle of the point under the mouse</param>
    /// <returns>True if we are being hovered; false if hovering between two arrows</returns>
    private bool IsValidCouplingPoint(Point point, Rectangle rectangleA, Rectangle rectangleB)
    {
        bool isValid = false;

        // The comparisons are strict, so a point exactly on a vehicle's centre matches neither
        // neighbouring coupling. Half widths use integer division.
        if ((point.X > rectangleA.Left + (rectangleA.Width / 2)) && (point.X < rectangleB.Left + (rectangleB.Width / 2)) ||
            (point.X > rectangleB.Left + (rectangleB.Width / 2)) && (point.X < rectangleA.Left + (rectangleA.Width / 2)))
        {
            isValid = true;
        }

        return isValid;
    }

    #endregion

    #region Mouse click handlers
    /// <summary>
    /// Event handler to allow us to check if the
    /// user has clicked over an arrow (if so, set SelectedIndex)
    /// </summary>
    /// <param name="e">arguments from the mouse</param>
    private void ConsistPictureBox_MouseDown(
        object sender,
        MouseEventArgs e)
    {
        if (HoveredIndex >= 0)
        {
            if (vehicles.ReferenceDirection == Direction.Left)
            {
                // This converts a dictionary key into OriginalPoint's numbering. For 5 vehicles,
                // hover 1 gives 5 - 1 - 2 = 2, and OriginalPoint maps 2 back to keys 2 and 1, the
                // same gap.
                SelectedIndex = vehicles.CarCount - HoveredIndex - 2;
            }
            else
            {
                SelectedIndex = HoveredIndex;
            }
        }
    }
    #endregion // Mouse click handlers
}
}
