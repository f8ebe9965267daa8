-- Built-in timetable of the Zenlalix area. The column types are the Jet ones the loaders read:
-- INTEGER (Long), SMALLINT (Integer), BIT (Yes/No), DATETIME, DOUBLE, TEXT. Times of day are
-- dates on 1899-12-30.
CREATE TABLE MetaTable (AUTHOR TEXT, DATECREATED DATETIME, VERSION TEXT, COMMENTS TEXT);
INSERT INTO MetaTable VALUES ('Zenlalix area', '2026-12-01 00:00:00', '{6f1c2a4e-3b7d-4c59-9e21-5d8a0b7c3f10}', 'Built-in timetable');

CREATE TABLE Vehicles (VehicleID INTEGER, VehicleDescription TEXT, VehicleLength INTEGER, VehicleMaxSpeed INTEGER,
  VehicleCanCarryPassenger BIT, VehicleWeightUnloaded INTEGER, VehicleWeightLoaded INTEGER, VehicleHasTraction BIT,
  VehiclePower INTEGER, VehicleCoupleType INTEGER, VehicleHasPantoGraph BIT, VehicleIsSteamLoco BIT);
INSERT INTO Vehicles VALUES (1, 'Diesel railcar', 25, 120, 1, 40, 46, 1, 450, 2, 0, 0);
INSERT INTO Vehicles VALUES (2, 'Driving trailer', 25, 120, 1, 30, 36, 0, 0, 2, 0, 0);

CREATE TABLE ConsistTemplates (TemplateID INTEGER, VehicleID INTEGER, Loaded BIT);
INSERT INTO ConsistTemplates VALUES (1, 1, 1);
INSERT INTO ConsistTemplates VALUES (1, 2, 1);
INSERT INTO ConsistTemplates VALUES (2, 1, 0);

-- Vehicles of one timetable row (TimeTableID), used instead of its consist template.
CREATE TABLE Consists (TimeTableID INTEGER, VehicleID INTEGER, Loaded BIT);
INSERT INTO Consists VALUES (8, 1, 1);
INSERT INTO Consists VALUES (8, 1, 1);

CREATE TABLE TrainTypes (ID INTEGER, TrainTypeDescription TEXT, TrainTypeMaxDeceleration DOUBLE,
  TrainTypeNormalDeceleration DOUBLE, TrainTypeMaxAcceleration DOUBLE, TrainTypeAccelerationCorner DOUBLE,
  TrainTimeReleaseBrakes INTEGER, TrainTimeReleaseEmergencyBrake INTEGER);
INSERT INTO TrainTypes VALUES (1, 'Diesel multiple unit', 1.2, 0.6, 0.8, 0.5, 20, 60);

CREATE TABLE SpecialDates (ID INTEGER, SpecialDateDescription_EN TEXT, SpecialDateDescription_NL TEXT,
  SpecialDateDescription_DE TEXT, SpecialDateDayOfWeek INTEGER, SpecialDate DATETIME);
INSERT INTO SpecialDates VALUES (1, 'New Year''s Day', 'Nieuwjaarsdag', 'Neujahr', 6, '2027-01-01 00:00:00');

CREATE TABLE TimeTable (ID INTEGER, Train_ID TEXT, PathTemplateID INTEGER, Monday BIT, Tuesday BIT, Wednesday BIT,
  Thursday BIT, Friday BIT, Saturday BIT, Sunday BIT, Train_Type TEXT, Origin TEXT, Destination TEXT, End_NX TEXT,
  EntryPoint TEXT, EntryPoint_time DATETIME, Start_NX TEXT, Speed SMALLINT, EngineeringTrain BIT, IsFACTrain BIT,
  ExitPoint TEXT, ExtraOrdinaryTrack TEXT, ExtraOrdinaryDirection INTEGER, TrainPhysicsModelID INTEGER,
  ConsistTemplateID INTEGER, Opmerking TEXT, PeriodStart DATETIME, PeriodEnd DATETIME, TimeTableStops TEXT);
INSERT INTO TimeTable VALUES (1, '1001', NULL, 1,1,1,1,1,1,1, 'Local', 'West', 'East', 'East', 'SPAWN_WEST_1', '1899-12-30 06:10:00', 'West', 80, 0, 0, 'EAST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,1,06:16,06:18');
INSERT INTO TimeTable VALUES (2, '2002', NULL, 1,1,1,1,1,1,1, 'Local', 'East', 'West', 'West', 'SPAWN_EAST_1', '1899-12-30 07:40:00', 'East', 80, 0, 0, 'WEST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,2,07:46,07:48');
INSERT INTO TimeTable VALUES (3, '1003', NULL, 1,1,1,1,1,1,1, 'Local', 'West', 'East', 'East', 'SPAWN_WEST_1', '1899-12-30 10:10:00', 'West', 80, 0, 0, 'EAST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,1,10:16,10:18');
INSERT INTO TimeTable VALUES (4, '2004', NULL, 1,1,1,1,1,1,1, 'Local', 'East', 'West', 'West', 'SPAWN_EAST_1', '1899-12-30 11:40:00', 'East', 80, 0, 0, 'WEST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,2,11:46,11:48');
INSERT INTO TimeTable VALUES (5, '1005', NULL, 1,1,1,1,1,0,0, 'Local', 'West', 'East', 'East', 'SPAWN_WEST_1', '1899-12-30 14:10:00', 'West', 80, 0, 0, 'EAST', NULL, NULL, 1, 1, 'Extra on weekdays', NULL, NULL, 'Zenlalix,1,14:16,14:18');
INSERT INTO TimeTable VALUES (6, '2006', NULL, 1,1,1,1,1,0,0, 'Local', 'East', 'West', 'West', 'SPAWN_EAST_1', '1899-12-30 15:40:00', 'East', 80, 0, 0, 'WEST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,2,15:46,15:48');
INSERT INTO TimeTable VALUES (7, '1007', NULL, 1,1,1,1,1,1,1, 'Local', 'West', 'East', 'East', 'SPAWN_WEST_1', '1899-12-30 18:10:00', 'West', 80, 0, 0, 'EAST', NULL, NULL, 1, 1, NULL, NULL, NULL, 'Zenlalix,1,18:16,18:18');
INSERT INTO TimeTable VALUES (8, '2008', NULL, 1,1,1,1,1,1,1, 'Local', 'East', 'West', 'West', 'SPAWN_EAST_1', '1899-12-30 20:40:00', 'East', 60, 0, 0, 'WEST', NULL, NULL, 1, 2, NULL, NULL, NULL, 'Zenlalix,2,20:46,20:50');

-- MovementType: 0 renumber, 1 turnaround, 2 couple, 3 uncouple, 4 call.
CREATE TABLE MovementOrders (ID INTEGER, MovementType INTEGER, Train_ID_HARD INTEGER, Train_ID_SOFT TEXT,
  Predecessor_ID INTEGER, OrderTrack TEXT, OrderLocation TEXT, OrderStation TEXT, RenumberID TEXT,
  CoupleID_Partner TEXT, CoupleNewID TEXT, CoupleDirection INTEGER, CoupleCallInForDelay BIT, CoupleCallInForDeparture BIT,
  UncoupleLeftID TEXT, UncoupleRightID TEXT, UncoupleIndex INTEGER, UncoupleLeftDirection INTEGER, UncoupleRightDirection INTEGER,
  UncoupleLeftTimeout INTEGER, UncoupleRightTimeout INTEGER, UncoupleLeftCallsIn BIT, UncoupleRightCallsIn BIT,
  PeriodStart DATETIME, PeriodEnd DATETIME);
INSERT INTO MovementOrders (ID, MovementType, Train_ID_HARD, Train_ID_SOFT, Predecessor_ID, OrderTrack, OrderLocation, RenumberID)
  VALUES (1, 0, 8, '2008', -1, 'P2', 'Zenlalix', '2010');

CREATE TABLE SpareTrains (StackID TEXT, PhysicsTemplateID INTEGER, ConsistTemplateID INTEGER, SpareTrainDescription TEXT,
  ChanceOfAvailability INTEGER);
INSERT INTO SpareTrains VALUES ('STACK_YARD', 1, 2, 'Spare railcar', 50);

CREATE TABLE StabledTrains (TrainID TEXT, LinkToTrainID INTEGER, PhysicsID INTEGER, ConsistTemplateID INTEGER,
  Direction INTEGER, TrackID TEXT, TrackPosition DOUBLE, IsStaffed BIT, StartAtMovementOrder INTEGER, StartTime DATETIME,
  EndTime DATETIME, PeriodStart DATETIME, PeriodEnd DATETIME);

CREATE TABLE PathTemplates (ID INTEGER, TrackID TEXT, PathID INTEGER, IsPlatform BIT);

CREATE TABLE Paths (TrackID TEXT, TimeTableID INTEGER, IsPlatform BIT);
