namespace Signals_Basic.Forms
{
    partial class SimConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimConfig));
            this.startButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.difficultyCombo = new System.Windows.Forms.ComboBox();
            this.summaryBox = new System.Windows.Forms.TextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.minuteValue = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.hourValue = new System.Windows.Forms.NumericUpDown();
            this.calendar = new System.Windows.Forms.MonthCalendar();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.WeatherText = new System.Windows.Forms.Label();
            this.SwitchGreasingText = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.ExtraTrainsText = new System.Windows.Forms.Label();
            this.weatherBar = new Common.Widgets.SuperTrackBar();
            this.LongerStationDwellingText = new System.Windows.Forms.Label();
            this.IrregularitiesText = new System.Windows.Forms.Label();
            this.EngineeringWorksText = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.irregularitiesBar = new Common.Widgets.SuperTrackBar();
            this.label21 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.switchGreasingBar = new Common.Widgets.SuperTrackBar();
            this.label12 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.extraTrainsBar = new Common.Widgets.SuperTrackBar();
            this.label23 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.stationDwellingBar = new Common.Widgets.SuperTrackBar();
            this.label14 = new System.Windows.Forms.Label();
            this.engineeringWorksBar = new Common.Widgets.SuperTrackBar();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.longDelayBar = new Common.Widgets.SuperTrackBar();
            this.label7 = new System.Windows.Forms.Label();
            this.mediumDelayBar = new Common.Widgets.SuperTrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.shortDelayBar = new Common.Widgets.SuperTrackBar();
            this.label28 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.chanceDelaysBar = new Common.Widgets.SuperTrackBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minuteValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourValue)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weatherBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).BeginInit();
            this.tabPage4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).BeginInit();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.AccessibleDescription = null;
            this.startButton.AccessibleName = null;
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.BackgroundImage = null;
            this.startButton.Name = "startButton";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.AccessibleDescription = null;
            this.tabControl1.AccessibleName = null;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.BackgroundImage = null;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Font = null;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.AccessibleDescription = null;
            this.tabPage1.AccessibleName = null;
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BackgroundImage = null;
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Font = null;
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.difficultyCombo);
            this.groupBox1.Controls.Add(this.summaryBox);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // difficultyCombo
            // 
            this.difficultyCombo.AccessibleDescription = null;
            this.difficultyCombo.AccessibleName = null;
            resources.ApplyResources(this.difficultyCombo, "difficultyCombo");
            this.difficultyCombo.BackgroundImage = null;
            this.difficultyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.difficultyCombo.Font = null;
            this.difficultyCombo.FormattingEnabled = true;
            this.difficultyCombo.Name = "difficultyCombo";
            this.difficultyCombo.SelectedIndexChanged += new System.EventHandler(this.difficultyCombo_SelectedValueChanged);
            // 
            // summaryBox
            // 
            this.summaryBox.AccessibleDescription = null;
            this.summaryBox.AccessibleName = null;
            resources.ApplyResources(this.summaryBox, "summaryBox");
            this.summaryBox.BackColor = System.Drawing.SystemColors.Window;
            this.summaryBox.BackgroundImage = null;
            this.summaryBox.Font = null;
            this.summaryBox.Name = "summaryBox";
            this.summaryBox.ReadOnly = true;
            // 
            // groupBox5
            // 
            this.groupBox5.AccessibleDescription = null;
            this.groupBox5.AccessibleName = null;
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.BackgroundImage = null;
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.minuteValue);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.hourValue);
            this.groupBox5.Controls.Add(this.calendar);
            this.groupBox5.Font = null;
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // minuteValue
            // 
            this.minuteValue.AccessibleDescription = null;
            this.minuteValue.AccessibleName = null;
            resources.ApplyResources(this.minuteValue, "minuteValue");
            this.minuteValue.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.minuteValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.minuteValue.Name = "minuteValue";
            this.minuteValue.ValueChanged += new System.EventHandler(this.minuteValue_ValueChanged);
            this.minuteValue.MouseClick += new System.Windows.Forms.MouseEventHandler(this.minuteValue_MouseClick);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // hourValue
            // 
            this.hourValue.AccessibleDescription = null;
            this.hourValue.AccessibleName = null;
            resources.ApplyResources(this.hourValue, "hourValue");
            this.hourValue.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.hourValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.hourValue.Name = "hourValue";
            this.hourValue.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.hourValue.ValueChanged += new System.EventHandler(this.hourValue_ValueChanged);
            // 
            // calendar
            // 
            this.calendar.AccessibleDescription = null;
            this.calendar.AccessibleName = null;
            resources.ApplyResources(this.calendar, "calendar");
            this.calendar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.calendar.BackgroundImage = null;
            this.calendar.Font = null;
            this.calendar.Name = "calendar";
            this.calendar.ShowToday = false;
            this.calendar.TitleBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.calendar.TitleForeColor = System.Drawing.SystemColors.Control;
            this.calendar.TodayDate = new System.DateTime(1965, 7, 14, 0, 0, 0, 0);
            this.calendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.calendar_DateSelected);
            // 
            // tabPage3
            // 
            this.tabPage3.AccessibleDescription = null;
            this.tabPage3.AccessibleName = null;
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.BackgroundImage = null;
            this.tabPage3.Controls.Add(this.WeatherText);
            this.tabPage3.Controls.Add(this.SwitchGreasingText);
            this.tabPage3.Controls.Add(this.label32);
            this.tabPage3.Controls.Add(this.label24);
            this.tabPage3.Controls.Add(this.label33);
            this.tabPage3.Controls.Add(this.label15);
            this.tabPage3.Controls.Add(this.label34);
            this.tabPage3.Controls.Add(this.ExtraTrainsText);
            this.tabPage3.Controls.Add(this.weatherBar);
            this.tabPage3.Controls.Add(this.LongerStationDwellingText);
            this.tabPage3.Controls.Add(this.IrregularitiesText);
            this.tabPage3.Controls.Add(this.EngineeringWorksText);
            this.tabPage3.Controls.Add(this.label25);
            this.tabPage3.Controls.Add(this.label29);
            this.tabPage3.Controls.Add(this.label26);
            this.tabPage3.Controls.Add(this.label16);
            this.tabPage3.Controls.Add(this.irregularitiesBar);
            this.tabPage3.Controls.Add(this.label21);
            this.tabPage3.Controls.Add(this.label17);
            this.tabPage3.Controls.Add(this.label30);
            this.tabPage3.Controls.Add(this.switchGreasingBar);
            this.tabPage3.Controls.Add(this.label12);
            this.tabPage3.Controls.Add(this.label31);
            this.tabPage3.Controls.Add(this.label22);
            this.tabPage3.Controls.Add(this.extraTrainsBar);
            this.tabPage3.Controls.Add(this.label23);
            this.tabPage3.Controls.Add(this.label13);
            this.tabPage3.Controls.Add(this.stationDwellingBar);
            this.tabPage3.Controls.Add(this.label14);
            this.tabPage3.Controls.Add(this.engineeringWorksBar);
            this.tabPage3.Font = null;
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.tabPage3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tabPage3_MouseMove);
            // 
            // WeatherText
            // 
            this.WeatherText.AccessibleDescription = null;
            this.WeatherText.AccessibleName = null;
            resources.ApplyResources(this.WeatherText, "WeatherText");
            this.WeatherText.BackColor = System.Drawing.Color.Transparent;
            this.WeatherText.Name = "WeatherText";
            // 
            // SwitchGreasingText
            // 
            this.SwitchGreasingText.AccessibleDescription = null;
            this.SwitchGreasingText.AccessibleName = null;
            resources.ApplyResources(this.SwitchGreasingText, "SwitchGreasingText");
            this.SwitchGreasingText.BackColor = System.Drawing.Color.Transparent;
            this.SwitchGreasingText.Font = null;
            this.SwitchGreasingText.Name = "SwitchGreasingText";
            // 
            // label32
            // 
            this.label32.AccessibleDescription = null;
            this.label32.AccessibleName = null;
            resources.ApplyResources(this.label32, "label32");
            this.label32.Font = null;
            this.label32.Name = "label32";
            this.label32.MouseEnter += new System.EventHandler(this.weatherPanel_MouseEnter);
            // 
            // label24
            // 
            this.label24.AccessibleDescription = null;
            this.label24.AccessibleName = null;
            resources.ApplyResources(this.label24, "label24");
            this.label24.Font = null;
            this.label24.Name = "label24";
            this.label24.MouseEnter += new System.EventHandler(this.irregularitiesPanel_MouseEnter);
            // 
            // label33
            // 
            this.label33.AccessibleDescription = null;
            this.label33.AccessibleName = null;
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // label15
            // 
            this.label15.AccessibleDescription = null;
            this.label15.AccessibleName = null;
            resources.ApplyResources(this.label15, "label15");
            this.label15.Font = null;
            this.label15.Name = "label15";
            this.label15.MouseEnter += new System.EventHandler(this.switchGreasingPanel_MouseEnter);
            // 
            // label34
            // 
            this.label34.AccessibleDescription = null;
            this.label34.AccessibleName = null;
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // ExtraTrainsText
            // 
            this.ExtraTrainsText.AccessibleDescription = null;
            this.ExtraTrainsText.AccessibleName = null;
            resources.ApplyResources(this.ExtraTrainsText, "ExtraTrainsText");
            this.ExtraTrainsText.BackColor = System.Drawing.Color.Transparent;
            this.ExtraTrainsText.Name = "ExtraTrainsText";
            // 
            // weatherBar
            // 
            this.weatherBar.AccessibleDescription = null;
            this.weatherBar.AccessibleName = null;
            resources.ApplyResources(this.weatherBar, "weatherBar");
            this.weatherBar.BackColor = System.Drawing.Color.Transparent;
            this.weatherBar.BackgroundImage = null;
            this.weatherBar.Font = null;
            this.weatherBar.Maximum = 100;
            this.weatherBar.Name = "weatherBar";
            this.weatherBar.SmallChange = 5;
            this.weatherBar.TickFrequency = 5;
            this.weatherBar.Scroll += new System.EventHandler(this.weatherBar_ValueChanged);
            this.weatherBar.MouseEnter += new System.EventHandler(this.weatherPanel_MouseEnter);
            // 
            // LongerStationDwellingText
            // 
            this.LongerStationDwellingText.AccessibleDescription = null;
            this.LongerStationDwellingText.AccessibleName = null;
            resources.ApplyResources(this.LongerStationDwellingText, "LongerStationDwellingText");
            this.LongerStationDwellingText.BackColor = System.Drawing.Color.Transparent;
            this.LongerStationDwellingText.Font = null;
            this.LongerStationDwellingText.Name = "LongerStationDwellingText";
            // 
            // IrregularitiesText
            // 
            this.IrregularitiesText.AccessibleDescription = null;
            this.IrregularitiesText.AccessibleName = null;
            resources.ApplyResources(this.IrregularitiesText, "IrregularitiesText");
            this.IrregularitiesText.BackColor = System.Drawing.Color.Transparent;
            this.IrregularitiesText.Name = "IrregularitiesText";
            // 
            // EngineeringWorksText
            // 
            this.EngineeringWorksText.AccessibleDescription = null;
            this.EngineeringWorksText.AccessibleName = null;
            resources.ApplyResources(this.EngineeringWorksText, "EngineeringWorksText");
            this.EngineeringWorksText.BackColor = System.Drawing.Color.Transparent;
            this.EngineeringWorksText.Font = null;
            this.EngineeringWorksText.Name = "EngineeringWorksText";
            // 
            // label25
            // 
            this.label25.AccessibleDescription = null;
            this.label25.AccessibleName = null;
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // label29
            // 
            this.label29.AccessibleDescription = null;
            this.label29.AccessibleName = null;
            resources.ApplyResources(this.label29, "label29");
            this.label29.Font = null;
            this.label29.Name = "label29";
            this.label29.MouseEnter += new System.EventHandler(this.extraTrainsPanel_MouseEnter);
            // 
            // label26
            // 
            this.label26.AccessibleDescription = null;
            this.label26.AccessibleName = null;
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label16
            // 
            this.label16.AccessibleDescription = null;
            this.label16.AccessibleName = null;
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // irregularitiesBar
            // 
            this.irregularitiesBar.AccessibleDescription = null;
            this.irregularitiesBar.AccessibleName = null;
            resources.ApplyResources(this.irregularitiesBar, "irregularitiesBar");
            this.irregularitiesBar.BackColor = System.Drawing.Color.Transparent;
            this.irregularitiesBar.BackgroundImage = null;
            this.irregularitiesBar.Font = null;
            this.irregularitiesBar.Maximum = 100;
            this.irregularitiesBar.Name = "irregularitiesBar";
            this.irregularitiesBar.SmallChange = 5;
            this.irregularitiesBar.TickFrequency = 5;
            this.irregularitiesBar.Scroll += new System.EventHandler(this.irregularitiesBar_ValueChanged);
            this.irregularitiesBar.MouseEnter += new System.EventHandler(this.irregularitiesPanel_MouseEnter);
            // 
            // label21
            // 
            this.label21.AccessibleDescription = null;
            this.label21.AccessibleName = null;
            resources.ApplyResources(this.label21, "label21");
            this.label21.Font = null;
            this.label21.Name = "label21";
            this.label21.MouseEnter += new System.EventHandler(this.stationDwellingPanel_MouseEnter);
            // 
            // label17
            // 
            this.label17.AccessibleDescription = null;
            this.label17.AccessibleName = null;
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label30
            // 
            this.label30.AccessibleDescription = null;
            this.label30.AccessibleName = null;
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // switchGreasingBar
            // 
            this.switchGreasingBar.AccessibleDescription = null;
            this.switchGreasingBar.AccessibleName = null;
            resources.ApplyResources(this.switchGreasingBar, "switchGreasingBar");
            this.switchGreasingBar.BackColor = System.Drawing.Color.Transparent;
            this.switchGreasingBar.BackgroundImage = null;
            this.switchGreasingBar.Font = null;
            this.switchGreasingBar.Maximum = 100;
            this.switchGreasingBar.Name = "switchGreasingBar";
            this.switchGreasingBar.SmallChange = 5;
            this.switchGreasingBar.TickFrequency = 5;
            this.switchGreasingBar.Scroll += new System.EventHandler(this.switchGreasingBar_ValueChanged);
            this.switchGreasingBar.MouseEnter += new System.EventHandler(this.switchGreasingPanel_MouseEnter);
            // 
            // label12
            // 
            this.label12.AccessibleDescription = null;
            this.label12.AccessibleName = null;
            resources.ApplyResources(this.label12, "label12");
            this.label12.Font = null;
            this.label12.Name = "label12";
            this.label12.MouseEnter += new System.EventHandler(this.engineeringWorksPanel_MouseEnter);
            // 
            // label31
            // 
            this.label31.AccessibleDescription = null;
            this.label31.AccessibleName = null;
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // label22
            // 
            this.label22.AccessibleDescription = null;
            this.label22.AccessibleName = null;
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // extraTrainsBar
            // 
            this.extraTrainsBar.AccessibleDescription = null;
            this.extraTrainsBar.AccessibleName = null;
            resources.ApplyResources(this.extraTrainsBar, "extraTrainsBar");
            this.extraTrainsBar.BackColor = System.Drawing.Color.Transparent;
            this.extraTrainsBar.BackgroundImage = null;
            this.extraTrainsBar.Font = null;
            this.extraTrainsBar.Maximum = 100;
            this.extraTrainsBar.Name = "extraTrainsBar";
            this.extraTrainsBar.SmallChange = 5;
            this.extraTrainsBar.TickFrequency = 5;
            this.extraTrainsBar.Scroll += new System.EventHandler(this.extraTrainsBar_ValueChanged);
            this.extraTrainsBar.MouseEnter += new System.EventHandler(this.extraTrainsPanel_MouseEnter);
            // 
            // label23
            // 
            this.label23.AccessibleDescription = null;
            this.label23.AccessibleName = null;
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label13
            // 
            this.label13.AccessibleDescription = null;
            this.label13.AccessibleName = null;
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // stationDwellingBar
            // 
            this.stationDwellingBar.AccessibleDescription = null;
            this.stationDwellingBar.AccessibleName = null;
            resources.ApplyResources(this.stationDwellingBar, "stationDwellingBar");
            this.stationDwellingBar.BackColor = System.Drawing.Color.Transparent;
            this.stationDwellingBar.BackgroundImage = null;
            this.stationDwellingBar.Font = null;
            this.stationDwellingBar.Maximum = 100;
            this.stationDwellingBar.Name = "stationDwellingBar";
            this.stationDwellingBar.SmallChange = 5;
            this.stationDwellingBar.TickFrequency = 5;
            this.stationDwellingBar.Scroll += new System.EventHandler(this.stationDwellingBar_ValueChanged);
            this.stationDwellingBar.MouseEnter += new System.EventHandler(this.stationDwellingPanel_MouseEnter);
            // 
            // label14
            // 
            this.label14.AccessibleDescription = null;
            this.label14.AccessibleName = null;
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // engineeringWorksBar
            // 
            this.engineeringWorksBar.AccessibleDescription = null;
            this.engineeringWorksBar.AccessibleName = null;
            resources.ApplyResources(this.engineeringWorksBar, "engineeringWorksBar");
            this.engineeringWorksBar.BackColor = System.Drawing.Color.Transparent;
            this.engineeringWorksBar.BackgroundImage = null;
            this.engineeringWorksBar.Font = null;
            this.engineeringWorksBar.Maximum = 100;
            this.engineeringWorksBar.Name = "engineeringWorksBar";
            this.engineeringWorksBar.SmallChange = 5;
            this.engineeringWorksBar.TickFrequency = 5;
            this.engineeringWorksBar.Scroll += new System.EventHandler(this.engineeringWorksBar_ValueChanged);
            this.engineeringWorksBar.MouseEnter += new System.EventHandler(this.engineeringWorksPanel_MouseEnter);
            // 
            // tabPage4
            // 
            this.tabPage4.AccessibleDescription = null;
            this.tabPage4.AccessibleName = null;
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.BackgroundImage = null;
            this.tabPage4.Controls.Add(this.groupBox2);
            this.tabPage4.Controls.Add(this.label28);
            this.tabPage4.Controls.Add(this.label18);
            this.tabPage4.Controls.Add(this.label20);
            this.tabPage4.Controls.Add(this.label19);
            this.tabPage4.Controls.Add(this.chanceDelaysBar);
            this.tabPage4.Font = null;
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.longDelayBar);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.mediumDelayBar);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.shortDelayBar);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label10
            // 
            this.label10.AccessibleDescription = null;
            this.label10.AccessibleName = null;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Font = null;
            this.label10.Name = "label10";
            // 
            // longDelayBar
            // 
            this.longDelayBar.AccessibleDescription = null;
            this.longDelayBar.AccessibleName = null;
            resources.ApplyResources(this.longDelayBar, "longDelayBar");
            this.longDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.longDelayBar.BackgroundImage = null;
            this.longDelayBar.Font = null;
            this.longDelayBar.Maximum = 100;
            this.longDelayBar.Name = "longDelayBar";
            this.longDelayBar.SmallChange = 5;
            this.longDelayBar.TickFrequency = 10;
            this.longDelayBar.Value = 5;
            this.longDelayBar.ValueChanged += new System.EventHandler(this.longDelayBar_ValueChanged);
            // 
            // label7
            // 
            this.label7.AccessibleDescription = null;
            this.label7.AccessibleName = null;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Font = null;
            this.label7.Name = "label7";
            // 
            // mediumDelayBar
            // 
            this.mediumDelayBar.AccessibleDescription = null;
            this.mediumDelayBar.AccessibleName = null;
            resources.ApplyResources(this.mediumDelayBar, "mediumDelayBar");
            this.mediumDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.mediumDelayBar.BackgroundImage = null;
            this.mediumDelayBar.Font = null;
            this.mediumDelayBar.Maximum = 100;
            this.mediumDelayBar.Name = "mediumDelayBar";
            this.mediumDelayBar.SmallChange = 5;
            this.mediumDelayBar.TickFrequency = 10;
            this.mediumDelayBar.Value = 20;
            this.mediumDelayBar.ValueChanged += new System.EventHandler(this.mediumDelayBar_ValueChanged);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // shortDelayBar
            // 
            this.shortDelayBar.AccessibleDescription = null;
            this.shortDelayBar.AccessibleName = null;
            resources.ApplyResources(this.shortDelayBar, "shortDelayBar");
            this.shortDelayBar.BackColor = System.Drawing.Color.Transparent;
            this.shortDelayBar.BackgroundImage = null;
            this.shortDelayBar.Font = null;
            this.shortDelayBar.Maximum = 100;
            this.shortDelayBar.Name = "shortDelayBar";
            this.shortDelayBar.SmallChange = 5;
            this.shortDelayBar.TickFrequency = 10;
            this.shortDelayBar.Value = 30;
            this.shortDelayBar.ValueChanged += new System.EventHandler(this.shortDelayBar_ValueChanged);
            // 
            // label28
            // 
            this.label28.AccessibleDescription = null;
            this.label28.AccessibleName = null;
            resources.ApplyResources(this.label28, "label28");
            this.label28.Font = null;
            this.label28.Name = "label28";
            // 
            // label18
            // 
            this.label18.AccessibleDescription = null;
            this.label18.AccessibleName = null;
            resources.ApplyResources(this.label18, "label18");
            this.label18.Font = null;
            this.label18.Name = "label18";
            // 
            // label20
            // 
            this.label20.AccessibleDescription = null;
            this.label20.AccessibleName = null;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label19
            // 
            this.label19.AccessibleDescription = null;
            this.label19.AccessibleName = null;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // chanceDelaysBar
            // 
            this.chanceDelaysBar.AccessibleDescription = null;
            this.chanceDelaysBar.AccessibleName = null;
            resources.ApplyResources(this.chanceDelaysBar, "chanceDelaysBar");
            this.chanceDelaysBar.BackColor = System.Drawing.Color.Transparent;
            this.chanceDelaysBar.BackgroundImage = null;
            this.chanceDelaysBar.Font = null;
            this.chanceDelaysBar.Maximum = 100;
            this.chanceDelaysBar.Name = "chanceDelaysBar";
            this.chanceDelaysBar.SmallChange = 5;
            this.chanceDelaysBar.TickFrequency = 5;
            this.chanceDelaysBar.Scroll += new System.EventHandler(this.chanceDelaysBar_ValueChanged);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SimConfig
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.startButton);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.SimConfig_Activated);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minuteValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourValue)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weatherBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).EndInit();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox difficultyCombo;
        private System.Windows.Forms.TextBox summaryBox;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown minuteValue;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown hourValue;
        private System.Windows.Forms.MonthCalendar calendar;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label34;
        private Common.Widgets.SuperTrackBar weatherBar;
        private System.Windows.Forms.Label WeatherText;
        private System.Windows.Forms.Label ExtraTrainsText;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label31;
        private Common.Widgets.SuperTrackBar extraTrainsBar;
        private System.Windows.Forms.Label IrregularitiesText;
        private System.Windows.Forms.Label LongerStationDwellingText;
        private System.Windows.Forms.Label SwitchGreasingText;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private Common.Widgets.SuperTrackBar irregularitiesBar;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private Common.Widgets.SuperTrackBar stationDwellingBar;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private Common.Widgets.SuperTrackBar engineeringWorksBar;
        private System.Windows.Forms.Label EngineeringWorksText;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label10;
        private Common.Widgets.SuperTrackBar longDelayBar;
        private System.Windows.Forms.Label label7;
        private Common.Widgets.SuperTrackBar mediumDelayBar;
        private System.Windows.Forms.Label label4;
        private Common.Widgets.SuperTrackBar shortDelayBar;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private Common.Widgets.SuperTrackBar chanceDelaysBar;
        private System.Windows.Forms.Button cancelButton;
        private Common.Widgets.SuperTrackBar switchGreasingBar;
    }
}
