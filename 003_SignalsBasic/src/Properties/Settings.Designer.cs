namespace Signals_Basic.Properties {
    
    
    /// <summary>
    /// The program's user settings, persisted by ApplicationSettingsBase. Main resets them at every
    /// start; SettingsSaver keeps the values between runs. Each property is also read by the
    /// simulation under its upper-cased name through SettingsOverride. The defaults are the
    /// Moderate difficulty preset with every expert option off; -1, -1 marks a window position or
    /// size as unset.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AppFirstStart {
            get { return ((bool)(this["AppFirstStart"])); }
            set { this["AppFirstStart"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CallOnRoutesNotAutoReset {
            get { return ((bool)(this["CallOnRoutesNotAutoReset"])); }
            set { this["CallOnRoutesNotAutoReset"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CatenaryExpert {
            get { return ((bool)(this["CatenaryExpert"])); }
            set { this["CatenaryExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point CatenaryOverviewLocation {
            get { return ((global::System.Drawing.Point)(this["CatenaryOverviewLocation"])); }
            set { this["CatenaryOverviewLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size CatenaryOverviewSize {
            get { return ((global::System.Drawing.Size)(this["CatenaryOverviewSize"])); }
            set { this["CatenaryOverviewSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CatenaryOverviewVisible {
            get { return ((bool)(this["CatenaryOverviewVisible"])); }
            set { this["CatenaryOverviewVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size CatenarySwitchSize {
            get { return ((global::System.Drawing.Size)(this["CatenarySwitchSize"])); }
            set { this["CatenarySwitchSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CatenarySwitchVisible {
            get { return ((bool)(this["CatenarySwitchVisible"])); }
            set { this["CatenarySwitchVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point CatenarySwitchesLocation {
            get { return ((global::System.Drawing.Point)(this["CatenarySwitchesLocation"])); }
            set { this["CatenarySwitchesLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point CommFormLocation {
            get { return ((global::System.Drawing.Point)(this["CommFormLocation"])); }
            set { this["CommFormLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size CommFormSize {
            get { return ((global::System.Drawing.Size)(this["CommFormSize"])); }
            set { this["CommFormSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CommunicationAutoHideExpert {
            get { return ((bool)(this["CommunicationAutoHideExpert"])); }
            set { this["CommunicationAutoHideExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CommunicationCompleteExpert {
            get { return ((bool)(this["CommunicationCompleteExpert"])); }
            set { this["CommunicationCompleteExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ConversationAutoHideExpert {
            get { return ((bool)(this["ConversationAutoHideExpert"])); }
            set { this["ConversationAutoHideExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CoopExpert {
            get { return ((bool)(this["CoopExpert"])); }
            set { this["CoopExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("35")]
        public int Delays {
            get { return ((int)(this["Delays"])); }
            set { this["Delays"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DelaysUsed {
            get { return ((bool)(this["DelaysUsed"])); }
            set { this["DelaysUsed"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DeletePrepOrdersExpert {
            get { return ((bool)(this["DeletePrepOrdersExpert"])); }
            set { this["DeletePrepOrdersExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Difficulty {
            get { return ((int)(this["Difficulty"])); }
            set { this["Difficulty"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int EngineeringWorks {
            get { return ((int)(this["EngineeringWorks"])); }
            set { this["EngineeringWorks"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point EngineeringWorksLocation {
            get { return ((global::System.Drawing.Point)(this["EngineeringWorksLocation"])); }
            set { this["EngineeringWorksLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size EngineeringWorksSize {
            get { return ((global::System.Drawing.Size)(this["EngineeringWorksSize"])); }
            set { this["EngineeringWorksSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EngineeringWorksVisible {
            get { return ((bool)(this["EngineeringWorksVisible"])); }
            set { this["EngineeringWorksVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int ExtraTrains {
            get { return ((int)(this["ExtraTrains"])); }
            set { this["ExtraTrains"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int Irregularities {
            get { return ((int)(this["Irregularities"])); }
            set { this["Irregularities"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string Language {
            get { return ((string)(this["Language"])); }
            set { this["Language"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LocationStopExpert {
            get { return ((bool)(this["LocationStopExpert"])); }
            set { this["LocationStopExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15, 45")]
        public global::System.Drawing.Point LongDelayRange {
            get { return ((global::System.Drawing.Point)(this["LongDelayRange"])); }
            set { this["LongDelayRange"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int LongDelays {
            get { return ((int)(this["LongDelays"])); }
            set { this["LongDelays"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point MagnifierLocation {
            get { return ((global::System.Drawing.Point)(this["MagnifierLocation"])); }
            set { this["MagnifierLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double MagnifierMagnification {
            get { return ((double)(this["MagnifierMagnification"])); }
            set { this["MagnifierMagnification"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size MagnifierSize {
            get { return ((global::System.Drawing.Size)(this["MagnifierSize"])); }
            set { this["MagnifierSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MagnifierVisible {
            get { return ((bool)(this["MagnifierVisible"])); }
            set { this["MagnifierVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point MainFormLocation {
            get { return ((global::System.Drawing.Point)(this["MainFormLocation"])); }
            set { this["MainFormLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size MainFormSize {
            get { return ((global::System.Drawing.Size)(this["MainFormSize"])); }
            set { this["MainFormSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Maximized")]
        public global::System.Windows.Forms.FormWindowState MainFormState {
            get { return ((global::System.Windows.Forms.FormWindowState)(this["MainFormState"])); }
            set { this["MainFormState"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5, 15")]
        public global::System.Drawing.Point MediumDelayRange {
            get { return ((global::System.Drawing.Point)(this["MediumDelayRange"])); }
            set { this["MediumDelayRange"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int MediumDelays {
            get { return ((int)(this["MediumDelays"])); }
            set { this["MediumDelays"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MovementOrdersExpert {
            get { return ((bool)(this["MovementOrdersExpert"])); }
            set { this["MovementOrdersExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point MovementOrdersLocation {
            get { return ((global::System.Drawing.Point)(this["MovementOrdersLocation"])); }
            set { this["MovementOrdersLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size MovementOrdersSize {
            get { return ((global::System.Drawing.Size)(this["MovementOrdersSize"])); }
            set { this["MovementOrdersSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int MovementOrdersSplitter {
            get { return ((int)(this["MovementOrdersSplitter"])); }
            set { this["MovementOrdersSplitter"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MovementOrdersVisible {
            get { return ((bool)(this["MovementOrdersVisible"])); }
            set { this["MovementOrdersVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NeighbourNotifyDelayExpert {
            get { return ((bool)(this["NeighbourNotifyDelayExpert"])); }
            set { this["NeighbourNotifyDelayExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point NotebookLocation {
            get { return ((global::System.Drawing.Point)(this["NotebookLocation"])); }
            set { this["NotebookLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size NotebookSize {
            get { return ((global::System.Drawing.Size)(this["NotebookSize"])); }
            set { this["NotebookSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int NotebookSplitter {
            get { return ((int)(this["NotebookSplitter"])); }
            set { this["NotebookSplitter"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NotebookVisible {
            get { return ((bool)(this["NotebookVisible"])); }
            set { this["NotebookVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OfferMovingExpert {
            get { return ((bool)(this["OfferMovingExpert"])); }
            set { this["OfferMovingExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point PanelLocation {
            get { return ((global::System.Drawing.Point)(this["PanelLocation"])); }
            set { this["PanelLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size PanelSize {
            get { return ((global::System.Drawing.Size)(this["PanelSize"])); }
            set { this["PanelSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int PoorWeather {
            get { return ((int)(this["PoorWeather"])); }
            set { this["PoorWeather"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PreSpawningExpert {
            get { return ((bool)(this["PreSpawningExpert"])); }
            set { this["PreSpawningExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreferredTimeTable {
            get { return ((string)(this["PreferredTimeTable"])); }
            set { this["PreferredTimeTable"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RememberWorkspace {
            get { return ((bool)(this["RememberWorkspace"])); }
            set { this["RememberWorkspace"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RingNonAnnoyingExpert {
            get { return ((bool)(this["RingNonAnnoyingExpert"])); }
            set { this["RingNonAnnoyingExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RingOnceExpert {
            get { return ((bool)(this["RingOnceExpert"])); }
            set { this["RingOnceExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteSetAudibleExpert {
            get { return ((bool)(this["RouteSetAudibleExpert"])); }
            set { this["RouteSetAudibleExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteSetAudibleSemiExpert {
            get { return ((bool)(this["RouteSetAudibleSemiExpert"])); }
            set { this["RouteSetAudibleSemiExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteToStackExpert {
            get { return ((bool)(this["RouteToStackExpert"])); }
            set { this["RouteToStackExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point SalaryViewerLocation {
            get { return ((global::System.Drawing.Point)(this["SalaryViewerLocation"])); }
            set { this["SalaryViewerLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size SalaryViewerSize {
            get { return ((global::System.Drawing.Size)(this["SalaryViewerSize"])); }
            set { this["SalaryViewerSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SalaryViewerVisible {
            get { return ((bool)(this["SalaryViewerVisible"])); }
            set { this["SalaryViewerVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SavedSimulations")]
        public string SavePath {
            get { return ((string)(this["SavePath"])); }
            set { this["SavePath"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Scenarios")]
        public string ScenarioPath {
            get { return ((string)(this["ScenarioPath"])); }
            set { this["ScenarioPath"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSettingsBeforeSim {
            get { return ((bool)(this["ShowSettingsBeforeSim"])); }
            set { this["ShowSettingsBeforeSim"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowUpdates {
            get { return ((bool)(this["ShowUpdates"])); }
            set { this["ShowUpdates"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1, 5")]
        public global::System.Drawing.Point SmallDelayRange {
            get { return ((global::System.Drawing.Point)(this["SmallDelayRange"])); }
            set { this["SmallDelayRange"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("75")]
        public int SmallDelays {
            get { return ((int)(this["SmallDelays"])); }
            set { this["SmallDelays"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public string SoundDevice {
            get { return ((string)(this["SoundDevice"])); }
            set { this["SoundDevice"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Sounds {
            get { return ((bool)(this["Sounds"])); }
            set { this["Sounds"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StabledTrainsExpert {
            get { return ((bool)(this["StabledTrainsExpert"])); }
            set { this["StabledTrainsExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StaffConfirmExpert {
            get { return ((bool)(this["StaffConfirmExpert"])); }
            set { this["StaffConfirmExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("07/14/1965 07:00:00")]
        public global::System.DateTime StartDateTime {
            get { return ((global::System.DateTime)(this["StartDateTime"])); }
            set { this["StartDateTime"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("35")]
        public int StationDwelling {
            get { return ((int)(this["StationDwelling"])); }
            set { this["StationDwelling"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SuperRouteExpert {
            get { return ((bool)(this["SuperRouteExpert"])); }
            set { this["SuperRouteExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int SwitchGreasing {
            get { return ((int)(this["SwitchGreasing"])); }
            set { this["SwitchGreasing"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point TechnicianTalkLocation {
            get { return ((global::System.Drawing.Point)(this["TechnicianTalkLocation"])); }
            set { this["TechnicianTalkLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size TechnicianTalkSize {
            get { return ((global::System.Drawing.Size)(this["TechnicianTalkSize"])); }
            set { this["TechnicianTalkSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TechnicianTalkVisible {
            get { return ((bool)(this["TechnicianTalkVisible"])); }
            set { this["TechnicianTalkVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TimeTablePath {
            get { return ((string)(this["TimeTablePath"])); }
            set { this["TimeTablePath"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TimetableInfoExpert {
            get { return ((bool)(this["TimetableInfoExpert"])); }
            set { this["TimetableInfoExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrainLocationExpert {
            get { return ((bool)(this["TrainLocationExpert"])); }
            set { this["TrainLocationExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrainMustBeStoppedToGetOrdersExpert {
            get { return ((bool)(this["TrainMustBeStoppedToGetOrdersExpert"])); }
            set { this["TrainMustBeStoppedToGetOrdersExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrainWaitingExpert {
            get { return ((bool)(this["TrainWaitingExpert"])); }
            set { this["TrainWaitingExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point TransFormLocation {
            get { return ((global::System.Drawing.Point)(this["TransFormLocation"])); }
            set { this["TransFormLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size TransFormSize {
            get { return ((global::System.Drawing.Size)(this["TransFormSize"])); }
            set { this["TransFormSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int TransFormSplitter {
            get { return ((int)(this["TransFormSplitter"])); }
            set { this["TransFormSplitter"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TurnaroundIgnoreExpert {
            get { return ((bool)(this["TurnaroundIgnoreExpert"])); }
            set { this["TurnaroundIgnoreExpert"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point UpcomingTrainsLocation {
            get { return ((global::System.Drawing.Point)(this["UpcomingTrainsLocation"])); }
            set { this["UpcomingTrainsLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size UpcomingTrainsSize {
            get { return ((global::System.Drawing.Size)(this["UpcomingTrainsSize"])); }
            set { this["UpcomingTrainsSize"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int UpcomingTrainsSplitter {
            get { return ((int)(this["UpcomingTrainsSplitter"])); }
            set { this["UpcomingTrainsSplitter"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UpcomingTrainsVisible {
            get { return ((bool)(this["UpcomingTrainsVisible"])); }
            set { this["UpcomingTrainsVisible"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseDefaultPositions {
            get { return ((bool)(this["UseDefaultPositions"])); }
            set { this["UseDefaultPositions"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseDefaultTimeTable {
            get { return ((bool)(this["UseDefaultTimeTable"])); }
            set { this["UseDefaultTimeTable"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("75")]
        public int Volume {
            get { return ((int)(this["Volume"])); }
            set { this["Volume"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WrongLineOfferExpert {
            get { return ((bool)(this["WrongLineOfferExpert"])); }
            set { this["WrongLineOfferExpert"] = value; }
        }
    }
}
