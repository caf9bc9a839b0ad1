/*
 * Exercises MaterialService against the seeded shop database. It covers lookups of active and
 * single materials, the value table that holds scrap values and average costs, and inserting,
 * updating, deleting and find-or-create of materials. Each test rebuilds the database with
 * TestDatabase.Create, so IDs are predictable: the shop holds four materials, and the first insert
 * gets ID 5.
 */
using System;
using System.Linq;
using MaterialLibraryCOM;
using MaterialLibraryCOM.Models;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M5-M8: active materials, one material, costs, adding, changing and deleting materials.
    /// </summary>
    public class MaterialTests
    {
        [Fact]
        public void ActiveMaterials_OnlyActiveOnesWithTheirClassByCommonName()
        {
            TestDatabase.Create();
            var service = new MaterialService();

            // Of the four shop materials Retired is inactive, so three are counted and listed by
            // common name.
            Assert.Equal(3, service.GetActiveMaterialsCount());
            Assert.Equal(new[] { "1018 Steel", "4140 Steel", "6061 Aluminum" }, service.GetActiveMaterials().Select(m => m.CommonName + " " + m.ClassName));
            ActiveMaterialDisplay first = service.GetActiveMaterialsDisplay()[0];
            Assert.Equal(1, first.MaterialID);
            Assert.Equal("G10180", first.UnifiedNumber);
            Assert.Equal("Low carbon", first.Description);
            Assert.Equal(1, first.MaterialClassID);
            Assert.Equal(1, first.PrimaryFlag);
        }

        [Fact]
        public void OneMaterial_ByIdNameAndIndex()
        {
            TestDatabase.Create();
            var service = new MaterialService();

            Assert.Equal(2, service.GetMaterialIDByCommonName("4140"));
            // A name holding a single quote still yields 0, the result for any unknown name.
            Assert.Equal(0, service.GetMaterialIDByCommonName("O'Brien"));
            // Lookup by MATINDEX: index 20 belongs to material 3, and an unknown index gives 0.
            Assert.Equal(3, service.GetMaterialIDByIndex(20));
            Assert.Equal(0, service.GetMaterialIDByIndex(99));

            MaterialLibraryManageObject material = service.GetMaterial(1);
            Assert.Equal("1018", material.CommonName);
            Assert.Equal(1, material.MaterialClassID);
            Assert.Equal(0.284, material.Density);
            Assert.Equal(0, material.HPTurn);
            Assert.Equal(1, material.ActiveFlag);
            // Unlike the ID lookups, GetMaterial of an unknown ID throws rather than returning 0.
            Assert.Throws<IndexOutOfRangeException>(() => service.GetMaterial(99));

            // Full info is ordered by MATINDEX and base info by common name. So material 1, with
            // MATINDEX 30, is third in the first list and first in the second.
            Assert.Equal(new long[] { 10, 20, 30, 40 }, service.GetAllMaterialsInfo().Select(m => m.MATINDEX));
            Assert.Equal(new[] { "1018", "4140", "6061", "Retired" }, service.GetAllMaterialsBaseInfo().Select(m => m.CommonName));

            MaterialData data = new MaterialFeedSpeedService().GetMaterialData("1018", 1, "Light duty", "Carbide");
            Assert.Equal(new long[] { 1, 1, 1 }, new[] { data.MaterialID, data.DutyID, data.ToolMaterialID });
            // With second argument 9 and Heavy duty, duty and tool come back 0 while the material
            // is still found.
            data = new MaterialFeedSpeedService().GetMaterialData("1018", 9, "Heavy duty", "Carbide");
            Assert.Equal(new long[] { 1, 0, 0 }, new[] { data.MaterialID, data.DutyID, data.ToolMaterialID });
        }

        [Fact]
        public void AllMaterialsInfo_OfAnEmptyTableIsOneEmptyMaterial()
        {
            TestDatabase.Create("DELETE FROM tblMaterial");
            MaterialLibraryManageObject[] all = new MaterialService().GetAllMaterialsInfo();
            // An empty table yields one default material with ID 0 rather than an empty array.
            Assert.Single(all);
            Assert.Equal(0, all[0].MaterialID);
        }

        [Fact]
        public void Costs_AreKeptWithTheirDatesAndTheLatestIsRead()
        {
            TestDatabase.Create();
            var service = new MaterialService();
            Assert.Equal(0, service.GetMaterialScrapValue(1).MaterialValueID);

            // An ID of 0 inserts a new value row and returns its ID. Passing that ID back updates
            // the same row and returns it again, as the 0.18 update shows.
            long scrapID = service.UpdateMaterialScrapValue(0, 1, 0.15);
            long costID = service.UpdateMaterialAverageCost(0, 1, 2.5);
            // Scrap value and average cost are rows of one table, so they get different IDs.
            Assert.NotEqual(scrapID, costID);
            Assert.Equal(scrapID, service.UpdateMaterialScrapValue(scrapID, 1, 0.18));

            MaterialValue scrap = service.GetMaterialScrapValue(1);
            Assert.Equal(0.18, scrap.Value);
            Assert.Equal(1, scrap.MaterialID);
            // Saving stamps modify_ts with the current time.
            Assert.True((DateTime.Now - scrap.modify_ts).TotalMinutes < 1);
            Assert.Equal(2.5, service.GetMaterialAverageCost(1).Value);

            // An older value of the same kind is not the latest one.
            TestDatabase.Run("INSERT INTO tblMaterialValue (MaterialID, ValueTypeID, Value, modify_ts) VALUES (1, 2, 9.9, '2001-01-01 00:00:00')");
            // Full cost info takes the newest row of each kind, so the older 9.9 replaces neither
            // value. A material with no value reads 0.
            MaterialFullCostInfo full = service.GetAllMaterialFullCostInfo().Single(m => m.MaterialID == 1);
            Assert.Equal(0.18, full.ScrapValue);
            Assert.Equal(2.5, full.AverageCost);
            Assert.Equal(0, service.GetAllMaterialFullCostInfo().Single(m => m.MaterialID == 2).ScrapValue);

            MaterialBaseCostInfo baseCost = service.GetMaterialBaseCostInfo("1018");
            Assert.Equal(30, baseCost.MATINDEX);
            Assert.Equal(0.18, baseCost.ScrapValue);
            Assert.Equal(2.5, baseCost.AverageCost);
        }

        [Fact]
        public void AddChangeDelete_AMaterialKeepsOnePrimaryPerClass()
        {
            TestDatabase.Create();
            var service = new MaterialService();

            long id = MaterialService.InsertMaterial(new MaterialLibraryManageObject
            {
                CommonName = "1045", UnifiedNumber = "G10450", MaterialClassID = 1, Density = 0.284, HPTurn = 1.2, Comments = "new", PrimaryFlag = 1
            }, false);
            Assert.Equal(5, id);
            MaterialLibraryManageObject added = service.GetMaterial(id);
            Assert.Equal("new", added.Comments);
            Assert.Equal(1.2, added.HPTurn);
            // Adding a primary material to class 1 removes the flag from the other class 1
            // materials, leaving 5 as the only primary.
            Assert.Equal(new[] { "5" }, TestDatabase.Rows("SELECT MaterialID FROM tblMaterial WHERE PrimaryFlag = 1 AND MaterialClassID = 1"));

            added.Description = "Medium carbon";
            added.PrimaryFlag = 0;
            MaterialService.UpdateMaterial(added);
            Assert.Equal("Medium carbon", service.GetMaterial(id).Description);
            // The description change is saved, but clearing the flag on the class's only primary
            // is not: it reads back as 1.
            Assert.Equal(1, service.GetMaterial(id).PrimaryFlag);

            MaterialService.DeleteMaterial(1);
            Assert.Equal(0, service.GetMaterialIDByCommonName("1018"));
            // Deleting a material also removes its speed and feed rows.
            Assert.Equal(0, TestDatabase.Count("SELECT COUNT(*) FROM tblMaterialSF WHERE MaterialID = 1"));
        }

        [Fact]
        public void InsertMaterial_InMetricModeStoresInchUnits()
        {
            TestDatabase.Create();
            long id = MaterialService.InsertMaterial(new MaterialLibraryManageObject
            {
                CommonName = "Metric steel", MaterialClassID = 1, Density = 7850, HPTurn = 100, HPDrill = 50, HPMill = 10
            }, true);

            MaterialLibraryManageObject added = new MaterialService().GetMaterial(id);
            // In metric mode density 7850 is divided by about 27680 to give 0.28360. Each power
            // value is multiplied by 0.016387064: 100 gives 1.6387064, 50 gives 0.8193532 and 10
            // gives 0.16387064.
            Assert.Equal(0.28360, added.Density, 5);
            Assert.Equal(1.6387064, added.HPTurn, 9);
            Assert.Equal(0.8193532, added.HPDrill, 9);
            Assert.Equal(0.16387064, added.HPMill, 9);
        }

        [Fact]
        public void GetOrCreateMaterialID_FindsByIndexThenByNameElseCreates()
        {
            TestDatabase.Create();

            // MATINDEX 10 belongs to material 2, so the index match wins whatever the name.
            Assert.Equal(2, MaterialService.GetOrCreateMaterialID(10, "other", "", "", "", 0, 0, 0, 0, 1, 1));
            // Index 77 is unknown, so the name 6061 finds material 3.
            Assert.Equal(3, MaterialService.GetOrCreateMaterialID(77, "6061", "", "", "", 0, 0, 0, 0, 1, 1));
            // Neither matches, so a new material 5 is stored with these names, class 2 and
            // MATINDEX 77.
            long id = MaterialService.GetOrCreateMaterialID(77, "7075", "A97075", "B209", "7075", 0.101, 0.3, 0.3, 0.3, 2, 1);
            Assert.Equal(5, id);
            Assert.Equal(new[] { "7075|A97075|B209|7075|2|77" }, TestDatabase.Rows("SELECT CommonName, UnifiedNumber, ASTM, SAE, MaterialClassID, MATINDEX FROM tblMaterial WHERE MaterialID = 5"));
            // Index 77 now exists, so the same call returns 5 without creating another.
            Assert.Equal(id, MaterialService.GetOrCreateMaterialID(77, "7075", "", "", "", 0, 0, 0, 0, 2, 1));
        }
    }
}
