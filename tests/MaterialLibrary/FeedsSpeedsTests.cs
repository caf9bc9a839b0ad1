/*
 * Tests new-material population, the feed and speed lookups, row and range edits, and axial depth
 * of cut. Each test runs on a fresh database seeded with TestDatabase.Shop plus the EndMilling
 * rows, which give material 1 two op 9 ranges: 0.5 with two rows and 1.0 with one. Measures reads
 * a material's rows back as rounded, ordered text so that scaled values can be compared exactly.
 * Most expectations are traced by hand from those seed rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MaterialLibraryCOM;
using MaterialLibraryCOM.Models;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M9 and M13-M15: speeds and feeds of a new material, the feed and speed lookup, editing rows
    /// and ranges, axial depth of cut.
    /// </summary>
    public class FeedsSpeedsTests
    {
        /// <summary>
        /// End milling (op 9) of 1018 with HSS at medium duty, in two ranges.
        /// </summary>
        private const string EndMilling = TestDatabase.Shop + @"
            INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, Measure1, Measure2, Measure3, Measure4)
                VALUES (1, 2, 2, 9, 0.5, '0.5', 0.25, 200, 0.001, 4),
                       (1, 2, 2, 9, 0.5, '0.5', 0.75, 250, 0.002, 5),
                       (1, 2, 2, 9, 1.0, '1', 0.5, 220, 0.003, 6);";

        /// <summary>
        /// The material named 1212, which new materials copy when there is nothing better.
        /// </summary>
        private const string Blank1212 = @"
            INSERT INTO tblMaterial (MaterialID, CommonName, MaterialClassID, MaterialDutyID, MATINDEX) VALUES (5, '1212', 3, 1, 50);
            INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, Measure1, Measure2, Measure3, Measure4) VALUES (5, 1, 1, 1, 1, 100, 0.01, 1);";

        /// <summary>
        /// ROUND to six places turns products such as 0.001 times 2 into stable text, and ordering
        /// by OpID then Measure1 makes two materials' lists comparable.
        /// </summary>
        private static List<string> Measures(long materialID)
        {
            return TestDatabase.Rows("SELECT OpID, ROUND(Measure1, 6), ROUND(Measure2, 6), ROUND(Measure3, 6), ROUND(Measure4, 6) FROM tblMaterialSF WHERE MaterialID = "
                + materialID + " ORDER BY OpID, Measure1");
        }

        [Fact]
        public void PopulateNewMaterialFeedsSpeeds_CopiesOrScalesBySpeedAndFeedUnits()
        {
            TestDatabase.Create(EndMilling);

            // Action 1: a plain copy of the given material.
            MaterialService.PopulateNewMaterialFeedsSpeeds(1, 2, 1, 0, 5, 5);
            // The percentages of 5 have no effect here, and the copy equals material 1 row for
            // row.
            Assert.Equal(Measures(1), Measures(2));

            // Action 2: from the class's primary material; speed units (2) take the first
            // percentage, feed units (above 2) the second.
            MaterialService.PopulateNewMaterialFeedsSpeeds(2, 2, 0, 1, 1.1, 2);
            // Trace for the first op 9 row: Measure1 0.25×2=0.5, speed 200×1.1=220, 0.001×2=0.002
            // and 4×2=8. Six rows rather than twelve means the earlier copy was replaced, not
            // added to.
            Assert.Equal(new[] { "1|0.5|330|0.004|1.2", "1|1|385|0.008|2.4", "1|2|440|0.012|3.6", "9|0.5|220|0.002|8", "9|1|242|0.006|12", "9|1.5|275|0.004|10" }, Measures(2));

            // Action 3: from the material named 1212.
            TestDatabase.Run(Blank1212);
            MaterialService.PopulateNewMaterialFeedsSpeeds(3, 3, 0, 0, 1, 1);
            // With percentages of 1, material 3 gets the single 1212 row unchanged.
            Assert.Equal(new[] { "1|1|100|0.01|1" }, Measures(3));
        }

        [Fact]
        public void PopulateNewMaterialFeedsSpeeds_FallsFromClassPrimaryTo1212AndKeepsTheRowsWithout1212()
        {
            TestDatabase.Create(EndMilling);
            MaterialService.PopulateNewMaterialFeedsSpeeds(1, 2, 1, 0, 1, 1);
            // Kept to show that a population with no source leaves the rows alone.
            List<string> copied = Measures(2);

            // Class 3 has no primary material and there is no 1212.
            MaterialService.PopulateNewMaterialFeedsSpeeds(2, 2, 0, 3, 1, 1);
            // There is nothing to copy from, so material 2's rows are unchanged.
            Assert.Equal(copied, Measures(2));

            TestDatabase.Run(Blank1212);
            MaterialService.PopulateNewMaterialFeedsSpeeds(2, 2, 0, 3, 2, 3);
            // The 1212 row is now found: 1×3=3, speed 100×2=200, 0.01×3=0.03 and 1×3=3. It
            // replaces all of the earlier rows.
            Assert.Equal(new[] { "1|3|200|0.03|3" }, Measures(2));
        }

        [Fact]
        public void Lookup_SingleFeedsSpeedsRangesAndOperationData()
        {
            TestDatabase.Create(EndMilling);
            var service = new FeedsSpeedsService();

            // An unregistered caller gets fixed values in place of the first three measures.
            service.GetSingleFeedsSpeeds(1, 1, 1, "Carbide", 0.4, 0, 0, out double sfm, out double ipr, out double ipm);
            // The three out values are fixed and do not depend on the diameter given.
            Assert.Equal(new[] { 0.01, 4, 1.2 }, new[] { sfm, ipr, ipm });

            // The metric lookup takes five input strings and returns five: the chosen row's four
            // measures and a last value, which is 0 here.
            Assert.Equal(new[] { "0.5", "350", "0.004", "1.2", "0" }, service.getSingleFSMetric(1, 1, 1, 1, new[] { "0.4", "0", "0", "0", "0" }));

            // Material 1, HSS, medium duty, op 9 gives the two rows of the 0.5 range.
            MaterialSpeedFeedOpData[] first = service.GetFeedsSpeeds(1, 2, 2, 9);
            Assert.Equal(new[] { 0.25, 0.75 }, first.Select(d => d.Measure1));
            Assert.Equal("Speed", first[0].Label2);
            Assert.Equal(2, first[0].Label2UnitID);
            Assert.Equal(200, first[0].Measure2);

            MaterialSpeedFeedOpData[] second = service.GetSpeedFeedsByRange(1, 2, 9, 2, 0.7m, "<= 1", "<= 25.4");
            // 0.7 falls in the 1.0 range, whose single row has Measure1 0.5, and the metric title
            // on the row equals the one passed in.
            Assert.Equal(new[] { 0.5 }, second.Select(d => d.Measure1));
            Assert.Equal("<= 25.4", second[0].RangeTitleMetric);
            // Tool 1 has no op 9 rows, so the result is empty.
            Assert.Empty(service.GetFeedsSpeeds(1, 1, 2, 9));

            SpeedFeedRange[] ranges = new MaterialFeedSpeedService().GetRanges(1, 2, 2, 9);
            // Titles gain a <= prefix, and the metric titles are the limits times 25.4: 0.5 gives
            // 12.7 and 1 gives 25.4.
            Assert.Equal(new[] { "<= 0.5", "<= 1" }, ranges.Select(r => r.RangeTitle));
            Assert.Equal(new[] { "<= 12.7", "<= 25.4" }, ranges.Select(r => r.RangeTitleMetric));
        }

        [Fact]
        public void GetSingleFSMetric_ChoosesTheRangeAndRowAndGivesZerosOnBadInput()
        {
            TestDatabase.Create(EndMilling);
            var service = new FeedsSpeedsService();

            // Within a range, the first row whose Measure1 is at or above the diameter, else the last.
            Assert.Equal("350", service.getSingleFSMetric(1, 1, 1, 1, new[] { "0.5", "0", "0", "0", "0" })[1]);
            Assert.Equal("400", service.getSingleFSMetric(1, 1, 1, 1, new[] { "2", "0", "0", "0", "0" })[1]);

            // The range is the first at or above the second input, else the top one.
            Assert.Equal("200", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.1", "0.2", "0", "0", "0" })[1]);
            Assert.Equal("220", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.1", "0.7", "0", "0", "0" })[1]);
            Assert.Equal("220", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.1", "3", "0", "0", "0" })[1]);

            // Operation 5 takes the first row whatever the diameter.
            TestDatabase.Run("INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, Measure1, Measure2) VALUES (1, 1, 1, 5, 0.25, 90), (1, 1, 1, 5, 1, 95);");
            // The diameter 0.8 is ignored, and the first row's speed, 90, is returned.
            Assert.Equal("90", service.getSingleFSMetric(1, 1, 5, 1, new[] { "0.8", "0", "0", "0", "0" })[1]);

            // A diameter that does not parse, or a combination with no rows, gives five zero
            // strings.
            Assert.Equal(new[] { "0", "0", "0", "0", "0" }, service.getSingleFSMetric(1, 1, 1, 1, new[] { "abc", "0", "0", "0", "0" }));
            Assert.Equal(new[] { "0", "0", "0", "0", "0" }, service.getSingleFSMetric(1, 2, 1, 1, new[] { "0.4", "0", "0", "0", "0" }));
        }

        [Fact]
        public void GetSingleFSMetric_ScalesTheFeedOfOperation9ByItsAxialDepthOfCut()
        {
            TestDatabase.Create(EndMilling + @"
                INSERT INTO tblSFAxial (MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent)
                    VALUES (1, 2, 2, 9, 50, 80), (1, 2, 2, 9, 100, 60);");
            var service = new FeedsSpeedsService();

            // The cutter diameter is the second input, the depth the fifth.
            Assert.Equal("0.0016", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.5", "0.5", "0", "0", "0.2" })[2]);
            // 0.4 is 80% buried and takes the 100% row's 60%: 0.002×0.6=0.0012.
            Assert.Equal("0.0012", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.5", "0.5", "0", "0", "0.4" })[2]);
            // A zero depth leaves the feed at 0.002.
            Assert.Equal("0.002", service.getSingleFSMetric(1, 2, 9, 2, new[] { "0.5", "0.5", "0", "0", "0" })[2]);
        }

        [Fact]
        public void EditRowsAndRanges()
        {
            TestDatabase.Create(EndMilling);
            var service = new MaterialFeedSpeedService();
            // The row has no SpeedFeedID, so EditSFRow adds it.
            var row = new SpeedFeed { MaterialID = 1, ToolNameID = 2, MachineDutyID = 2, OpID = 9, RangeMeasure = 1.0, Measure1 = 1.0, Measure2 = 210, Measure3 = 0.004, Measure4 = 7 };

            service.EditSFRow(row);
            long added = TestDatabase.Count("SELECT MAX(SpeedFeedID) FROM tblMaterialSF");
            // RangeTitle is made from RangeMeasure 1.0 as 1.
            Assert.Equal(new[] { "1|210|1" }, TestDatabase.Rows("SELECT Measure1, Measure2, RangeTitle FROM tblMaterialSF WHERE SpeedFeedID = " + added));
            // A row with no measures is not added, so the highest id stays the same.
            service.EditSFRow(new SpeedFeed { MaterialID = 1, ToolNameID = 2, MachineDutyID = 2, OpID = 9, RangeMeasure = 1.0 });
            Assert.Equal(added, TestDatabase.Count("SELECT MAX(SpeedFeedID) FROM tblMaterialSF"));

            row.SpeedFeedID = added;
            row.Measure2 = 230;
            // With its id set, the row is updated in place.
            service.EditSFRow(row);
            Assert.Equal(230, (double)TestDatabase.Scalar("SELECT Measure2 FROM tblMaterialSF WHERE SpeedFeedID = " + added));
            row.Measure1 = 0;
            // A Measure1 of 0 deletes the row.
            service.EditSFRow(row);
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE SpeedFeedID = " + added));

            // An id that does not parse is skipped; rows 1 and 2 go and op 1 keeps row 3.
            MaterialFeedSpeedService.DeleteSpeedFeeds(new[] { "1", "not an id", "2" });
            Assert.Equal(new[] { "3" }, TestDatabase.Rows("SELECT SpeedFeedID FROM tblMaterialSF WHERE OpID = 1"));

            var range = new SpeedFeed { MaterialID = 1, ToolNameID = 2, MachineDutyID = 2, OpID = 9, RangeMeasure = 0.5 };
            // The two rows of range 0.5 are copied into a new range 0.75, while range 1 holds one
            // row since the added row was deleted.
            FeedsSpeedsService.CreateNewOpRange(range, 0.75m);
            Assert.Equal(new[] { "0.5|2", "0.75|2", "1|1" }, TestDatabase.Rows("SELECT RangeMeasure, COUNT(*) FROM tblMaterialSF WHERE OpID = 9 GROUP BY RangeMeasure"));
            range.RangeMeasure = 0.75;
            // Range 0.75 is renamed to 0.8, then range 0.5 is deleted, leaving the copies under
            // 0.8.
            FeedsSpeedsService.EditOpRange(range, 0.8m);
            range.RangeMeasure = 0.5;
            FeedsSpeedsService.DeleteOpRange(range);
            Assert.Equal(new[] { "0.8|2", "1|1" }, TestDatabase.Rows("SELECT RangeMeasure, COUNT(*) FROM tblMaterialSF WHERE OpID = 9 GROUP BY RangeMeasure"));

            // Speed units (2) take the first percentage, the other units above 2 the second.
            MaterialFeedSpeedService.UpdateSpeedFeedGlobally(1, 2, 2, 9, 1.1, 2);
            // Trace: the 1.0 row gives 0.5×2=1, 220×1.1=242, 0.003×2=0.006 and 6×2=12. The copied
            // rows give 220 and 275 from 200 and 250.
            Assert.Equal(new[] { "9|0.5|220|0.002|8", "9|1|242|0.006|12", "9|1.5|275|0.004|10" }, Measures(1).Where(m => m.StartsWith("9|")));

            // A row added after the copies gets an ID of its own.
            service.EditSFRow(new SpeedFeed { MaterialID = 1, ToolNameID = 2, MachineDutyID = 2, OpID = 9, RangeMeasure = 1.0, Measure1 = 2, Measure2 = 260 });
            // The new row is added next to the existing one in range 1 rather than overwriting it.
            Assert.Equal(2, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE OpID = 9 AND RangeMeasure = 1"));
        }

        [Fact]
        public void NewRanges_InMetricModeAreGivenInMillimetres()
        {
            TestDatabase.Create(EndMilling, metric: true);
            var range = new SpeedFeed { MaterialID = 1, ToolNameID = 2, MachineDutyID = 2, OpID = 9, RangeMeasure = 0.5 };

            // In metric mode the new limit is given in millimetres: 19.05 / 25.4 = 0.75.
            FeedsSpeedsService.CreateNewOpRange(range, 19.05m);
            range.RangeMeasure = 1.0;
            // 50.8 mm renames range 1.0 to 2.
            FeedsSpeedsService.EditOpRange(range, 50.8m);
            Assert.Equal(new[] { "0.5", "0.75", "2" }, TestDatabase.Rows("SELECT DISTINCT RangeMeasure FROM tblMaterialSF WHERE OpID = 9 ORDER BY RangeMeasure"));
        }

        [Fact]
        public void AxialDepthOfCut_AddUpdateDelete()
        {
            TestDatabase.Create(EndMilling + @"
                INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, Measure1) VALUES (3, 2, 2, 9, 0.5, 0.5);");

            // One row for material 1, tool 2, duty 2 and op 9.
            MaterialFeedSpeedService.AddAxialDOC(1, 2, 2, 9, 50, 80);
            Assert.Equal(new[] { "1|50|80" }, TestDatabase.Rows("SELECT MaterialID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial"));
            // Zero ids mean every combination of material, tool and duty with op 9.
            MaterialFeedSpeedService.AddAxialDOC(0, 0, 0, 9, 100, 60);
            // Material 3 is the other material with op 9 rows, so it and material 1 each get the
            // 100% row.
            Assert.Equal(new[] { "1|100|60", "3|100|60" }, TestDatabase.Rows("SELECT MaterialID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial WHERE AxialPercentBuried = 100 ORDER BY MaterialID"));

            var doc = MaterialFeedSpeedService.GetAxialDOC(1, 2, 2, 9).Tables[0];
            // Rows come back ordered by percent buried.
            Assert.Equal(new[] { 50.0, 100.0 }, doc.Rows.Cast<DataRow>().Select(r => r.Field<double>("AxialPercentBuried")));
            long first = doc.Rows[0].Field<long>("AxialMeasureID");
            long second = doc.Rows[1].Field<long>("AxialMeasureID");
            // A lookup by AxialMeasureID returns that one row, owned by material 1.
            Assert.Equal(1, MaterialFeedSpeedService.GetAxialDOC(first).Tables[0].Rows[0].Field<long>("MaterialID"));

            // Only that row changes, to 40% and 85%.
            MaterialFeedSpeedService.UpdateAxialDOC(first, 40, 85);
            // Every row with the same percent buried, within the non-zero ids.
            MaterialFeedSpeedService.UpdateAxialDOC(second, 3, 0, 0, 9, 90, 65);
            // With material 3 given, material 3's 100% row becomes 90% and 65%, while material 1's
            // row, whose id was passed, keeps 100% and 60%.
            Assert.Equal(new[] { "1|40|85", "1|100|60", "3|90|65" }, TestDatabase.Rows("SELECT MaterialID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial ORDER BY MaterialID, AxialPercentBuried"));

            MaterialFeedSpeedService.DeleteAxialDOC(first);
            MaterialFeedSpeedService.DeleteAxialDOC(second, 0, 0, 0, 0);
            // After both deletes only material 3's 90% row remains.
            Assert.Equal(new[] { "3|90" }, TestDatabase.Rows("SELECT MaterialID, AxialPercentBuried FROM tblSFAxial"));
        }
    }
}
