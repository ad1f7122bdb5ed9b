-- Schema and seed data of the bundled database Master.db.
-- Rebuild: rm -f Master.db && sqlite3 Master.db < Master.sql
-- Tables and columns are those the data layer models map (table name = model class name).
-- Value columns are NOT NULL with a default, nullable ones (int?, text) are not.

PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

-- Project structure --------------------------------------------------------------------------

CREATE TABLE "Project" (
    "Id"                 INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"               TEXT,
    "ProjectName"        TEXT,
    "ProjectDescription" TEXT,
    "IsSynced"           INTEGER NOT NULL DEFAULT 0,
    "LastSyncedDateTime" TEXT
);

CREATE TABLE "Subnet" (
    "Id"         INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"       TEXT,
    "ProjectId"  INTEGER NOT NULL DEFAULT 0,
    "SubnetName" TEXT
);

CREATE TABLE "Channel" (
    "Id"            INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"          TEXT,
    "ProjectId"     INTEGER NOT NULL DEFAULT 0,
    "ChannelName"   TEXT,
    "ChannelNumber" INTEGER NOT NULL DEFAULT 0,
    "ControllerId"  INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "Controller" (
    "Id"                           INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"                         TEXT,
    "ProjectId"                    INTEGER NOT NULL DEFAULT 0,
    "ControllerName"               TEXT,
    "ControllerDescription"        TEXT,
    "ControllerTypeId"             INTEGER NOT NULL DEFAULT 0,
    "InstanceNumber"               INTEGER NOT NULL DEFAULT 0,
    "ChannelId"                    INTEGER,
    "PlantControllerId"            INTEGER NOT NULL DEFAULT 0,
    "SubnetId"                     INTEGER,
    "IpAddress"                    TEXT,
    "UniqueId"                     TEXT,
    "PointCheckoutPercentage"      INTEGER NOT NULL DEFAULT 0,
    "WiringCheckoutPercentage"     INTEGER NOT NULL DEFAULT 0,
    "FunctionalCheckoutPercentage" INTEGER NOT NULL DEFAULT 0,
    "LastBinaryGenerated"          TEXT,
    "LastBinaryGeneratedSize"      TEXT,
    "InstallationStatus"           INTEGER NOT NULL DEFAULT 0,
    "MappedDeviceInstance"         INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "Plant" (
    "Id"                           INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"                         TEXT,
    "ProjectId"                    INTEGER NOT NULL DEFAULT 0,
    "PlantName"                    TEXT,
    "ControllerId"                 INTEGER NOT NULL DEFAULT 0,
    "FunctionalCheckoutPercentage" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "DataPoint" (
    "Id"               INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"             TEXT,
    "ProjectId"        INTEGER NOT NULL DEFAULT 0,
    "DataPointName"    TEXT,
    "PointDescription" TEXT,
    "EngineeringUnit"  TEXT,
    "DeviceType"       TEXT,
    "Characteristics"  TEXT,
    "StateText"        TEXT,
    "ControllerId"     INTEGER NOT NULL DEFAULT 0,
    "PlantId"          INTEGER NOT NULL DEFAULT 0,
    "InstanceId"       INTEGER NOT NULL DEFAULT 0,
    "PointTypeId"      INTEGER NOT NULL DEFAULT 0,
    "PointStatusId"    INTEGER NOT NULL DEFAULT 0,
    "WiringStatusId"   INTEGER NOT NULL DEFAULT 0,
    "IsVisible"        INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "ParameterPoint" (
    "Id"           INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"         TEXT,
    "ProjectId"    INTEGER NOT NULL DEFAULT 0,
    "Name"         TEXT,
    "Description"  TEXT,
    "Unit"         TEXT,
    "DefaultValue" REAL NOT NULL DEFAULT 0,
    "MinValue"     REAL NOT NULL DEFAULT 0,
    "MaxValue"     REAL NOT NULL DEFAULT 0,
    "ControllerId" INTEGER NOT NULL DEFAULT 0,
    "PlantId"      INTEGER NOT NULL DEFAULT 0,
    "InstanceId"   INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "DataPointGroup" (
    "Id"                     INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "ProjectId"              INTEGER NOT NULL DEFAULT 0,
    "ControlLoopId"          TEXT,
    "OutputDataPointId"      INTEGER NOT NULL DEFAULT 0,
    "PlantId"                INTEGER NOT NULL DEFAULT 0,
    "ControllerId"           INTEGER NOT NULL DEFAULT 0,
    "InputDataPointIds"      TEXT,
    "InputParameterPointIds" TEXT
);

CREATE TABLE "DataPointFCPosition" (
    "Id"               INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "ProjectId"        INTEGER NOT NULL DEFAULT 0,
    "ControllerId"     INTEGER NOT NULL DEFAULT 0,
    "PlantId"          INTEGER NOT NULL DEFAULT 0,
    "DataPointId"      INTEGER,
    "ParameterPointId" INTEGER,
    "PositionType"     INTEGER NOT NULL DEFAULT 0,
    "IsPinned"         INTEGER NOT NULL DEFAULT 0
);

-- Point details, one row per data point, keyed by the DataPoint's Id -----------------------

CREATE TABLE "Accumulator" (
    "DataPointId"             INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"               INTEGER NOT NULL DEFAULT 0,
    "HighLimit"               REAL NOT NULL DEFAULT 0,
    "LowLimit"                REAL NOT NULL DEFAULT 0,
    "MaxPresentValue"         REAL NOT NULL DEFAULT 0,
    "Scale"                   REAL NOT NULL DEFAULT 0,
    "PreScale"                INTEGER NOT NULL DEFAULT 0,
    "PreScaleDivider"         INTEGER NOT NULL DEFAULT 0,
    "HighLimitEnable"         INTEGER NOT NULL DEFAULT 0,
    "LowLimitEnable"          INTEGER NOT NULL DEFAULT 0,
    "ToFault"                 INTEGER NOT NULL DEFAULT 0,
    "ToNormal"                INTEGER NOT NULL DEFAULT 0,
    "ToOff"                   INTEGER NOT NULL DEFAULT 0,
    "LimitMonitoringInterval" INTEGER NOT NULL DEFAULT 0,
    "NotificationClass"       INTEGER NOT NULL DEFAULT 0,
    "NotifyType"              INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"               INTEGER NOT NULL DEFAULT 0,
    "TechnicalAddress"        TEXT
);

CREATE TABLE "AnalogFlag" (
    "DataPointId"  INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"    INTEGER NOT NULL DEFAULT 0,
    "DefaultValue" REAL NOT NULL DEFAULT 0
);

CREATE TABLE "AnalogInput" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "CovIncrement"      REAL NOT NULL DEFAULT 0,
    "Deadband"          REAL NOT NULL DEFAULT 0,
    "HighLimit"         REAL NOT NULL DEFAULT 0,
    "LowLimit"          REAL NOT NULL DEFAULT 0,
    "SensorOffset"      REAL NOT NULL DEFAULT 0,
    "RecordTestValue"   REAL NOT NULL DEFAULT 0,
    "HighLimitEnable"   INTEGER NOT NULL DEFAULT 0,
    "LowLimitEnable"    INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0,
    "TerminalAddress"   TEXT
);

CREATE TABLE "AnalogOutput" (
    "DataPointId"            INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"              INTEGER NOT NULL DEFAULT 0,
    "CovIncrement"           REAL NOT NULL DEFAULT 0,
    "Deadband"               REAL NOT NULL DEFAULT 0,
    "HighLimit"              REAL NOT NULL DEFAULT 0,
    "LowLimit"               REAL NOT NULL DEFAULT 0,
    "Hysterisis"             REAL NOT NULL DEFAULT 0,
    "PwmPeriod"              REAL NOT NULL DEFAULT 0,
    "RelinquishDefault"      REAL NOT NULL DEFAULT 0,
    "CloseRunTime"           INTEGER NOT NULL DEFAULT 0,
    "OpenRunTime"            INTEGER NOT NULL DEFAULT 0,
    "PowerupSynchronization" INTEGER NOT NULL DEFAULT 0,
    "Synchronization"        INTEGER NOT NULL DEFAULT 0,
    "UnderdriveRepeatCount"  INTEGER NOT NULL DEFAULT 0,
    "UnderdriveRepeatTime"   INTEGER NOT NULL DEFAULT 0,
    "SafetyPosition"         INTEGER NOT NULL DEFAULT 0,
    "HighLimitEnable"        INTEGER NOT NULL DEFAULT 0,
    "LowLimitEnable"         INTEGER NOT NULL DEFAULT 0,
    "ToFault"                INTEGER NOT NULL DEFAULT 0,
    "ToNormal"               INTEGER NOT NULL DEFAULT 0,
    "ToOff"                  INTEGER NOT NULL DEFAULT 0,
    "NotificationClass"      INTEGER NOT NULL DEFAULT 0,
    "NotifyType"             INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"              INTEGER NOT NULL DEFAULT 0,
    "TerminalAddress"        TEXT
);

CREATE TABLE "AnalogValue" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "CovIncrement"      REAL NOT NULL DEFAULT 0,
    "Deadband"          REAL NOT NULL DEFAULT 0,
    "HighLimit"         REAL NOT NULL DEFAULT 0,
    "LowLimit"          REAL NOT NULL DEFAULT 0,
    "RelinquishDefault" REAL NOT NULL DEFAULT 0,
    "HighLimitEnable"   INTEGER NOT NULL DEFAULT 0,
    "LowLimitEnable"    INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "BinaryFlag" (
    "DataPointId"  INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"    INTEGER NOT NULL DEFAULT 0,
    "DefaultValue" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "BinaryInput" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "AlarmValue"        INTEGER NOT NULL DEFAULT 0,
    "Polarity"          INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0,
    "TerminalAddress"   TEXT
);

CREATE TABLE "BinaryOutput" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "AlarmValue"        INTEGER NOT NULL DEFAULT 0,
    "Polarity"          INTEGER NOT NULL DEFAULT 0,
    "RelinquishDefault" INTEGER NOT NULL DEFAULT 0,
    "SafetyPosition"    INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0,
    "TerminalAddress"   TEXT
);

CREATE TABLE "BinaryValue" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "AlarmValue"        INTEGER NOT NULL DEFAULT 0,
    "RelinquishDefault" INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0
);

-- Multi-state input, output and value points share this table.
CREATE TABLE "MultiStateValue" (
    "DataPointId"       INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "AlarmValue"        TEXT,
    "FaultValue"        TEXT,
    "NoOfStates"        INTEGER NOT NULL DEFAULT 0,
    "RelinquishDefault" INTEGER NOT NULL DEFAULT 0,
    "NotificationClass" INTEGER NOT NULL DEFAULT 0,
    "NotifyType"        INTEGER NOT NULL DEFAULT 0,
    "TimeDelay"         INTEGER NOT NULL DEFAULT 0,
    "ToFault"           INTEGER NOT NULL DEFAULT 0,
    "ToNormal"          INTEGER NOT NULL DEFAULT 0,
    "ToOff"             INTEGER NOT NULL DEFAULT 0
);

-- Checkouts ----------------------------------------------------------------------------------

CREATE TABLE "CheckoutTestHistory" (
    "Id"               INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"             TEXT,
    "ProjectId"        INTEGER NOT NULL DEFAULT 0,
    "DataPointId"      INTEGER NOT NULL DEFAULT 0,
    "CheckoutStatusId" INTEGER NOT NULL DEFAULT 0,
    "CheckoutType"     INTEGER NOT NULL DEFAULT 0,
    "Comment"          TEXT,
    "EngineeringUnit"  TEXT,
    "StateText"        TEXT,
    "TestedBy"         TEXT,
    "TestedOn"         TEXT,
    "PresentValue"     REAL NOT NULL DEFAULT 0,
    "RecordTestValue"  REAL NOT NULL DEFAULT 0,
    "SensorOffset"     REAL NOT NULL DEFAULT 0
);

-- ProjectId 0 marks a reason that belongs to no project. CheckoutType is the mask of the
-- checkout kinds (CheckoutType flags) the reason is offered for.
CREATE TABLE "CheckoutReasons" (
    "Id"                INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"              TEXT,
    "ProjectId"         INTEGER NOT NULL DEFAULT 0,
    "ReasonDescription" TEXT,
    "CheckoutType"      INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "HistoryReasonMapper" (
    "Id"            INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"          TEXT,
    "ProjectId"     INTEGER NOT NULL DEFAULT 0,
    "TestHistoryId" INTEGER NOT NULL DEFAULT 0,
    "ReasonId"      INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "Segment" (
    "Id"                           INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"                         TEXT,
    "ProjectId"                    INTEGER NOT NULL DEFAULT 0,
    "Name"                         TEXT,
    "TypicalSegmentGuid"           TEXT,
    "PlantId"                      INTEGER NOT NULL DEFAULT 0,
    "ControllerId"                 INTEGER NOT NULL DEFAULT 0,
    "FunctionalCheckoutPercentage" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "SOO" (
    "Id"              INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"            TEXT,
    "ProjectId"       INTEGER NOT NULL DEFAULT 0,
    "Text"            TEXT,
    "LibOptionId"     TEXT,
    "PlantId"         INTEGER NOT NULL DEFAULT 0,
    "SegmentId"       INTEGER,
    "DisplayPosition" INTEGER NOT NULL DEFAULT 0,
    "CheckoutStatus"  INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "FunctionalCheckoutHistory" (
    "Id"             INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"           TEXT,
    "ProjectId"      INTEGER NOT NULL DEFAULT 0,
    "SOOId"          INTEGER NOT NULL DEFAULT 0,
    "PlantId"        INTEGER NOT NULL DEFAULT 0,
    "SegmentId"      INTEGER,
    "CheckoutStatus" INTEGER NOT NULL DEFAULT 0,
    "Comment"        TEXT,
    "TestedBy"       TEXT,
    "TestedOn"       TEXT
);

CREATE TABLE "FunctionalCheckoutReasonMapper" (
    "Id"                          INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "Guid"                        TEXT,
    "ProjectId"                   INTEGER NOT NULL DEFAULT 0,
    "FunctionalCheckoutHistoryId" INTEGER NOT NULL DEFAULT 0,
    "ReasonId"                    INTEGER NOT NULL DEFAULT 0
);

-- One row per controller, keyed by the Controller's Id.
CREATE TABLE "InstallChecklist" (
    "ControllerId"                  INTEGER PRIMARY KEY NOT NULL,
    "ProjectId"                     INTEGER NOT NULL DEFAULT 0,
    "IsControllerInstalled"         INTEGER NOT NULL DEFAULT 0,
    "ControllerInstallationComment" TEXT,
    "IsNetworkInstalled"            INTEGER NOT NULL DEFAULT 0,
    "NetworkInstallationComment"    TEXT,
    "IsPowerLineInstalled"          INTEGER NOT NULL DEFAULT 0,
    "PowerLineInstallationComment"  TEXT,
    "IsPointWired"                  INTEGER NOT NULL DEFAULT 0,
    "PointWiringComment"            TEXT
);

-- Project bookkeeping ------------------------------------------------------------------------

CREATE TABLE "OverviewData" (
    "Id"                              INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "ProjectId"                       INTEGER NOT NULL DEFAULT 0,
    "ControllersCount"                INTEGER NOT NULL DEFAULT 0,
    "InstalledControllersCount"       INTEGER NOT NULL DEFAULT 0,
    "DataPointsCount"                 INTEGER NOT NULL DEFAULT 0,
    "SOOsCount"                       INTEGER NOT NULL DEFAULT 0,
    "PassedPointCheckoutCount"        INTEGER NOT NULL DEFAULT 0,
    "FailedPointCheckoutCount"        INTEGER NOT NULL DEFAULT 0,
    "NotTestedPointCheckoutCount"     INTEGER NOT NULL DEFAULT 0,
    "NotRequiredPointCheckoutCount"   INTEGER NOT NULL DEFAULT 0,
    "UnableToTestPointCheckoutCount"  INTEGER NOT NULL DEFAULT 0,
    "PassedWiringCheckoutCount"       INTEGER NOT NULL DEFAULT 0,
    "FailedWiringCheckoutCount"       INTEGER NOT NULL DEFAULT 0,
    "NotTestedWiringCheckoutCount"    INTEGER NOT NULL DEFAULT 0,
    "NotRequiredWiringCheckoutCount"  INTEGER NOT NULL DEFAULT 0,
    "UnableToTestWiringCheckoutCount" INTEGER NOT NULL DEFAULT 0,
    "PassedFuncCheckoutCount"         INTEGER NOT NULL DEFAULT 0,
    "FailedFuncCheckoutCount"         INTEGER NOT NULL DEFAULT 0,
    "NotTestedFuncCheckoutCount"      INTEGER NOT NULL DEFAULT 0,
    "NotRequiredFuncCheckoutCount"    INTEGER NOT NULL DEFAULT 0,
    "UnableToTestFuncCheckoutCount"   INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "ProjectVersion" (
    "Id"               INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "ProjectId"        INTEGER NOT NULL DEFAULT 0,
    "CurrentVersionId" TEXT,
    "CloudVersionId"   INTEGER NOT NULL DEFAULT 0
);

-- Local changes waiting to be sent: the newest value of one property of one entity.
-- EntityType and Operation hold the server contract's EntityType and Operation values.
CREATE TABLE "ChangeTracking" (
    "Id"               INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "ProjectId"        INTEGER NOT NULL DEFAULT 0,
    "EntityId"         INTEGER NOT NULL DEFAULT 0,
    "EntityType"       INTEGER NOT NULL DEFAULT 0,
    "PropertyName"     TEXT,
    "Operation"        INTEGER NOT NULL DEFAULT 0,
    "PropertyNewValue" TEXT
);

CREATE TABLE "User" (
    "Id"        INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    "FirstName" TEXT,
    "LastName"  TEXT,
    "Email"     TEXT
);

-- Indexes --------------------------------------------------------------------------------------

CREATE UNIQUE INDEX "ChangeTracking_Key" ON "ChangeTracking" ("EntityId", "EntityType", "PropertyName");
CREATE INDEX "ChangeTracking_ProjectId" ON "ChangeTracking" ("ProjectId");
CREATE INDEX "Project_Guid" ON "Project" ("Guid");
CREATE INDEX "Subnet_ProjectId" ON "Subnet" ("ProjectId");
CREATE INDEX "Channel_ControllerId" ON "Channel" ("ControllerId");
CREATE INDEX "Controller_ProjectId" ON "Controller" ("ProjectId");
CREATE INDEX "Controller_UniqueId" ON "Controller" ("UniqueId");
CREATE INDEX "Plant_ControllerId" ON "Plant" ("ControllerId");
CREATE INDEX "DataPoint_ProjectId" ON "DataPoint" ("ProjectId");
CREATE INDEX "DataPoint_ControllerId" ON "DataPoint" ("ControllerId");
CREATE INDEX "DataPoint_PlantId" ON "DataPoint" ("PlantId");
CREATE INDEX "ParameterPoint_PlantId" ON "ParameterPoint" ("PlantId");
CREATE INDEX "DataPointGroup_PlantId" ON "DataPointGroup" ("PlantId");
CREATE INDEX "DataPointFCPosition_PlantId" ON "DataPointFCPosition" ("PlantId");
CREATE INDEX "CheckoutTestHistory_DataPointId" ON "CheckoutTestHistory" ("DataPointId");
CREATE INDEX "HistoryReasonMapper_TestHistoryId" ON "HistoryReasonMapper" ("TestHistoryId");
CREATE INDEX "Segment_PlantId" ON "Segment" ("PlantId");
CREATE INDEX "SOO_PlantId" ON "SOO" ("PlantId");
CREATE INDEX "FunctionalCheckoutHistory_SOOId" ON "FunctionalCheckoutHistory" ("SOOId");
CREATE INDEX "FunctionalCheckoutReasonMapper_HistoryId" ON "FunctionalCheckoutReasonMapper" ("FunctionalCheckoutHistoryId");

-- Global checkout reasons ----------------------------------------------------------------------
-- Id = the CheckoutReason enum value the screens cast it to. CheckoutType masks:
--   1 = Point (reasons picked on the checkout reason screen),
--  14 = Wiring | Functional | FieldCheckout (fail and unable-to-test dialogs),
--  15 = all four (Other, which the fail dialog looks up by its Guid and lists last).

INSERT INTO "CheckoutReasons" ("Id", "Guid", "ProjectId", "ReasonDescription", "CheckoutType") VALUES
    ( 1, '9be037a1-3ebb-412b-8d9f-57144cc85578', 0, 'Nominal',                           1),
    ( 2, 'dd5ade99-64bc-49ad-9a2b-baaed2aa0b4c', 0, 'Manual command',                    1),
    ( 3, '424c57d2-8680-4e7e-823e-c6b61b8fb14a', 0, 'Fail',                              1),
    ( 4, '0ccd4875-ed8c-4dd0-a755-df485c1f76d7', 0, 'Other',                            15),
    ( 5, 'c393c598-c1af-40ab-bdea-37caa8dc2816', 0, 'Activate alarms',                   1),
    ( 6, '73ceeacc-4933-414e-af5d-546b31cc8e1e', 0, 'Alarm disable restrictions',        1),
    ( 7, '21a98a28-2a1e-4549-97b8-6a29eb90c505', 0, 'Alarm logic testing stopped',       1),
    ( 8, '55353bf9-bf6d-410b-8cb3-5928dbe3cade', 0, 'Change during system alterations',  1),
    ( 9, '6331353d-aefb-45a0-9b94-f94b879710aa', 0, 'Command override',                  1),
    (10, '043ec361-c90f-4717-993f-90b3de36d7ab', 0, 'DDC emulation mode enabled',        1),
    (11, '400a1a45-8ddd-414e-b594-37dcf4ec645c', 0, 'Disable alarms',                    1),
    (12, 'c517cfbb-0f27-4cd1-accc-571b2498477e', 0, 'Disable logic',                     1),
    (13, '25bf802f-df3b-4d91-a2cc-a64a25f20917', 0, 'Emergency override',                1),
    (14, 'f3094cc8-01d9-4f80-b978-c15e9a359e80', 0, 'Equipment failure',                 1),
    (15, '27dc7ed4-d5d7-463e-bcaf-ab5fe4cb0453', 0, 'Force override',                    1),
    (16, '8cc640eb-ffa3-468a-ae49-d2fc313fe27c', 0, 'Freeze protection',                 1),
    (17, '8721d071-59cf-47a6-8b15-30365a44127e', 0, 'Off-normal',                        1),
    (18, 'c8ee34c7-0825-42c0-a5f6-0a6666eb6b89', 0, 'Point out of service',              1),
    (19, '1c614dc9-778e-4426-a87b-6ccc541ad224', 0, 'Report fault',                      1),
    (20, 'cf80dff9-e903-4a30-b25d-db457b55ac18', 0, 'Sensor failure',                    1),
    (21, '7b88e870-22e8-4df1-8988-fc9e213a2d6a', 0, 'Abnormal value',                   14),
    (22, '1b127773-4bcf-435b-a441-079bc5f55c49', 0, 'Wrong device',                     14),
    (23, '4d372aeb-0994-4632-baed-e1375a01672d', 0, 'Wrong placement or location',      14),
    (24, 'b00bb3a4-ee24-4fe1-859e-80915edf6b26', 0, 'Wrong device type',                14),
    (25, 'fcc2f775-c5d1-4f6f-aa26-86e4c4fc695f', 0, 'Point not installed',              14),
    (26, 'bcacc00a-512b-4189-b266-5947baae5a7d', 0, 'Device not powered',               14),
    (27, '25695749-c39f-4e30-9da7-3bbff3c209c4', 0, 'Device not responding',            14),
    (28, '8c24c9bb-8f44-4c8a-b044-45494a882a5b', 0, 'Field wiring short circuit',       14),
    (29, '37e0ae81-fe6c-40d0-a9e5-d3f3ec2bb5ad', 0, 'Unsafe location',                  14),
    (30, 'f23617e8-c9d2-44dd-9230-2447a73f0e0f', 0, 'MOC in a different platform',      14);

-- Ids up to 999 are kept for global reasons; reasons a project brings get Ids from 1000 on, so
-- a later global reason never takes the Id of a project's reason.
UPDATE "sqlite_sequence" SET "seq" = 999 WHERE "name" = 'CheckoutReasons';

COMMIT;
