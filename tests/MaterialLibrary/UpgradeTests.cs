/*
 * These tests build an old-format database from SQL alone on an empty file, start the library on
 * it through TestDatabase.Create with or without checkUpgrade, then read the resulting schema and
 * rows straight from the file. Each test gets a fresh temp folder, and Scalar, Rows and Count read
 * from the static TestDatabase.FilePath that Create has just set. A test therefore needs Create to
 * run before any query.
 */
using System.Linq;
using MaterialLibraryCOM;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M4: a database at version 1.5 is upgraded to 1.6 when the library starts with checkUpgrade.
    /// </summary>
    public class UpgradeTests
    {
        /// <summary>
        /// What step 6 expects of a 1.5 database: scrap values in tblMaterial, no preference or
        /// cost columns, and the two old triggers on the dropped tblMaterialSFOpTool.
        /// </summary>
        private const string Version15 = @"
            CREATE TABLE 'tblDBVersion'('v' float PRIMARY KEY);
            INSERT INTO tblDBVersion (v) VALUES (1.5);
            CREATE TABLE 'tblUnit'('UnitID' integer PRIMARY KEY, 'UnitName' TEXT);
            INSERT INTO tblUnit (UnitID, UnitName) VALUES (1, '');
            CREATE TABLE 'tblMaterialSFOp'('OpID' integer PRIMARY KEY, 'OpName' TEXT);
            CREATE TABLE 'tblMaterialToolName'('ToolNameID' integer PRIMARY KEY, 'ToolName' TEXT);
            CREATE TABLE 'tblMaterialImport'('ImportID' integer PRIMARY KEY, 'Name1' TEXT, 'EMillRatios' text);
            CREATE TABLE 'tblMaterial'('MaterialID' integer PRIMARY KEY, 'CommonName' TEXT, 'Scrapvalue' float);
            INSERT INTO tblMaterial (MaterialID, CommonName, Scrapvalue) VALUES (1, '1018', 0.12), (2, '4140', NULL), (3, '6061', 0.55);
            CREATE TRIGGER 'fkd_tblMaterialSFOpTool_OpID_tblMaterialSFOp_OpID' BEFORE DELETE ON tblMaterialSFOp
                BEGIN DELETE FROM tblMaterialSFOpTool WHERE OpID = OLD.OpID; END;
            CREATE TRIGGER 'fkd_tblMaterialSFOpTool_ToolNameID_tblMaterialToolName_ToolNameID' BEFORE DELETE ON tblMaterialToolName
                BEGIN DELETE FROM tblMaterialSFOpTool WHERE ToolNameID = OLD.ToolNameID; END;";

        [Fact]
        public void Initialize_WithCheckUpgrade_TakesA15DatabaseTo16()
        {
            // With shipped false the file starts empty, so the schema is only what Version15
            // creates.
            TestDatabase.Create(Version15, checkUpgrade: true, shipped: false);

            Assert.Equal(1.6, (double)TestDatabase.Scalar("SELECT v FROM tblDBVersion"));
            // Rows joins each row's columns with '|', so "1|Scrap" is value type ID 1 named Scrap.
            Assert.Equal(new[] { "1|Scrap", "2|Average Cost by Weight" }, TestDatabase.Rows("SELECT * FROM tblMaterialValueType"));
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM tblToolOrder"));
            // A count of zero means both old triggers on tblMaterialSFOpTool are gone and the
            // upgrade adds no triggers of its own.
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM sqlite_master WHERE type = 'trigger'"));
            // The column check searches the table's CREATE statement text held in sqlite_master.
            Assert.DoesNotContain("Scrapvalue", (string)TestDatabase.Scalar("SELECT sql FROM sqlite_master WHERE name = 'tblMaterial'"));
            string import = (string)TestDatabase.Scalar("SELECT sql FROM sqlite_master WHERE name = 'tblMaterialImport'");
            Assert.All(new[] { "Preference", "ScrapValue", "ScrapValueDate", "AverageCost", "AverageCostDate" }, column => Assert.Contains(column, import));
            Assert.Contains("Preference", (string)TestDatabase.Scalar("SELECT sql FROM sqlite_master WHERE name = 'tblMaterialToolName'"));

            // The scrap values now come from tblMaterialValue; a NULL one was not moved.
            Assert.Equal(new[] { "1|1|0.12", "3|1|0.55" }, TestDatabase.Rows("SELECT MaterialID, ValueTypeID, Value FROM tblMaterialValue ORDER BY MaterialID"));
            // MaterialService reads through the library's shared connection, which Initialize
            // opened on this new file.
            var service = new MaterialService();
            Assert.Equal(0.12, service.GetMaterialScrapValue(1).Value);
            // Material 2's NULL scrap value was not moved, yet the call still returns an object,
            // here with MaterialValueID 0.
            Assert.Equal(0, service.GetMaterialScrapValue(2).MaterialValueID);
        }

        [Fact]
        public void Initialize_WithCheckUpgrade_MovesTheAxialRowsOfA12DatabaseToTheirDefinitions()
        {
            // Axial rows are matched to speed-and-feed rows through their definition. For example,
            // definition 7 (material 1, tool 1, duty 2, op 9) carries 50/80. Material 1 has two
            // identical tblMaterialSF rows, yet the expected result below is a single
            // 1|1|2|9|50|80 row. The definition's MaterialDutyID lands in MachineDutyID.
            TestDatabase.Create(Version15.Replace("VALUES (1.5)", "VALUES (1.2)").Replace(", 'EMillRatios' text", "") + @"
                CREATE TABLE 'tblMaterialArchive'('ClassName' TEXT, 'ClassIndex' integer);
                CREATE TABLE 'tblMaterialSFOpTool'('OpID' integer, 'ToolNameID' integer);
                CREATE TABLE 'tblMaterialSFOpLabel'('OpID' integer, 'Label1' TEXT);
                CREATE TABLE 'tblMaterialSF'('SpeedFeedID' integer PRIMARY KEY, 'MaterialID' integer, 'ToolNameID' integer, 'MachineDutyID' integer, 'OpID' integer);
                INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID) VALUES (1, 1, 2, 9), (1, 1, 2, 9), (3, 1, 2, 9);
                CREATE TABLE 'tblMaterialSFDefinition'('DefinitionID' integer PRIMARY KEY, 'MaterialID' integer, 'ToolNameID' integer, 'MaterialDutyID' integer, 'OpID' integer);
                INSERT INTO tblMaterialSFDefinition VALUES (7, 1, 1, 2, 9), (8, 3, 1, 2, 9);
                CREATE TABLE 'tblMaterialSFAxial'('DefinitionID' integer, 'AxialPercentBuried' float, 'FeedRatePercent' float);
                INSERT INTO tblMaterialSFAxial VALUES (7, 50, 80), (8, 100, 60);", checkUpgrade: true, shipped: false);

            // A 1.2 database goes through every step up to 1.6, not only the last one.
            Assert.Equal(1.6, (double)TestDatabase.Scalar("SELECT v FROM tblDBVersion"));
            Assert.Equal(new[] { "1|1|2|9|50|80", "3|1|2|9|100|60" },
                TestDatabase.Rows("SELECT MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial ORDER BY MaterialID"));
        }

        [Fact]
        public void Initialize_WithoutCheckUpgrade_LeavesTheDatabaseAlone()
        {
            // checkUpgrade defaults to false here.
            TestDatabase.Create(Version15, shipped: false);

            Assert.Equal(1.5, (double)TestDatabase.Scalar("SELECT v FROM tblDBVersion"));
            // The 1.6 value table is absent, showing that no upgrade step ran.
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM sqlite_master WHERE name = 'tblMaterialValue'"));
        }
    }
}
