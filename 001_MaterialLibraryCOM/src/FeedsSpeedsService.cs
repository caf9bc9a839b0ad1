/*
 * Exposes a COM-callable service that looks up feed and speed ranges for a material, duty,
 * operation and tool, and imports staged spreadsheet rows into the material database. The single
 * lookups, getSingleFSMetric and GetSingleFeedsSpeeds, both run getFSMetric_Single. It fetches
 * candidate ranges from MaterialSpeedFeedHandler, picks one by diameter and writes its four
 * measures back into the caller's string array. The range editing methods convert metric input to
 * inches before handing a SpeedFeed to a new MaterialSpeedFeedHandler. importSFData walks
 * tblMaterialImport in material order and creates materials, tools, ops, speed/feed ranges, axial
 * DOC pairs and tool orders through handlers sharing one connection, committing per material.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SharedStructures;
using System.Runtime.InteropServices;
using MaterialLibraryCOM.Handlers;
using MaterialLibraryCOM.Models;
using System.Data.Common;
using System.Linq;

namespace MaterialLibraryCOM
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients see only the members of IFeedsSpeedsService, and
    /// the fixed Guid is the CLSID the class is registered under.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("CC21E0CE-4058-4A4E-9EEF-FF9DCC46D5CF")]
    public class FeedsSpeedsService : IFeedsSpeedsService
    {
        /// <summary>
        /// When APIUtils.RegisteredFlag is false, overwrites the Measure1, Measure2 and Measure3
        /// columns of every row with fixed strings. The table is changed in place and the same
        /// instance is returned, so the table needs columns of those names.
        /// </summary>
        static DataTable CleanDataIfUnregistered(DataTable dt)
        {
            if (!APIUtils.RegisteredFlag)
            {
                foreach (DataRow row in dt.Rows)
                {
                    row["Measure1"] = "100";
                    row["Measure2"] = "0.01";
                    row["Measure3"] = "4";
                }
            }
            return dt;
        }
        /// <summary>
        /// String-array form of the substitution: indices 0, 1 and 2 get fixed strings when
        /// unregistered, index 3 and beyond are untouched, and the array is changed in place, so
        /// callers may ignore the return value.
        /// </summary>
        static string[] CleanDataIfUnregistered(string[] data)
        {
            if (!APIUtils.RegisteredFlag)
            {
                data[0] = "100";
                data[1] = "0.01";
                data[2] = "4";
            }
            return data;
        }

        /// <summary>
        /// Caller facing method for looking up a single feed and speed range.
        /// </summary>
        /// <param name="materialID"></param>
        /// <param name="dutyID"></param>
        /// <param name="opID"></param>
        /// <param name="toolID"></param> 
        /// <param name="arrMeasure">Input params: indx0  - Diameter (Param1),  indx1  - RPM (Param2), indx4 - Core Distance </param>
        /// <returns>The passed array, holding Measure1..Measure4 of the matching range in indx0..indx3</returns>
        public string[] getSingleFSMetric(long materialID, long dutyID, long opID, long toolID, string[] arrMeasure)
        {
            // Thin COM entry point; unlike GetSingleFeedsSpeeds it does not apply the unregistered
            // substitution to the result.
            return getFSMetric_Single(materialID, dutyID, opID, toolID, arrMeasure);
        }

        /// <summary>
        /// Backend method that looks up the matching range and applies the axial DOC modifier where needed.
        /// </summary>
        /// <param name="materialID"></param>
        /// <param name="dutyID"></param>
        /// <param name="opID"></param>
        /// <param name="toolID"></param> 
        /// <param name="arrMeasure">Input params: indx0  - Diameter (Param1),  indx1  - RPM (Param2), indx4 - Core Distance </param>
        /// <returns>The passed array, holding Measure1..Measure4 of the matching range in indx0..indx3</returns>
        static string[] getFSMetric_Single(long materialID, long dutyID, long opID, long toolID, string[] arrMeasure)
        {
            try
            {
                // arrMeasure needs at least five parseable elements; a short array or bad number
                // throws, and the catch below turns the whole array into "0".
                double inputDiameter = double.Parse(arrMeasure[0]);
                double inputRPM = double.Parse(arrMeasure[1]);
                double inputCoreDistance = double.Parse(arrMeasure[4]);

                // Reset the output values.
                arrMeasure[0] = "0";
                arrMeasure[1] = "0";
                arrMeasure[2] = "0";
                arrMeasure[3] = "0";
                // Index 4 is cleared too, since AssignArrayValues writes only indices 0..3, so a
                // result always carries "0" in the core distance slot.
                arrMeasure[4] = "0";

                // Also capture the material and measure details so that depth measureable ranges can be looked up.
                SpeedFeedMeasures[] rangeMeasures = MaterialSpeedFeedHandler.GetRangeMeasuresInclusive
                    (materialID, toolID, dutyID, opID, (decimal)inputRPM);

                // No range for this combination ends in the catch below, which returns every
                // element as "0".
                if (rangeMeasures.Length == 0)
                {
                    throw new Exception("Ignore.");
                }

                // One-based counter, so index == rangeMeasures.Length marks the last range, which
                // is returned even when the diameter is larger than every Measure1.
                int index = 1;
                // Ranges are tried in the order the handler returns them. Example: Measure1 values
                // 0.25, 0.5 and 1.0 with diameter 0.4 skip the first (0.4 > 0.25) and return the
                // second; diameter 2.0 falls through to the last range.
                foreach (SpeedFeedMeasures sfmRange in rangeMeasures)
                {
                    // Instantiate the result set
                    string[] drMeasure = new string[] { "0", "0", "0", "0" };
                    drMeasure[0] = sfmRange.Measure1.ToString();
                    drMeasure[1] = sfmRange.Measure2.ToString();
                    drMeasure[2] = sfmRange.Measure3.ToString();
                    drMeasure[3] = sfmRange.Measure4.ToString();

                    // Measure1 is turned into a string and parsed back, so the comparison uses the
                    // same value the caller will receive in index 0.
                    double measure1s = double.Parse(sfmRange.Measure1.ToString());
                    // If the range falls within the inputted diameter, return the range as it exists
                    bool shouldReturnRange = inputDiameter <= measure1s || index == rangeMeasures.Length;

                    // Ops 1-4, 26-29, 11 and 18 use the same diameter rule as the check after the
                    // switch; ops 5, 25 and 9 behave differently.
                    switch (opID) {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 26:
                        case 27:
                        case 28:
                        case 29:

                            // Range to be able to be returned.
                            if (shouldReturnRange)
                            {
                                return AssignArrayValues(arrMeasure, drMeasure);
                            }
                            break;
                        case 11:
                            // Range to be able to be returned.
                            if (shouldReturnRange)
                            {
                                return AssignArrayValues(arrMeasure, drMeasure);
                            }
                                break;
                        // Ops 5 and 25 ignore the diameter and return the first range found.
                        case 5:
                        case 25:
                            return AssignArrayValues(arrMeasure, drMeasure);
                        case 18:
                            // Range to be able to be returned.
                            if (shouldReturnRange)
                            {
                                return AssignArrayValues(arrMeasure, drMeasure);
                            }
                            break;
                        // These are based on the axial DOC range, relative to cut depth
                        case 9:
                            // Range to be able to be returned.
                            if (shouldReturnRange)
                            {
                                // Calc axial DOC modifier
                                double cutDepthRatio = AxialDOCHandler.GetCutterModifier(materialID, toolID, dutyID, opID, inputRPM, inputCoreDistance) / 100;
                                // For op 9, Measure3 is scaled by the cutter modifier divided by
                                // 100; the modifier is looked up with the input RPM and core
                                // distance, so the returned depth depends on both.
                                drMeasure[2] = ((double.Parse(drMeasure[2]) * cutDepthRatio)).ToString();

                                return AssignArrayValues(arrMeasure, drMeasure);
                            }

                            break;
                    }

                    // Range to be able to be returned.
                    if (shouldReturnRange)
                    {
                        // Any op not listed in the switch reaches this check and follows the
                        // diameter rule.
                        return AssignArrayValues(arrMeasure, drMeasure);
                    }

                    index++;
                }

                return arrMeasure;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // Failure path: every element, however many the array has, is set to "0".
            for (int i = 0, ubound = arrMeasure.GetUpperBound(0); i <= ubound; i++)
            {
                arrMeasure[i] = "0";
            }
            return arrMeasure;
        }

        

        /// <summary>
        /// Copies drMeasure over the start of arrMeasure and returns the caller's own array, so the
        /// result and the input are the same instance.
        /// </summary>
        static string[] AssignArrayValues(string[] arrMeasure, string[] drMeasure)
        {
            for (int i = 0; i < drMeasure.Length; i++) {
                arrMeasure[i] = drMeasure[i];
            }

            return arrMeasure;
        }

        /// <summary>
        /// Get feeds and speeds for a particular operation and materialdutyID 
        /// </summary>
        /// <param name="materialID"></param>
        /// <param name="materialDutyID"></param>
        /// <param name="operationID"></param> 
        /// <param name="rangeMeasure">The inplay measure used in evaluation</param>
        public SpeedFeedMeasures[] GetFeedsSpeeds(long materialID, long toolNameID, long materialDutyID, long operationID, double rangeMeasure)
        {
            // Returns the raw ranges for the given measure, which is cast to decimal for the
            // handler.
            return MaterialSpeedFeedHandler.GetRangeMeasuresInclusive(materialID, toolNameID, materialDutyID, operationID, (decimal)rangeMeasure);
        }

        /// <summary>
        /// Obsolete with error set, so C# code cannot compile a call to it; a COM client that still
        /// calls it gets an ArgumentException.
        /// </summary>
        [Obsolete("Removed in favor of GetSingleFeedsSpeeds.", true)]
        public MaterialSpeedFeedMetric[] getFSCalcsRange(long opRangeID = 0)
        {
            throw new ArgumentException("DEPRECATED: Cannot lookup Feed and Speed based on opRangeID. ");
        }

        [Obsolete("Removed in favor of GetSingleFeedsSpeeds.", true)]
        public MaterialSpeedFeedOpData[] GetSpeedFeedsByRange(long operationID, long opRangeID, string rangeTitle = "", string rangeTitleMetric = "")
        {
            throw new ArgumentException("DEPRECATED: Cannot lookup Feed and Speed based on opRangeID. ");
        }

        public void GetSingleFeedsSpeeds(long materialID, long materialDutyID, long operationID, string toolMaterial, double param1, double param2, double param3, out double SFM, out double IPR, out double IPM)
        {
            MaterialFeedSpeedService speedFeedService = new MaterialFeedSpeedService();
            // The tool ID comes from the operation and the tool material name, not from the
            // caller.
            long toolID = speedFeedService.GetToolID(operationID, toolMaterial);

            // Lays out the five-slot array getFSMetric_Single expects: param1 as diameter at 0,
            // param2 as RPM at 1, param3 as core distance at 4. ToString and the later
            // double.Parse both use the current culture, so the values round-trip.
            string[] arrMeasure = new string[] { param1.ToString(), param2.ToString(), "0", "0", param3.ToString() };
            string[] data = getFSMetric_Single(materialID, materialDutyID, operationID, toolID, arrMeasure);

            // The array is changed in place, so its return value is not needed.
            CleanDataIfUnregistered(data);

            // Measure2 becomes SFM, Measure3 IPR and Measure4 IPM, while Measure1 in index 0 is
            // dropped. After an unregistered substitution, SFM and IPR carry the fixed strings
            // from indices 1 and 2, and IPM keeps Measure4.
            SFM = double.Parse(data[1]);
            IPR = double.Parse(data[2]);
            IPM = double.Parse(data[3]);
        }

        public MaterialSpeedFeedOpData[] GetSpeedFeedsByRange(long materialID, long dutyID, long opID, long toolID, decimal rangeValue = 0, string rangeTitle = "", string rangeTitleMetric = "")
        {
            MaterialFeedSpeedService speedFeedService = new MaterialFeedSpeedService();
            SpeedFeedMeasures[] rangeMeasures = MaterialSpeedFeedHandler.GetRangeMeasuresInclusive(materialID, toolID, dutyID, opID, rangeValue);
            // One label record per operation is shared by every result row, so all rows carry the
            // same label text and unit IDs.
            MaterialSpeedFeedOpLabel label = speedFeedService.GetMaterialSFOpLabels(opID);

            List<MaterialSpeedFeedOpData> results = new List<MaterialSpeedFeedOpData>(rangeMeasures.Length);

            // Produces one entry per range in handler order; no ranges gives an empty array.
            foreach (SpeedFeedMeasures sfmRange in rangeMeasures)
            {
                MaterialSpeedFeedOpData data = new MaterialSpeedFeedOpData
                {
                    LabelID = label.LabelID,
                    OpID = opID,
                    RangeTitle = rangeTitle,
                    RangeTitleMetric = rangeTitleMetric,

                    Label1 = label.Label1,
                    Label1UnitID = label.Label1UnitID,
                    Measure1 = sfmRange.Measure1,

                    Label2 = label.Label2,
                    Label2UnitID = label.Label2UnitID,
                    Measure2 = sfmRange.Measure2,

                    Label3 = label.Label3,
                    Label3UnitID = label.Label3UnitID,
                    Measure3 = sfmRange.Measure3,

                    Label4 = label.Label4,
                    Label4UnitID = label.Label4UnitID,
                    Measure4 = sfmRange.Measure4,
                };

                results.Add(data);
            }

            return results.ToArray();
        }

        [Obsolete("Use GetSpeedFeedsByRange instead", true)]
        public MaterialSpeedFeedMetric[] getFSCalcsRange(long materialID, long dutyID, long opID, long toolID, double rangeValue = 0)
        {
            return new MaterialSpeedFeedMetric[] { };
        }

        public MaterialSpeedFeedOpData[] GetFeedsSpeeds(long materialID, long toolNameID, long materialDutyID, long operationID)
        {
            // Uses range value 0 and empty titles.
            return GetSpeedFeedsByRange(materialID, materialDutyID, operationID, toolNameID, 0, "", "");
        }
        
        public static void CreateNewOpRange(SpeedFeed oldSpeedFeed, decimal rangeMeasure)
        {
            // In metric mode the caller's millimetre value is converted to inches, so stored range
            // measures are in inches.
            if (APIFactory.GetAPI().MetricMode)
            {
                rangeMeasure = MathFunctions.convertUnit("mm", "in", rangeMeasure, 15);
            }

            MaterialSpeedFeedHandler sfHandler = new MaterialSpeedFeedHandler(ConnectionHandler.GetConnection(), false);

            // The handler is built without the lookup table and copies oldSpeedFeed under the new
            // range measure.
            sfHandler.Duplicate(oldSpeedFeed, rangeMeasure);
        }
        
        public static void EditOpRange(SpeedFeed oldSpeedFeed, decimal rangeMeasure)
        {
            if (APIFactory.GetAPI().MetricMode)
            {
                rangeMeasure = MathFunctions.convertUnit("mm", "in", rangeMeasure, 15);
            }

            MaterialSpeedFeedHandler sfHandler = new MaterialSpeedFeedHandler(ConnectionHandler.GetConnection(), false);

            // Changes the range measure of the existing entry identified by oldSpeedFeed.
            sfHandler.UpdateRangeMeasure(oldSpeedFeed, rangeMeasure);
        }

        public static void DeleteOpRange(SpeedFeed oldSpeedFeed)
        {
            MaterialSpeedFeedHandler sfHandler = new MaterialSpeedFeedHandler(ConnectionHandler.GetConnection(), false);

            // Deletes by the stored RangeMeasure of oldSpeedFeed, so no unit conversion is applied
            // here.
            sfHandler.DeleteRange(oldSpeedFeed.MaterialID, oldSpeedFeed.ToolNameID, oldSpeedFeed.MachineDutyID, oldSpeedFeed.OpID, (decimal)oldSpeedFeed.RangeMeasure);
        }

        /// <summary>
        /// Import the staged material data from tblMaterialImport into the DB.
        /// </summary>
        public static List<Exception> importSFData(IProgress<ProgressHolder> progress, bool startFresh = true, string statusUpdateTemplate = "", Dictionary<string, long> dutyTranslator = null, Dictionary<string, long> toolTranslator = null)
        {
            // Collects every row failure; an empty list means all rows were imported.
            List<Exception> exList = new List<Exception>();

            // Read the import table into memory
            DataSet dsMaterial = new DataSet();
            // Sorting by name1 keeps each material's rows together, which the per-material
            // transaction grouping below relies on.
            SharedStructures.Database.FillDataSet(dsMaterial, "import", "SELECT * FROM tblMaterialImport ORDER BY name1 ASC, OpIndex ASC");
            // With nothing staged, the method returns before touching any table, so even
            // startFresh clears nothing.
            if (dsMaterial.Tables["import"].Rows.Count == 0)
            {
                return exList;
            }

            // Iterate over the import table, inserting data into the DB.
            string[] arrSFData, arrRowData, arrColData, arrEMillRatios;
            float measure1;
            int imported, measureCount;
            long toolNameID, opID, matIndex, materialID, materialDutyID, classID, opTypeID;
            string originalOpName = "";
            // Every handler and the delete command share this one connection, and with it the
            // transaction begun below.
            DbConnection conn = ConnectionHandler.GetConnection();
            bool useLookupTable = true;

            MaterialHandler matHandler = new MaterialHandler(conn, useLookupTable);
            MaterialValueHandler matValueHandler = new MaterialValueHandler(conn, useLookupTable);
            OperationHandler opHandler = new OperationHandler(conn, useLookupTable);
            ToolHandler toolHandler = new ToolHandler(conn, useLookupTable);
            ToolOrderHandler toolOrderHandler = new ToolOrderHandler(conn, useLookupTable);
            MaterialDutyHandler materialDutyHandler = new MaterialDutyHandler(conn, useLookupTable);
            MaterialSpeedFeedHandler sfHandler = new MaterialSpeedFeedHandler(conn, useLookupTable);
            AxialDOCHandler axialDOCHandler = new AxialDOCHandler(conn, useLookupTable);

            // They may not give us the information we need to get unique IDs, so allow for a way to get called back for it.
            if (dutyTranslator != null) 
            {
                // Passes the caller's name-to-ID maps to the duty and tool handlers, which use
                // them when resolving names to IDs.
                materialDutyHandler.AddTranslationKeys(dutyTranslator);
            }
            if (toolTranslator != null)
            {
                toolHandler.AddTranslationKeys(toolTranslator);
            }

            //prepare for SF import
            DbCommand deleteCmd = conn.CreateCommand();
            // Each staged row is deleted after it is processed, so rows that failed remain in
            // tblMaterialImport.
            deleteCmd.CommandText = "DELETE FROM tblMaterialImport WHERE ImportID = @ImportID";
            
            DbParameter idParam = deleteCmd.CreateParameter();
            idParam.ParameterName = "@ImportID";
            deleteCmd.Parameters.Add(idParam);

            // Clearing happens before the first transaction is opened, so it is not part of any
            // per-material rollback.
            if (startFresh)
            {
                sfHandler.ClearAll();
                matHandler.ClearAll();
                axialDOCHandler.ClearAll();
            }

            //the following method needs transactions enabled in order to rollback on fail
            double i = 1;
            // Progress is measured against all staged rows, including rows that are skipped.
            double tableCount = dsMaterial.Tables["import"].Rows.Count;
            string previousMaterialName = "";
            string failedMaterialName = null;

            // The first material change commits this initial transaction, which is still empty
            // then.
            DbTransaction dataTransaction = conn.BeginTransaction();
            

            foreach (DataRow row in dsMaterial.Tables["import"].Rows)
            {
                try
                {
                    //get the core instructions and data from the import row
                    string toolName = row.Field<string>("ToolName");
                    opID = row.Field<long>("OpIndex");
                    matIndex = row.Field<long>("MatIndex");
                    string className = row.Field<string>("ClassName");
                    string rowData = row.Field<string>("RowData");
                    string colData = row.Field<string>("ColData");
                    string sfData = row.Field<string>("SFData");
                    string name1 = row.Field<string>("Name1");
                    string name2 = row.Field<string>("Name2");
                    string name3 = row.Field<string>("Name3");
                    string name4 = row.Field<string>("Name4");
                    double density = row.Field<double>("Density");
                    double hpTurn = row.Field<double>("HPTurn");
                    double hpDrill = row.Field<double>("HPDrill");
                    double hpMill = row.Field<double>("HPMill");
                    long misc = row.Field<long>("Misc");
                    string eMillRatios = row.Field<string>("EMillRatios");
                    long preference = row.Field<long?>("Preference").GetValueOrDefault();
                    double scrapValue = row.Field<double?>("Scrapvalue").GetValueOrDefault();
                    DateTime scrapValueDate = row.Field<DateTime?>("ScrapValueDate").GetValueOrDefault();
                    double averageCost = row.Field<double?>("AverageCost").GetValueOrDefault();
                    DateTime averageCostDate = row.Field<DateTime?>("AverageCostDate").GetValueOrDefault();

                    // A change of material commits everything imported so far and opens a new
                    // transaction, so materials already done stay in the database if a later row
                    // fails. A material with a failed row is rolled back whole and stays staged.
                    if (name1 != previousMaterialName)
                    {
                        // A material that had a failing row is undone as a whole;
                        // failedMaterialName keeps the last failed name, and because rows are
                        // grouped by name, it can only match the material just finished.
                        if (previousMaterialName == failedMaterialName)
                        {
                            dataTransaction.Rollback();
                            // New handlers, so no cache keeps an ID that the rollback removed.
                            matHandler = new MaterialHandler(conn, useLookupTable);
                            opHandler = new OperationHandler(conn, useLookupTable);
                            toolHandler = new ToolHandler(conn, useLookupTable);
                            materialDutyHandler = new MaterialDutyHandler(conn, useLookupTable);
                            if (dutyTranslator != null) materialDutyHandler.AddTranslationKeys(dutyTranslator);
                            if (toolTranslator != null) toolHandler.AddTranslationKeys(toolTranslator);
                        }
                        else
                        {
                            // Commit the old transaction around every material change so the data is  usable.
                            dataTransaction.Commit();
                        }
                        // Changed only after committing or rolling back, so the decision above
                        // concerns the material that just ended.
                        previousMaterialName = name1;

                        // Restart the transaction around every material change so the data is  usable.
                        dataTransaction.Dispose();
                        // Each material's rows run in their own transaction.
                        dataTransaction = conn.BeginTransaction();
                    }

                    // Get/Create the op
                    opTypeID = opHandler.GetOrCreateByOriginalOpID(opID);
                    originalOpName = opHandler.GetName(opID);
                    // The number of measures for this op type decides how many SF values each row
                    // and column uses below.
                    measureCount = (int)opHandler.GetNumberColumns(opTypeID);

                    // Only import ops that are really used downstream (but not tool name...)
                    if (toolName != "ToolName" && opTypeID != 49)
                    {
                        // Indicate that we're making progress here and how far we've come so far in percentage
                        if (progress != null)
                        {
                            // The template's @materialName and @opName placeholders are replaced
                            // per row; an empty template reports empty status text.
                            string progressStatus = statusUpdateTemplate
                                .Replace("@materialName", name1)
                                .Replace("@opName", originalOpName);
                            // Example: the 3rd of 12 rows reports (3 * 100) / 12 = 25 percent.
                            progress.Report(new ProgressHolder { status = progressStatus, progress = (int)((i * 100) / tableCount) });
                        }


                        //get the remainder of IDs for creating Material SF entries
                        materialDutyID = materialDutyHandler.GetOrCreate(className);
                        // Misc holds a code that translateClass maps to a class ID.
                        classID = translateClass(misc);
                        materialID = matHandler.GetOrCreate(
                            name1,
                            name2,
                            name3,
                            name4,
                            density,
                            hpTurn,
                            hpDrill,
                            hpMill,
                            classID,
                            materialDutyID,
                            matIndex);

                        // A scrap value is also written when only an average cost is present, with
                        // scrapValue then defaulting to 0.
                        if (scrapValue > 0 || averageCost > 0)
                        {
                            CreateMaterialValue(materialID, matValueHandler, (long)MaterialHandler.ScrapValueTypes.ScrapValue, scrapValue, scrapValueDate);
                        }
                        if (averageCost > 0)
                        {
                            CreateMaterialValue(materialID, matValueHandler, (long)MaterialHandler.ScrapValueTypes.AverageCost, averageCost, averageCostDate);
                        }

                        //get the tooling ID for creating Material SF entries
                        toolNameID = toolHandler.GetOrCreate(toolName);
                        
                        // This SpeedFeed is reused for every range of the row; only RangeMeasure,
                        // RangeTitle and the four measures change before each Create.
                        SpeedFeed speedFeed = new SpeedFeed
                        {
                            MaterialID = materialID,
                            ToolNameID = toolNameID,
                            MachineDutyID = materialDutyID,
                            OpID = opTypeID
                        };

                        float[] bulkMeasures = new float[4];
                        // Op types 9 and 10 take their column count from the data, not from one
                        // column.
                        long[] overrideWithRow = new long[] { 9L, 10L };

                        imported = 0;
                        // Every packed field starts with a '|' and separates values with '|'; see
                        // SplitSFToArray.
                        arrSFData = SplitSFToArray(sfData);
                        arrRowData = SplitSFToArray(rowData);
                        arrColData = SplitSFToArray(colData);
                        arrEMillRatios = SplitSFToArray(eMillRatios);

                        if(arrEMillRatios.Length > 0)
                        {
                            // Ratios are read as invariant-culture pairs (idx, idx+1); with an odd
                            // count the last value has no partner and is skipped.
                            for (int idx = 0; idx < arrEMillRatios.Length - 1; idx = idx + 2)
                            {
                                axialDOCHandler.Create(materialID, toolNameID, materialDutyID, opTypeID, double.Parse(arrEMillRatios[idx], System.Globalization.CultureInfo.InvariantCulture), double.Parse(arrEMillRatios[idx+1], System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }

                        // Other op types keep one column, so colMeasure stays 0 and every range is
                        // stored with RangeMeasure 0.
                        int colCount = 1;

                        if (overrideWithRow.Contains(opTypeID))
                        {
                            // Columns = SF values per row divided by the measures each cell takes
                            // after measure 1. Example: 24 SF values, 3 rows, measureCount 5 gives
                            // 24 / 3 / 4 = 2. A measureCount of 1 divides by zero, which the
                            // general catch records for this material.
                            colCount = arrSFData.Length / (arrRowData.Length == 0 ? 1 : arrRowData.Length) / (measureCount - 1);

                            // Extra column headings beyond the computed count are dropped; fewer
                            // headings lower colCount to their number.
                            if (arrColData.Length > colCount)
                            {
                                string[] arrColDataCopy = new string[colCount];
                                Array.Copy(arrColData, 0, arrColDataCopy, 0, colCount);
                                arrColData = arrColDataCopy;
                            }
                            colCount = arrColData.Length;
                        }

                        foreach (var rowMeasure in arrRowData)
                        {
                            for (int i_col = 0; i_col < colCount; i_col++)
                            {
                                float colMeasure = 0;
                                // Column values are read only when there are several columns; a
                                // single column keeps colMeasure at 0.
                                if (colCount > 1 && i_col < arrColData.Length)
                                {
                                    colMeasure = float.Parse(arrColData[i_col], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                    // A zero column heading still owns measureCount - 1 values in
                                    // the SF data, so the cursor skips them to keep later cells
                                    // aligned.
                                    if (colMeasure == 0)
                                    { 
                                        // Skip the data of a column without value
                                        imported += measureCount - 1;
                                        continue; 
                                    }
                                }

                                // Every row value is parsed with the invariant culture, whatever
                                // the machine settings.
                                measure1 = float.Parse(rowMeasure, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);


                                // Feed & Speed (measure2, measure3, 4, 5)
                                bulkMeasures = new float[4];
                                int bulkXfer = 0;

                                // With a nonzero row value, or with several rows, slot 0 takes the
                                // row value and SF data fills from slot 1. A single row of value 0
                                // means SF data fills all slots from slot 0, so it uses one more
                                // SF value per cell.
                                if (measure1 != 0 || (measure1 == 0 && arrRowData.Length > 1))
                                {
                                    bulkMeasures[0] = measure1;
                                    bulkXfer = 1;
                                }

                                // bulkMeasures has four slots, so a measureCount above 4 throws
                                // IndexOutOfRangeException, as does running past the end of
                                // arrSFData; either marks the material failed.
                                for (int colIndex = bulkXfer; colIndex < measureCount; colIndex++)
                                {
                                    bulkMeasures[colIndex] = float.Parse(arrSFData[imported], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                    imported += 1;
                                }

                                // Do not insert N/A measures, this will break queries downstream. 
                                if (bulkMeasures[0] != 0 || bulkMeasures[1] != 0 || bulkMeasures[2] != 0 || bulkMeasures[3] != 0) {
                                    // The column heading is both the stored range measure and its
                                    // title.
                                    speedFeed.RangeMeasure = colMeasure;
                                    speedFeed.RangeTitle = colMeasure.ToString();
                                    SetSpeedFeedMeasures(speedFeed, bulkMeasures);
                                    sfHandler.Create(speedFeed);
                                }
                            }
                        }

                        // Insert related tool order entries as well
                        if (preference > 0)
                        {
                            // Tool order entries are created only for a positive preference; a
                            // missing Preference reads as 0 and is skipped.
                            ToolOrder toolOrder = new ToolOrder
                            {
                                MaterialID = materialID,
                                OpID = opTypeID,
                                MachineDutyID = materialDutyID,
                                ToolNameID = toolNameID,
                                Preference = preference
                            };
                            toolOrderHandler.Create(toolOrder);
                        }
                    }

                    //remove the original data corresponding to the current loaded entry
                    idParam.Value = row.Field<long>("ImportID");
                    // Rows skipped by the tool name or op type test are still deleted, as is each
                    // row that was imported.
                    deleteCmd.ExecuteNonQuery();
                }
                catch (IndexOutOfRangeException ex)
                {
                    Console.WriteLine(ex);
                    exList.Add(ex);
                    // Both catch clauses do the same: record the exception and mark this row's
                    // material for rollback, then go on with the next row.
                    failedMaterialName = row.Field<string>("Name1");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    exList.Add(ex);
                    failedMaterialName = row.Field<string>("Name1");
                }

                // Counted for every row, failed or not, so progress keeps moving.
                i++;
            }
            // Commits the last material's rows, or rolls them back after a failed row.
            if (previousMaterialName == failedMaterialName) dataTransaction.Rollback(); else dataTransaction.Commit();
            // The delete command and transaction are disposed here, while the shared connection is
            // left open.
            dataTransaction.Dispose();
            deleteCmd.Dispose();

            return exList;
        }

        /// <summary>
        /// Writes one MaterialValue record whose value type is set by ValueTypeID, carrying the
        /// given date as modify_ts.
        /// </summary>
        static void CreateMaterialValue(long materialID, MaterialValueHandler matValueHandler, long ValueTypeID, double Value, DateTime modify_ts)
        {
            matValueHandler.Create(
                new MaterialValue
                {
                    MaterialID = materialID,
                    ValueTypeID = ValueTypeID,
                    Value = Value,
                    modify_ts = modify_ts
                }
            );
        }

        /// <summary>
        /// Measures must have at least four elements; slot i goes to Measure(i+1).
        /// </summary>
        static void SetSpeedFeedMeasures(SpeedFeed materialSpeedFeed, float[] Measures)
        {
            materialSpeedFeed.Measure1 = Measures[0];
            materialSpeedFeed.Measure2 = Measures[1];
            materialSpeedFeed.Measure3 = Measures[2];
            materialSpeedFeed.Measure4 = Measures[3];
        }

        /// <summary>
        /// Tries two measures per cell, then three, else one. Example with one row: 6 SF values
        /// give 2; 9 values give 3 (9 % 2 != 0, 9 % 3 == 0); 7 values give 1.
        /// </summary>
        static int FindMeasuresCountForSFArray(string[] arrRow, string[] arrSF)
        {
            int colCount = SFDataCanBeDividedEvenly(arrRow, arrSF, 2) ? 2 : 3;
            if (colCount > 2)
            {
                colCount = (SFDataCanBeDividedEvenly(arrRow, arrSF, colCount) ? colCount : 1);
            }
            return colCount;
        }

        /// <summary>
        /// Divides SF values by row count with integer division, treating zero rows as one, then
        /// tests the remainder against colCount.
        /// </summary>
        static bool SFDataCanBeDividedEvenly(string[] arrRow, string[] arrSF, int colCount)
        {
            return (arrSF.Length / (arrRow.Length == 0 ? 1 : arrRow.Length)) % colCount == 0;
        }

        /// <summary>
        /// Drops the leading character and splits the rest on '|'. Example: "|1.5|0.2|3" gives
        /// "1.5", "0.2", "3". Null or empty input gives an empty array, so the loops that use it do
        /// nothing.
        /// </summary>
        static string[] SplitSFToArray(string colData)
        {
            if (colData != null && colData.Length > 0) 
            {
                //remove the first character (the | character) beforehand
                return colData.Substring(1, (colData).Length - 1).Split('|');
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Maps the import's misc code to a class ID; codes 1 and 5 both map to 3, and 6 and every
        /// unlisted code map to 13.
        /// </summary>
        static int translateClass(long classID)
        {
            switch (classID)
            {
                case 0:
                    return 1;
                case 1:
                    return 3;
                case 2:
                    return 8;
                case 3:
                    return 10;
                case 4:
                    return 7;
                case 5:
                    return 3;
                case 6:
                    return 13;
                default:
                    return 13;
            }
        }
    }
}
