/*
 * Shows one train's makeup in a reusable tool window: a header image of totals and acceleration
 * estimates, a scrollable strip of colored vehicle boxes, and a timetable image with one column
 * per station. ShowConsist stores the train data in fields and then runs ConfigureForm, which
 * draws the header, the vehicle strip and the timetable into bitmaps, then places the controls and
 * sizes the window. Direction picks which of two scroll windows, arrows and picture boxes are
 * used, so it must be set before any drawing. Closing by the user only hides the form, so the same
 * instance can be shown again with new data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SimpleSignals;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using Direction = SimpleSignals.Vehicles.Direction;
using SimpleSignals.Infrastructure;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Signals_Basic.Forms
{
    public partial class ConsistViewerForm : Form
    {
        /// <summary>
        /// Pixel spacings for the header, the timetable columns and the vehicle strip.
        /// VEHICLE_TEXT_MARGIN is the minimum free space left on each side of a vehicle's label.
        /// </summary>
        private const int BELOW_TITLE = 3;
        private const int INFO_Y_SPACING = 2;
        private const int INFO_X_SPACING = 18;
        private const int BELOW_INFO = 5;
        private const int TOP_MARGIN = 4;
        private const int LEFT_MARGIN = 4;
        private const int BORDER_WIDTH = 3;
        private const int COUPLER_WIDTH = 2;
        private const int VEHICLE_HEIGHT = 42;
        private const int VEHICLE_TEXT_MARGIN = 8;

        /// <summary>
        /// Controls created in InitializeComponent. Each direction has its own scroll window,
        /// picture box and arrow, and only one set is visible at a time.
        /// </summary>
        ScrollableControl leftScrollWindow;
        PictureBox leftConsistPictureBox;
        PictureBox leftArrow;
        PictureBox rightArrow;
        PictureBox infoBox;
        ScrollableControl rightScrollWindow;
        PictureBox rightConsistPictureBox;
        PictureBox timetableInfo;


        /// <summary>
        /// All vehicle-strip drawing goes through this property, so the bitmap lands in the left or
        /// right picture box according to Direction at the time of the call.
        /// </summary>
        private PictureBox ConsistPictureBox
        {
            get
            {
                if (Direction == Direction.Left)
                {
                    return leftConsistPictureBox;
                }
                else
                {
                    return rightConsistPictureBox;
                }
            }
        }

        /// <summary>
        /// Vehicle fill colors, chosen in DrawVehicle by traction, pantograph, load and length. The
        /// border color is used only for vehicles with a pantograph.
        /// </summary>
        private readonly Color NOTRACTION_NOPANTO_EMPTY = Color.FromArgb(200, 200, 200);
        private readonly Color NOTRACTION_NOPANTO_LOADED = Color.FromArgb(255, 0, 0);
        private readonly Color HASTRACTION_NOPANTO = Color.FromArgb(255, 255, 60);
        private readonly Color HASTRACTION_NOPANTO_ISTRAINSET = Color.FromArgb(220, 255, 60);
        private readonly Color HASTRACTION_HASPANTO = Color.FromArgb(255, 255, 60);
        private readonly Color HASTRACTION_HASPANTO_ISTRAINSET = Color.FromArgb(220, 255, 60);
        private readonly Color HASTRACTION_HASPANTO_BORDER = Color.FromArgb(100, 100, 255);

        /// <summary>
        /// Color for timetable lines that end in an asterisk.
        /// </summary>
        private readonly Color VISITED_PLATFORM = Color.FromArgb(23, 138, 0);


        private readonly Color INFO_COLOR = Color.FromArgb(100, 100, 100);
        private readonly Color CONSIST_TEXT_COLOR = Color.FromArgb(50, 50, 50);

        /// <summary>
        /// Each font is created once per form and used for both measuring and drawing, so measured
        /// sizes match the drawn text.
        /// </summary>
        private readonly Font TITLE_FONT = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
        private readonly Font INFO_FONT = new Font(FontFamily.GenericSansSerif, 8);
        private readonly Font CONSIST_FONT = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
        private readonly Font CONSIST_VEHICLE_NUMBER_FONT = new Font(FontFamily.GenericSansSerif, 8);

        /// <summary>
        /// Inputs set by ShowConsist and read by every drawing step.
        /// </summary>
        private Sim simulation;
        private string trainID;
        private string routeStr = "";
        private VehiclePhysics physics;
        private List<PlatformItem> platformStops;
        private Direction direction;
        private RollingStockList vehicles;

        /// <summary>
        /// Scale and strip width, computed by PreCalculateVehicles before the vehicle strip is
        /// drawn.
        /// </summary>
        private double pixPerM;
        private double totalWidth;


        /// <summary>
        /// The simulation is kept for the Loc.Get label lookup in DrawInfo.
        /// </summary>
        public ConsistViewerForm(Sim simulation)
        {
            InitializeComponent();

            Simulation = simulation;
        }

        /// <summary>
        /// Can be called again on a form that is already open, which then redraws for the new
        /// train. A null platform list becomes an empty one, so the timetable step sees a count of
        /// zero and collapses its image.
        /// </summary>
        public void ShowConsist(string Train_ID, string routeStr, Direction dir, VehiclePhysics phys, RollingStockList vehiclesList, List<PlatformItem> platformItems)
        {
            RouteStr = routeStr;
            TrainID = Train_ID;
            Direction = dir;
            Physics = phys;
            Vehicles = vehiclesList;
            PlatformStops = platformItems ?? new List<PlatformItem>();
            ConfigureForm();
            this.Show();
            this.BringToFront();
        }

        // designfunktionen
        private void ConfigureForm()
        {
            //***
            // Angaben generieren, ebenso die Gesamtabmessungen berechnen
            // draw...() zeichnen die Bilder, calculate...() errechnen Zusammenhaenge
            //***
            DrawInfo();
            DrawVehicles();
            // Relies on DrawInfo having created infoBox.Image, which it uses as a surface for
            // measuring text.
            DrawTimetableInfo();
            // Runs last because it positions controls from the sizes the draw steps have just set.
            PostDrawConfig();
        }

        /// <summary>
        /// Unless the expert timetable setting is on, lays out the stops as one column per station:
        /// the station name, then one line per stop. The first pass measures every line to size the
        /// bitmap, and the second pass draws with the same measurements.
        /// </summary>
        private void DrawTimetableInfo()
        {
            if (!Properties.Settings.Default.TimetableInfoExpert && platformStops.Count > 0)
            {
                // Groups stops by station name, keeping each station's stops in list order.
                Dictionary<string, List<PlatformItem>> platformsPerStation = new Dictionary<string, List<PlatformItem>>();
                for (int i = 0; i < PlatformStops.Count; i++)
                {
                    if (!platformsPerStation.ContainsKey(PlatformStops[i].Platform.Station))
                    {
                        platformsPerStation.Add(PlatformStops[i].Platform.Station, new List<PlatformItem>());
                    }
                    platformsPerStation[PlatformStops[i].Platform.Station].Add(PlatformStops[i]);
                }
                List<List<string>> timetableComlete = new List<List<string>>();
                foreach (string station in platformsPerStation.Keys)
                {
                    List<string> timetable = new List<string>();
                    timetable.Add(station);
                    for (int i = 0; i < platformsPerStation[station].Count; i++)
                    {
                        timetable.Add(platformsPerStation[station][i].ToTimeTableString());
                    }
                    timetableComlete.Add(timetable);
                }

                // width sums each column's widest line plus INFO_X_SPACING, and maxHeight is the
                // tallest column, where each line adds its height plus INFO_Y_SPACING. For
                // example, columns 90 and 120 px wide give 108 + 138 = 246.
                double width = 0;
                double maxHeight = 0;
                {
                    double myWidth;
                    double myHeight;
                    using (Graphics g = Graphics.FromImage(infoBox.Image))
                    {
                        foreach (List<string> timeTable in timetableComlete)
                        {
                            myWidth = 0;
                            myHeight = 0;
                            foreach (string s in timeTable)
                            {
                                SizeF sizeSingular = g.MeasureString(s, INFO_FONT);
                                if (myWidth < sizeSingular.Width)
                                {
                                    myWidth = sizeSingular.Width;
                                }
                                myHeight += sizeSingular.Height + INFO_Y_SPACING;
                            }
                            if (myHeight > maxHeight)
                            {
                                maxHeight = myHeight;
                            }
                            width += myWidth + INFO_X_SPACING;
                        }
                    }
                }
                { // redraw
                    // The old bitmap is disposed before a new one, sized to the measured width and
                    // height, replaces it.
                    int height = (int)Math.Ceiling(maxHeight);
                    if (timetableInfo.Image != null)
                    {
                        timetableInfo.Image.Dispose();
                    }
                    timetableInfo.Width = (int)Math.Ceiling(width);
                    timetableInfo.Height = (int)Math.Ceiling((double)height);
                    timetableInfo.Image = new Bitmap(timetableInfo.Width, timetableInfo.Height);
                    using (Graphics g = Graphics.FromImage(timetableInfo.Image))
                    {
                        g.Clear(Color.White);
                        SolidBrush brush = new SolidBrush(INFO_COLOR);
                        SolidBrush brushSgi = new SolidBrush(VISITED_PLATFORM);
                        g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                        // Drawing starts LEFT_MARGIN in from the edge. The spacing the first pass
                        // counted after the last column leaves room for this offset.
                        float runningWidth = LEFT_MARGIN;
                        foreach (List<string> timeTable in timetableComlete)
                        {
                            float runningHeight = 0;
                            float maxWidth = 0;
                            foreach (string s in timeTable)
                            {
                                // A trailing asterisk marks a line to draw in VISITED_PLATFORM
                                // color, and the asterisk itself is not drawn. The line is still
                                // measured with it, so positions match the first pass.
                                if (s.EndsWith("*"))
                                {
                                    string substring = s.Substring(0, s.Length - 1);
                                    g.DrawString(substring, INFO_FONT, brushSgi, new PointF(runningWidth, runningHeight));
                                }
                                else
                                {
                                    g.DrawString(s, INFO_FONT, brush, new PointF(runningWidth, runningHeight));
                                }
                                SizeF sizeSingular = g.MeasureString(s, INFO_FONT);
                                runningHeight += sizeSingular.Height + INFO_Y_SPACING;
                                if (sizeSingular.Width > maxWidth)
                                {
                                    maxWidth = sizeSingular.Width;
                                }
                            }
                            runningWidth += maxWidth + INFO_X_SPACING;
                        }
                        brush.Dispose();
                        brushSgi.Dispose();
                    }
                }
            }
            else
            {
                // In expert mode or without stops, the image collapses to zero size, so the window
                // height set in PostDrawConfig ends at its top.
                timetableInfo.Size = Size.Empty;
            }
        }

        /// <summary>
        /// Shows only the scroll window and arrow for the current Direction, placed BELOW_INFO
        /// pixels under the header.
        /// </summary>
        private void PostDrawConfig()
        {
            SetArrows();
            if (Direction == Direction.Right)
            {
                leftScrollWindow.Visible = false;
                rightScrollWindow.Visible = true;
                rightScrollWindow.Top = infoBox.Top + infoBox.Height + BELOW_INFO;
                rightArrow.Top = rightScrollWindow.Top;
            }
            else
            {
                rightScrollWindow.Visible = false;
                leftScrollWindow.Visible = true;
                leftScrollWindow.Top = infoBox.Top + infoBox.Height + BELOW_INFO;
                leftArrow.Top = leftScrollWindow.Top;
            }
            // The window is sized only while it is hidden, so calling ShowConsist on an open form
            // keeps the size the user chose. The width repeats infoBox's left offset on the right
            // side, and the height runs to the bottom of timetableInfo plus the same offset.
            if (!this.Visible)
            {
                ClientSize = new Size(infoBox.Width + 2 * infoBox.Left, timetableInfo.Top + timetableInfo.Height + infoBox.Left);
            }
        }

        #region draw
        /// <summary>
        /// Computes the scale first, then makes a transparent bitmap exactly TotalWidth by
        /// VEHICLE_HEIGHT. Cars are drawn from the last index down to index 0, left to right, so
        /// index 0 ends up at the right end.
        /// </summary>
        private void DrawVehicles()
        {
            PreCalculateVehicles();

            if (ConsistPictureBox.Image != null)
            {
                ConsistPictureBox.Image.Dispose();
                ConsistPictureBox.Image = null;
                if (Direction == Direction.Left)
                {
                    leftScrollWindow.PerformLayout();
                }
                else
                {
                    rightScrollWindow.PerformLayout();
                }
            }
            ConsistPictureBox.Width = (int)Math.Ceiling(TotalWidth);
            ConsistPictureBox.Height = VEHICLE_HEIGHT;
            ConsistPictureBox.Image = new Bitmap(ConsistPictureBox.Width, ConsistPictureBox.Height);

            // For Right, the picture box is detached and re-added around a layout pass with no
            // minimum scroll size. It is then set flush with the scroll window's right edge, the
            // scroll range is set to its width, and the view is scrolled to the far right.
            if (Direction == Direction.Right)
            {
                rightScrollWindow.AutoScrollMinSize = new Size(0, 0);
                rightScrollWindow.Controls.Remove(ConsistPictureBox);
                rightScrollWindow.PerformLayout();
                rightScrollWindow.Controls.Add(ConsistPictureBox);
                ConsistPictureBox.Left = rightScrollWindow.Width - ConsistPictureBox.Width;
                rightScrollWindow.AutoScrollMinSize = new Size(ConsistPictureBox.Width, 0);
                rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
                rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
            }
            else
            {
                // Left-facing strips are shown from their left end.
                leftScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Minimum;
                leftScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Minimum;
            }

            Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
            g.Clear(Color.Transparent);
            int currentX = 0;
            // DrawVehicle advances currentX by each car's width plus COUPLER_WIDTH, matching the
            // sum in TotalPixelWidth.
            for (int i = vehicles.CarCount - 1; i >= 0; i--)
            {
                DrawVehicle(ref currentX, g, i);
            }
            g.Dispose();
        }

        /// <summary>
        /// Draws car i at currentX as a box ceil(Length * PixPerM) pixels wide, with its
        /// description centered and its position number in the top-left corner. It then moves
        /// currentX past the box and one coupler gap.
        /// </summary>
        private void DrawVehicle(ref int currentX, Graphics g, int i)
        {
            Rectangle vehicleRect = new Rectangle(currentX, 0, (int)(Math.Ceiling(vehicles[i].Length * PixPerM)), VEHICLE_HEIGHT);
            bool hasPanto = false;
            Brush brush = null;
            // No traction and no pantograph gives grey, or red hatching on grey when loaded.
            // Traction without a pantograph gives a solid fill whose shade depends on a length
            // under 25. Any vehicle with a pantograph, with or without traction, falls to the last
            // branch and gets a border.
            if (!vehicles[i].HasTraction && !vehicles[i].HasPantograph)
            {
                if (vehicles[i].Loaded)
                {
                    brush = new HatchBrush(HatchStyle.Percent20, NOTRACTION_NOPANTO_LOADED, NOTRACTION_NOPANTO_EMPTY);
                }
                else
                {
                    brush = new SolidBrush(NOTRACTION_NOPANTO_EMPTY);
                }
            }
            else if (vehicles[i].HasTraction && !vehicles[i].HasPantograph)
            {
                if (vehicles[i].Length < 25)
                {
                    brush = new SolidBrush(HASTRACTION_NOPANTO);
                }
                else
                {
                    brush = new SolidBrush(HASTRACTION_NOPANTO_ISTRAINSET);
                }
            }
            else
            {
                hasPanto = true;
                if (vehicles[i].Length < 25)
                {
                    brush = new SolidBrush(HASTRACTION_HASPANTO);
                }
                else
                {
                    brush = new SolidBrush(HASTRACTION_HASPANTO_ISTRAINSET);
                }
            }
            SizeF size = g.MeasureString(vehicles[i].Description, CONSIST_FONT);
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            // Pantograph vehicles are first filled with the border color, then the inner
            // rectangle, shrunk by BORDER_WIDTH on every side, is filled over it, leaving a
            // 3-pixel frame.
            if (hasPanto)
            {
                SolidBrush borderBrush = new SolidBrush(HASTRACTION_HASPANTO_BORDER);
                g.FillRectangle(borderBrush, vehicleRect);
                g.FillRectangle(brush, new Rectangle(vehicleRect.X + BORDER_WIDTH, vehicleRect.Y + BORDER_WIDTH, vehicleRect.Width - 2 * BORDER_WIDTH, vehicleRect.Height - 2 * BORDER_WIDTH));
                borderBrush.Dispose();
            }
            else
            {
                g.FillRectangle(brush, vehicleRect);
            }
            brush.Dispose();
            SolidBrush textBrush = new SolidBrush(CONSIST_TEXT_COLOR);
            // Centers the label: for an 80 px wide box and a 50 px label, x = currentX + 15.
            g.DrawString(vehicles[i].Description, CONSIST_FONT, textBrush, new PointF((vehicleRect.Width - size.Width) / 2 + vehicleRect.X, (vehicleRect.Height - size.Height) / 2 + vehicleRect.Y));
            // Numbers count from the other end when the list's ReferenceDirection is Left: with 4
            // cars, index 0 is labeled 4 instead of 1.
            int counter = i;
            if (vehicles.ReferenceDirection == Direction.Left)
            {
                counter = (vehicles.CarCount - i) - 1;
            }
            int num = counter + 1;
            g.DrawString(num.ToString(), CONSIST_VEHICLE_NUMBER_FONT, textBrush, new PointF(currentX + BORDER_WIDTH, BORDER_WIDTH));
            currentX += vehicleRect.Width + COUPLER_WIDTH;
            textBrush.Dispose();


        }

        /// <summary>
        /// Text measurement needs a Graphics, so a 1x1 bitmap is made when no image exists. The
        /// image is disposed and cleared afterwards, leaving DrawVehicles to create the real one.
        /// </summary>
        private void PreCalculateVehicles()
        {
            if (ConsistPictureBox.Image == null)
            {
                ConsistPictureBox.Image = new Bitmap(1, 1);
            }
            Graphics g = Graphics.FromImage(ConsistPictureBox.Image);
            PixPerM = CalculatePixelPerMeter(g);
            TotalWidth = TotalPixelWidth(PixPerM);
            g.Dispose();
            ConsistPictureBox.Image.Dispose();
            ConsistPictureBox.Image = null;
        }

        /// <summary>
        /// Sums each car's rounded-up width plus one coupler gap, then removes the gap after the
        /// last car. Example: two 20 m cars at 4 px/m give 82 + 82 - 2 = 162 pixels, the same span
        /// DrawVehicle covers.
        /// </summary>
        private double TotalPixelWidth(double pxPerMeter)
        {
            double total = 0;
            for (int i = 0; i < vehicles.CarCount; i++)
            {
                total += Math.Ceiling((vehicles[i].Length) * pxPerMeter + COUPLER_WIDTH);
            }
            total -= COUPLER_WIDTH;
            return total;
        }

        /// <summary>
        /// Picks the largest pixels-per-meter any car needs for its label plus VEHICLE_TEXT_MARGIN
        /// on both sides, so every label fits inside its box. Example: a 64 px label on a 20 m car
        /// needs (64 + 16) / 20 = 4 px/m. With no cars the result is 0.
        /// </summary>
        private double CalculatePixelPerMeter(Graphics g)
        {
            double maxPxPerMeter = 0;
            for (int i = 0; i < vehicles.CarCount; i++)
            {
                SizeF size = g.MeasureString(vehicles[i].Description, CONSIST_FONT);
                double pixelLength = size.Width + 2 * VEHICLE_TEXT_MARGIN;
                double thisPixPerM = pixelLength / vehicles[i].Length;
                if (thisPixPerM > maxPxPerMeter)
                {
                    maxPxPerMeter = thisPixPerM;
                }
            }
            return maxPxPerMeter;
        }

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
        /// Draws the train ID and route in the title font, then three columns of info lines
        /// beneath. Each column starts after the previous column's widest string plus LEFT_MARGIN
        /// and INFO_X_SPACING: a widest first-column line of 150.3 px puts the second column at 151
        /// + 4 + 18 = 173.
        /// </summary>
        private void DrawInfo()
        {

            if (infoBox.Image != null)
            {
                infoBox.Image.Dispose();
            }
            // Starts from the control's current size. Further down, the bitmap is replaced with a
            // wider one only if the columns need more room, and it is never narrowed.
            infoBox.Image = new Bitmap(infoBox.Width, infoBox.Height);
            Graphics g = Graphics.FromImage(infoBox.Image);
            SizeF titleFontSize = g.MeasureString(TrainID, TITLE_FONT);
            int totalPower = vehicles.FindAllPowerInTrain();
            // Labels come from simulation.Loc.Get by numeric key, with the given text passed
            // alongside.
            string totalPowerString = this.simulation.Loc.Get(4000, "Total Power") + ":  " + totalPower + "kW";

            SizeF totalPowerSize = g.MeasureString(totalPowerString, INFO_FONT);
            string totalVehiclesString = this.simulation.Loc.Get(4001, "Vehicles") + ":  " + vehicles.CarCount;

            SizeF totalVehiclesSize = g.MeasureString(totalVehiclesString, INFO_FONT);
            string maxTechAllowedString = this.simulation.Loc.Get(4002, "Max Technical Allowed Speed") + ":  " + vehicles.MaxTechAllowed + "km/h";

            SizeF maxTechAllowedSize = g.MeasureString(maxTechAllowedString, INFO_FONT);
            double maxWidth = Math.Max(totalPowerSize.Width, totalVehiclesSize.Width);
            int secondColumnPos = (int)Math.Ceiling(Math.Max(maxWidth, maxTechAllowedSize.Width)) + LEFT_MARGIN + INFO_X_SPACING;


            string totalVehicleLength = this.simulation.Loc.Get(4003, "Length") + ":  " + vehicles.Length + "m";
            SizeF totalVehicleLengthSize = g.MeasureString(totalVehicleLength, INFO_FONT);
            string totalVehicleWeight = this.simulation.Loc.Get(4004, "Weight") + ":  " + vehicles.Weight + "t";
            SizeF totalVehicleWeightSize = g.MeasureString(totalVehicleWeight, INFO_FONT);
            int thirdColumnPos = (int)Math.Ceiling(Math.Max(totalVehicleLengthSize.Width, totalVehicleWeightSize.Width)) + secondColumnPos + LEFT_MARGIN + INFO_X_SPACING;

            Dictionary<string, string> targetSpeedKeys = new Dictionary<string, string>();
            targetSpeedKeys.Add("TARGETSPEED", "40");
            // Without traction power, both acceleration figures show a placeholder instead of
            // being simulated.
            string distanceTo40String = this.simulation.Loc.Get(4005, targetSpeedKeys) + ":    -- ";
            if (totalPower != 0)
            {
                // The target is 40 km/h unless that exceeds 95 % of the top speed: with a 40 km/h
                // top speed it becomes 38. TARGETSPEED carries this value into the label, and
                // dividing by 3.6 gives m/s for DistanceTo.
                int targetSpeed = 40;
                if (vehicles.MaxTechAllowed * 0.95 < targetSpeed)
                {
                    targetSpeed = (int)Math.Round(0.95 * vehicles.MaxTechAllowed);
                }
                targetSpeedKeys["TARGETSPEED"] = targetSpeed.ToString();
                distanceTo40String = this.simulation.Loc.Get(4005, targetSpeedKeys) + ":  " + DistanceTo(targetSpeed / 3.6).ToString("0") + "m";
            }
            SizeF distanceTo40Size = g.MeasureString(distanceTo40String, INFO_FONT);
            string timeTo400String = this.simulation.Loc.Get(4006, "Time to cover 400m from stopped") + ":    -- ";
            if (totalPower != 0)
            {
                timeTo400String = this.simulation.Loc.Get(4006, "Time to cover 400m from stopped") + ":  " + TimeTo(400).ToString("0") + "s";
            }
            SizeF timeTo400Size = g.MeasureString(timeTo400String, INFO_FONT);
            // fourthColumnPos is the right edge of the third column and serves as the required
            // bitmap width.
            int fourthColumnPos = (int)Math.Ceiling(Math.Max(timeTo400Size.Width, distanceTo40Size.Width)) + thirdColumnPos + LEFT_MARGIN + INFO_X_SPACING;
            if (infoBox.Image.Width < fourthColumnPos)
            {
                infoBox.Image.Dispose();
                infoBox.Width = fourthColumnPos;
                infoBox.Image = new Bitmap(infoBox.Width, infoBox.Height);
                g = Graphics.FromImage(infoBox.Image);
            }
            g.Clear(Color.White);
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            SolidBrush brush = new SolidBrush(INFO_COLOR);
            // Every info row sits below the title by TOP_MARGIN + title height + BELOW_TITLE, and
            // each further row adds the height of the row above plus INFO_Y_SPACING.
            g.DrawString(TrainID + "    " + RouteStr, TITLE_FONT, brush, new PointF(LEFT_MARGIN, TOP_MARGIN));
            g.DrawString(totalPowerString, INFO_FONT, brush, new PointF(LEFT_MARGIN, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE));
            g.DrawString(totalVehiclesString, INFO_FONT, brush, new PointF(LEFT_MARGIN, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE + totalPowerSize.Height + INFO_Y_SPACING));
            g.DrawString(maxTechAllowedString, INFO_FONT, brush, new PointF(LEFT_MARGIN, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE + totalPowerSize.Height + 2 * INFO_Y_SPACING + totalVehiclesSize.Height));

            g.DrawString(totalVehicleLength, INFO_FONT, brush, new PointF(secondColumnPos, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE));
            g.DrawString(totalVehicleWeight, INFO_FONT, brush, new PointF(secondColumnPos, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE + totalVehicleLengthSize.Height + INFO_Y_SPACING));
            g.DrawString(distanceTo40String, INFO_FONT, brush, new PointF(thirdColumnPos, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE));
            g.DrawString(timeTo400String, INFO_FONT, brush, new PointF(thirdColumnPos, TOP_MARGIN + titleFontSize.Height + BELOW_TITLE + distanceTo40Size.Height + INFO_Y_SPACING));

            brush.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Steps a start from standstill in 0.1 s increments until the speed reaches targetSpeed in
        /// m/s, and returns the distance covered. Acceleration is MaxAcceleration up to the corner
        /// speed (top speed in m/s times AccelerationCorner), then 2 * MaxAcceleration * (1 - v /
        /// vmax), which falls to zero at top speed. Example: with 1 m/s² and 27.8 m/s top speed, 20
        /// m/s gives 0.56 m/s².
        /// </summary>
        private double DistanceTo(double targetSpeed)
        {
            double distance = 0;
            double speed = 0;
            int loopCounter = 0;
            while (speed < targetSpeed)
            {
                double acceleration;
                if (speed > Vehicles.MaxTechAllowed / 3.6 * Physics.AccelerationCorner)
                {
                    acceleration = (-2 * Physics.MaxAcceleration * speed / (Vehicles.MaxTechAllowed / 3.6) + 2 * Physics.MaxAcceleration);
                }
                else
                {
                    acceleration = Physics.MaxAcceleration;
                }
                // Speed is updated before distance, so each step moves at the new speed: with 0.5
                // m/s² the first step gives 0.05 m/s and 0.005 m.
                speed += 0.1 * acceleration;
                distance += 0.1 * speed;
                loopCounter++;
                // Caps the loop at 10001 steps, about 1000 s of simulated time, so a target that
                // is never reached still returns the distance covered so far.
                if (loopCounter > 10000)
                {
                    break;
                }
            }
            return distance;
        }

        /// <summary>
        /// Uses the same acceleration model and step as DistanceTo, but counts time until the
        /// covered distance reaches the given metres. The result is a multiple of 0.1 s, and the
        /// same step cap limits it to about 1000 s.
        /// </summary>
        private double TimeTo(double distance)
        {
            double dist = 0;
            double speed = 0;
            double time = 0;
            int loopCounter = 0;
            while (dist < distance)
            {
                double acceleration;
                if (speed > Vehicles.MaxTechAllowed / 3.6 * Physics.AccelerationCorner)
                {
                    acceleration = (-2 * Physics.MaxAcceleration * speed / (Vehicles.MaxTechAllowed / 3.6) + 2 * Physics.MaxAcceleration);
                }
                else
                {
                    acceleration = Physics.MaxAcceleration;
                }
                time += 0.1;
                speed += 0.1 * acceleration;
                dist += 0.1 * speed;
                loopCounter++;
                if (loopCounter > 10000)
                {
                    break;
                }
            }
            return time;
        }

        #endregion

        #region properties
        public Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }

        public string TrainID
        {
            get { return trainID; }
            set { trainID = value; }
        }

        public string RouteStr
        {
            get { return routeStr; }
            set { routeStr = value; }
        }

        public VehiclePhysics Physics
        {
            get { return physics; }
            set { physics = value; }
        }

        public List<PlatformItem> PlatformStops
        {
            get { return platformStops; }
            set { platformStops = value; }
        }

        public Direction Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public RollingStockList Vehicles
        {
            get { return vehicles; }
            set { vehicles = value; }
        }

        public double PixPerM
        {
            get { return pixPerM; }
            set { pixPerM = value; }
        }

        public double TotalWidth
        {
            get { return totalWidth; }
            set { totalWidth = value; }
        }

        #endregion

        #region GUI events

        /// <summary>
        /// A close by the user is cancelled and the form is only hidden, so the same instance is
        /// reused on the next ShowConsist. Closes for other reasons go ahead.
        /// </summary>
        private void ConsistViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void ConsistViewerForm_Resize(object sender, EventArgs e)
        {
        }

        private void scrollWindow_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Repeats the scroll positioning from DrawVehicles when the form is first displayed: far
        /// right for Right-facing consists, the start for Left.
        /// </summary>
        private void ConsistViewerForm_Shown(object sender, EventArgs e)
        {
            if (Direction == Direction.Right)
            {
                rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
                rightScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Maximum;
            }
            else
            {
                leftScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Minimum;
                leftScrollWindow.HorizontalScroll.Value = rightScrollWindow.HorizontalScroll.Minimum;
            }
        }


        #endregion
    }
}
