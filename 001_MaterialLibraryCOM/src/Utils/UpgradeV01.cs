/*
 * Brings a material library SQLite database up to the latest schema. It reads the stored version
 * from tblDBVersion and runs each pending step, oldest first. Each step changes tables and data
 * through Database.executeSQL and checks existing state with Database.getSingleDBValue; steps two
 * to six end by writing their own version. Later steps depend on tables and columns made by
 * earlier ones, such as tblSFAxial and tblMaterialValueType, so the order of the calls matters.
 */
using System;
using System.Linq;
using SharedStructures;

namespace MaterialLibraryCOM.Utils
{
    public class UpgradeV01
    {
        public const float currentVersion = 1.3f;


        /// <summary>
        /// The version is read once, so every comparison uses the starting value, not the numbers
        /// the steps write. Example: a stored 1.3 parses to 1.3f, about 1.29999995, which is not
        /// below 1.29 but is below 1.39, so steps four, five and six run.
        /// </summary>
        public void UpgradeDatabase()
        {
            float version = CheckDatabaseVersion();
            if (version < 1.1)
                HandleMinorUpdate1();
            if (version < 1.2)
                HandleMinorUpdate2();
            if (version < 1.29)
                HandleMinorUpdate3();
            if (version < 1.39)
                HandleMinorUpdate4();
            if (version < 1.49)
                HandleMinorUpdate5();
            if (version < 1.59)
                HandleMinorUpdate6();
        }

        /// <summary>
        /// Adds preference and cost columns to the import table and creates the tool order and
        /// material value tables. It then moves each material's scrap value out of tblMaterial into
        /// tblMaterialValue before dropping that column.
        /// </summary>
        private static void HandleMinorUpdate6()
        {
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN Preference integer;",false);
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN ScrapValue float;",false);
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN ScrapValueDate datetime;",false);
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN AverageCost float;",false);
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN AverageCostDate datetime;",false);

            Database.executeSQL("ALTER TABLE tblMaterialToolName ADD COLUMN Preference integer;",false);

            Database.executeSQL(@"CREATE TABLE 'tblToolOrder'(
            	'ToolOrderID'   integer PRIMARY KEY,
            	'MaterialID'    integer NOT NULL,
            	'OpID'          integer NOT NULL,
            	'MachineDutyID' integer NOT NULL,
            	'ToolNameID'    integer NOT NULL,
            	'Preference'    integer DEFAULT 0
            );",false);

            Database.executeSQL(@"CREATE TABLE 'tblMaterialValueType'(
            	'ValueTypeID'   integer PRIMARY KEY,
            	'ValueType'     TEXT
            );",false);
            // tblMaterialValueType is new and empty, so its integer primary key gives 'Scrap' ID 1
            // and 'Average Cost by Weight' ID 2; the copy below writes ValueTypeID 1 for scrap and
            // relies on this.
            Database.executeSQL(@"INSERT INTO tblMaterialValueType (ValueType)
                         VALUES ('Scrap'), ('Average Cost by Weight');",false);
            Database.executeSQL(@"CREATE TABLE 'tblMaterialValue'(
            	'MaterialValueID'   integer PRIMARY KEY,
            	'MaterialID'        integer NOT NULL,
            	'ValueTypeID'       integer DEFAULT 0,
            	'Value'             float DEFAULT 0,
            	'modify_ts'         datetime DEFAULT CURRENT_TIMESTAMP
            );",false);


            // This must run before the DROP COLUMN below, or the scrap values would be lost;
            // materials with a null Scrapvalue get no row.
            Database.executeSQL(@"INSERT INTO tblMaterialValue (MaterialID, ValueTypeID, Value, modify_ts)
                                    SELECT MaterialID, 1 As ValueTypeID, Scrapvalue, CURRENT_TIMESTAMP As modify_ts
                                    FROM tblMaterial
                                    WHERE tblMaterial.Scrapvalue IS NOT NULL",false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFOpTool_OpID_tblMaterialSFOp_OpID'",false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFOpTool_ToolNameID_tblMaterialToolName_ToolNameID'", false);
            Database.executeSQL("ALTER TABLE tblMaterial DROP COLUMN Scrapvalue;",false);

            // With no WHERE clause, the UPDATE sets v on every tblDBVersion row.
            Database.executeSQL("UPDATE tblDBVersion SET v = 1.6",false);
        }

        /// <summary>
        /// Drops the old tool link table and relabels the first measure of operation 6.
        /// </summary>
        private static void HandleMinorUpdate5()
        {
            Database.executeSQL("DROP TABLE 'tblMaterialSFOpTool'" ,false);
            Database.executeSQL("UPDATE tblMaterialSFOpLabel SET Label1 = 'Radial DOC' WHERE OpID = 6;" ,false);
            Database.executeSQL("UPDATE tblDBVersion SET v = 1.5",false);
        }

        /// <summary>
        /// Renames the archive's duty classes 2 to 4, matched by ClassIndex rather than by their
        /// old names.
        /// </summary>
        private static void HandleMinorUpdate4()
        {
            Database.executeSQL("UPDATE tblMaterialArchive SET ClassName = 'Medium duty' WHERE ClassIndex = 2; ",false);
            Database.executeSQL("UPDATE tblMaterialArchive SET ClassName = 'Medium heavy duty' WHERE ClassIndex = 3; ",false);
            Database.executeSQL("UPDATE tblMaterialArchive SET ClassName = 'Heavy duty' WHERE ClassIndex = 4; ",false);
            Database.executeSQL("UPDATE tblDBVersion SET v = 1.4",false);
        }

        /// <summary>
        /// Makes sure tblSFAxial exists, folds any remaining tblMaterialSFAxial rows into it, and
        /// adds the EMillRatios column to the import table.
        /// </summary>
        private static void HandleMinorUpdate3()
        {
            // The EXISTS query yields 1 or 0. A "0" result means tblSFAxial is missing, as happens
            // when step one returned early without creating it.
            if(Database.getSingleDBValue("SELECT EXISTS(SELECT tbl_name FROM sqlite_master WHERE tbl_name = 'tblSFAxial')", "0").Equals("0"))
                CreateSFAxialTable();
            // This negated check runs the copy only while the old table still exists; dropping the
            // table afterwards stops a later run from copying its rows again.
            if(!Database.getSingleDBValue("SELECT EXISTS(SELECT tbl_name FROM sqlite_master WHERE tbl_name = 'tblMaterialSFAxial')", "0").Equals("0"))
            {
                // Each old axial row goes to the material, tool, duty and operation of its own
                // definition, as in step 1; only operation 9 rows are carried.
                Database.executeSQL(@"INSERT INTO tblSFAxial (MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent)
                                    SELECT D.MaterialID, D.ToolNameID, D.MaterialDutyID, D.OpID, A.AxialPercentBuried, A.FeedRatePercent
                                    FROM (tblMaterialSFAxial A 
                                    INNER JOIN tblMaterialSFDefinition D ON A.DefinitionID = D.DefinitionID 
                                    ) WHERE D.OpID = 9 ", false);
                Database.executeSQL("DROP TABLE 'tblMaterialSFAxial'", false);
            }
            Database.executeSQL("ALTER TABLE tblMaterialImport ADD COLUMN EMillRatios text; ",false);
            Database.executeSQL("UPDATE tblDBVersion SET v = 1.3",false);
        }

        /// <summary>
        /// Adds unit rows 10 (TPI) and 11 (Unitless) when they are absent, then points specific
        /// operation labels at them.
        /// </summary>
        private static void HandleMinorUpdate2()
        {

            // The lookup returns the UnitID itself, so only a "0" result leads to the insert and
            // an existing unit 10 is not added twice.
            if(Database.getSingleDBValue("SELECT UnitID from tblUnit WHERE UnitID = 10", "0").Equals("0"))
                Database.executeSQL("INSERT INTO tblUnit (UnitID, UnitName) VALUES (10, 'TPI')", false);
            if (Database.getSingleDBValue("SELECT UnitID from tblUnit WHERE UnitID = 11", "0").Equals("0"))
                Database.executeSQL("INSERT INTO tblUnit (UnitID, UnitName) VALUES (11, 'Unitless')", false);

            // Unit 11 marks label 4 of operation 11 and label 3 of operations 4 and 34 to 37 as
            // unitless, and unit 10 puts TPI on label 1 of operations 4, 13 and 18.
            Database.executeSQL("UPDATE tblMaterialSFOpLabel SET Label4UnitID = 11 WHERE OpID = 11", false);
            Database.executeSQL("UPDATE tblMaterialSFOpLabel SET Label3UnitID = 11 WHERE OpID = 4", false);
            Database.executeSQL("UPDATE tblMaterialSFOpLabel SET Label3UnitID = 11 WHERE OpID IN (34,35,36,37)", false);
            Database.executeSQL("UPDATE tblMaterialSFOpLabel SET Label1UnitID = 10 WHERE OpID IN (4,13,18)", false);
            Database.executeSQL("UPDATE tblDBVersion SET v = 1.2",false);
        }

        /// <summary>
        /// Gives operation 48 two range columns and its labels. Then, only for a tblMaterialSF
        /// still in the old SFData layout, it rebuilds that table flat and moves data out of the
        /// definition, range, metric and axial tables.
        /// </summary>
        private static void HandleMinorUpdate1()
        {
            Database.executeSQL("UPDATE tblMaterialSFOp SET RangeCols = 2 WHERE OpID = 48", false);
            Database.executeSQL("INSERT INTO tblMaterialSFOpLabel (OpID, Label1, Label2, Label2UnitID) VALUES (48, 'Grind Diameter', 'Removal/Pass', 9)", false);
            // If tblMaterialSF is absent or its CREATE statement lacks "SFData", the rest is
            // skipped. The operation 48 changes above still apply, and tblSFAxial is left for step
            // three to create.
            if (Database.getSingleDBValue("SELECT EXISTS(SELECT tbl_name FROM sqlite_master WHERE tbl_name = 'tblMaterialSF' AND sql LIKE '%SFData%')", "0").Equals("0"))
                return;
            // The copy below reads from tblMaterialSFMetric, tblMaterialSFOpRange and
            // tblMaterialSFDefinition, not from the dropped table, so dropping it first loses
            // nothing that the copy uses.
            Database.executeSQL("DROP TABLE 'tblMaterialSF'", false);
            Database.executeSQL(@"CREATE TABLE 'tblMaterialSF'(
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
			);", false);
            CreateSFAxialTable();
            // Data is copied only when tblMaterialSFDefinition exists, since both inserts join on
            // it.
            if (!Database.getSingleDBValue("SELECT EXISTS(SELECT tbl_name FROM sqlite_master WHERE tbl_name = 'tblMaterialSFDefinition')", "0").Equals("0"))
            {
                // Each metric row joins to its range and then to that range's definition,
                // flattening three levels into one row; a metric row with no matching range or
                // definition is not carried.
                Database.executeSQL(@"INSERT INTO tblMaterialSF(MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeUnitID, RangeTitle, Measure1, Measure1UnitID, Measure2, Measure2UnitID, Measure3, Measure3UnitID, Measure4, Measure4UnitID)
							SELECT D.MaterialID, D.ToolNameID, D.MaterialDutyID, D.OpID, R.RangeMeasure, R.RangeUnitID, R.RangeTitle, SF.Measure1, SF.Measure1UnitID, SF.Measure2, SF.Measure2UnitID, SF.Measure3, SF.Measure3UnitID, SF.Measure4, SF.Measure4UnitID
							FROM((tblMaterialSFMetric SF
							INNER JOIN tblMaterialSFOpRange R
							ON SF.OpRangeID = R.OpRangeID)
							INNER JOIN tblMaterialSFDefinition D
							ON R.DefinitionID = D.DefinitionID);", false);
                // Axial rows are copied only when tblMaterialSFAxial holds at least one
                // DefinitionID.
                if (!Database.getSingleDBValue("SELECT COUNT(DefinitionID) FROM tblMaterialSFAxial", "0").Equals("0"))
                {
                    Database.executeSQL(@"INSERT INTO tblSFAxial(MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent)
							SELECT D.MaterialID, D.ToolNameID, D.MaterialDutyID, D.OpID, A.AxialPercentBuried, A.FeedRatePercent
							FROM(tblMaterialSFAxial A
							INNER JOIN tblMaterialSFDefinition D
							ON A.DefinitionID = D.DefinitionID);", false);
                }
            }

            // The old tables and their triggers are dropped whether or not any data was copied.
            Database.executeSQL("DROP TABLE 'tblMaterialSFAxial';", false);
            Database.executeSQL("DROP TABLE 'tblMaterialSFMetric';", false);
            Database.executeSQL("DROP TABLE 'tblMaterialSFOpRange';", false);
            Database.executeSQL("DROP TABLE 'tblMaterialSFDefinition';", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFDefinition_ToolNameID_tblMaterialToolName_ToolNameID'", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFDefinition_MaterialDutyID_tblMaterialDuty_MaterialDutyID'", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFDefinition_OpID_tblMaterialSFOp_OpID'", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFOpRange_RangeUnitID_tblUnit_UnitID'", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFOpTool_OpID_tblMaterialSFOp_OpID'", false);
            Database.executeSQL("DROP TRIGGER 'main'.'fkd_tblMaterialSFOpTool_ToolNameID_tblMaterialToolName_ToolNameID'", false);
        }

        /// <summary>
        /// Steps one and three share this, so both build the same tblSFAxial layout. There is no IF
        /// NOT EXISTS, so step three checks for the table first, and step one calls it only after
        /// its own rebuild.
        /// </summary>
        private static void CreateSFAxialTable()
        {
            Database.executeSQL(@"CREATE TABLE 'tblSFAxial'(
				'AxialMeasureID'   integer PRIMARY KEY,
				'MaterialID'    integer NOT NULL,
				'ToolNameID'    integer NOT NULL,
				'MachineDutyID' integer NOT NULL,
				'OpID'  integer NOT NULL,
				'AxialPercentBuried'  float DEFAULT 0,
				'FeedRatePercent'  float DEFAULT 0
			);", false);
        }

        /// <summary>
        /// Reads the highest v in tblDBVersion and parses it as a float. Below 1.1, including a "0"
        /// result, it creates tblDBVersion if needed and records 1.1, yet still returns the old
        /// value so UpgradeDatabase runs step one.
        /// </summary>
        private float CheckDatabaseVersion()
        {
            float curversion = float.Parse(Database.getSingleDBValue("SELECT v from tblDBVersion ORDER BY v DESC LIMIT 1", "0"));
            if (curversion < 1.1)
            {
                Database.executeSQL(@"CREATE TABLE IF NOT EXISTS 'tblDBVersion'('v' float PRIMARY KEY);",false);
                Database.executeSQL("INSERT INTO tblDBVersion (v) VALUES (1.1)",false);
            }
            return(curversion);
        }
    }
}
