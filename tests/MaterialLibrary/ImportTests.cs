/*
 * Tests the import that turns staged rows of tblMaterialImport, or rows restored from
 * tblMaterialArchive, into materials, duties, speeds and feeds, axial rows, tool order and costs.
 * Each test builds the shop database plus staged rows, runs importSFData, and reads the tables
 * back through SQL and the services. SpeedFeeds formats one material's rows so a whole layout
 * compares as one string. Successful rows leave the staging table, so its count drops to 0, while
 * a failing material stays staged.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MaterialLibraryCOM;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M16-M18: importing staged rows, restoring from the archive, the old Access library.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// The tests append their own VALUES tuples to this column list. RowData, ColData, SFData
        /// and EMillRatios are '|'-separated lists that the import splits.
        /// </summary>
        private const string Staged = @"
            INSERT INTO tblMaterialImport (MatIndex, ToolName, OpIndex, ClassIndex, RowData, ColData, SFData, Name1, Name2, Name3, Name4,
                Density, HPTurn, HPDrill, HPMill, Misc, ClassName, EMillRatios, Preference, ScrapValue, ScrapValueDate, AverageCost, AverageCostDate) VALUES ";

        private static string SpeedFeeds(long materialID)
        {
            // Each row comes back '|'-joined as OpID, RangeMeasure and Measure1 to Measure4,
            // rounded to six places so float noise cannot break string equality. The ORDER BY
            // keeps the string stable, and a material with no rows gives "".
            return string.Join(" ", TestDatabase.Rows("SELECT OpID, ROUND(RangeMeasure, 6), ROUND(Measure1, 6), ROUND(Measure2, 6), ROUND(Measure3, 6), ROUND(Measure4, 6) FROM tblMaterialSF WHERE MaterialID = "
                + materialID + " ORDER BY OpID, Measure1, RangeMeasure").Select(r => "(" + r + ")"));
        }

        [Fact]
        public void ImportSFData_MakesMaterialsDutiesSpeedsFeedsAxialRowsCostsAndToolOrder()
        {
            // Staged op index 11 is read as OpID 1, named Turning. SFData holds three values per
            // row, so rows 0.25 and 0.5 take 300|0.002|0.6 and 350|0.003|1.05.
            TestDatabase.Create(TestDatabase.Shop + Staged + @"
                (60, 'Carbide', 11, 1, '|0.25|0.5', '', '|300|0.002|0.6|350|0.003|1.05', '8620', 'G86200', 'A29', '8620', 0.283, 1.1, 1.2, 1.3, 0,
                 'Heavy duty', '|12.5|80|100|60|75', 2, 0.1, '2025-01-02 00:00:00', 1.5, '2025-02-03 00:00:00');");
            Assert.Equal(1, ImportMaterialsService.MaterialToImportCount());
            var progress = new ProgressLog();

            // The staged numbers have a '.' decimal point whatever the user's culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses ',' as the decimal separator, so the test would fail if the
            // import parsed "0.283" with the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // True starts fresh. @materialName and @opName in the template are filled for each
            // report, giving "Importing 8620: Turning" at 100.
            var errors = FeedsSpeedsService.importSFData(progress, true, "Importing @materialName: @opName");
            Thread.CurrentThread.CurrentCulture = culture;

            Assert.Empty(errors);
            Assert.Equal(0, ImportMaterialsService.MaterialToImportCount());
            Assert.Equal(new[] { "100 Importing 8620: Turning" }, progress.Reports.Select(p => p.progress + " " + p.status));
            // Starting fresh clears the materials and their speeds and feeds first.
            Assert.Equal(new[] { "5|8620|G86200|A29|8620|1|3|0.283|1.1|60" },
                TestDatabase.Rows("SELECT MaterialID, CommonName, UnifiedNumber, ASTM, SAE, MaterialClassID, MaterialDutyID, Density, HPTurn, MATINDEX FROM tblMaterial"));
            Assert.Equal("Heavy duty", new MaterialFeedSpeedService().GetMachineDutyName(3));
            Assert.Equal("(1|0|0.25|300|0.002|0.6) (1|0|0.5|350|0.003|1.05)", SpeedFeeds(5));
            // EMillRatios is read in pairs of axial percent and feed rate percent: 12.5|80 and
            // 100|60 make two rows, and the unpaired 75 at the end makes none.
            Assert.Equal(new[] { "5|1|3|1|12.5|80", "5|1|3|1|100|60" }, TestDatabase.Rows("SELECT MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial"));
            Assert.Equal(new[] { "5|1|3|1|2" }, TestDatabase.Rows("SELECT MaterialID, OpID, MachineDutyID, ToolNameID, Preference FROM tblToolOrder"));

            var service = new MaterialService();
            Assert.Equal(0.1, service.GetMaterialScrapValue(5).Value);
            Assert.Equal(new DateTime(2025, 1, 2), service.GetMaterialScrapValue(5).modify_ts);
            Assert.Equal(1.5, service.GetMaterialAverageCost(5).Value);
        }

        [Fact]
        public void ImportSFData_LaysOutRowsAndColumnsOfTheStagedData()
        {
            TestDatabase.Create(TestDatabase.Shop + Staged + @"
                (60, 'HSS', 9, 1, '|0.25|0.5', '|0.1|0|0.3|0.4', '|1|2|3|4|5|6|7|8|9|10|11|12|13|14|15|16|17|18', '8620', '', '', '', 0, 0, 0, 0, 2, 'Light duty', '', NULL, NULL, NULL, NULL, NULL),
                (60, 'HSS', 11, 1, '|0', '', '|0.5|100|0.01|1', '8620', '', '', '', 0, 0, 0, 0, 2, 'Light duty', '', NULL, NULL, NULL, NULL, NULL),
                (60, 'ToolName', 11, 1, '|0.25', '', '|1|2|3', '8620', '', '', '', 0, 0, 0, 0, 2, 'Light duty', '', NULL, NULL, NULL, NULL, NULL),
                (70, 'HSS', 11, 1, '|0|0.5', '', '|0|0|0|350|0.003|1.05', '9310', '', '', '', 0, 0, 0, 0, 9, 'Light duty', '', NULL, NULL, NULL, NULL, NULL);");

            Assert.Empty(FeedsSpeedsService.importSFData(null, false));

            // Operation 9 takes its column count from the data (18 values / 2 rows / 3 = 3 columns,
            // so the fourth column is dropped) and skips the values of the column of 0. A single row
            // of 0 reads its first measure from the data too.
            long steel = new MaterialService().GetMaterialIDByCommonName("8620");
            // Each operation 9 row stores the column value as RangeMeasure and the row value as
            // Measure1. Row 0.25 reads 1|2|3 for column 0.1, skips 4|5|6 of column 0 and reads
            // 7|8|9 for 0.3, and row 0.5 reads 10 to 18 the same way. The staged row whose tool
            // name is "ToolName" adds nothing.
            Assert.Equal("(1|0|0.5|100|0.01|1) (9|0.1|0.25|1|2|3) (9|0.3|0.25|7|8|9) (9|0.1|0.5|10|11|12) (9|0.3|0.5|16|17|18)", SpeedFeeds(steel));
            Assert.Equal(new[] { "8" }, TestDatabase.Rows("SELECT MaterialClassID FROM tblMaterial WHERE MaterialID = " + steel));
            // A row of 0 whose values are all 0 is not stored. Class code 2 becomes class 8, an unknown code class 13.
            long other = new MaterialService().GetMaterialIDByCommonName("9310");
            Assert.Equal("(1|0|0.5|350|0.003|1.05)", SpeedFeeds(other));
            Assert.Equal(new[] { "13" }, TestDatabase.Rows("SELECT MaterialClassID FROM tblMaterial WHERE MaterialID = " + other));
            Assert.Equal(0, ImportMaterialsService.MaterialToImportCount());
        }

        [Fact]
        public void ImportSFData_KeepsARowThatFailsAndReportsItsError()
        {
            TestDatabase.Create(TestDatabase.Shop + Staged + @"
                (60, 'HSS', 5, 1, '|0.25', '', '|100|0.001|0.1', '8620', '', '', '', 0, 0, 0, 0, 0, 'Extra duty', '', NULL, NULL, NULL, NULL, NULL),
                (60, 'HSS', 11, 1, '|0.25|0.5', '', '|300|0.002', '8620', '', '', '', 0, 0, 0, 0, 0, 'Extra duty', '', NULL, NULL, NULL, NULL, NULL),
                (70, 'HSS', 11, 1, '|0.5', '', '|350|0.003|1.05', '9310', '', '', '', 0, 0, 0, 0, 0, 'Extra duty', '', NULL, NULL, NULL, NULL, NULL);");

            var errors = FeedsSpeedsService.importSFData(null, false);

            // The second 8620 row declares two rows, but its SFData holds only two values, fewer
            // than the three one row needs.
            Assert.IsType<IndexOutOfRangeException>(Assert.Single(errors));
            // The material of the failed row is rolled back whole and stays staged; the next one
            // makes the rolled-back duty again.
            Assert.Equal(0, new MaterialService().GetMaterialIDByCommonName("8620"));
            // Both 8620 rows remain staged, not only the failing one.
            Assert.Equal(2, ImportMaterialsService.MaterialToImportCount());
            Assert.Equal(new[] { "9310|Extra duty" }, TestDatabase.Rows("SELECT CommonName, DutyName FROM tblMaterial M INNER JOIN tblMaterialDuty D ON D.MaterialDutyID = M.MaterialDutyID WHERE MATINDEX = 70"));
            ImportMaterialsService.DeletePreviousImportData();
            Assert.Equal(0, ImportMaterialsService.MaterialToImportCount());
        }

        [Fact]
        public void RestoreFromTheArchive_ReplacesTheMaterialsSpeedsAndFeeds()
        {
            TestDatabase.Create(TestDatabase.Shop + @"
                INSERT INTO tblMaterialArchive (MatIndex, ToolName, OpIndex, ClassIndex, RowData, ColData, SFData, Name1, Name2, Name3, Name4, Density, HPTurn, HPDrill, HPMill, Misc, ClassName)
                    VALUES (30, 'Carbide', 11, 1, '|0.3', '', '|280|0.002|0.5', '1018', 'G10180', '', '', 0.284, 0, 0, 0, 0, 'Light duty'),
                           (10, 'Carbide', 11, 1, '|0.3', '', '|200|0.001|0.3', '4140', 'G41400', '', '', 0.284, 0, 0, 0, 0, 'Light duty'),
                           (10, 'Carbide', 11, 1, '|0.6', '', '|210|0.001|0.3', '4140', 'G41400', '', '', 0.284, 0, 0, 0, 0, 'Light duty');");

            DataTable names = MaterialService.GetArchivedMaterialNames().Tables[0];
            // The two 4140 archive rows give a single name.
            Assert.Equal(new[] { "1018", "4140" }, names.Rows.Cast<DataRow>().Select(r => (string)r["Name1"]));

            // Only the 1018 rows are staged; material 1 has no speeds and feeds until importSFData
            // runs.
            ImportMaterialsService.ImportMaterialFromArchive("1018");
            Assert.Equal(1, ImportMaterialsService.MaterialToImportCount());
            Assert.Equal("", SpeedFeeds(1));

            // Without starting fresh, staged MatIndex 30 matches the shop's 1018 (MaterialID 1).
            // Its speeds and feeds land on that material, and the table keeps its four materials.
            Assert.Empty(FeedsSpeedsService.importSFData(null, false));
            Assert.Equal("(1|0|0.3|280|0.002|0.5)", SpeedFeeds(1));
            Assert.Equal(4, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterial"));
        }

        [Fact]
        public void LoadMaterialMDBFile_OfAMissingFileThrows()
        {
            TestDatabase.Create();
            Assert.Throws<FileNotFoundException>(() => new ImportMaterialsService().LoadMaterialMDBFile(Path.Combine(Path.GetTempPath(), "missing.mdb")));
        }
    }
}
