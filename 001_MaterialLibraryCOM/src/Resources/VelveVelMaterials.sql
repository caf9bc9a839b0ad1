-- Schema of the material library database at version 1.6 (the newest step of Utils/UpgradeV01).
-- The build makes Resources/VelveVelMaterials.meb from this file with the sqlite3 command line.

CREATE TABLE 'tblDBVersion'('v' float PRIMARY KEY);
INSERT INTO tblDBVersion (v) VALUES (1.6);

CREATE TABLE 'tblUnit'(
	'UnitID'    integer PRIMARY KEY,
	'UnitName'  TEXT
);
INSERT INTO tblUnit (UnitID, UnitName) VALUES (10, 'TPI'), (11, 'Unitless');

CREATE TABLE 'tblMaterialClass'(
	'MaterialClassID'   integer PRIMARY KEY,
	'ClassName'         TEXT
);

CREATE TABLE 'tblMaterialDuty'(
	'MaterialDutyID'    integer PRIMARY KEY,
	'DutyName'          TEXT,
	'modify_ts'         datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE 'tblMaterial'(
	'MaterialID'        integer PRIMARY KEY,
	'CommonName'        TEXT,
	'UnifiedNumber'     TEXT,
	'ASTM'              TEXT,
	'SAE'               TEXT,
	'Description'       TEXT,
	'MaterialClassID'   integer,
	'MaterialDutyID'    integer,
	'Density'           float,
	'HPTurn'            float,
	'HPDrill'           float,
	'HPMill'            float,
	'MaterialName5'     TEXT,
	'MaterialName6'     TEXT,
	'MaterialName7'     TEXT,
	'MaterialName8'     TEXT,
	'MaterialName9'     TEXT,
	'MaterialName10'    TEXT,
	'Comments'          TEXT,
	'MFactor'           integer NOT NULL DEFAULT 0,
	'PrimaryFlag'       integer NOT NULL DEFAULT 0,
	'ActiveFlag'        integer NOT NULL DEFAULT 1,
	'MATINDEX'          integer
);

CREATE TABLE 'tblMaterialSFOp'(
	'OpID'              integer PRIMARY KEY,
	'OpName'            TEXT,
	'OpOrigID'          integer,
	'OpNote'            TEXT,
	'RangeCols'         integer NOT NULL DEFAULT 0,
	'MainActiveFlag'    integer NOT NULL DEFAULT 1,
	'SDKActiveFlag'     integer NOT NULL DEFAULT 0,
	'modify_ts'         datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE 'tblMaterialSFOpLabel'(
	'LabelID'           integer PRIMARY KEY,
	'OpID'              integer,
	'Label1'            TEXT,
	'Label1UnitID'      integer NOT NULL DEFAULT 1,
	'Label2'            TEXT,
	'Label2UnitID'      integer NOT NULL DEFAULT 1,
	'Label3'            TEXT,
	'Label3UnitID'      integer NOT NULL DEFAULT 1,
	'Label4'            TEXT,
	'Label4UnitID'      integer NOT NULL DEFAULT 1,
	'Label5'            TEXT,
	'AllowNewRows'      integer NOT NULL DEFAULT 0,
	'AllowNewRanges'    integer NOT NULL DEFAULT 0,
	'modify_ts'         datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE 'tblMaterialToolName'(
	'ToolNameID'        integer PRIMARY KEY,
	'ToolName'          TEXT,
	'Preference'        integer
);

CREATE TABLE 'tblMaterialSF'(
	'SpeedFeedID'   integer PRIMARY KEY,
	'MaterialID'    integer NOT NULL,
	'ToolNameID'    integer NOT NULL,
	'MachineDutyID' integer NOT NULL,
	'OpID'  integer NOT NULL,
	'RangeMeasure'  float DEFAULT 0,
	'RangeUnitID'   integer DEFAULT 1,
	'RangeTitle'    TEXT,
	'Measure1'  float NOT NULL DEFAULT 0.00,
	'Measure1UnitID'    integer NOT NULL DEFAULT 1,
	'Measure2'  float NOT NULL DEFAULT 0.0000,
	'Measure2UnitID'    integer NOT NULL DEFAULT 1,
	'Measure3'  float NOT NULL DEFAULT 0.0000,
	'Measure3UnitID'    integer NOT NULL DEFAULT 1,
	'Measure4'  float NOT NULL DEFAULT 0.0000,
	'Measure4UnitID'    integer NOT NULL DEFAULT 1
);

CREATE TABLE 'tblSFAxial'(
	'AxialMeasureID'   integer PRIMARY KEY,
	'MaterialID'    integer NOT NULL,
	'ToolNameID'    integer NOT NULL,
	'MachineDutyID' integer NOT NULL,
	'OpID'  integer NOT NULL,
	'AxialPercentBuried'  float DEFAULT 0,
	'FeedRatePercent'  float DEFAULT 0
);

CREATE TABLE 'tblToolOrder'(
	'ToolOrderID'   integer PRIMARY KEY,
	'MaterialID'    integer NOT NULL,
	'OpID'          integer NOT NULL,
	'MachineDutyID' integer NOT NULL,
	'ToolNameID'    integer NOT NULL,
	'Preference'    integer DEFAULT 0
);

CREATE TABLE 'tblMaterialValueType'(
	'ValueTypeID'   integer PRIMARY KEY,
	'ValueType'     TEXT
);
INSERT INTO tblMaterialValueType (ValueTypeID, ValueType) VALUES (1, 'Scrap'), (2, 'Average Cost by Weight');

CREATE TABLE 'tblMaterialValue'(
	'MaterialValueID'   integer PRIMARY KEY,
	'MaterialID'        integer NOT NULL,
	'ValueTypeID'       integer DEFAULT 0,
	'Value'             float DEFAULT 0,
	'modify_ts'         datetime DEFAULT CURRENT_TIMESTAMP
);

-- Staged rows of an import (from an old Access library or from the archive).
CREATE TABLE 'tblMaterialImport'(
	'ImportID'          integer PRIMARY KEY,
	'MatIndex'          integer,
	'ToolName'          TEXT,
	'OpIndex'           integer,
	'ClassIndex'        integer,
	'RowData'           TEXT,
	'ColData'           TEXT,
	'SFData'            TEXT,
	'Name1'             TEXT,
	'Name2'             TEXT,
	'Name3'             TEXT,
	'Name4'             TEXT,
	'Density'           float,
	'HPTurn'            float,
	'HPDrill'           float,
	'HPMill'            float,
	'Misc'              integer,
	'ClassName'         TEXT,
	'EMillRatios'       text,
	'Preference'        integer,
	'ScrapValue'        float,
	'ScrapValueDate'    datetime,
	'AverageCost'       float,
	'AverageCostDate'   datetime
);

CREATE TABLE 'tblMaterialArchive'(
	'MatIndex'          integer,
	'ToolName'          TEXT,
	'OpIndex'           integer,
	'ClassIndex'        integer,
	'RowData'           TEXT,
	'ColData'           TEXT,
	'SFData'            TEXT,
	'Name1'             TEXT,
	'Name2'             TEXT,
	'Name3'             TEXT,
	'Name4'             TEXT,
	'Density'           float,
	'HPTurn'            float,
	'HPDrill'           float,
	'HPMill'            float,
	'Misc'              integer,
	'ClassName'         TEXT
);
