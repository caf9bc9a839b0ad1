/*
 * Exposes a material library to COM clients: it lists, reads, creates, updates and deletes
 * materials, and reads and writes each material's latest scrap value and average cost. Some
 * queries are built here and run through Database, and their rows are turned into model objects by
 * the private row converters. The rest of the work goes to MaterialHandler, MaterialValueHandler,
 * MaterialDutyHandler and MaterialSpeedFeedHandler. Each call builds its own handlers, so
 * instances keep no state between calls. The static members serve .NET callers, because COM
 * interop does not expose static methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ComponentModel;

using SharedStructures;
using System.Runtime.InteropServices;
using MaterialLibraryCOM.Models;
using MaterialLibraryCOM.Handlers;

namespace MaterialLibraryCOM
{
    ///
    /// CLSID for the COM Object
    /// 
    [Guid("BAB82889-A377-4D34-9FF1-9B42BE7F6A9A")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MaterialService : IMaterialService
    {
        /// <summary>
        /// COM activation needs a public parameterless constructor. The class has
        /// ClassInterfaceType.None, so COM clients reach it only through IMaterialService.
        /// </summary>
        public MaterialService()
        {
        }

        public int GetActiveMaterialsCount()
        {
            // The string returned for the count is parsed with int.Parse, which throws if it is
            // not an integer.
            return int.Parse(Database.getSingleDBValue("SELECT COUNT(MaterialID) FROM tblMaterial WHERE ActiveFlag = 1", "0"));
        }

        public static DataSet GetActiveMaterialList(string dataTableName)
        {
            // The column names must match the ones GetActiveMaterialFromRow reads, including
            // ClassName, which comes from the join to tblMaterialClass.
            string strQuery = @"SELECT
            M.MaterialID,
			M.CommonName,
			M.UnifiedNumber,
			M.ASTM,
			M.SAE,
            M.Description,
            M.MaterialClassID,
            M.PrimaryFlag,
			C.ClassName
            FROM
                tblMaterial M JOIN tblMaterialClass C
                ON M.MaterialClassID = C.MaterialClassID
            WHERE
                M.ActiveFlag = 1
            ORDER BY
                M.CommonName ASC";

            DataSet ds = new DataSet();
            // The caller picks the table name. GetIActiveMaterials passes "materials" and then
            // reads Tables[0].
            Database.FillDataSet(ds, dataTableName, strQuery);

            return ds;

        }

        public ActiveMaterial[] GetActiveMaterials()
        {
            var displayActiveMaterials = GetIActiveMaterials();
            // The result has the same length and order as the display list. Each element goes
            // through an explicit cast to ActiveMaterial.
            var activeMaterials = new ActiveMaterial[displayActiveMaterials.Length];
            for (int i = 0; i < displayActiveMaterials.Length; i++)
            {
                activeMaterials[i] = (ActiveMaterial)displayActiveMaterials[i];
            }

            return activeMaterials;
        }

        public ActiveMaterialDisplay[] GetActiveMaterialsDisplay()
        {
            return GetIActiveMaterials();
        }

        private ActiveMaterialDisplay[] GetIActiveMaterials()
        {
            DataSet dt = GetActiveMaterialList("materials");
            // The capacity is set to the row count. It is only an upper bound, because failed rows
            // are skipped.
            List<ActiveMaterialDisplay> matInfoArray = new List<ActiveMaterialDisplay>(dt.Tables[0].Rows.Count);

            foreach (DataRow row in dt.Tables[0].Rows)
            {
                // When a row's conversion throws, that row is dropped silently and the loop goes
                // on. For example, Field<long> throws on a DBNull MaterialClassID, so that
                // material is left out of the array.
                try
                {
                    ActiveMaterialDisplay activeMatInfo = GetActiveMaterialFromRow(row);

                    matInfoArray.Add(activeMatInfo);
                }
                catch (Exception)
                {
                }
            }

            return matInfoArray.ToArray();
        }

        public MaterialBaseInfo[] GetAllMaterialsBaseInfo()
        {
            MaterialHandler handler = new MaterialHandler();
            return handler.GetAllMaterialsBaseInfo();
        }

        public MaterialLibraryManageObject[] GetAllMaterialsInfo()
        {
            MaterialHandler handler = new MaterialHandler();
            return handler.GetAllMaterialsInfo();
        }

        public MaterialFullCostInfo[] GetAllMaterialFullCostInfo()
        {
            MaterialValueHandler valHandler = new MaterialValueHandler();
            // The output keeps the order of GetAllMaterialsInfo. Each material costs two GetLatest
            // lookups, so 50 materials mean 100 value reads.
            var matMgmtInfoList = this.GetAllMaterialsInfo();
            var fullMatInfoList = new List<MaterialFullCostInfo>(matMgmtInfoList.Length);

            foreach (var matMgmtInfo in matMgmtInfoList)
            {
                // The ScrapValueTypes member picks which value series GetLatest returns for the
                // same MaterialID.
                MaterialValue scrapValue = valHandler.GetLatest(matMgmtInfo.MaterialID, (long)MaterialHandler.ScrapValueTypes.ScrapValue);
                MaterialValue avgCost = valHandler.GetLatest(matMgmtInfo.MaterialID, (long)MaterialHandler.ScrapValueTypes.AverageCost);

                fullMatInfoList.Add(new MaterialFullCostInfo(matMgmtInfo)
                {
                    ScrapValue = scrapValue.Value,
                    ScrapValueDate = scrapValue.modify_ts,
                    AverageCost = avgCost.Value,
                    AverageCostDate = avgCost.modify_ts
                });
            }

            return fullMatInfoList.ToArray();
        }

        public MaterialBaseCostInfo GetMaterialBaseCostInfo(string CommonName)
        {
            MaterialHandler handler = new MaterialHandler();
            MaterialValueHandler valHandler = new MaterialValueHandler();
            // The material is found by common name. Its MaterialID then keys both value lookups
            // below.
            MaterialBaseInfo matBaseInfo = handler.GetMaterialBaseInfo(CommonName);
            MaterialValue scrapValue = valHandler.GetLatest(matBaseInfo.MaterialID, (long)MaterialHandler.ScrapValueTypes.ScrapValue);
            MaterialValue avgCost = valHandler.GetLatest(matBaseInfo.MaterialID, (long)MaterialHandler.ScrapValueTypes.AverageCost);

            var matBaseCostInfo = new MaterialBaseCostInfo(matBaseInfo)
            {
                ScrapValue = scrapValue.Value,
                ScrapValueDate = scrapValue.modify_ts,
                AverageCost = avgCost.Value,
                AverageCostDate = avgCost.modify_ts
            };

            return matBaseCostInfo;
        }

        public static DataSet GetMaterialDutiesList()
        {
            var handler = new MaterialDutyHandler();
            return handler.GetAllMachineDutyIDs();
        }

        public static DataSet GetMaterialDutiesList(long MaterialID, long OpID)
        {
            var handler = new MaterialDutyHandler();
            return handler.GetAllMachineDutyIDs(MaterialID, OpID);
        }

        public MaterialDuty[] GetMaterialDuties()
        {
            // Here there is no try/catch around the row conversion, unlike GetIActiveMaterials.
            // One bad row makes the whole call throw.
            DataSet dt = GetMaterialDutiesList();

            List<MaterialDuty> mdArray = new List<MaterialDuty>(dt.Tables[0].Rows.Count);

            foreach (DataRow current in dt.Tables[0].Rows)
            {
                MaterialDuty md = GetMaterialDutyFromRow(current);

                mdArray.Add(md);
            }

            return mdArray.ToArray();
        }

        public static long GetOrCreateMaterialID(long MATINDEX, string matName, string name2, string name3,
                string name4, double density, double hpturn, double hpdrill, double hpmill, long mClass, long mDuty)
        {

            MaterialService mService = new MaterialService();
            // The lookup order is index first, then common name, and only then creation. A result
            // of 0 means not found. For example, if index 42 gives 0 and the name gives 7, the
            // method returns 7 and creates nothing.
            long materialID = mService.GetMaterialIDByIndex(MATINDEX);

            if (materialID != 0)
            {
                return materialID;
            }

            materialID = mService.GetMaterialIDByCommonName(matName);

            if (materialID != 0)
            {
                return materialID;
            }

            MaterialHandler handler = new MaterialHandler();
            // Creation is reached only when both lookups return 0. MATINDEX is stored with the new
            // material, so a later call with the same index finds it through the first lookup.
            materialID = handler.Create(matName, name2, name3, name4, density,
                hpturn, hpdrill, hpmill, mClass, mDuty, MATINDEX);

            return materialID;
        }

        private static DataSet GetMaterialById(long materialID)
        {
            // The ID is put into the query text inside quotes. The result goes into a table named
            // "material", which GetMaterial reads as Tables[0].
            string strQuery = "SELECT * FROM tblMaterial WHERE MaterialID = '" + materialID + "'";
            DataSet ds = new DataSet();
            Database.FillDataSet(ds, "material", strQuery);
            return ds;
        }

        public MaterialValue GetMaterialScrapValue(long materialID)
        {
            MaterialValueHandler handler = new MaterialValueHandler();
            return handler.GetLatest(materialID, (long)MaterialHandler.ScrapValueTypes.ScrapValue);
        }

        public MaterialValue GetMaterialAverageCost(long materialID)
        {
            MaterialValueHandler handler = new MaterialValueHandler();
            return handler.GetLatest(materialID, (long)MaterialHandler.ScrapValueTypes.AverageCost);
        }

        public long UpdateMaterialScrapValue(long MaterialValueID, long MaterialID, double Value)
        {
            // MaterialValueID tells the handler which value record the update is for. ValueTypeID
            // marks it as a scrap value, and modify_ts is stamped with the local DateTime.Now.
            MaterialValue matValue = new MaterialValue();
            matValue.MaterialValueID = MaterialValueID;
            matValue.MaterialID = MaterialID;
            matValue.Value = Value;
            matValue.ValueTypeID = (long)MaterialHandler.ScrapValueTypes.ScrapValue;
            matValue.modify_ts = DateTime.Now;

            MaterialValueHandler handler = new MaterialValueHandler();
            return handler.Update(matValue);
        }

        public long UpdateMaterialAverageCost(long MaterialValueID, long MaterialID, double Value)
        {
            // This is the same as UpdateMaterialScrapValue except for ValueTypeID, which marks the
            // record as an average cost.
            MaterialValue matValue = new MaterialValue();
            matValue.MaterialValueID = MaterialValueID;
            matValue.MaterialID = MaterialID;
            matValue.Value = Value;
            matValue.ValueTypeID = (long)MaterialHandler.ScrapValueTypes.AverageCost;
            matValue.modify_ts = DateTime.Now;

            MaterialValueHandler handler = new MaterialValueHandler();
            return handler.Update(matValue);
        }

        public MaterialLibraryManageObject GetMaterial(long materialID)
        {
            // Only the first row is used. If no material has the ID, Rows[0] throws
            // IndexOutOfRangeException.
            return GetMaterialFromRow(GetMaterialById(materialID).Tables[0].Rows[0]);
        }

        public long GetMaterialIDByCommonName(String matName)
        {
            MaterialHandler handler = new MaterialHandler();
            return handler.GetID(matName);
        }

        public long GetMaterialIDByIndex(long MATINDEX)
        {
            // GetIDByIndex is static on MaterialHandler, so no handler instance is built here.
            return MaterialHandler.GetIDByIndex(MATINDEX);
        }

        public static long InsertMaterial(MaterialLibraryManageObject mat, bool isMetric)
        {
            // Work is done on a converted copy, so the caller's object is never changed. Its
            // MaterialID stays unset, and the new ID comes back only as the return value.
            var matMod = UpdateMetricValues(mat, isMetric);

            MaterialHandler handler = new MaterialHandler();
            // The ID returned by Create is written into the copy, so the following Update and the
            // primary-flag step target the new row.
            matMod.MaterialID = handler.Create(matMod, 0);

            // workaround... 2 step
            handler.Update(matMod);

            // This runs after the row exists, because the second statement inside it selects the
            // row by MaterialID.
            UpdateMaterialPrimaryFlag(matMod, "tblMaterial");

            return matMod.MaterialID;
        }

        public static void UpdateMaterial(MaterialLibraryManageObject mat, bool isMetric = false)
        {
            // With the default isMetric of false, the numeric values are saved as given and only
            // the strings go through Database.formatSQL.
            var matMod = UpdateMetricValues(mat, isMetric);

            MaterialHandler handler = new MaterialHandler();
            handler.Update(matMod);

            UpdateMaterialPrimaryFlag(matMod, "tblMaterial");
        }

        private static void UpdateMaterialPrimaryFlag(MaterialLibraryManageObject mat, string table)
        {
            // A PrimaryFlag of 0 changes nothing here. It does not clear a primary flag the
            // material already has in the table.
            if (mat.PrimaryFlag == 1)
            {
                // The flag is cleared for the whole class first and then set on this material,
                // which leaves one primary per class. In the reverse order, the class-wide clear
                // would also wipe the flag just set.
                Database.executeSQL("UPDATE " + table + " SET PrimaryFlag = 0 WHERE MaterialClassID = '" + mat.MaterialClassID + "'", false);
                Database.executeSQL("UPDATE " + table + " SET PrimaryFlag = 1 WHERE MaterialID = '" + mat.MaterialID + "'", false);
            }
        }
        /// <summary>
        /// Builds a new object with every string passed through Database.formatSQL. When isMetric
        /// is true, Density is converted from g/dm3 to lb/in3, and HPTurn, HPDrill and HPMill from
        /// hp/dm3 to hp/in3. The conversions run in decimal, so a double outside decimal's range
        /// throws OverflowException during the cast.
        /// </summary>
        private static MaterialLibraryManageObject UpdateMetricValues(MaterialLibraryManageObject mat, bool isMetric)
        {
            return new MaterialLibraryManageObject()
            {
                MaterialID = mat.MaterialID,
                CommonName = Database.formatSQL(mat.CommonName),
                UnifiedNumber = Database.formatSQL(mat.UnifiedNumber),
                ASTM = Database.formatSQL(mat.ASTM),
                SAE = Database.formatSQL(mat.SAE),
                Description = Database.formatSQL(mat.Description),
                MaterialClassID = mat.MaterialClassID,
                Density = (isMetric ? decimal.ToDouble(MathFunctions.convertUnit("g/dm3", "lb/in3", (decimal)mat.Density, 15)) : mat.Density),
                HPTurn = (isMetric ? decimal.ToDouble(MathFunctions.convertUnit("hp/dm3", "hp/in3", (decimal)mat.HPTurn, 15)) : mat.HPTurn),
                HPDrill = (isMetric ? decimal.ToDouble(MathFunctions.convertUnit("hp/dm3", "hp/in3", (decimal)mat.HPDrill, 15)) : mat.HPDrill),
                HPMill = (isMetric ? decimal.ToDouble(MathFunctions.convertUnit("hp/dm3", "hp/in3", (decimal)mat.HPMill, 15)) : mat.HPMill),
                MaterialName5 = Database.formatSQL(mat.MaterialName5),
                MaterialName6 = Database.formatSQL(mat.MaterialName6),
                MaterialName7 = Database.formatSQL(mat.MaterialName7),
                MaterialName8 = Database.formatSQL(mat.MaterialName8),
                MaterialName9 = Database.formatSQL(mat.MaterialName9),
                MaterialName10 = Database.formatSQL(mat.MaterialName10),
                Comments = Database.formatSQL(mat.Comments),
                MFactor = mat.MFactor,
                PrimaryFlag = mat.PrimaryFlag
            };
        }
        private static MaterialLibraryManageObject GetMaterialFromRow(DataRow matRow)
        {
            // Field<double?> returns null for DBNull, so a missing Density or HP value becomes 0.
            // The long fields use Field<long>, which throws on DBNull or on a column whose type is
            // not Int64. String fields come back as null.
            var material = new MaterialLibraryManageObject()
            {
                MaterialID = matRow.Field<long>("MaterialID"),
                CommonName = matRow.Field<string>("CommonName"),
                UnifiedNumber = matRow.Field<string>("UnifiedNumber"),
                ASTM = matRow.Field<string>("ASTM"),
                SAE = matRow.Field<string>("SAE"),
                Description = matRow.Field<string>("Description"),
                MaterialClassID = matRow.Field<long>("MaterialClassID"),
                MaterialDutyID = matRow.Field<long>("MaterialDutyID"),
 
                Density = matRow.Field<double?>("Density") == null ? 0 : matRow.Field<double>("Density"),
                HPTurn = matRow.Field<double?>("HPTurn") == null ? 0 : matRow.Field<double>("HPTurn"),
                HPDrill = matRow.Field<double?>("HPDrill") == null ? 0 : matRow.Field<double>("HPDrill"),
                HPMill = matRow.Field<double?>("HPMill") == null ? 0 : matRow.Field<double>("HPMill"),

                MaterialName5 = matRow.Field<string>("MaterialName5"),
                MaterialName6 = matRow.Field<string>("MaterialName6"),
                MaterialName7 = matRow.Field<string>("MaterialName7"),
                MaterialName8 = matRow.Field<string>("MaterialName8"),
                MaterialName9 = matRow.Field<string>("MaterialName9"),
                MaterialName10 = matRow.Field<string>("MaterialName10"),
                Comments = matRow.Field<string>("Comments"),

                MFactor = matRow.Field<long>("MFactor"),
                PrimaryFlag = matRow.Field<long>("PrimaryFlag"),

                ActiveFlag = matRow.Field<long>("ActiveFlag")
            };
            return material;
        }

        private static ActiveMaterialDisplay GetActiveMaterialFromRow(DataRow matRow)
        {
            // This reads only the columns selected by GetActiveMaterialList. It cannot be used on
            // rows from GetMaterialById, which have no ClassName.
            var activeMaterial = new ActiveMaterialDisplay()
            {
                MaterialID = matRow.Field<long>("MaterialID"),
                CommonName = matRow.Field<string>("CommonName"),
                UnifiedNumber = matRow.Field<string>("UnifiedNumber"),
                ASTM = matRow.Field<string>("ASTM"),
                SAE = matRow.Field<string>("SAE"),
                Description = matRow.Field<string>("Description"),
                ClassName = matRow.Field<string>("ClassName"),
                MaterialClassID = matRow.Field<long>("MaterialClassID"),
                PrimaryFlag = matRow.Field<long>("PrimaryFlag"),
            };
            return activeMaterial;
        }

        private static MaterialDuty GetMaterialDutyFromRow(DataRow matRow)
        {
            // The columns must be present in the table returned by
            // MaterialDutyHandler.GetAllMachineDutyIDs.
            var materialDuty = new MaterialDuty()
            {
                MaterialDutyID = matRow.Field<long>("MaterialDutyID"),
                DutyName = matRow.Field<string>("DutyName"),
                modify_ts = matRow.Field<DateTime>("modify_ts")
            };
            return materialDuty;
        }

        /**
         * Creates a new set of speed feed records for a new material.
         * 
         * Note:  The actions performed below are Integer Enumerations.  
         * Please see the code files used by this COM library.
         **/
        public static void PopulateNewMaterialFeedsSpeeds(long ActionNumber, long MaterialID, long MaterialIDToDuplicate, long materialClassID, double SFPercentage, double CLPercentage)
        {
            // The handler is needed only for the common-name lookup in the blank-material case.
            MaterialHandler handler = new MaterialHandler();

            // Action 2 copies from the class's primary material. For example, if class 5 has no
            // row with PrimaryFlag = 1, the query gives "0", and the action becomes 3.
            if (ActionNumber == 2)
            { //Material Class Primary Option

                MaterialIDToDuplicate = long.Parse(Database.getSingleDBValue(String.Format("SELECT MaterialID FROM tblMaterial WHERE PrimaryFlag = 1 And MaterialClassID = {0}", materialClassID), "0"));

                if (MaterialIDToDuplicate == 0)
                {
                    ActionNumber = 3;
                }
            }

            // This block also runs when action 2 has fallen through, because ActionNumber was
            // changed above.
            if (ActionNumber == 3)
            {  //Blank Material Option

                // The source material is looked up by the common name "1212" through the same
                // GetID used by GetMaterialIDByCommonName.
                MaterialIDToDuplicate = handler.GetID("1212");

                // If no source is found, the method returns before the delete below, so the
                // material keeps its current speed-feed records.
                if (MaterialIDToDuplicate == 0)
                {
                    return;
                }
            }

            //If we are placing new speed feeds, we will remove the current one first.
            MaterialSpeedFeedHandler.DeleteByMaterialID(MaterialID);

            //Option:  All get a copy
            if (ActionNumber == 1)
            {
                // Only action 1 copies without changes, using the MaterialIDToDuplicate the caller
                // passed in. The percentages are ignored here.
                MaterialSpeedFeedHandler.DuplicateMaterialSpeedFeeds(MaterialID, MaterialIDToDuplicate);
            }
            else
            //Duplicate the record and add speed and feed varibales
            {
                // Any action other than 1 lands here, including unknown values, which keep the
                // caller's MaterialIDToDuplicate. SFPercentage and CLPercentage are passed through
                // with the source and target IDs.
                MaterialSpeedFeedHandler.DuplicateMaterialSpeedFeedWithIncrease(MaterialID, MaterialIDToDuplicate, SFPercentage, CLPercentage);
            }
        }

        public static void DeleteMaterial(long MaterialID)
        {
            // The speed-feed records are removed before the material row, so none are left keyed
            // to a MaterialID that no longer exists.
            MaterialSpeedFeedHandler.DeleteByMaterialID(MaterialID);
            MaterialHandler.Delete(MaterialID);
        }

        public static DataSet GetArchivedMaterialNames()
        {
            DataSet ds = new DataSet();
            // DISTINCT works on the combination of all four names. A Name1 appears once for each
            // different set of Name2 to Name4, and the rows are ordered by Name1.
            Database.FillDataSet(ds, "archive", "select DISTINCT Name1, Name2, Name3, Name4 from tblMaterialArchive ORDER BY Name1");
            return ds;
        }
    }
}
