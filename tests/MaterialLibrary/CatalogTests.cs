/*
 * Tests the duty, operation and tool lookups and edits of MaterialFeedSpeedService against a fresh
 * database built by TestDatabase.Create, mostly seeded with TestDatabase.Shop. Lookups that find
 * nothing return 0 or the string 0 in the cases tested. Add and delete calls copy or remove
 * tblMaterialSF rows and report progress through a ProgressLog, whose recorded percentages and
 * status texts the tests compare.
 */
using System.Linq;
using MaterialLibraryCOM;
using MaterialLibraryCOM.Models;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M10-M12: machine duties, operations and tools.
    /// </summary>
    public class CatalogTests
    {
        [Fact]
        public void Duties_CountsNamesIndexesAddAndDelete()
        {
            TestDatabase.Create();
            var service = new MaterialFeedSpeedService();

            MaterialDuty[] duties = new MaterialService().GetMaterialDuties();
            // Two duties with ids 1 and 2, and the timestamp of the first is filled in.
            Assert.Equal(new[] { "1 Light duty", "2 Medium duty" }, duties.Select(d => d.MaterialDutyID + " " + d.DutyName));
            Assert.NotEqual(default(System.DateTime), duties[0].modify_ts);
            // Duty and class lookups agree, giving the same counts, names and indexes.
            Assert.Equal(2, service.GetMachineDutyCount());
            Assert.Equal(2, service.GetClassCount());
            Assert.Equal("Medium duty", service.GetMachineDutyName(2));
            Assert.Equal("Medium duty", service.GetClassName(2));
            // An unknown id gives the string 0, and an unknown name gives index 0.
            Assert.Equal("0", service.GetMachineDutyName(9));
            Assert.Equal(2, service.GetMachineDutyIndex("Medium duty"));
            Assert.Equal(1, service.GetClassIndex("Light duty"));
            Assert.Equal(0, service.GetMachineDutyIndex("Heavy duty"));

            var progress = new ProgressLog();
            // The new duty gets the next id, 3, and copies duty 1's speed and feed rows. The
            // delete test below shows that all seeded rows belong to duty 1, so all three of them
            // are copied.
            long heavy = service.AddDutyClass("Heavy duty", 1, progress, "Copying");
            Assert.Equal(3, heavy);
            Assert.Equal(3, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE MachineDutyID = 3"));
            // A single progress report, at 50, carries the caller's status text.
            Assert.Equal(new[] { "50 Copying" }, progress.Reports.Select(p => p.progress + " " + p.status));
        }

        [Fact]
        public void DeleteDutyClass_RemovesItsSpeedsAndFeedsFirstAndReportsBothSteps()
        {
            TestDatabase.Create();
            var progress = new ProgressLog();

            // The tblMaterialSF rows go before the duty row, reported at 25 and then 100 with the
            // two texts in that order.
            MaterialFeedSpeedService.DeleteDutyClass(1, progress, "Deleting speeds and feeds", "Deleting the duty");

            Assert.Equal(new[] { "25 Deleting speeds and feeds", "100 Deleting the duty" }, progress.Reports.Select(p => p.progress + " " + p.status));
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF"));
            // Only duty 1 and its rows are removed, and Medium duty stays.
            Assert.Equal(new[] { "Medium duty" }, TestDatabase.Rows("SELECT DutyName FROM tblMaterialDuty"));
        }

        [Fact]
        public void Operations_ActiveOnesIdsColumnsAndLabels()
        {
            TestDatabase.Create();
            var service = new MaterialFeedSpeedService();

            // Each active operation with its id, name and number of range columns; both have 4.
            Assert.Equal(new[] { "9 End milling 4", "1 Turning 4" }, service.GetMaterialSFOps().Select(o => o.OpID + " " + o.OpName + " " + o.RangeCols));
            Assert.Equal(2, service.GetOperationsCount());
            // Old id 11 maps to operation 1, while 12 has no mapping and gives 0.
            Assert.Equal(1, service.GetOpIDFromOldOpID(11));
            Assert.Equal(0, service.GetOpIDFromOldOpID(12));
            Assert.Equal(9, service.GetOpIDByName("End milling"));
            Assert.Equal(4, service.GetNumberColumns(1));
            // An unknown operation has 0 columns.
            Assert.Equal(0, service.GetNumberColumns(99));

            // Without the lookup table the handler asks the database.
            var handler = new MaterialLibraryCOM.Handlers.OperationHandler(MaterialLibraryCOM.Handlers.ConnectionHandler.GetConnection());
            // A handler built on its own connection gives the same answers as the service.
            Assert.Equal(1, handler.GetIDByOrigID(11));
            Assert.Equal(4, handler.GetNumberColumns(1));
            // Unlike GetOpIDFromOldOpID, this call makes an operation for the unmapped old id 12
            // and returns its new id, 10.
            Assert.Equal(10, handler.GetOrCreateByOriginalOpID(12));

            MaterialSpeedFeedOpLabel labels = service.GetMaterialSFOpLabels(1);
            // Each of Label1 to Label4 is paired with its unit id, in order.
            Assert.Equal(new[] { "Diameter 9", "Speed 2", "Feed 3", "Feed rate 7" },
                new[] { labels.Label1 + " " + labels.Label1UnitID, labels.Label2 + " " + labels.Label2UnitID, labels.Label3 + " " + labels.Label3UnitID, labels.Label4 + " " + labels.Label4UnitID });
            // Turning does not allow new rows.
            Assert.Equal(0, labels.AllowNewRows);
        }

        [Fact]
        public void GetLabelWithUnits_MetricSuffixesAreFixedAndInchOnesComeFromTheUnitTable()
        {
            TestDatabase.Create();

            // With metric on, unit 2 gives SMM and unit 6 gives mmPR; with metric off, unit 2
            // gives SFM. Units 10, 11 and 8 get no suffix in the cases tested.
            Assert.Equal("Speed (SMM)", MaterialFeedSpeedService.GetLabelWithUnits(2, "Speed", true));
            Assert.Equal("Feed (mmPR)", MaterialFeedSpeedService.GetLabelWithUnits(6, "Feed", true));
            Assert.Equal("Speed (SFM)", MaterialFeedSpeedService.GetLabelWithUnits(2, "Speed", false));
            Assert.Equal("Pitch", MaterialFeedSpeedService.GetLabelWithUnits(10, "Pitch", false));
            Assert.Equal("Passes", MaterialFeedSpeedService.GetLabelWithUnits(11, "Passes", true));
            Assert.Equal("Depth", MaterialFeedSpeedService.GetLabelWithUnits(8, "Depth", false));
        }

        [Fact]
        public void Tools_ForAnOperationNamesIdsOrderAddAndDelete()
        {
            // Adds an HSS row for op 1 and tool order preferences of 1 for Carbide and 2 for HSS.
            TestDatabase.Create(TestDatabase.Shop + @"
                INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, Measure1, Measure2) VALUES (1, 2, 1, 1, 0.5, 90);
                INSERT INTO tblToolOrder (MaterialID, OpID, MachineDutyID, ToolNameID, Preference) VALUES (1, 1, 1, 1, 1), (1, 1, 1, 2, 2);");
            var service = new MaterialFeedSpeedService();

            // Op 1 has both tools, listed by id, and op 9 has none in this data.
            Assert.Equal(new[] { "1 Carbide", "2 HSS" }, service.GetToolsForOperation(1).Select(t => t.ToolNameID + " " + t.ToolName));
            Assert.Equal(2, service.GetToolCount(1));
            Assert.Equal(0, service.GetToolCount(9));
            Assert.Equal("HSS", service.GetToolName(2));
            Assert.Equal(2, service.GetToolID(1, "HSS"));
            Assert.Equal(0, service.GetToolID(9, "HSS"));
            // Tool names come back in lower case.
            Assert.Equal(new[] { "carbide", "hss" }, MaterialFeedSpeedService.GetAllToolNamesValues());
            Assert.Equal(new[] { "1 Carbide", "1 HSS" }, MaterialFeedSpeedService.GetAllToolValues(1).Select(t => t.OpID + " " + t.ToolName));
            // The order list runs by preference from high to low, so HSS comes before Carbide.
            Assert.Equal(new[] { "HSS 2", "Carbide 1" }, MaterialFeedSpeedService.GetToolListOrder(1, 1, 1).Select(t => t.ToolName + " " + t.Preference));

            var progress = new ProgressLog();
            // Cobalt gets id 3 and three speed and feed rows, with one progress report at 50.
            MaterialFeedSpeedService.AddTool(1, "Cobalt", 1, 1, 1, progress, "Adding");
            Assert.Equal(new[] { "50 Adding" }, progress.Reports.Select(p => p.progress + " " + p.status));
            Assert.Equal(3, service.GetToolID(1, "Cobalt"));
            Assert.Equal(3, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE ToolNameID = 3"));

            // Deleting Cobalt for material 1, duty 1 and op 1 removes all three of its rows.
            MaterialFeedSpeedService.DeleteTool(1, 3, 1, 1);
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE ToolNameID = 3"));
        }

        [Fact]
        public void ToolCopiesAndDeletes_TakeZeroAsEveryMaterialOrDuty()
        {
            // Carbide turning rows for materials 1 and 2 at duties 1 and 2.
            TestDatabase.Create(@"
                INSERT INTO tblMaterialToolName (ToolNameID, ToolName) VALUES (1, 'Carbide');
                INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, Measure1)
                    VALUES (1, 1, 1, 1, 1), (1, 1, 2, 1, 1), (2, 1, 1, 1, 1), (2, 1, 2, 1, 1), (2, 1, 2, 9, 1);");
            // Lists the material-duty pairs of one tool's rows, where {0} is the tool id.
            string copies = "SELECT MaterialID || '-' || MachineDutyID FROM tblMaterialSF WHERE ToolNameID = {0} ORDER BY 1";

            // A zero material or duty copies the op 1 Carbide rows for every material or duty, and
            // the new tools get ids 2, 3 and 4 in call order. Tool 2 has exactly four rows, so the
            // op 9 row, also 2-2, was not copied.
            MaterialFeedSpeedService.AddTool(1, "All", 0, 0, 1);
            MaterialFeedSpeedService.AddTool(1, "Duty 2", 0, 2, 1);
            MaterialFeedSpeedService.AddTool(1, "Material 2", 2, 0, 1);
            Assert.Equal(new[] { "1-1", "1-2", "2-1", "2-2" }, TestDatabase.Rows(string.Format(copies, 2)));
            Assert.Equal(new[] { "1-2", "2-2" }, TestDatabase.Rows(string.Format(copies, 3)));
            Assert.Equal(new[] { "2-1", "2-2" }, TestDatabase.Rows(string.Format(copies, 4)));

            // Tool 2 at duty 2 for every material, so 1-2 and 2-2 go.
            MaterialFeedSpeedService.DeleteTool(0, 2, 2, 1);
            Assert.Equal(new[] { "1-1", "2-1" }, TestDatabase.Rows(string.Format(copies, 2)));
            // Tool 4 for material 2 at every duty, so both of its rows go.
            MaterialFeedSpeedService.DeleteTool(2, 4, 0, 1);
            Assert.Empty(TestDatabase.Rows(string.Format(copies, 4)));
            // With both zeros, every op 1 Carbide row goes, and only the op 9 row for material 2,
            // duty 2 survives.
            MaterialFeedSpeedService.DeleteTool(0, 1, 0, 1);
            Assert.Equal(new[] { "2-2" }, TestDatabase.Rows(string.Format(copies, 1)));
        }
    }
}
