using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace SimpleSignals.Vehicles
{
    /// <summary>
    /// Represents the profile of a track
    /// </summary>
    public class TrackProfile
    {
        private List<ProfileItem> profile;       
        private Point[] trianglePoints;
        private bool above = true;

        public TrackProfile()
        {
            profile = new List<ProfileItem>();
            // Entry 0 is always the front of the train, at distance 0; Clear puts it back with the
            // given speed.
            profile.Add(new ProfileItem(0, 0, "FrontOfTrain"));
            trianglePoints = new Point[3];
            trianglePoints[0] = new Point(0, 0);
            trianglePoints[1] = new Point(0, 6);
            trianglePoints[2] = new Point(10, 3);
        }

        double ScaleX(int Width)
        {
            // With only the front entry there is nothing to scale, so the raw values are used.
            if (profile.Count == 1) return 1;

            // 3000 m is the x scale
            double scaleX = (Width - 20) / 3000.0;

            return scaleX;           
        }

        double ScaleY(int Height)
        {
            if (profile.Count == 1) return 1;

            // 300 kph is the -y scale
            double scaleY = Height / 300.0;
            return scaleY;
        }

        public ProfileItem this[int index]{
			get{ return profile[index]; }
		}
		public int Count{
			get{ return profile.Count; }
		}

        public void Clear(double speed)
        {
            profile.Clear();
            profile.Add(new ProfileItem(0, speed, "FrontOfTrain"));
        }

        /// <summary>
        /// Adds information to the profile
        /// </summary>
        public void Add(double distance, double speed, string name)
        {
            // Negative distances lie behind the train and are ignored.
            if (distance < 0)
            {
                return;
            }

            // The index where the first position occurs,== profile.Count
            // if that position doesn't already exit.
            FindPosition pos = new FindPosition(distance);

            // The index where the same object exists, == profile.Count if it
            // doesn't exist
            FindName name2 = new FindName(name);

            // The first entry at or beyond this distance, or -1 if all are nearer; the list stays
            // sorted by distance.
            int posIndex = profile.FindIndex(pos.Match);
            // Names act as keys: each name is meant to appear only once.
            bool exists = profile.FindIndex(name2.Match) != -1;

            // Item isn't in list, so insert it in postitional order
            if (!exists)
            {
                // If theres a position update in the same position and the speed
                // value is lower, then update it.
                if (posIndex >= 0 && profile.Count > posIndex)
                {
                    // Only an exact distance match with a strictly lower speed overwrites, keeping
                    // the most restrictive limit at that spot.
                    if (profile[posIndex].Distance == distance && speed < profile[posIndex].Speed)
                    {
                        // Object exists in the same position, but is higher speed, so
                        // update that object instead

                        // Only update the information, so it appears in it's original
                        // position
                        profile[posIndex].Speed = speed;
                        profile[posIndex].Name = name;
                        profile[posIndex].Distance = distance;
                        return;
                    }
                }

                // Otherwise, insert a new listing in order, at the correct position
                profile.Insert(posIndex == -1 ? profile.Count : posIndex, new ProfileItem(distance, speed, name));
            }
            else
            {
                // Item is in list, but the new speed has a lower value, and
                // the Index is the same as the track circuit
                if (Math.Abs(profile[posIndex].Distance.CompareTo(distance)) < 1 &&
                    profile[posIndex].Speed >= speed)
                {
                    // posIndex points at the first entry at or beyond this distance, which need
                    // not be the entry with this name.
                    profile.RemoveAt(posIndex);
                    profile.Insert(posIndex == -1 ? profile.Count : posIndex, new ProfileItem(distance, speed, name));
                }
            }
        }

        /// <summary>
        /// Adds information to the profile
        /// </summary>
        public void Add(double distance, int speed, string name, object signalObs)
        {
            // Same rules as the other overload, but it also keeps the observed signal object.
            if (distance < 0) return;
            
            // The index where the first position occurs,== profile.Count
            // if that position doesn't already exit.
            FindPosition pos = new FindPosition(distance);

            // The index where the same object exists, == profile.Count if it
            // doesn't exist
            FindName name2 = new FindName(name);

            int posIndex = profile.FindIndex(pos.Match);
            bool exists = profile.FindIndex(name2.Match) != -1;

            // Item isn't in list, so insert it in postitional order
            if (!exists)
            {
                // If theres a position update in the same position and the speed
                // value is lower, then update it.
                if (posIndex >= 0 && profile.Count > posIndex)
                {
                    if (profile[posIndex].Distance == distance && speed < profile[posIndex].Speed)
                    {
                        // Object exists in the same position, but is higher speed, so
                        // update that object instead

                        // Only update the information, so it appears in it's original
                        // position
                        profile[posIndex].Speed = speed;
                        profile[posIndex].Name = name;
                        profile[posIndex].Distance = distance;
                        // The observed object is replaced as well, so it always goes with the
                        // speed that won.
                        profile[posIndex].Observed = signalObs;
                        return;
                    }
                }

                // Otherwise, insert a new listing in order, at the correct position
                profile.Insert(posIndex == -1 ? profile.Count : posIndex, new ProfileItem(distance, speed, name, signalObs));
            }
            else
            {
                // Item is in list, but the new speed has a lower value, and
                // the Index is the same as the track circuit
                if (Math.Abs(profile[posIndex].Distance.CompareTo(distance)) < 1 &&
                    profile[posIndex].Speed >= speed)
                {
                    profile.RemoveAt(posIndex);
                    profile.Insert(posIndex == -1 ? profile.Count : posIndex, new ProfileItem(distance, speed, name, signalObs));
                }
            }
        }

        /// <summary>
        /// Plots the track profile to a canvas
        /// </summary>
        public void Render(PictureBox canvas, int currentSpeed)
        {
            Font f1 = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel);          
            // Labels alternate above and below the points so that neighbouring names do not
            // overlap.
            above = true;
            // The bitmap is made once and kept, so later resizes of the box keep the first size.
            if (canvas.Image == null) canvas.Image = new Bitmap(canvas.Width, canvas.Height);
            Graphics g = Graphics.FromImage(canvas.Image);
            g.Clear(Color.White);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            for (int i = 0; i < profile.Count; i++)
            {
                // A lone entry is just a box at x = 0 with its label.
                if (profile.Count == 1)
                {
                    // Just a single point to draw
                    Point p = ScalePoint(0, profile[i].Speed, canvas.Width, canvas.Height);
                    g.DrawRectangle(Pens.Black, new Rectangle(p.X - 2, p.Y - 2, 4, 4));
                    SizeF size = g.MeasureString(profile[i].Name, f1);
                    p.Offset((int)size.Width * -1, above ? -15 : 10);

                    above = !above;

                    g.DrawString(profile[i].Name, f1, new SolidBrush(Color.Black), p);
                }
                else
                {
                    if (i < profile.Count - 1)
                    {
                        // Join up the last entry to the current
                        if (profile[i].Speed >= profile[i + 1].Speed)
                        {
                            // Falling edge or horizontal last, draw rising edge after
                            Point p = ScalePoint(profile[i].Distance, profile[i].Speed, canvas.Width, canvas.Height);
                            Point p1 = ScalePoint(profile[i + 1].Distance, profile[i].Speed, canvas.Width, canvas.Height);
                            Point p2 = ScalePoint(profile[i + 1].Distance, profile[i + 1].Speed, canvas.Width, canvas.Height);

                            g.DrawLine(Pens.Black, p, p1);
                            g.DrawLine(Pens.Black, p1, p2);
                            g.DrawRectangle(Pens.Black, new Rectangle(p2.X - 2, p2.Y - 2, 4, 4));
                            SizeF size = g.MeasureString(profile[i + 1].Name, f1);
                            p2.Offset((int)size.Width * -1, above ? -15 : 10);
                            // The label for the last entry is left to the final branch, so it is
                            // not drawn twice.
                            if (i < profile.Count - 2)
                            {
                                g.DrawString(profile[i + 1].Name, f1, new SolidBrush(Color.Black), p2);
                            }
                        }
                        else
                        {
                            // Rising Edge first, draw falling edge after
                            Point p = ScalePoint(profile[i].Distance, profile[i].Speed, canvas.Width, canvas.Height);
                            // When the speed rises, the vertical line comes first, at the current
                            // distance.
                            Point p1 = ScalePoint(profile[i].Distance, profile[i + 1].Speed, canvas.Width, canvas.Height);
                            Point p2 = ScalePoint(profile[i + 1].Distance, profile[i + 1].Speed, canvas.Width, canvas.Height);

                            g.DrawLine(Pens.Black, p, p1);
                            g.DrawLine(Pens.Black, p1, p2);
                            g.DrawRectangle(Pens.Black, new Rectangle(p2.X - 2, p2.Y - 2, 4, 4));
                            SizeF size = g.MeasureString(profile[i + 1].Name, f1);
                            p2.Offset((int)size.Width * -1, above ? -15 : 10);

                            if (i < profile.Count - 2)
                            {
                                g.DrawString(profile[i + 1].Name, f1, new SolidBrush(Color.Black), p2);
                            }
                        }

                        above = !above;
                    }
                    else
                    {
                        // Only draw the last entry ie. (a valid train profile should
                        // always take the form high at front - low at back.
                        Point p = ScalePoint(profile[i].Distance, profile[i - 1].Speed, canvas.Width, canvas.Height);
                        Point p2 = ScalePoint(profile[i].Distance, profile[i].Speed, canvas.Width, canvas.Height);

                        g.DrawLine(Pens.Black, p, p2);
                        g.DrawRectangle(Pens.Black, new Rectangle(p2.X - 2, p2.Y - 2, 4, 4));
                        SizeF size = g.MeasureString(profile[i].Name, f1);
                        p2.Offset((int)size.Width * -1, above ? -15 : 10);
                        g.DrawString(profile[i].Name, f1, new SolidBrush(Color.Black), p2);

                        above = !above;
                    }
                }
            }

            // Draw the current speed as a triangle
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.StartFigure();
            // current speed
            int currentY = (int)(-1 * (currentSpeed * 3.6 * ScaleY(canvas.Height))) + canvas.Height;


            gp.AddLine(Offset(trianglePoints[0], 0, currentY),
                        Offset(trianglePoints[1], 0, currentY));
            gp.AddLine(Offset(trianglePoints[1], 0, currentY),
                        Offset(trianglePoints[2], 0, currentY));
            gp.AddLine(Offset(trianglePoints[2], 0, currentY),
                        Offset(trianglePoints[0], 0, currentY));
            gp.CloseFigure();
            g.FillPath(Brushes.Black, gp);

            // Only the Graphics is disposed; the font, path and brushes made here are not.
            g.Dispose();
            // Forces the PictureBox to show the redrawn image.
            canvas.Invalidate();
        }

        private Point Offset(Point point, int p, int p_3)
        {
            Point ret = new Point(point.X, point.Y);
            ret.Offset(p, p_3);
            return ret;
        }

        private Point ScalePoint(double distance, double speed, int width, int height)
        {
            // Width, height are the width and height of the Picture Box control
            int y, x;
            int yTo = (int)(speed * ScaleY(height));
            // The width passed in is 20 less again, so ScaleX takes 40 px off in total.
            x = (int)(distance * ScaleX(width - 20));

            // Flip the y axis
            y = -1 * yTo + height;
            return new Point(x, y);
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            foreach (ProfileItem item in profile)
            {
                output.Append(item.ToString());
                output.Append("  ");
            }

            return output.ToString();
        }

        /// <summary>
        /// Searches for a match against a track specified.
        /// </summary>
        internal double Track(Track aheadPeeked)
        {
            // Gives 0 when no entry is named after the track's description.
            double speed = 0;

            foreach (ProfileItem item in profile)
            {
                // The first entry with a matching name wins.
                if (aheadPeeked.Description == item.Name)
                {
                    speed = item.Speed;
                    break;
                }
            }

            return speed;
        }

        internal bool Contains(string item)
        {
            bool ret = false;

            for (int i = 0; i < profile.Count; i++)
            {
                if (item == profile[i].Name) ret = true;
            }

            return ret;
        }
    }

    /// <summary>
    /// Utility class to help find a particular position in a list of items
    /// </summary>
    public class FindPosition
    {
        private double distance;

        public FindPosition(double distance)
        {
            this.Distance = distance;
        }

        public double Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        public Predicate<ProfileItem> Match
        {
            get { return new Predicate<ProfileItem>(this.IsMatch); }
        }

        private bool IsMatch(ProfileItem profileItem)
        {
            // The first item at or beyond the distance matches, so FindIndex gives the point where
            // a new item goes in.
            if (profileItem.Distance < this.distance)
            {
                return false;
            }

            // True if the item is at or greater than the positional marker
            return true;
        }
    }

    /// <summary>
    /// Utility class to help find a particular named item in a list of items
    /// </summary>
    public class FindName
    {
        private string name;

        public FindName(string name)
        {
            this.Name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Predicate<ProfileItem> Match
        {
            get { return new Predicate<ProfileItem>(this.IsMatch); }
        }

        private bool IsMatch(ProfileItem profileItem)
        {
            if (profileItem.Name == Name)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Represents signalling speed restrictions in position order.
    /// </summary>
    public class ProfileItem
    {
        private double distance;
        private double speed;
        private string name;
        private object observed;

        public object Observed{
            get{ return observed; } 
            set{ observed = value;}
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public double Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public double Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        public ProfileItem(double distance, double speed, string name)
        {
            this.Distance = distance;
            this.Speed = speed;
            this.Name = name;
        }

        public ProfileItem(double distance, double speed, string name, object observed)
        {
            this.Distance = distance;
            this.Speed = speed;
            this.Name = name;
            this.Observed = observed;
        }

        public override string ToString()
        {
            return "{" + Name + " " + Distance + " " + Speed + "}";
        }
    }
}
