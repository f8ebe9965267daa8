/*
 * Runs a dialog where the user picks a simulation start date and time and a difficulty, either one
 * of three presets or custom trackbar values, all kept in Settings.Default. Each bar handler
 * writes its value into the settings, switches Level to Custom when the bars match no preset, and
 * rebuilds the summary from the settings. The Level setter pushes preset values into the bars
 * under the hinderCustomCheck flag, selects the combo entry and copies every bar back into the
 * settings. The combo handler and the Level setter call each other through the
 * SelectedIndexChanged event, and updating the level field first stops that loop.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using Signals_Basic.Properties;
using Common.Helpers;
using Microsoft.Win32;

namespace Signals_Basic.Forms
{
    public partial class SimConfig : Form
    {
        /// <summary>
        /// The numeric values double as combo indexes: Easy is 0, Medium 1, Difficult 2 and Custom
        /// 3, matching the order in which the constructor adds the four combo items. Undefined is
        /// -1 and has no combo item.
        /// </summary>
        public enum DifficultyLevel
        {
            Undefined=-1,Easy,Medium,Difficult,Custom
        }

        /// <summary>
        /// Starts as Undefined, so the first Level assignment in the constructor always differs
        /// from it and runs the full setter body.
        /// </summary>
        private DifficultyLevel level = DifficultyLevel.Undefined;

        /// <summary>
        /// Easy preset: every hindrance and the delay chance at 0, and the three delay weights at 1
        /// each, which gives 33.3% per delay size in the summary.
        /// </summary>
        private const int Easy_EngineeringWorks = 0;
        private const int Easy_StationDwelling = 0;
        private const int Easy_SwitchGreasing = 0;
        private const int Easy_Irregularities = 0;
        private const int Easy_ExtraTrains = 0;
        private const int Easy_Weather = 0;
        private const int Easy_Delays = 0;
        private const int Easy_DelaySmall = 1;
        private const int Easy_DelayMedium = 1;
        private const int Easy_DelayLarge = 1;

        /// <summary>
        /// Medium preset. The last three are relative weights of small, medium and long delays, not
        /// percentages: 75, 50 and 25 sum to 150, so ShowSummary reports 50.0%, 33.3% and 16.7%.
        /// </summary>
        private const int Medium_EngineeringWorks = 20;
        private const int Medium_StationDwelling = 35;
        private const int Medium_SwitchGreasing = 25;
        private const int Medium_Irregularities = 25;
        private const int Medium_ExtraTrains = 25;
        private const int Medium_Weather = 30;
        private const int Medium_Delays = 35;
        private const int Medium_DelaySmall = 75;
        private const int Medium_DelayMedium = 50;
        private const int Medium_DelayLarge = 25;

        /// <summary>
        /// Difficult preset; equal delay weights of 50 again give 33.3% for each delay size in the
        /// summary.
        /// </summary>
        private const int Difficult_EngineeringWorks = 50;
        private const int Difficult_StationDwelling = 65;
        private const int Difficult_SwitchGreasing = 55;
        private const int Difficult_Irregularities = 55;
        private const int Difficult_ExtraTrains = 60;
        private const int Difficult_Weather = 30;
        private const int Difficult_Delays = 65;
        private const int Difficult_DelaySmall = 50;
        private const int Difficult_DelayMedium = 50;
        private const int Difficult_DelayLarge = 50;

        /// <summary>
        /// Supplies translated strings through Get(id, fallback); the constructor assigns it before
        /// InitializeComponent runs.
        /// </summary>
        public LocalizationAgent localization;

        public LocalizationAgent Loc
        {
            get
            {
                return localization;
            }

        }



        /// <summary>
        /// While true, CalculateDateTime does nothing. The calendar and spinner events fired while
        /// the constructor loads the saved start time therefore cannot overwrite
        /// Settings.Default.StartDateTime with a half-loaded value.
        /// </summary>
        private bool ByPassDateUpdate = true;


        /// <summary>
        /// Pass-through to the PoorWeather setting: reads and writes go straight to
        /// Settings.Default, and the form keeps no copy of its own.
        /// </summary>
        public int Weather
        {
            get
            {
                return Settings.Default.PoorWeather;
            }
            set
            {
                Settings.Default.PoorWeather = value;
            }
        }

        /// <summary>
        /// Same pass-through pattern as Weather, used by the constructor to load the bars and by
        /// some bar handlers to store them.
        /// </summary>
        public int ExtraTrains
        {
            get
            {
                return Settings.Default.ExtraTrains;
            }
            set
            {
                Settings.Default.ExtraTrains = value;
            }
        }

        public int Irregularities
        {
            get
            {
                return Settings.Default.Irregularities;
            }
            set
            {
                Settings.Default.Irregularities = value;
            }
        }

        public int StationDwelling
        {
            get
            {
                return Settings.Default.StationDwelling;
            }
            set
            {
                Settings.Default.StationDwelling = value;
            }
        }

        public int EngineeringWorks
        {
            get
            {
                return Settings.Default.EngineeringWorks;
            }
            set
            {
                Settings.Default.EngineeringWorks = value;
            }
        }
        public int SwitchGreasing
        {
            get
            {
                return Settings.Default.SwitchGreasing;
            }
            set
            {
                Settings.Default.SwitchGreasing = value;
            }
        }


        /// <summary>
        /// Raised while code sets several bars in a row. Without it, a bar handler that sees a
        /// temporary mix of old and new values would switch Level to Custom halfway through
        /// applying a preset or the initial load.
        /// </summary>
        private bool hinderCustomCheck = false;

        public bool HinderCustomCheck
        {
            get { return hinderCustomCheck; }
            set { hinderCustomCheck = value; }
        }


        /// <summary>
        /// Compares the current bar positions, not Settings.Default, against the Easy constants;
        /// all ten must match exactly.
        /// </summary>
        public bool IsEasy
        {
            get // All hindrances are off, and all delays are minimal
            {
                bool Result =
                  (engineeringWorksBar.Value == Easy_EngineeringWorks) &&
                  (stationDwellingBar.Value == Easy_StationDwelling) &&
                  (switchGreasingBar.Value == Easy_SwitchGreasing) &&
                  (irregularitiesBar.Value == Easy_Irregularities) &&
                  (extraTrainsBar.Value == Easy_ExtraTrains) &&
                  (weatherBar.Value == Easy_Weather) &&
                  (chanceDelaysBar.Value == Easy_Delays) &&
                  (shortDelayBar.Value == Easy_DelaySmall) &&
                  (mediumDelayBar.Value == Easy_DelayMedium) &&
                  (longDelayBar.Value == Easy_DelayLarge);
                return Result;
            }
        }

        public bool IsMedium
        {
            get
            {
                bool Result =
                  (engineeringWorksBar.Value == Medium_EngineeringWorks) &&
                  (stationDwellingBar.Value == Medium_StationDwelling) &&
                  (switchGreasingBar.Value == Medium_SwitchGreasing) &&
                  (irregularitiesBar.Value == Medium_Irregularities) &&
                  (extraTrainsBar.Value == Medium_ExtraTrains) &&
                  (weatherBar.Value == Medium_Weather) &&
                  (chanceDelaysBar.Value == Medium_Delays) &&
                  (shortDelayBar.Value == Medium_DelaySmall) &&
                  (mediumDelayBar.Value == Medium_DelayMedium) &&
                  (longDelayBar.Value == Medium_DelayLarge);
                return Result;
            }
        }

        public bool IsDifficult
        {
            get
            {
                bool Result =
                  (engineeringWorksBar.Value == Difficult_EngineeringWorks) &&
                  (stationDwellingBar.Value == Difficult_StationDwelling) &&
                  (switchGreasingBar.Value == Difficult_SwitchGreasing) &&
                  (irregularitiesBar.Value == Difficult_Irregularities) &&
                  (extraTrainsBar.Value == Difficult_ExtraTrains) &&
                  (weatherBar.Value == Difficult_Weather) &&
                  (chanceDelaysBar.Value == Difficult_Delays) &&
                  (shortDelayBar.Value == Difficult_DelaySmall) &&
                  (mediumDelayBar.Value == Difficult_DelayMedium) &&
                  (longDelayBar.Value == Difficult_DelayLarge);
                return Result;
            }
        }

        /// <summary>
        /// True when the bars match none of the three presets. The presets differ in several
        /// values, so at most one of IsEasy, IsMedium and IsDifficult can be true, and exactly one
        /// of the four properties holds at any moment.
        /// </summary>
        public bool IsCustom
        {
            get
            {
                return (!IsEasy && !IsMedium && !IsDifficult);
            }
        }

        /// <summary>
        /// Setting a new preset level moves all ten bars to that preset, selects the matching combo
        /// entry and then copies every bar value into Settings.Default. Setting Custom leaves the
        /// bars as they are. Setting the level it already has does nothing.
        /// </summary>
        public DifficultyLevel Level
        {
            get { return level; }
            set
            {

                if (level != value)
                {
                    // minimized code execution - switching to -1 would have no consequence anyhow
                    level = value;


                    // level is assigned before the switch. When selecting the combo index fires
                    // difficultyCombo_SelectedValueChanged, that handler finds Level already equal
                    // to the index and does not call this setter again.
                    switch (level)
                    {
                        // hinderCustomCheck is raised around the ten assignments: once the first
                        // few bars have moved, the bars match no preset yet, and a bar handler
                        // that fires at that point must not switch Level to Custom.
                        case DifficultyLevel.Easy:
                            // 0% delays, no irregularities...
                            hinderCustomCheck = true;
                            engineeringWorksBar.Value = Easy_EngineeringWorks;
                            stationDwellingBar.Value = Easy_StationDwelling;
                            switchGreasingBar.Value = Easy_SwitchGreasing;
                            irregularitiesBar.Value = Easy_Irregularities;
                            extraTrainsBar.Value = Easy_ExtraTrains;
                            weatherBar.Value = Easy_Weather;
                            chanceDelaysBar.Value = Easy_Delays;
                            shortDelayBar.Value = Easy_DelaySmall;
                            mediumDelayBar.Value = Easy_DelayMedium;
                            longDelayBar.Value = Easy_DelayLarge;
                            hinderCustomCheck = false;
                            difficultyCombo.SelectedIndex = (int)level;


                            break;
                        // The literals here equal the Medium_ constants, so IsMedium becomes true
                        // once all ten bars are set.
                        case DifficultyLevel.Medium:
                            hinderCustomCheck = true;
                            engineeringWorksBar.Value = Medium_EngineeringWorks;
                            stationDwellingBar.Value = 35;
                            switchGreasingBar.Value = 25;
                            irregularitiesBar.Value = 25;
                            extraTrainsBar.Value = 25;
                            weatherBar.Value = 30;

                            chanceDelaysBar.Value = 35;
                            shortDelayBar.Value = Medium_DelaySmall;
                            mediumDelayBar.Value = 50;
                            longDelayBar.Value = 25;
                            hinderCustomCheck = false;
                            difficultyCombo.SelectedIndex = (int)level;
                            break;
                        // As with Medium, the literals equal the Difficult_ constants, so
                        // IsDifficult holds once they are set.
                        case DifficultyLevel.Difficult:
                            hinderCustomCheck = true;
                            engineeringWorksBar.Value = 50;
                            stationDwellingBar.Value = 65;
                            switchGreasingBar.Value = 55;
                            irregularitiesBar.Value = 55;
                            extraTrainsBar.Value = 60;
                            weatherBar.Value = 30;
                            chanceDelaysBar.Value = 65;
                            shortDelayBar.Value = 50;
                            mediumDelayBar.Value = 50;
                            longDelayBar.Value = 50;
                            hinderCustomCheck = false;
                            difficultyCombo.SelectedIndex = (int)level;
                            break;
                        // Custom only moves the combo selection; the bars keep whatever values the
                        // user gave them.
                        case DifficultyLevel.Custom:
                            difficultyCombo.SelectedIndex = (int)level;
                            break;

                    }
                    // Update the settings:
                    Settings.Default.EngineeringWorks = engineeringWorksBar.Value;
                    // This copy runs after any change of level, including to Custom or Undefined,
                    // so after the setter returns Settings.Default matches the bars.
                    Settings.Default.SwitchGreasing = switchGreasingBar.Value;
                    Settings.Default.Irregularities = irregularitiesBar.Value;
                    Settings.Default.ExtraTrains = extraTrainsBar.Value;
                    Settings.Default.PoorWeather = weatherBar.Value;
                    Settings.Default.StationDwelling = stationDwellingBar.Value;
                    Settings.Default.Delays = chanceDelaysBar.Value;
                    Settings.Default.SmallDelays = shortDelayBar.Value;
                    Settings.Default.MediumDelays = mediumDelayBar.Value;
                    Settings.Default.LongDelays = longDelayBar.Value;
                }
            }
        }


        private Main parentForm;
        private Random rand;
        /// <summary>
        /// Loads the saved start time and difficulty values into the controls, then derives Level
        /// from them. parent is dereferenced here for its Handle and later for its settingsSaver,
        /// so a null parent throws.
        /// </summary>
        public SimConfig(LocalizationAgent localization, Main parent)
        {


            this.localization = localization;

            // localization is assigned before this call, so any handler that reaches ShowSummary
            // during control setup already finds Loc set.
            InitializeComponent();

            parentForm = parent;

            // Place it in the center of the parent form:
            this.StartPosition = FormStartPosition.Manual;
            Screen myScreen = Screen.FromHandle(parent.Handle);
            // Centres the form on the working area of the screen that holds the parent window, not
            // on the parent itself. Example: a working area 1920 wide starting at 0 and a form 400
            // wide give Left = 760. Math.Abs keeps the offset positive when the form is wider than
            // the area, so 800 against 1000 gives 100.
            this.Left = (Math.Abs(myScreen.WorkingArea.Width - this.Width) / 2) + myScreen.WorkingArea.Left;
            this.Top = (Math.Abs(myScreen.WorkingArea.Height - this.Height) / 2) + myScreen.WorkingArea.Top;


            rand = new Random();

            // The flag is raised while the calendar and both spinners are loaded, then lowered.
            // The single CalculateDateTime call that follows builds SelectedDateTime from the
            // complete saved value.
            ByPassDateUpdate = true;
            calendar.TodayDate = Settings.Default.StartDateTime;
            calendar.SelectionEnd = calendar.TodayDate;
            calendar.SelectionStart = calendar.TodayDate;
            hourValue.Value = Settings.Default.StartDateTime.Hour;
            minuteValue.Value = Settings.Default.StartDateTime.Minute;
            ByPassDateUpdate = false;
            CalculateDateTime();


            // initialize the weather settings's visibility
            EngineeringWorksText.Visible = false;
            IrregularitiesText.Visible = false;
            LongerStationDwellingText.Visible = false;
            SwitchGreasingText.Visible = false;
            ExtraTrainsText.Visible = false;
            WeatherText.Visible = false;

            // Items are added in DifficultyLevel order, so (int)Level can be used directly as
            // SelectedIndex.
            difficultyCombo.Items.Add(Loc.Get(38, "Easy")); 
            difficultyCombo.Items.Add(Loc.Get(39, "Moderate")); 
            difficultyCombo.Items.Add(Loc.Get(40, "Expert"));
            difficultyCombo.Items.Add(Loc.Get(41, "Custom"));

            // The hindrance bars take the saved values as they are. The three delay weights are
            // first clamped into their bar's range, so a saved SmallDelays of 150 on a bar with
            // Maximum 100 becomes 100.
            hinderCustomCheck = true;
            engineeringWorksBar.Value = EngineeringWorks;
            weatherBar.Value = Weather;
            stationDwellingBar.Value = StationDwelling;
            irregularitiesBar.Value = Irregularities;
            extraTrainsBar.Value = ExtraTrains;
            switchGreasingBar.Value = SwitchGreasing;
            chanceDelaysBar.Value = Settings.Default.Delays;
            shortDelayBar.Value = Math.Min(Math.Max(Settings.Default.SmallDelays, shortDelayBar.Minimum), shortDelayBar.Maximum);
            mediumDelayBar.Value = Math.Min(Math.Max(Settings.Default.MediumDelays, mediumDelayBar.Minimum), mediumDelayBar.Maximum);
            longDelayBar.Value = Math.Min(Math.Max(Settings.Default.LongDelays, longDelayBar.Minimum), longDelayBar.Maximum);
            hinderCustomCheck = false;

            
            // The checks run in sequence and each may call the Level setter. Because at most one
            // preset can match, Level ends at exactly one of the four values. The setter then
            // rewrites Settings.Default from the bars.
            if (IsEasy)
                Level = DifficultyLevel.Easy;
            if (IsMedium)
                Level = DifficultyLevel.Medium;
            if (IsDifficult)
                Level = DifficultyLevel.Difficult;
            if (IsCustom)
                Level = DifficultyLevel.Custom;
            difficultyCombo.SelectedIndex = (int)Level;


            // ShowSummary reads Settings.Default, which by now holds the loaded bar values.
            ShowSummary();


        }

        /// <summary>
        /// Rebuilds the read-only summary from Settings.Default rather than from the bars, so it
        /// must run after a handler has written its value. Hindrance values and the delay chance
        /// are shown as word bands from ValueToString. Each delay weight is shown as its share of
        /// the three-weight total, with one decimal.
        /// </summary>
        private void ShowSummary()
        {
            StringBuilder SumBuilder = new StringBuilder();

            SumBuilder.Append(Loc.Get(23, "Engineering Works:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.EngineeringWorks));
            SumBuilder.Append(Loc.Get(24, "Irregularities and Failures:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.Irregularities));
            SumBuilder.Append(Loc.Get(25,"Switch Greasing:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.SwitchGreasing));
            SumBuilder.Append(Loc.Get(26, "Station Dwelling Delays:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.StationDwelling));
            SumBuilder.Append(Loc.Get(27,"Extra Trains:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.ExtraTrains));
            SumBuilder.Append(Loc.Get(28,"Poor Weather:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.PoorWeather));
            SumBuilder.AppendLine();
            SumBuilder.Append(Loc.Get(29, "Delays:") + "  ");
            SumBuilder.AppendLine(ValueToString(Settings.Default.Delays));
            SumBuilder.Append(Loc.Get(30, "Proportion of Small Delays:") + "  ");
            // SmallDelays * 100 is computed in integers, and dividing by the double denominator
            // keeps the fraction: weights 75, 50 and 25 give 7500 / 150 = 50.0.
            double SmallDelayProportion = (Settings.Default.SmallDelays) * 100 / DelayDenominator();
            SumBuilder.AppendLine(SmallDelayProportion.ToString("0.0") + " %");
            SumBuilder.Append(Loc.Get(31,"Proportion of Medium Delays:  "));
            double MediumDelayProportion = (Settings.Default.MediumDelays) * 100 / DelayDenominator();
            SumBuilder.AppendLine(MediumDelayProportion.ToString("0.0") + " %");
            SumBuilder.Append(Loc.Get(32,"Proportion of Long Delays:  "));
            double LongDelayProportion = (Settings.Default.LongDelays) * 100 / DelayDenominator();
            SumBuilder.AppendLine(LongDelayProportion.ToString("0.0") + " %");

            summaryBox.Clear();
            summaryBox.Text = SumBuilder.ToString();
        }

        /// <summary>
        /// Sum of the three delay weights, used for each proportion line. When all three are 0 it
        /// returns 0.0001, so each proportion becomes 0 / 0.0001 = 0.0% rather than NaN.
        /// </summary>
        private double DelayDenominator()
        {
            // for the denominator:
            double Den = Settings.Default.SmallDelays + Settings.Default.MediumDelays + Settings.Default.LongDelays;
            if (Den != 0)
                return Den;
            return 0.0001;
        }

        /// <summary>
        /// Maps a 0–100 value to a word band: 0 None, 1–25 Minimal, 26–50 Occasional, 51–75
        /// Frequent, above 75 Maximum. For example, 35 gives Occasional. The 75 limit is taken from
        /// Medium_DelaySmall, which is 75. A negative value matches no band and yields an empty
        /// string.
        /// </summary>
        private string ValueToString(int value)
        {
            string Result = "";
            if (value == 0)
                Result = Loc.Get(33,"None");
            if ((value > 0) && (value <= 25))
                Result = Loc.Get(34,"Minimal");
            if ((value > 25) && (value <= 50))
                Result = Loc.Get(35, "Occasional");
            if ((value > 50) && (value <= Medium_DelaySmall))
                Result = Loc.Get(36, "Frequent");
            if (value > 75)
                Result = Loc.Get(37, "Maximum");
            return Result;
        }

        private DateTime datetime;
        /// <summary>
        /// The start date and time built by CalculateDateTime. It is first set when the constructor
        /// lowers ByPassDateUpdate and calls CalculateDateTime.
        /// </summary>
        public DateTime SelectedDateTime
        {
            get
            {
                return datetime;
            }
            set
            {
                datetime = value;
            }
        }


        /// <summary>
        /// Hands saving to the parent's settingsSaver, after the handlers have already written
        /// every value into Settings.Default, then closes with OK.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            this.Hide();
            parentForm.settingsSaver.Save();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The spinner allows -1 to 60 so that stepping past either end can be caught here and
        /// wrapped, with a carry into the hour. Assigning minuteValue.Value fires this handler
        /// again with 0 or 59, and that nested call runs CalculateDateTime, so the outer call
        /// returns early.
        /// </summary>
        private void minuteValue_ValueChanged(object sender, EventArgs e)
        {
            if (minuteValue.Value == 60)
            {
                minuteValue.Value = 0;
                // Example: from 12:59, one step up gives 60. The minute becomes 0 (the nested call
                // stores 12:00), then the hour becomes 13 and the hour handler stores 13:00. From
                // 23:59 the hour wraps to 0 on the same calendar day.
                hourValue.Value++;
                return;
            }
            if (minuteValue.Value == -1)
            {
                minuteValue.Value = 59;
                hourValue.Value--;
                return;
            }

            CalculateDateTime();
        }

        /// <summary>
        /// The range is -1 to 24 so both ends wrap: 24 becomes 0 and -1 becomes 23. The
        /// reassignment fires this handler again, so CalculateDateTime runs twice with the same
        /// wrapped hour.
        /// </summary>
        private void hourValue_ValueChanged(object sender, EventArgs e)
        {
            if (hourValue.Value == 24)
            {
                hourValue.Value = 0;
            }
            else if (hourValue.Value == -1)
            {
                hourValue.Value = 23;
            }
            CalculateDateTime();
        }

        private void calendar_DateSelected(object sender, DateRangeEventArgs e)
        {
            CalculateDateTime();
        }

        /// <summary>
        /// Adds the hour and minute spinner values as offsets on top of calendar.SelectionStart.
        /// The result is stored in both SelectedDateTime and Settings.Default.StartDateTime.
        /// Example: hour 13 and minute 5 give the selected start plus 13 h 5 min.
        /// </summary>
        private void CalculateDateTime()
        {
            if (!ByPassDateUpdate)
            {
                SelectedDateTime = calendar.SelectionStart;
                SelectedDateTime = SelectedDateTime.AddHours(Convert.ToDouble(hourValue.Value));
                SelectedDateTime = SelectedDateTime.AddMinutes(Convert.ToDouble(minuteValue.Value));
                Settings.Default.StartDateTime = SelectedDateTime;
            }
        }

        /// <summary>
        /// Records the chosen index in Settings.Default.Difficulty. When it differs from Level, it
        /// sets Level, which moves a preset's values into the bars; choosing Custom leaves the bars
        /// unchanged. When the Level setter itself changed the index, Level already matches and no
        /// further call happens.
        /// </summary>
        private void difficultyCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            Settings.Default.Difficulty = difficultyCombo.SelectedIndex;

            // Attempt to force running the difficulty setter
            if ((int)Level != Settings.Default.Difficulty)
            {
                Level = (DifficultyLevel)Settings.Default.Difficulty;
            }

            ShowSummary();
        }



        #region Weather Panel




        /// <summary>
        /// Each MouseEnter handler shows exactly one explanation label and hides the other five, so
        /// only the text for the bar or caption under the pointer is visible. tabPage3_MouseMove
        /// hides them all again.
        /// </summary>
        private void engineeringWorksPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = true;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = false;
        }
        private void stationDwellingPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = true;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = false;
        }
        private void switchGreasingPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = true;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = false;
        }
        private void irregularitiesPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = true;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = false;
        }

        private void engineeringWorksPanel_MouseLeave(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
        }

        private void stationDwellingPanel_MouseLeave(object sender, EventArgs e)
        {
            LongerStationDwellingText.Visible = false;
        }

        private void irregularitiesPanel_MouseLeave(object sender, EventArgs e)
        {
            IrregularitiesText.Visible = false;
        }

        private void switchGreasingPanel_MouseLeave(object sender, EventArgs e)
        {
            SwitchGreasingText.Visible = false;
        }

        /// <summary>
        /// Every bar handler follows the same pattern: write the value to its setting, switch to
        /// Custom when the bars match no preset and no bulk update is running, then refresh the
        /// summary. Moving bars back onto preset values does not reselect that preset; the combo
        /// stays on Custom until the user picks one.
        /// </summary>
        private void engineeringWorksBar_ValueChanged(object sender, EventArgs e)
        {
            EngineeringWorks = engineeringWorksBar.Value;
            // Example: with Medium selected, moving this bar from 20 to 25 makes IsCustom true.
            // Level becomes Custom, which selects combo index 3 and copies all bars into
            // Settings.Default.
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void SetToCustom()
        {
            Settings.Default.Difficulty = 3; // Custom
            Level = (DifficultyLevel)Settings.Default.Difficulty;
            ShowSummary();
        }

        private void stationDwellingBar_ValueChanged(object sender, EventArgs e)
        {
            StationDwelling = stationDwellingBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void switchGreasingBar_ValueChanged(object sender, EventArgs e)
        {
            SwitchGreasing = switchGreasingBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void irregularitiesBar_ValueChanged(object sender, EventArgs e)
        {
            Irregularities = irregularitiesBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        /// <summary>
        /// These three delay bars are hooked to ValueChanged in the designer, while the other bars
        /// use Scroll. The hinderCustomCheck test keeps a preset being applied from switching Level
        /// to Custom here.
        /// </summary>
        private void shortDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.SmallDelays = shortDelayBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void mediumDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.MediumDelays = mediumDelayBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void longDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.LongDelays = longDelayBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        /// <summary>
        /// Delays has no pass-through property, so this handler, like the three weight bars, writes
        /// Settings.Default directly.
        /// </summary>
        private void chanceDelaysBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.Delays = chanceDelaysBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        private void extraTrainsBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.ExtraTrains = extraTrainsBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }

        /// <summary>
        /// Writes PoorWeather, the setting behind the Weather property.
        /// </summary>
        private void weatherBar_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.PoorWeather = weatherBar.Value;
            if (IsCustom && !HinderCustomCheck)
                Level = DifficultyLevel.Custom;
            ShowSummary();
        }


        private void extraTrainsPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = true;
        }

        private void weatherPanel_MouseEnter(object sender, EventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = true;
            ExtraTrainsText.Visible = false;
        }

        private void weatherPanel_MouseLeave(object sender, EventArgs e)
        {
            WeatherText.Visible = false;
        }

        private void IrregularitiesText_Click(object sender, EventArgs e)
        {

        }

        private void extraTrainsPanel_MouseLeave(object sender, EventArgs e)
        {
            ExtraTrainsText.Visible = false;
        }


#endregion

        private void minuteValue_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Closes with Cancel without calling the settings saver. Values the handlers already wrote
        /// into Settings.Default stay set in memory.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Hide();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs when the pointer moves over the tab page's own background, between the bars and
        /// captions, and hides any explanation label a MouseEnter handler has shown.
        /// </summary>
        private void tabPage3_MouseMove(object sender, MouseEventArgs e)
        {
            EngineeringWorksText.Visible = false;
            SwitchGreasingText.Visible = false;
            LongerStationDwellingText.Visible = false;
            IrregularitiesText.Visible = false;
            WeatherText.Visible = false;
            ExtraTrainsText.Visible = false;
        }

        /// <summary>
        /// Brings the parent form to the front each time this dialog is activated.
        /// </summary>
        private void SimConfig_Activated(object sender, EventArgs e)
        {
            parentForm.BringToFront();
        }


    }
}
