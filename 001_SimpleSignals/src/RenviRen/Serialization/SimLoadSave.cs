/*
 * Holds a full snapshot of a running simulation and converts it to and from the runtime
 * serialization format through ISerializable. To save, callers fill the public fields and
 * collections, which the parameterless constructor creates empty, and GetObjectData writes the
 * simulation state under fixed string keys, after a header of major and minor version and the
 * application's product name. To load, the formatter runs the protected constructor. It checks
 * that header first and throws before reading any state if the save is too old or comes from
 * another product. It then reads the state back under the same keys. The nested [Serializable]
 * structs are the flat records that each saved item is reduced to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using SimpleSignals.MovementOrders;
using SimpleSignals.Simulation;
using SimpleSignals.TimeTable;
using SimpleSignals.Vehicles;

using SimpleSignals.GamePlay;
using SimpleSignals.UI.Buttons;
using System.Windows.Forms;



namespace SimpleSignals.Serialization
{
    [Serializable]
    public class SimLoadSave : ISerializable
    {
        /// <summary>
        /// Written into every save under MAJORVERSION; the loader compares the saved number against
        /// it, so raising this value makes every save with a lower major unloadable.
        /// </summary>
        private const int MAJOR_VERSION = 12;
        private const int MINOR_VERSION = 0;

        public int VersionMajor;
        public int VersionMinor;
        /// <summary>
        /// Filled from the running application whenever an instance is built, including during
        /// deserialization, because field initializers run before the serialization constructor's
        /// body; the loader compares it with the saved name.
        /// </summary>
        private readonly string product = Application.ProductName;
        public Dictionary<string, ConsistData> consists;

        private bool error;


        /// <summary>
        /// A struct held by value; the parameterless constructor leaves it at its default, so its
        /// string fields start null.
        /// </summary>
        public SettingsData settingsData;

        public DateTime savedTime;

        public DateTime StartTime;
        public int TimerSpeed;
        public bool TimerPaused;
        public DateTime TimerTime;
        public string timeTableFileName = "";
        public Sim.TimeTableMetaData timeTableMetaData;
        public bool placingDangerHook;
        public bool removingDangerHook;
        public bool placingDangerLabel;
        public bool removingDangerLabel;

        /// <summary>
        /// This class only stores these collections and never inspects their contents.
        /// </summary>
        public List<VisibilityGroupData> visibilityGroupData;
        public List<TrackData> trackData;
        public List<SwitchData> switchData;
        public List<SwitchKeyData> switchKeyData;
        public List<SectionData> sectionData;
        public List<SignalData> signalData;
        public List<EndButtonData> endbuttonData;
        public List<SalaryItem> salaryUpdates;
        public int CurrentSalary;
        public List<TrackIrregularityData> trackIrregularityData;
        public List<GreaseTourData> greaseTourData;
        public List<EngWorkData> engineeringWorks;
        public List<AnnounceButtonData> announceButtonData;
        public Dictionary<string, RouteData> routeData;
        public List<SerialConnectorData> serialConnectorData;
        public List<ParallelConnectorData> parallelConnectorData;
        public List<CatenaryGroupData> catenaryGroupData;
        public List<CatenarySuperGroupData> catenarySuperGroupData;

        public List<StackData> stackData;


        public CoreSimData coreSimData;

        /// <summary>
        /// Each entry keeps object-typed values inside ObjMetaData, so everything placed there must
        /// be serializable for GetObjectData to succeed.
        /// </summary>
        public List<DelegateObj> delegateObjs;

        /// <summary>
        /// Both timetable lists use the TimeTableItemData record but are written under separate
        /// keys and restored independently.
        /// </summary>
        public List<TimeTableItemData> timeTableItemData;
        public List<TimeTableItemData> referenceTableItemData;

        public ScheduleData scheduleData;

        /// <summary>
        /// Each key maps to a queue, so several conversations can be kept per key in the order they
        /// were enqueued.
        /// </summary>
        public Dictionary<string, Queue<ConversationData>> conversationDataList;

        /// <summary>
        /// Set by the loading constructor as its last step; the parameterless constructor leaves it
        /// false.
        /// </summary>
        public bool Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Prepares a snapshot for saving. Every list and dictionary starts empty rather than null,
        /// so callers can add to them directly and GetObjectData writes empty collections instead
        /// of nulls. Struct fields start at their defaults.
        /// </summary>
        public SimLoadSave()
        {
            visibilityGroupData = new List<VisibilityGroupData>();
            trackData = new List<TrackData>();
            sectionData = new List<SectionData>();
            switchData = new List<SwitchData>();
            switchKeyData = new List<SwitchKeyData>();
            signalData = new List<SignalData>();
            endbuttonData = new List<EndButtonData>();
            consists = new Dictionary<string, ConsistData>();
            salaryUpdates = new List<SalaryItem>();
            trackIrregularityData = new List<TrackIrregularityData>();
            greaseTourData = new List<GreaseTourData>();
            announceButtonData = new List<AnnounceButtonData>();
            settingsData = default(SettingsData);
            engineeringWorks = new List<EngWorkData>();
            routeData = new Dictionary<string, RouteData>();
            catenaryGroupData = new List<CatenaryGroupData>();
            catenarySuperGroupData = new List<CatenarySuperGroupData>();
            parallelConnectorData = new List<ParallelConnectorData>();
            serialConnectorData = new List<SerialConnectorData>();
            stackData = new List<StackData>();
            coreSimData = default(CoreSimData);
            // A default CoreSimData has null lists, so these two are created here. scheduleData's
            // dictionaries and list get no such step and stay null until assigned.
            coreSimData.activeRoutes = new List<string>();
            coreSimData.activeSignals = new List<string>();
            delegateObjs = new List<DelegateObj>();
            scheduleData = default(ScheduleData);
            timeTableItemData = new List<TimeTableItemData>();
            referenceTableItemData = new List<TimeTableItemData>();
            conversationDataList = new Dictionary<string, Queue<ConversationData>>();
        }


        /// <summary>
        /// Writes the header first, then each piece of state under a string key. Keys are matched
        /// by name on load, not by position, so the order of these calls does not matter. Each key
        /// must still be spelled exactly as the loading constructor reads it, or existing saves
        /// stop loading that value.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The constants are written, not the VersionMajor and VersionMinor fields, so a save
            // always carries the version of the code that wrote it.
            info.AddValue("MAJORVERSION", MAJOR_VERSION);
            info.AddValue("MINORVERSION", MINOR_VERSION);
            info.AddValue("PRODUCT", product);

            info.AddValue("StartTime", StartTime);
            info.AddValue("TimerSpeed", TimerSpeed);
            info.AddValue("TimerPaused", TimerPaused);
            info.AddValue("TimerTime", TimerTime);


            info.AddValue("timeTableFileName", timeTableFileName);
            info.AddValue("timeTableMetaData", timeTableMetaData);

            info.AddValue("placingDangerHook", placingDangerHook);
            info.AddValue("removingDangerHook", removingDangerHook);
            info.AddValue("placingDangerLabel", placingDangerLabel);
            info.AddValue("removingDangerLabel", removingDangerLabel);
            // Every value added, down to items inside lists, dictionaries and queues, must be of a
            // serializable type; one non-serializable object anywhere in the graph makes the whole
            // save fail.
            info.AddValue("VisibilityGroupData", visibilityGroupData);
            info.AddValue("TrackData", trackData);
            info.AddValue("SwitchData", switchData);
            info.AddValue("SwitchKeyData", switchKeyData);
            info.AddValue("SectionData", sectionData);
            info.AddValue("SignalData", signalData);
            info.AddValue("EndButtonData", endbuttonData);
            // The key is ConsistData, not the field name consists; the loader reads the same key.
            info.AddValue("ConsistData", consists);
            info.AddValue("CurrentSalary", CurrentSalary);
            info.AddValue("SalaryUpdates", salaryUpdates);
            info.AddValue("trackIrregularityData", trackIrregularityData);
            info.AddValue("greaseTourData", greaseTourData);
            info.AddValue("announceButtonData", announceButtonData);
            info.AddValue("settingsData", settingsData);
            // The key engineeringWorksData differs from the field name; the writer and the reader
            // have to keep that spelling in step.
            info.AddValue("engineeringWorksData", engineeringWorks);
            info.AddValue("routeData", routeData);
            info.AddValue("catenaryGroupData", catenaryGroupData);
            info.AddValue("catenarySuperGroupData", catenarySuperGroupData);
            info.AddValue("serialConnectorData", serialConnectorData);
            info.AddValue("parallelConnectorData", parallelConnectorData);
            info.AddValue("stackData", stackData);
            info.AddValue("coreSimData", coreSimData);
            info.AddValue("delegateObjs", delegateObjs);
            info.AddValue("timeTableItemData", timeTableItemData);

            info.AddValue("referenceTableItemData", referenceTableItemData);


            info.AddValue("scheduleData", scheduleData);

            info.AddValue("conversationDataList", conversationDataList);


            // end of serialise
        }

        /// <summary>
        /// Runs during deserialization. It validates the header before reading anything else, so a
        /// rejected file never yields a partly filled snapshot. Any exception thrown here
        /// propagates out of the deserialization call.
        /// </summary>
        protected SimLoadSave(SerializationInfo info, StreamingContext context)
        {
            bool lazySave = false;

            // Starts at int.MaxValue, a value the check below would accept, but that value never
            // reaches the check: the try either overwrites it or throws.
            int major = int.MaxValue;
            string save_product = "UNKNOWN";
            // Any failure reading the three header entries, whether a key is absent or holds the
            // wrong type, is reported as invalid data rather than as a version mismatch.
            try
            {
                major = (int) info.GetValue("MAJORVERSION", typeof(int));

                var minor = (int) info.GetValue("MINORVERSION", typeof(int));
                save_product = (string) info.GetValue("PRODUCT", typeof(string));
            }
            catch (Exception)
            {
                throw new SimLoadSaveInvalidDataException("Simulation version info not found.");
            }


            // Rejects a save whose major is below MAJOR_VERSION or whose product name differs from
            // this application's; a higher major passes. Example with MAJOR_VERSION 12: a save
            // marked 11 throws, saves marked 12 or 13 load, and a 12 save from another product
            // also throws. The exception carries both majors and both names.
            if (MAJOR_VERSION > major || product != save_product)
            {
                lazySave = false;
                throw new SimLoadSaveIncorrectVersionException("Product Name or version does not match!", major,
                    MAJOR_VERSION, save_product, product);
            }

            if (!lazySave)
            {
                // SerializationInfo.GetValue throws SerializationException when a key is absent,
                // and nothing here catches it, so a save lacking any of these entries fails to
                // load instead of falling back to defaults.
                settingsData = (SettingsData) info.GetValue("settingsData", typeof(SettingsData));
                var start_time = (DateTime) info.GetValue("StartTime", typeof(DateTime));
                var timer_speed = (int) info.GetValue("TimerSpeed", typeof(int));
                bool timerPause = (bool) info.GetValue("TimerPaused", typeof(bool));
                var timer_time = (DateTime) info.GetValue("TimerTime", typeof(DateTime));

                StartTime = start_time;
                TimerSpeed = timer_speed;
                TimerPaused = timerPause;
                TimerTime = timer_time;

                placingDangerHook = (bool) info.GetValue("placingDangerHook", typeof(bool));
                removingDangerHook = (bool) info.GetValue("removingDangerHook", typeof(bool));
                placingDangerLabel = (bool) info.GetValue("placingDangerLabel", typeof(bool));
                removingDangerLabel = (bool) info.GetValue("removingDangerLabel", typeof(bool));

                timeTableFileName = info.GetString("timeTableFileName");
                timeTableMetaData = (Sim.TimeTableMetaData) info.GetValue("timeTableMetaData", typeof(Sim.TimeTableMetaData));

                // Each collection read here replaces the field outright. The parameterless
                // constructor does not run during deserialization, so any field not read in this
                // block keeps its type default.
                visibilityGroupData =
                    (List<VisibilityGroupData>) info.GetValue("VisibilityGroupData", typeof(List<VisibilityGroupData>));
                trackData = (List<TrackData>) info.GetValue("TrackData", typeof(List<TrackData>));
                switchData = (List<SwitchData>) info.GetValue("SwitchData", typeof(List<SwitchData>));
                switchKeyData =
                    (List<SwitchKeyData>) info.GetValue("SwitchKeyData", typeof(List<SwitchKeyData>));
                sectionData = (List<SectionData>) info.GetValue("SectionData", typeof(List<SectionData>));
                signalData = (List<SignalData>) info.GetValue("SignalData", typeof(List<SignalData>));
                endbuttonData = (List<EndButtonData>) info.GetValue("EndButtonData", typeof(List<EndButtonData>));
                consists = (Dictionary<string, ConsistData>) info.GetValue("ConsistData",
                    typeof(Dictionary<string, ConsistData>));
                CurrentSalary = (int) info.GetValue("CurrentSalary", typeof(int));
                salaryUpdates =
                    (List<SalaryItem>) info.GetValue("SalaryUpdates",
                                                     typeof(List<SalaryItem>));
                trackIrregularityData =
                    (List<TrackIrregularityData>) info.GetValue("trackIrregularityData",
                        typeof(List<TrackIrregularityData>));
                greaseTourData =
                    (List<GreaseTourData>) info.GetValue("greaseTourData", typeof(List<GreaseTourData>));
                announceButtonData =
                    (List<AnnounceButtonData>) info.GetValue("announceButtonData",
                        typeof(List<AnnounceButtonData>));
                engineeringWorks = (List<EngWorkData>) info.GetValue("engineeringWorksData",
                    typeof(List<EngWorkData>));
                routeData =
                    (Dictionary<string, RouteData>) info.GetValue("routeData", typeof(Dictionary<string, RouteData>));
                catenaryGroupData = (List<CatenaryGroupData>) info.GetValue("catenaryGroupData",
                    typeof(List<CatenaryGroupData>));
                catenarySuperGroupData = (List<CatenarySuperGroupData>) info.GetValue(
                    "catenarySuperGroupData",
                    typeof(List<CatenarySuperGroupData>));
                parallelConnectorData = (List<ParallelConnectorData>) info.GetValue(
                    "parallelConnectorData", typeof(List<ParallelConnectorData>));
                serialConnectorData = (List<SerialConnectorData>) info.GetValue("serialConnectorData",
                    typeof(List<SerialConnectorData>));
                stackData = (List<StackData>) info.GetValue("stackData", typeof(List<StackData>));
                // coreSimData, scheduleData and settingsData are structs, so the unboxing cast
                // gives this object its own copy.
                coreSimData = (CoreSimData) info.GetValue("coreSimData", typeof(CoreSimData));

                delegateObjs = (List<DelegateObj>) info.GetValue("delegateObjs", typeof(List<DelegateObj>));
                timeTableItemData =
                    (List<TimeTableItemData>) info.GetValue("timeTableItemData", typeof(List<TimeTableItemData>));
                scheduleData = (ScheduleData) info.GetValue("scheduleData", typeof(ScheduleData));
                referenceTableItemData = (List<TimeTableItemData>)
                    info.GetValue("referenceTableItemData", typeof(List<TimeTableItemData>));
                
                // Each queue comes back holding the conversations in the order they were saved.
                conversationDataList = (Dictionary<string, Queue<ConversationData>>)
                    info.GetValue("conversationDataList", typeof(Dictionary<string, Queue<ConversationData>>));
            }


            Error = !lazySave;
        }

        /// <summary>
        /// Record for announceButtonData; it holds its Announcements queue directly, so every
        /// queued Announcement is serialized with it and must be serializable.
        /// </summary>
        [Serializable]
        public struct AnnounceButtonData
        {
            public int state;
            public int stateInternal;
            public string track;
            public DateTime targetTime;
            public Queue<Announcement> Announcements;
        }

        /// <summary>
        /// Record for catenaryGroupData, made only of flags and strings.
        /// </summary>
        [Serializable]
        public struct CatenaryGroupData
        {
            public bool earthed;
            public bool powered;
            public string feeder;
            public string name;
        }

        /// <summary>
        /// Record for catenarySuperGroupData, made of a DateTime, a flag and a name.
        /// </summary>
        [Serializable]
        public struct CatenarySuperGroupData
        {
            public DateTime toResume;
            public bool powered;
            public string name;
        }


        /// <summary>
        /// Record stored as the values of consists. Besides plain values it carries object graphs:
        /// the currentOrders and preparedOrders lists, physics, vehicles, markers, platformStops
        /// and platformCache are all serialized with it, so every type reachable from them must be
        /// serializable. Because it is a struct, a copy read from the dictionary must be assigned
        /// back under its key to change the stored entry.
        /// </summary>
        [Serializable]
        public struct ConsistData
        {
            public double acceleration;
            public List<string> ahead;
            public int backValueOfNextSignalTargetSpeed;
            public List<string> behind;
            public DateTime brakesAreNotReleasedBeforeTime;
            public bool callingAboutSignalWrongExit;
            public bool commCycle;
            public bool coupledPlatformStop;
            public string coupleTarget;
            public double CurrentDistancePerceived;
            /// <summary>
            /// MovementOrder lists can hold subclasses such as CallOrder; runtime serialization
            /// records each object's actual type, so those objects come back as the same
            /// subclasses.
            /// </summary>
            public List<MovementOrder> currentOrders;
            public string CurrentSectionPerceived;
            public string CurrentSignalPerceived;
            public double currentSignalSpeed;
            public double CurrentTargetSpeedPerceived;
            public bool DefectiveEmergencyBrake;
            public bool departureApproved;
            public DateTime departureProcedureDelay;
            public bool didRunAwayFromCatenary;
            public bool didRunIntoEarthedCatenary;
            public bool didRunIntoPossession;
            public int direction;
            public double distance;
            public bool DoingCallOrder;
            public bool driverCommunication;
            public bool emergencyBrakeTriggered;
            public string exitFullName;
            public DateTime expectedTime;
            public bool fac;
            public DateTime failureTime;
            public bool FullPowerLoss;
            public string guid;
            public bool hasDriver;
            public bool hasPassedSignal;
            public string headedTowards;
            public string id;
            public double interval;
            public bool isAtPlatformStop;
            public bool isEngineeringTrain;
            public DateTime lastUpdate;
            public int length;
            public List<MovementMarkerData> markers;
            public double maxTechAllowed;
            public bool mayProceedOutOfPossession;
            public int mode;
            public bool myLastSignalWasAYellowSignal;
            public bool needsToExecuteDepartureProcedure;
            public int nextSignalTargetSpeed;
            public string observedBlockOccupation;
            public string observedBlockSectionIncVisibility;
            public string observedConsist;
            public string observedMarker;
            public string observedSignal;
            public string observedSignalDistanceIncVisibility;
            public string observedSignalIncVisibility;
            public List<string> on;
            public bool ordersLocked;
            public int overNextSignalTargetSpeed;
            public bool PartialPowerLoss;
            public double permitted;
            public VehiclePhysics physics;
            public List<PlatformItemData> platformStops;
            public Dictionary<string, List<string>> platformCache;
            public List<MovementOrder> preparedOrders;
            public int previousNextSignalTargetSpeed;
            public bool readyToDie;
            public string route;
            public bool runningOnSight;
            public string signalAhead;
            public string SignalAheadOfPlatform;
            public int spawnDirection;
            public DateTime spawnTime;
            public int spawnOnce;
            public string spawnTrack;
            public bool specialPullForwardTurnAround;
            public string specialPullForwardTurnAroundSignal;
            public bool specialReverseTurnAround;
            public double speed;
            public bool StackTrainHasReachedOfferPoint;
            public string stackWaitForSignal;
            public DateTime stationDepartTime;
            public bool stoppedForTrain;
            public DateTime timeAtWhichTrainStopped;
            public DateTime timeOut;
            public DateTime TimeTargetTrainCallsInForPower;
            public DateTime timeToBlowTrainWhistle;
            public DateTime timeToCallAboutBeingStopped;
            public DateTime timeToCallAboutBeingStoppedforWrongSignalDirection;
            public DateTime timeToCallReadyForDeparture;
            public DateTime timeToTransferPreparedOrders;
            public string train_Type;
            public bool trainContinuesinWrongDirection;
            public string trainInstructions;
            public bool trainIsSendInWrongDirection;
            public RollingStockList vehicles;
            public bool waitForSignalAheadOfPlatform;
            public bool waitingOnStack;
            public bool waitingToCallAboutBeingStopped;
            public bool WarnOnceSetRouteBeforeReady;
            public bool wasInOverSpeedSituation;
            public bool wasStanding;
            public string wrongLineTargetTrack;
        }

        /// <summary>
        /// Record queued per key in conversationDataList. tag is typed object, so whatever is
        /// placed there must be serializable; tagType is kept beside it as a string. The macros
        /// dictionary and the altTrains array are saved with the record.
        /// </summary>
        [Serializable]
        public struct ConversationData
        {
            public string guid;
            public string[] altTrains;
            public bool answered;
            public string calledTrain;
            public bool callingOutq;
            public string channel;
            public int decisionResult;
            public string endPointName;
            public bool handled;
            public bool hasPickupConditions;
            public string id;
            public Dictionary<string, string> macros;
            public bool option;
            public string selectedTrack;
            public string selectedTrain;
            public string startPointName;
            public int state;
            public DateTime target;
            public object tag;
            public string tagType;
            public string thisName;
            public int type;

            public string offerableTrainHeadedTowards;
            public int offerableTrainDirection;

            public string callerType;
            public string resultType;
            public string callerID;
        }

        /// <summary>
        /// A single record held in coreSimData, not a list.
        /// </summary>
        [Serializable]
        public struct CoreSimData
        {
            public bool powered;
            public string spawnTrackForCallingOut;
            public DateTime timeToCutPower;
            public DateTime timeToRouteRevoke;
            public DateTime timeToResumePower;
            public DateTime weatherUpdate;
            public List<string> activeRoutes;
            public List<string> activeSignals;
            public DateTime blinkTarget;
            public bool flop;

            public DateTime nextFailureTime;

            public bool once;

            public bool PowerChangeInEffect;

            public bool PreventMagnifierUpdate;

            public int revokationCount;

            public bool switchReset;
            public int signalDimmerPosition;
        }

        /// <summary>
        /// Record for delegateObjs; its target and both argument arrays are ObjMetaData values, so
        /// their object-typed contents decide whether the save can be written.
        /// </summary>
        [Serializable]
        public struct DelegateObj
        {
            public ObjMetaData obj;
            public ObjMetaData[] callingArgs;
            public bool completed;
            public DateTime callTime;
            public string callSite;
            public string conditionSite;
            public ObjMetaData[] conditionArgs;
        }

        /// <summary>
        /// Record for endbuttonData: an int number and two flags.
        /// </summary>
        [Serializable]
        public struct EndButtonData
        {
            public int number;
            public bool hook;
            public bool label;
        }

        /// <summary>
        /// Record for engineeringWorks, holding four DateTime targets and the flags beside them.
        /// </summary>
        [Serializable]
        public struct EngWorkData
        {
            public bool stale;
            public DateTime startTime;
            public DateTime endTime;
            public string site;
            public int type;
            public bool active;
            public bool calling;
            public bool complete;
            public DateTime timeToEarth;
            public DateTime timeToComplainAboutElectrocution;
        }

        /// <summary>
        /// Record for greaseTourData; Index is stored as a plain int alongside the three times.
        /// </summary>
        [Serializable]
        public struct GreaseTourData
        {
            public string name;
            public DateTime WalkingTimeTarget;
            public DateTime CallTimeTarget;
            public DateTime StartTime;
            public bool Active;
            public int Index;
        }

        /// <summary>
        /// Used only inside ConsistData.markers, not in a top-level list, so it is saved as part of
        /// its consist.
        /// </summary>
        [Serializable]
        public struct MovementMarkerData
        {
            public string track;
            public double distance;
            public int reason;
            public string platform;
            public string order;
        }

        /// <summary>
        /// Pairs an object-typed value with two strings; because value is object, whatever runtime
        /// type sits in it must be serializable, or the save fails.
        /// </summary>
        [Serializable]
        public struct ObjMetaData
        {
            public object value;
            public string obj;
            public string objType;
        }

        /// <summary>
        /// Used inside StackData.offered; consist is held as a string, not as a ConsistData copy.
        /// </summary>
        [Serializable]
        public struct OfferedTrains
        {
            public string consist;
            public bool offered;
        }

        /// <summary>
        /// Record for parallelConnectorData; source and destination are plain strings.
        /// </summary>
        [Serializable]
        public struct ParallelConnectorData
        {
            public string name;
            public bool danger;
            public string source;
            public string destination;
            public int state;
        }

        /// <summary>
        /// Shared by ConsistData.platformStops and TimeTableItemData.platformStops, so a change to
        /// its fields alters both saved shapes.
        /// </summary>
        [Serializable]
        public struct PlatformItemData
        {
            public DateTime arrive;
            public DateTime depart;
            public string platform;
            public int stopType;
            public bool visited;
        }

        /// <summary>
        /// Value type stored in routeData by string key; as with ConsistData, an edited copy must
        /// be put back under its key.
        /// </summary>
        [Serializable]
        public struct RouteData
        {
            public string hash;
            public bool active;
            public DateTime revokeTarget;
        }

        /// <summary>
        /// A single record held in scheduleData. Its three dictionaries and spawnLog are null in a
        /// fresh snapshot until assigned. spawnLog is internal but is still written, because
        /// runtime serialization takes every instance field whatever its access level, so
        /// Schedule.SpawnLogItem must be serializable too.
        /// </summary>
        [Serializable]
        public struct ScheduleData
        {
            public int extraTrainsNumber;

            public DateTime lastAdded;
            public bool lateNightTripWire;

            public Dictionary<string, int> dirChangeConversations;

            public Dictionary<string, SpawnAttemptAlternative> spawnAttemptAlternatives;

            public Dictionary<string, List<MovementOrder>> SoftOrders;

            internal List<Schedule.SpawnLogItem> spawnLog;

            /// <summary>
            /// Value stored in spawnAttemptAlternatives; timeTableItem is an int, not a
            /// TimeTableItemData copy.
            /// </summary>
            [Serializable] 
            public struct SpawnAttemptAlternative
            {
                public string track;
                public int timeTableItem;
            }
        }

        /// <summary>
        /// Record for sectionData; lights and directions are stored as ints.
        /// </summary>
        [Serializable]
        public struct SectionData
        {
            public string description;
            public int leftLight;
            public int rightLight;
            public int directionFlag;
            public int visualDirection;
        }

        /// <summary>
        /// Record for serialConnectorData; group and feeder are plain strings.
        /// </summary>
        [Serializable]
        public struct SerialConnectorData
        {
            public string name;
            public bool danger;
            public string group;
            public string feeder;
            public int state;
        }

        /// <summary>
        /// A single record held in settingsData. The three delay ranges are System.Drawing.Point
        /// values, which are serializable.
        /// </summary>
        [Serializable]
        public struct SettingsData
        {
            public int Difficulty;
            public int EngineeringWorks;
            public int SwitchGreasing;
            public int Irregularities;
            public int Delays;
            public int SmallDelays;
            public int MediumDelays;
            public int LongDelays;
            public Point SmallDelayRange;
            public Point LongDelayRange;
            public Point MediumDelayRange;
            public bool DelaysUsed;


            public string TimeTablePath;
            public bool UseDefaultTimeTable;

            public int ExtraTrains;

            public int StationDwelling;
            public int PoorWeather;

            public string PreferredTimeTable;

            public bool CatenaryExpert;
            public bool SuperRouteExpert;
            public bool TrainWaitingExpert;
            public bool TimetableInfoExpert;
            public bool MovementOrdersExpert;
            public bool TrainMustBeStoppedToGetOrdersExpert;
            public bool DeletePrepOrdersExpert;
            public bool CoopExpert;
            public bool RouteToStackExpert;
            public bool CommunicationCompleteExpert;
            public bool StaffConfirmExpert;
            public bool StabledTrainsExpert;
            public bool TurnaroundIgnoreExpert;
            public bool OfferMovingExpert;
            public bool ConversationAutoHideExpert;
            public bool CommunicationAutoHideExpert;
            public bool WrongLineOfferExpert;
            public bool TrainLocationExpert;
            public bool RouteSetAudibleExpert;
            public bool RouteSetAudibleSemiExpert;
        }

        /// <summary>
        /// Record for signalData; timeToProceed is saved as an absolute DateTime.
        /// </summary>
        [Serializable]
        public struct SignalData
        {
            public string description;
            public bool dangerlabel;
            public int labelOrientation;
            public string route;
            public int visualaspect;
            public bool enabledForProceed;
            public bool wasProceed;
            public bool powered;
            public int targetSpeed;
            public DateTime timeToProceed;
            public string headedTowards;
        }

        /// <summary>
        /// Record for stackData; helpers and offered are nested lists saved with it, so StackHelper
        /// must be serializable.
        /// </summary>
        [Serializable]
        public struct StackData
        {
            public string name;
            public bool expectingTrain;
            public List<StackHelper> helpers;
            public DateTime timeToAllowRoute;
            public DateTime timeToSetDirFlag;
            public DateTime timeToSetRoute;
            public DateTime timeToTryOffer;
            public List<OfferedTrains> offered;
            public int coopButtonState;
            public bool routeSettingAllowed;
        }

        /// <summary>
        /// Record for switchData; state, commandedState and stateRealLife are three separate ints,
        /// each restored as written.
        /// </summary>
        [Serializable]
        public struct SwitchData
        {
            public DateTime targetTime;
            public string description;
            public int routes;
            public bool forcedLocked;
            public bool partnerLocked;
            public bool lockedAsSwitchNotInRoute;
            public bool lockedForFlank;
            public int state;
            public int commandedState;
            public int stateRealLife;
            public bool linkedTrackOccupied;
            public bool specialRouteLock;
            public bool events;
            public bool powered;
        }

        /// <summary>
        /// Record for switchKeyData: a description, two flags and an int state.
        /// </summary>
        [Serializable]
        public struct SwitchKeyData
        {
            public string description;
            public bool Danger;
            public int state;
            public bool OffAfterDisparity;
        }

        /// <summary>
        /// Record used by both timeTableItemData and referenceTableItemData. Besides plain values
        /// it holds the orders, platformStops and attemptedTracks lists and the extraOrdinaryTracks
        /// array, all saved with it; orders carries MovementOrder objects just as ConsistData does.
        /// </summary>
        [Serializable]
        public struct TimeTableItemData
        {
            public bool altRequested;
            public List<string> attemptedTracks;
            public int consistTemplate;
            public bool couldNotSpawn;
            public int dbID;
            public bool delayAnnounced;
            public bool delayed;
            public string destination;
            public bool dirChangeRequested;
            public string end_nx;
            public string entryPoint;
            public DateTime entryPoint_time;
            public DateTime expected;
            public bool extra;
            public bool extraAnnounced;
            public int extraOrdinaryDirection;
            public string[] extraOrdinaryTracks;
            public bool fac;
            public bool friday;
            public string headedTowards;
            public bool isEngineeringTrain;
            public double minutesDelayed;
            public bool monday;
            public DateTime nextSpawnAttempt;
            public List<MovementOrder> orders;
            public string origin;
            public string originalEntryPoint;
            public int pathTempalteID;
            public DateTime periodEnd;
            public DateTime periodStart;
            public List<PlatformItemData> platformStops;
            public string RawPlatformDataString;
            public bool saturday;
            public int spawnAttempts;
            public bool spawned;
            public short speed;
            public bool stale;
            public string start_nx;
            public bool sunday;
            public bool thursday;
            public string train_id;
            public string trainInstructions;
            public int trainModel;
            public string trainType;
            public bool tuesday;
            public bool wednesday;

            public bool authorized;
            public bool authCallinProgress;
            public bool authCallOnce;
        }

        /// <summary>
        /// Record for trackData; rightTrack, leftTrack, signal and the cascade fields are strings,
        /// and protections is a nested list saved with the record.
        /// </summary>
        [Serializable]
        public struct TrackData
        {
            public string Description;
            public string Reserved;

            public bool catenaryEarthed;
            public bool catenaryPowered;
            public bool powered;
            public string CatenaryGroup;
            public string Platform;
            public string Bridge;
            public bool SpawningDisabled;
            public int routeCount;

            public int occupation;
            public int Direction;
            public int MaxSpeed;
            public int RatedSpeed;
            public string HeadedTowardsRight;
            public string HeadedTowardsLeft;
            public bool WrongLineWorkingIsActive;
            public bool ShortCutPlaced;
            public bool PossessionGiven;
            public bool SpawnRequestRequired;
            public int spawnRequestID;

            public string rightTrack;
            public string leftTrack;
            public string signal;
            public string WrongLineWorkingReserved;
            public string cascadeToRight;
            public string cascadeToLeft;
            public string cascadeFromLeft;
            public string cascadeFromRight;
            public bool lampIsDefective;
            public DateTime timeLampWillBeActiveAgain;
            public DateTime timeSpontanuousOccupationDisappears;

            public int routeDirection;
            public string route;
            public List<string> protections;
        }

        /// <summary>
        /// Record for trackIrregularityData: a track name, start and end times and a progress flag.
        /// </summary>
        [Serializable]
        public struct TrackIrregularityData
        {
            public string track;
            public DateTime startTime;
            public DateTime endTime;
            public bool inProgress;
        }

        /// <summary>
        /// Record for visibilityGroupData: a name and a double visibility value.
        /// </summary>
        [Serializable]
        public struct VisibilityGroupData
        {
            public string name;
            public double visibility;
        }
    }
}
