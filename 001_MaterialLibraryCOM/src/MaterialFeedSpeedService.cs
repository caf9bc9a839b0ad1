/*
 * Exposes speed-and-feed lookup and editing to COM callers as a thin layer over the database and
 * the handler classes. Read methods either run SQL through SharedStructures.Database and map the
 * returned rows into model objects, or forward straight to ToolHandler, OperationHandler,
 * MaterialSpeedFeedHandler, AxialDOCHandler or MaterialDutyHandler. Instance state is limited to
 * two handlers, both built from ConnectionHandler.GetConnection() when the service is constructed.
 * The static add and delete methods build fresh handlers on each call, and the remaining statics
 * call static handler members. The add and delete operations can report progress through an
 * optional IProgress callback before or between their database steps.
 */
using System.Data;

namespace MaterialLibraryCOM
{
    // MaterialFeedSpeedService is advanced service methods/functions

    /// <summary>
    /// Provides a service to look up material feed and speed settings. 
    /// </summary>
    [System.Runtime.InteropServices.Guid("FD566BB1-B6D0-4B3D-B8A8-27937DB7A63D")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MaterialFeedSpeedService : IMaterialFeedSpeedService
    {
        /// <summary>
        /// Denominator for the progress reported while a duty class is deleted: step 1 reports 1 *
        /// 100 / 4 = 25, and step 4 reports 100.
        /// </summary>
        private const int STEP_COUNT = 4;

        /// <summary>
        /// Built when the service is constructed, with false as its second argument; EditSFRow
        /// sends all of its create, update and delete calls through this instance.
        /// </summary>
        private Handlers.MaterialSpeedFeedHandler sfHandler = new Handlers.MaterialSpeedFeedHandler(Handlers.ConnectionHandler.GetConnection(), false);
        /// <summary>
        /// Built with true as its second argument and used by GetOpIDFromOldOpID and
        /// GetNumberColumns; GetOpIDByName instead calls a static OperationHandler member and does
        /// not touch this instance.
        /// </summary>
        private Handlers.OperationHandler opHandler = new Handlers.OperationHandler(Handlers.ConnectionHandler.GetConnection(), true);

        /// <summary>
        /// Obsolete with the error flag set, so compiled callers cannot reference it; a late-bound
        /// caller that still reaches it gets an ArgumentException and no lookup happens.
        /// </summary>
        [System.Obsolete("Removed.", true)]
        public long GetMaterialDefinitionID(long materialID, long toolNameID, long materialDutyID, long operationID)
        {
            throw new System.ArgumentException("DEPRECATED: Definition IDs are not used. ");
        }

        /// <summary>
        /// Same treatment as GetMaterialDefinitionID: a compile-time error for callers, and an
        /// exception if it is reached at run time.
        /// </summary>
        [System.Obsolete("Removed.", true)]
        public Models.MaterialSpeedFeedOpRange[] GetRanges(long DefinitionID)
        {
            throw new System.ArgumentException("DEPRECATED: Cannot lookup Feed and Speed based on DefinitionID. ");
        }

        /// <summary>
        /// Assembles a MaterialData from three separate lookups: the material ID by common name,
        /// the duty ID by duty name, and the tool ID by operation and tool-material name. The input
        /// strings are copied into the result unchanged. An unknown duty name yields DutyID 0,
        /// because GetMachineDutyIndex parses its "0" default.
        /// </summary>
        public Models.MaterialData GetMaterialData(string materialName, long opID, string dutyName, string toolMaterialName)
        {
            var matService = new MaterialService();
            Models.MaterialData data = new Models.MaterialData()
            {
                MaterialName = materialName,
                MaterialID = matService.GetMaterialIDByCommonName(materialName),
                OpID = opID,
                DutyName = dutyName,
                DutyID = GetMachineDutyIndex(dutyName),
                ToolMaterialName = toolMaterialName,
                ToolMaterialID = Handlers.ToolHandler.GetToolID(opID, toolMaterialName)
            };

            return data;
        }

        public long GetToolID(long OperationID, string ToolName)
        {
            return Handlers.ToolHandler.GetToolID(OperationID, ToolName);
        }

        public Models.MaterialSpeedFeedOpTool[] GetToolsForOperation(long OperationID)
        {
            return Handlers.ToolHandler.GetToolsForOperation(OperationID);
        }        

        public long GetOpIDFromOldOpID(long oldOpID)
        {
            return opHandler.GetIDByOrigID(oldOpID);
        }

        /// <summary>
        /// Retrieve the operation id by the name of the operation.
        /// </summary>
        /// <param name="opName">The name of the operation (as stored in the tblMaterialSFOp table.)</param>
        /// <returns></returns>
        public long GetOpIDByName(string opName)
        {
            return Handlers.OperationHandler.GetIDByName(opName);
        }

        public long GetNumberColumns(long OpID)
        {
            return opHandler.GetNumberColumns(OpID);
        }

        /// <summary>
        /// Loads the label row for one operation and uses only its first row. If the operation has
        /// no label row, Rows[0] throws instead of returning null.
        /// </summary>
        public Models.MaterialSpeedFeedOpLabel GetMaterialSFOpLabels(long OpID)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(ds, "temp", string.Format("SELECT * FROM tblMaterialSFOpLabel WHERE OpID = {0}", OpID));

            return GetMaterialSpeedFeedOpLabelFromRow(ds.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Each dataset-returning method here fills a single table named "temp", so callers can
        /// read it as Tables[0] or Tables["temp"].
        /// </summary>
        public static System.Data.DataSet GetAllMaterialSFOpLabels()
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT * FROM tblMaterialSFOpLabel");

            return ds;
        }

        public static System.Data.DataSet GetAllMaterialClasses()
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT MaterialClassID, ClassName FROM tblMaterialClass");

            return ds;
        }

        public static System.Data.DataSet GetMaterialNamesForClass(string materialClass)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            // A null class becomes an empty string, and single quotes are doubled so the value
            // stays inside the SQL literal. Only materials with ActiveFlag = 1 are returned,
            // sorted by CommonName.
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT MaterialID, CommonName FROM tblMaterial WHERE MaterialClassID = '" + (materialClass ?? "").Replace("'", "''") + "' AND ActiveFlag = 1 ORDER BY CommonName");

            return ds;
        }

        public static System.Data.DataSet GetPrimaryMaterialNamesForClass(string materialClass)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            // Same filter as GetMaterialNamesForClass with PrimaryFlag = 1 added, but with no
            // ORDER BY, so rows come back in whatever order the database returns.
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT MaterialID, CommonName FROM tblMaterial WHERE MaterialClassID = '" + (materialClass ?? "").Replace("'", "''") + "' AND ActiveFlag = 1 AND PrimaryFlag = 1");

            return ds;
        }

        public static System.Data.DataSet GetDefaultMaterialNames()
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            // Matches one literal CommonName, so the dataset has a row only if a material with
            // exactly that name exists.
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT MaterialID, CommonName FROM tblMaterial WHERE CommonName = '1212'");

            return ds;
        }

        /// <summary>
        /// Field&lt;long&gt; and Field&lt;DateTime&gt; throw if a column holds DBNull, so every ID,
        /// unit, flag and timestamp column in the row must be populated; only the label text
        /// columns may be null.
        /// </summary>
        private static Models.MaterialSpeedFeedOpLabel GetMaterialSpeedFeedOpLabelFromRow(System.Data.DataRow dr)
        {
            Models.MaterialSpeedFeedOpLabel spLabel = new Models.MaterialSpeedFeedOpLabel()
            {
                LabelID = dr.Field<long>("LabelID"),
                OpID = dr.Field<long>("OpID"),
                Label1 = dr.Field<string>("Label1"),
                Label1UnitID = dr.Field<long>("Label1UnitID"),
                Label2 = dr.Field<string>("Label2"),
                Label2UnitID = dr.Field<long>("Label2UnitID"),
                Label3 = dr.Field<string>("Label3"),
                Label3UnitID = dr.Field<long>("Label3UnitID"),
                Label4 = dr.Field<string>("Label4"),
                Label4UnitID = dr.Field<long>("Label4UnitID"),
                Label5 = dr.Field<string>("Label5"),
                AllowNewRows = dr.Field<long>("AllowNewRows"),
                AllowNewRanges = dr.Field<long>("AllowNewRanges"),
                modify_ts = dr.Field<System.DateTime>("modify_ts")
            };

            return spLabel;
        }

        /// <summary>
        /// Builds a column header with an optional unit suffix. Units 1, 10 and 11 never get a
        /// suffix, metric mode maps units 2 to 9 to fixed suffixes, and imperial mode looks the
        /// suffix up in tblUnit.
        /// </summary>
        public static string GetLabelWithUnits(long unitID, string labelName, bool isMetric)
        {
            switch (unitID)
            {
                case 1:
                case 10:
                case 11:
                    return labelName;
            }

            // Example: unitID 3 with isMetric true and label "Feed" gives "Feed (mmPR)". Units 3
            // and 6 produce the same suffix. An unmapped unit such as 12 falls to the default and
            // returns "Feed" unchanged.
            if (isMetric)
            {
                switch (unitID)
                {
                    case 2:
                        return labelName + " (SMM)";
                    case 3:
                        return labelName + " (mmPR)";
                    case 4:
                        return labelName + " (mmPT)";
                    case 5:
                        return labelName + " (mmPM²)";
                    case 6:
                        return labelName + " (mmPR)";
                    case 7:
                        return labelName + " (mmPM)";
                    case 8:
                        return labelName + " (mmPH)";
                    case 9:
                        return labelName + " (mm)";
                    default:
                        return labelName;
                }
            }
            else
            {
                // A missing unit row returns the "" default, and the whitespace check then returns
                // the bare label, so an unknown ID never produces "Feed ()".
                string unitName = SharedStructures.Database.getSingleDBValue(string.Format("SELECT UnitName FROM tblUnit WHERE UnitID = {0}", unitID), "");

                if (!string.IsNullOrWhiteSpace(unitName))
                {
                    return labelName + " (" + unitName + ")";
                }
                else
                {
                    return labelName;
                }
            }

        }

        public static System.Data.DataSet GetMaterialSFOps(string dataTableName)
        {
            // Only operations with MainActiveFlag = 1 are returned, sorted by OpName, and the rows
            // are stored under the table name the caller passes in.
            string sql = "SELECT * FROM tblMaterialSFOp WHERE MainActiveFlag = 1 ORDER BY OpName ASC";
            System.Data.DataSet ds = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(ds, dataTableName, sql);

            return ds;
        }
        public int GetOperationsCount()
        {
            // The "0" default makes an empty result parse as zero; int.Parse throws if the
            // returned text is not an integer.
            return int.Parse(SharedStructures.Database.getSingleDBValue("SELECT COUNT(OpID) FROM tblMaterialSFOp WHERE MainActiveFlag = 1", "0"));
        }

        public Models.MaterialSpeedFeedOp[] GetMaterialSFOps()
        {
            // Maps the same active, name-sorted operations into models, and the list keeps the SQL
            // order.
            System.Data.DataSet ds = GetMaterialSFOps("temp");

            System.Collections.Generic.List<Models.MaterialSpeedFeedOp> ops = new System.Collections.Generic.List<Models.MaterialSpeedFeedOp>(ds.Tables[0].Rows.Count);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                Models.MaterialSpeedFeedOp model = GetMaterialSpeedFeedOpFromRow(dr);
                ops.Add(model);
            }

            return ops.ToArray();
        }

        public int GetMachineDutyCount()
        {
            return int.Parse(SharedStructures.Database.getSingleDBValue("SELECT COUNT(MaterialDutyID) FROM tblMaterialDuty", "0"));
        }

        /// <summary>
        /// The "class" methods are aliases that forward to the machine-duty versions, so they query
        /// tblMaterialDuty and not tblMaterialClass.
        /// </summary>
        public int GetClassCount()
        {
            return GetMachineDutyCount();
        }

        public string GetMachineDutyName(long materialDutyID)
        {
            // Unlike GetToolName, a duty ID with no match returns the text "0" rather than an
            // empty string.
            return SharedStructures.Database.getSingleDBValue(string.Format("SELECT DutyName FROM tblMaterialDuty WHERE MaterialDutyID = {0}", materialDutyID), "0");
        }

        public string GetClassName(long classID)
        {
            return GetMachineDutyName(classID);
        }

        public long GetMachineDutyIndex(string dutyName)
        {
            // A null name becomes "" and single quotes are doubled. A name with no match parses
            // the "0" default, so the result is 0 rather than an exception.
            return long.Parse(SharedStructures.Database.getSingleDBValue("SELECT MaterialDutyID FROM tblMaterialDuty WHERE DutyName = '" + (dutyName ?? "").Replace("'", "''") + "'", "0"));
        }

        public long GetClassIndex(string dutyName)
        {
            return GetMachineDutyIndex(dutyName);
        }

        public int GetToolCount(long OperationID)
        {
            // Counts the rows of the full tool dataset for the operation instead of running a
            // COUNT query, so the whole list is loaded only to be counted.
            return Handlers.ToolHandler.GetToolListForOperationID(OperationID).Tables[0].Rows.Count;
        }

        public static System.Data.DataSet GetToolListForOperationID(long OperationID)
        {
            return Handlers.ToolHandler.GetToolListForOperationID(OperationID);
        }

        public static System.Data.DataSet GetToolListForOperationID(long OperationID, long MaterialID, long MachineDutyID)
        {
            return Handlers.ToolHandler.GetToolListForOperationID(OperationID, MaterialID, MachineDutyID);
        }

        public string GetToolName(long toolNameID)
        {
            return SharedStructures.Database.getSingleDBValue(string.Format("SELECT ToolName FROM tblMaterialToolName WHERE ToolNameID = {0}", toolNameID), "");
        }

        public static string[] GetAllToolNamesValues()
        {
            return Handlers.ToolHandler.GetAllToolNames();
        }

        /// <summary>
        /// Converts the operation's tool dataset into models. The dataset must carry OpID,
        /// ToolNameID and ToolName columns, and the two ID columns must be non-null longs.
        /// </summary>
        public static Models.MaterialSpeedFeedOpTool[] GetAllToolValues(long OpID)
        {
            System.Data.DataSet ds = Handlers.ToolHandler.GetToolListForOperationID(OpID);

            System.Collections.Generic.List<Models.MaterialSpeedFeedOpTool> tools = new System.Collections.Generic.List<Models.MaterialSpeedFeedOpTool>(ds.Tables[0].Rows.Count);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                Models.MaterialSpeedFeedOpTool model = new Models.MaterialSpeedFeedOpTool()
                {
                    OpID = dr.Field<long>("OpID"),
                    ToolNameID = dr.Field<long>("ToolNameID"),
                    ToolName = dr.Field<string>("ToolName")
                };

                tools.Add(model);
            }

            return tools.ToArray();
        }

        public static Models.ToolOrderNamed[] GetToolListOrder(long OperationID, long MaterialID, long MachineDutyID)
        {
            // Each row becomes a ToolOrderNamed in the order the handler's dataset returns.
            // Preference is copied as stored and is not used for sorting here.
            System.Data.DataSet ds = Handlers.ToolHandler.GetToolListOrderForOperationID(OperationID, MaterialID, MachineDutyID);

            System.Collections.Generic.List<Models.ToolOrderNamed> toolOrders = new System.Collections.Generic.List<Models.ToolOrderNamed>(ds.Tables[0].Rows.Count);
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                Models.ToolOrderNamed model = new Models.ToolOrderNamed()
                {
                    ToolOrderID = dr.Field<long>("ToolOrderID"),
                    MaterialID = dr.Field<long>("MaterialID"),
                    OpID = dr.Field<long>("OpID"),
                    MachineDutyID = dr.Field<long>("MachineDutyID"),
                    ToolNameID = dr.Field<long>("ToolNameID"),
                    Preference = dr.Field<long>("Preference"),
                    ToolName = dr.Field<string>("ToolName")
                };

                toolOrders.Add(model);
            }

            return toolOrders.ToArray();
        }

        public static System.Data.DataSet GetAllToolNames()
        {
            // toolName, toolNameID

            System.Data.DataSet ds = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(ds, "temp", "SELECT ToolName, ToolNameID FROM tblMaterialToolName");

            return ds;
        }

        private static Models.MaterialSpeedFeedOp GetMaterialSpeedFeedOpFromRow(System.Data.DataRow dr)
        {
            Models.MaterialSpeedFeedOp op = new Models.MaterialSpeedFeedOp()
            {
                OpID = dr.Field<long>("OpID"),
                OpName = dr.Field<string>("OpName"),
                OpOrigID = dr.Field<long>("OpOrigID"),
                OpNote = dr.Field<string>("OpNote"),
                RangeCols = dr.Field<long>("RangeCols"),
                MainActiveFlag = dr.Field<long>("MainActiveFlag"),
                SDKActiveFlag = dr.Field<long>("SDKActiveFlag"),
                modify_ts = dr.Field<System.DateTime>("modify_ts")
            };

            return op;
        }

        /// <summary>
        /// RangeTitle is always empty because no title column is read. RangeMeasure is read as
        /// float, so Field&lt;float&gt; throws if the column arrives as another numeric type.
        /// </summary>
        private static Models.MaterialSpeedFeedOpRangeManageObject GetBaseMaterialSpeedFeedOpRangeFromRow(System.Data.DataRow dr)
        {
            Models.MaterialSpeedFeedOpRangeManageObject range = new Models.MaterialSpeedFeedOpRangeManageObject()
            {
                OpRangeID = dr.Field<long>("OpRangeID"),
                DefinitionID = dr.Field<long>("DefinitionID"),
                RangeTitle = "",
                RangeMeasure = dr.Field<float>("RangeMeasure"),
                RangeUnitID = dr.Field<long>("RangeUnitID"),
                modify_ts = dr.Field<System.DateTime>("modify_ts")
            };

            return range;
        }

        public Models.SpeedFeedRange[] GetRanges(long MaterialID, long ToolNameID, long MachineDutyID, long OpID)
        {
            // Forwards with the handler's final argument fixed to true; COM callers cannot choose
            // that flag.
            return Handlers.MaterialSpeedFeedHandler.GetRanges(MaterialID, ToolNameID, MachineDutyID, OpID, true);
        }

        public static System.Data.DataSet GetAxialDOC(long MaterialID, long ToolNameID, long MachineDutyID, long OpID)
        {
            return Handlers.AxialDOCHandler.GetAxialDOC(MaterialID, ToolNameID, MachineDutyID, OpID);
        }

        public static System.Data.DataSet GetAxialDOC(long AxialMeasureID)
        {
            return Handlers.AxialDOCHandler.GetAxialDOC(AxialMeasureID);
        }

        /// <summary>
        /// An existing row whose first measure is zero is deleted; a new row with zero is never
        /// created.
        /// </summary>
        public void EditSFRow(Models.SpeedFeed measure)
        {
            // A nonzero SpeedFeedID marks a stored row. For ID 42, Measure1 = 0 deletes the row
            // and Measure1 = 3.5 updates it. For ID 0, Measure1 = 0 does nothing and any other
            // value creates a row. Only Measure1 is tested; the other measures never affect which
            // branch runs.
            if (measure.SpeedFeedID != 0)
            {
                if (measure.Measure1 == 0.0)
                {
                    sfHandler.Delete(measure.SpeedFeedID);
                    return;
                }

                sfHandler.Update(measure);
                return;
            }
                        
            if (measure.Measure1 == 0.0)
            {
                return;
            }
            sfHandler.Create(measure);
        }

        public static void AddTool(long oldToolNameID, string ToolName, long MaterialID, long MachineDutyID, long OpID, System.IProgress<Models.ProgressHolder> progress = null, string statusUpdateTemplate = "")
        {
            // formatSQL runs before GetOrCreate, so the name is both matched and stored in its
            // formatted form.
            ToolName = SharedStructures.Database.formatSQL(ToolName);

            Handlers.ToolHandler handler = new Handlers.ToolHandler(Handlers.ConnectionHandler.GetConnection(), false);
            // The new tool-name ID has to exist before the copy step, because
            // DuplicateToolSpeedsFeeds receives it as its last argument.
            long newToolNameID = handler.GetOrCreate(ToolName);

            // Progress goes straight to 50 between the two steps, and nothing reports completion;
            // the template string is sent as the status without any formatting.
            if (progress != null)
            {
                Models.ProgressHolder progressHolder = new Models.ProgressHolder();
                progressHolder.status = statusUpdateTemplate;
                progressHolder.progress = 50;
                progress.Report(progressHolder);
            }
                     
            handler.DuplicateToolSpeedsFeeds(MaterialID, oldToolNameID, MachineDutyID, OpID, newToolNameID);
        }

        public long AddDutyClass(string DutyName, long oldMaterialDutyID, System.IProgress<Models.ProgressHolder> progress = null, string statusUpdateTemplate = "")
        {
            // Follows the same pattern as AddTool for duty classes: format the name, get or create
            // its ID, report 50, then call DuplicateMachineDutySpeedsFeeds with the old and new
            // IDs. The new ID is returned to the caller.
            DutyName = SharedStructures.Database.formatSQL(DutyName);

            Handlers.MaterialDutyHandler handler = new Handlers.MaterialDutyHandler(Handlers.ConnectionHandler.GetConnection(), false);
            long newMaterialDutyID = handler.GetOrCreate(DutyName);
            
            if (progress != null)
            {
                Models.ProgressHolder progressHolder = new Models.ProgressHolder();
                progressHolder.status = statusUpdateTemplate;
                progressHolder.progress = 50;
                progress.Report(progressHolder);
            }
            handler.DuplicateMachineDutySpeedsFeeds(oldMaterialDutyID, newMaterialDutyID);

            return newMaterialDutyID;
        }

        public static void AddAxialDOC(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double axialPercentBuried, double feedRatePercent)
        {
            Handlers.AxialDOCHandler.AddAxialDOC(MaterialID, ToolNameID, MachineDutyID, OpID, axialPercentBuried, feedRatePercent);
        }

        public static void UpdateAxialDOC(long AxialMeasureID, double axialPercentBuried, double feedRatePercent)
        {
            Handlers.AxialDOCHandler.UpdateAxialDOC(AxialMeasureID, axialPercentBuried, feedRatePercent);
        }

        public static void UpdateAxialDOC(long AxialMeasureID, long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double axialPercentBuried, double feedRatePercent)
        {
            Handlers.AxialDOCHandler.UpdateAxialDOC(AxialMeasureID, MaterialID, ToolNameID, MachineDutyID, OpID, axialPercentBuried, feedRatePercent);
        }

        /// <summary>
        /// All speeds and feeds are increased according to the given percentage factors.
        /// </summary>
        /// <param name="MaterialID"></param>
        /// <param name="ToolNameID"></param>
        /// <param name="MachineDutyID"></param>
        /// <param name="OpID"></param>
        /// <param name="SpeedPercentage"></param>
        /// <param name="FeedPercentage"></param>
        public static void UpdateSpeedFeedGlobally(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double SpeedPercentage, double FeedPercentage)
        {
            Handlers.MaterialSpeedFeedHandler.UpdateMaterialSpeedFeedWithIncrease(MaterialID, ToolNameID, MachineDutyID, OpID, SpeedPercentage, FeedPercentage);
        }

        public static void DeleteSpeedFeeds(System.Collections.Generic.IEnumerable<string> rows)
        {
            // Entries that do not parse as a long are skipped without error. Only parsed numbers
            // reach the SQL text, and each ID runs its own DELETE statement.
            foreach (string row in rows)
            {
                long speedFeedID;
                if (!long.TryParse(row, out speedFeedID))
                {
                    continue;
                }
                SharedStructures.Database.executeSQL("DELETE FROM tblMaterialSF WHERE SpeedFeedID = " + speedFeedID, false);
            }
        }

        public static void DeleteTool(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, System.IProgress<Models.ProgressHolder> progress = null, string statusUpdateTemplate = "")
        {
            Handlers.ToolHandler handler = new Handlers.ToolHandler(Handlers.ConnectionHandler.GetConnection(), false);

            // Reports 50 before the deletion runs, so the caller sees halfway progress while the
            // delete is still pending.
            if (progress != null)
            {
                Models.ProgressHolder progressHolder = new Models.ProgressHolder();
                progressHolder.status = statusUpdateTemplate;
                progressHolder.progress = 50;
                progress.Report(progressHolder);
            }

            handler.DeleteToolFeedsSpeeds(MaterialID, ToolNameID, MachineDutyID, OpID);
        }

        private static void CleanupOrphanedTools(long ToolNameID, Handlers.ToolHandler toolHandler, Handlers.ToolHandler OpToolHandler)
        {
        }

        public static void DeleteDutyClass(long MachineDutyID, System.IProgress<Models.ProgressHolder> progress = null, string deleteSFMessage = "", string deleteMachineDutyMessage = "")
        {
            Handlers.MaterialDutyHandler handler = new Handlers.MaterialDutyHandler(Handlers.ConnectionHandler.GetConnection(), false);

            // The duty's speed/feed rows are removed before the duty row itself. Progress goes
            // from 25 to 100, and 100 is reported before the final delete runs.
            UpdateDeleteDutyClassProgress(1, deleteSFMessage, progress);
            handler.DeleteMachineDutySpeedFeeds(MachineDutyID);
            UpdateDeleteDutyClassProgress(STEP_COUNT, deleteMachineDutyMessage, progress);
            handler.Delete(MachineDutyID);
        }

        private static void UpdateDeleteDutyClassProgress(int step, string message, System.IProgress<Models.ProgressHolder> progress)
        {
            if (progress != null)
            {
                Models.ProgressHolder progressHolder = new Models.ProgressHolder();
                progressHolder.status = message;
                // Uses integer arithmetic: with STEP_COUNT 4, step 1 gives 25 and step 3 would
                // give 75. A null progress skips reporting entirely.
                progressHolder.progress = step * 100 / STEP_COUNT;
                progress.Report(progressHolder);
            }
        }

        public static void DeleteAxialDOC(long AxialMeasureID, long MaterialID, long ToolNameID, long MachineDutyID, long OpID)
        {
            Handlers.AxialDOCHandler.DeleteAxialDOC(AxialMeasureID, MaterialID, ToolNameID, MachineDutyID, OpID);
        }

        public static void DeleteAxialDOC(long AxialMeasureID)
        {
            Handlers.AxialDOCHandler.DeleteAxialDOC(AxialMeasureID);
        }
    }
}
