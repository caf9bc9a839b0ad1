/*
 * Finds, creates and deletes tool names in tblMaterialToolName, and copies or deletes the feed and
 * speed rows in tblMaterialSF that refer to a tool. With the lookup table on, the constructor
 * loads every tool into a dictionary keyed by the lower-cased name, which Create and
 * AddTranslationKeys keep current. With it off, GetID queries the database for the name. The
 * constructor also builds one parameterized INSERT and seeds an ID counter from MAX(ToolNameID),
 * and Create hands out counter values in turn. The static, delete and duplicate methods work
 * straight on the database with SQL built by string.Format, reading 0 as not found and, in
 * filters, as every material or duty.
 */
using MaterialLibraryCOM.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace MaterialLibraryCOM.Handlers
{
    class ToolHandler
    {
        /// <summary>
        /// Lower-cased ToolName to ToolNameID, set only by PopulateDictionary or ClearAll with the
        /// lookup table on, so each use is guarded by useLookupTable.
        /// </summary>
        private Dictionary<string, long> IDs;
        private DbCommand command;
        private DbParameter paramID;
        private DbParameter paramName;
        /// <summary>
        /// Last ToolNameID handed out, read from the table only once, in the constructor.
        /// </summary>
        private long currentID = 0;
        private bool useLookupTable = false;

        public ToolHandler(DbConnection connection, bool useLookupTable = false)
        {
            this.useLookupTable = useLookupTable;
            if (useLookupTable)
            {
                PopulateDictionary();
            }
            GetCreateCommand(connection);
            currentID = GetLastID();
        }

        public long GetID(string ToolName)
        {
            // With the table on, "Drill" and "drill" find the same ID; the SQL branch leaves case
            // to the database's string comparison. Both return 0 when nothing matches.
            if (useLookupTable)
            {
                return GetIDLocal(ToolName);
            }
            else
            {
                // Single quotes are doubled so a name such as 1/2' Drill stays inside the SQL
                // string literal; a null name is searched as empty text.
                string sID = SharedStructures.Database.getSingleDBValue("SELECT ToolNameID FROM tblMaterialToolName WHERE ToolName = '" + (ToolName ?? "").Replace("'", "''") + "'", "0");
                return long.Parse(sID);
            }
        }

        private long GetIDLocal(string ToolName)
        {
            // ToolName must not be null here, since ToLower is called on it.
            if (IDs.TryGetValue(ToolName.ToLower(), out long id)) return id;
            return 0;
        }

        public long Create(string ToolName)
        {
            // Pre-increment: with MAX(ToolNameID) = 12 at construction, the first Create inserts
            // 12 + 1 = 13 and returns it.
            paramID.Value = ++currentID;
            paramName.Value = ToolName;
            command.ExecuteNonQuery();
            if (useLookupTable)
            {
                // Add throws if the lower-cased name is already a key; GetOrCreate only reaches
                // Create after GetID returned 0, so on that path the key is new.
                IDs.Add(ToolName.ToLower(), currentID);
            }
            return currentID;
        }

        public long GetOrCreate(string ToolName)
        {
            var tempID = GetID(ToolName);
            if (tempID > 0)
                return tempID;

            return Create(ToolName);
        }

        private long GetLastID()
        {
            var sMax = SharedStructures.Database.getSingleDBValue("SELECT MAX(ToolNameID) FROM tblMaterialToolName", "");
            // An empty table gives no MAX value, so the "" default becomes 0 and the first Create
            // inserts ToolNameID 1.
            return long.Parse(string.IsNullOrWhiteSpace(sMax) ? "0" : sMax);
        }

        public static string[] GetAllToolNames()
        {
            var dt = SharedStructures.Database.executeSQL("SELECT ToolName FROM tblMaterialToolName", false);
            var list = new List<string>(dt.Tables[0].Rows.Count);
            foreach (DataRow row in dt.Tables[0].Rows)
            {
                // Lower-cased to the same form as the dictionary keys.
                list.Add(row.Field<string>("ToolName").ToLower());
            }
            return list.ToArray();
        }

        private void PopulateDictionary()
        {
            var adapter = SharedStructures.Database.GetDataAdapter("Select ToolNameID, ToolName FROM tblMaterialToolName", "");
            var dt = new DataSet();
            adapter.Fill(dt);
            IDs = new Dictionary<string, long>(dt.Tables[0].Rows.Count);
            foreach (DataRow row in dt.Tables[0].Rows)
            {
                // Two names that differ only in case map to one key, and Add then throws.
                IDs.Add(row.Field<string>("ToolName").ToLower(), row.Field<long>("ToolNameID"));
            }
        }

        public bool ToolHasValues(long ToolNameID)
        {
            var sCount = SharedStructures.Database.getSingleDBValue(string.Format(
                @"SELECT count(SpeedFeedID) 
                FROM tblMaterialSF 
                WHERE ToolNameID = {0}", ToolNameID), "0");
            // The count comes back as text and a missing result defaults to "0", so only a nonzero
            // count returns true.
            return sCount != "0";
        }
        public bool ToolHasValuesForOp(long ToolNameID, long OpID)
        {
            var sCount = SharedStructures.Database.getSingleDBValue(string.Format(
                @"SELECT count(SpeedFeedID) 
                FROM tblMaterialSF 
                WHERE ToolNameID = {0} 
                AND OpID = {1}", ToolNameID, OpID), "0");
            // Same test as ToolHasValues, narrowed to one operation.
            return sCount != "0";
        }

        public static DataSet GetToolListForOperationID(long OperationID)
        {
            // DISTINCT with the inner join lists each tool once, and only tools that have at least
            // one tblMaterialSF row for the operation; rows land in a table named "temp".
            string sSQL = string.Format(
				@"SELECT DISTINCT
		        SF.OpID, T.ToolNameID, T.ToolName
	        FROM
		        tblMaterialToolName T 
				INNER JOIN tblMaterialSF SF
				ON T.ToolNameID = SF.ToolNameID
	        WHERE
		        SF.OpID = {0}", OperationID);

            DataSet dtTemp = new DataSet();

            SharedStructures.Database.FillDataSet(dtTemp, "temp", sSQL);

            return dtTemp;
        }

        public static DataSet GetToolListForOperationID(long OperationID, long MaterialID, long MachineDutyID)
        {
            // Unlike the one-argument overload, rows must also match the material and duty, and
            // the result has no OpID column.
            string sSQL = string.Format(
                @"SELECT DISTINCT
		        T.ToolNameID, T.ToolName
	        FROM
		        tblMaterialToolName T 
				INNER JOIN tblMaterialSF SF
				ON T.ToolNameID = SF.ToolNameID
	        WHERE
		        SF.OpID = {0}
                AND SF.MaterialID = {1}
                AND SF.MachineDutyID = {2}", OperationID, MaterialID, MachineDutyID);

            DataSet dtTemp = new DataSet();

            SharedStructures.Database.FillDataSet(dtTemp, "temp", sSQL);

            return dtTemp;
        }

        public static DataSet GetToolListOrderForOperationID(long OperationID, long MaterialID, long MachineDutyID)
        {
            // The inner join to tblToolOrder on all four keys drops tools that have speed-feed
            // rows but no order row; the rest come out by Preference, highest first, then by name.
            string sSQL = string.Format(
                @"SELECT DISTINCT
                T.ToolName,
                TOrd.*
                  FROM tblMaterialSF SF
                INNER JOIN tblMaterialToolName T 
                    ON T.ToolNameID = SF.ToolNameID
                        INNER JOIN tblToolOrder TOrd
                            ON (SF.ToolNameID = TOrd.ToolNameID 
                            AND SF.MaterialID = TOrd.MaterialID 
                            AND SF.OpID = TOrd.OpID 
                            AND SF.MachineDutyID = TOrd.MachineDutyID)
                WHERE
		        SF.OpID = {0}
                AND SF.MaterialID = {1}
                AND SF.MachineDutyID = {2}
                ORDER BY OpID, Preference Desc, ToolName", OperationID, MaterialID, MachineDutyID);

            DataSet dtTemp = new DataSet();

            SharedStructures.Database.FillDataSet(dtTemp, "temp", sSQL);

            return dtTemp;
        }

        public static MaterialSpeedFeedOpTool[] GetToolsForOperation(long OperationID)
        {
            var ds = GetToolListForOperationID(OperationID);
            var list = new List<MaterialSpeedFeedOpTool>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                var tool = new MaterialSpeedFeedOpTool
                {
                    OpID = OperationID,
                    ToolNameID = row.Field<long>("ToolNameID"),
                    ToolName = row.Field<string>("ToolName")
                };
                list.Add(tool);
            }
            return list.ToArray();
        }

        public static long GetToolID(long OperationID, string toolName)
        {
            // Matches the name exactly, and only among tools used by that operation; returns 0
            // when none match.
            string sToolNameID = SharedStructures.Database.getSingleDBValue(
                string.Format(@"SELECT DISTINCT
		        T.ToolNameID
	        FROM
		        tblMaterialToolName T 
				INNER JOIN tblMaterialSF SF
				ON T.ToolNameID = SF.ToolNameID
	        WHERE
		        SF.OpID = {0}
                AND T.ToolName = '{1}'", OperationID, (toolName ?? "").Replace("'", "''")), "0");
            return long.Parse(sToolNameID);
        }


        /// <summary>
        /// Uses the indexer, not Add, so an existing key is overwritten: mapping "alias" to 7 makes
        /// GetID("ALIAS") return 7 with no new row. With the table off it does nothing.
        /// </summary>
        public void AddTranslationKeys(Dictionary<string, long> translatedValues)
        {
            if (useLookupTable)
                foreach (var item in translatedValues)
                {
                    IDs[item.Key.ToLower()] = item.Value;
                }
        }

        private DbCommand GetCreateCommand(DbConnection connection)
        {
            // Built once; Create relies on command, paramID and paramName being set here.
            if (command != null) return command;

            command = connection.CreateCommand();
            command.CommandText =
                @"INSERT INTO tblMaterialToolName
			        (ToolNameID, ToolName)
		        VALUES
			        (@ToolNameID, @ToolName)";

            paramID = command.CreateParameter();
            paramID.ParameterName = "@ToolNameID";
            command.Parameters.Add(paramID);

            paramName = command.CreateParameter();
            paramName.ParameterName = "@ToolName";
            command.Parameters.Add(paramName);

            return command;

        }

        /// <summary>
        /// currentID is not reset, so IDs from later Create calls continue after the old maximum.
        /// </summary>
        public void ClearAll()
        {
            SharedStructures.Database.executeSQL(@"DELETE FROM tblMaterialToolName", false);
            if(useLookupTable)
            {
                IDs = new Dictionary<string, long>();
            }
        }

        public void Delete(long ToolNameID)
        {
            SharedStructures.Database.executeSQL(string.Format(
                @"DELETE FROM tblMaterialToolName 
                WHERE ToolNameID = {0}", ToolNameID), false);
        }

        /// <summary>
        /// 0 acts as a wildcard for MaterialID and MachineDutyID, while ToolNameID and OpID always
        /// filter. For example, MaterialID 0 with MachineDutyID 3 deletes the tool's rows for that
        /// operation under duty 3 across every material. Only tblMaterialSF rows are removed; the
        /// tool name stays.
        /// </summary>
        public void DeleteToolFeedsSpeeds(long MaterialID, long ToolNameID, long MachineDutyID, long OpID)
        {
            //looking for deleting all Tools => MaterialID == 0 && MachineDutyID == 0
            if (MaterialID == 0 && MachineDutyID == 0)
            {
                this.DeleteToolForAllMaterialsAndDuties(ToolNameID, OpID);
                return;
            }
            //Delete Tool for All materials and a specific Duty
            if (MaterialID == 0)
            {
                this.DeleteToolForAllMaterials(ToolNameID, MachineDutyID, OpID);
                return;
            }
            //Delete Tool for a Specific material and for the specified operation, but all duties
            if (MachineDutyID == 0)
            {
                this.DeleteToolForAllDuties(MaterialID, ToolNameID, OpID);
                return;
            }
             //Delete Tool for a Specific material, a specific duty and for the specified operation
            SharedStructures.Database.executeSQL(GetBaseSQLForDeleteTool(ToolNameID, OpID)
                + string.Format(" AND MachineDutyID = {0} ", MachineDutyID) + string.Format(" AND MaterialID = {0} ", MaterialID), false);
        }

        private void DeleteToolForAllMaterials(long ToolNameID, long MachineDutyID, long OpID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDeleteTool(ToolNameID, OpID)
                + string.Format(" AND MachineDutyID = {0} ", MachineDutyID), false);
        }

        private void DeleteToolForAllDuties(long MaterialID, long ToolNameID, long OpID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDeleteTool(ToolNameID, OpID)
                + string.Format(" AND MaterialID = {0} ", MaterialID), false);
        }

        private void DeleteToolForAllMaterialsAndDuties(long ToolNameID, long OpID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDeleteTool(ToolNameID, OpID), false);
        }

        /// <summary>
        /// Ends inside the WHERE clause so callers can append " AND ..." filters.
        /// </summary>
        private string GetBaseSQLForDeleteTool(long ToolNameID, long OpID)
        {
            return string.Format(
			@"DELETE FROM tblMaterialSF
			WHERE 
                ToolNameID = {0} 
                AND OpID = {1}", ToolNameID, OpID);
        }

        /// <summary>
        /// Same wildcard rule as DeleteToolFeedsSpeeds; the copies are written under newToolNameID
        /// and the source rows stay.
        /// </summary>
        public void DuplicateToolSpeedsFeeds(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, long newToolNameID)
        {
            //looking for duplicating all Tools => MaterialID == 0 && MachineDutyID == 0
            if (MaterialID == 0 && MachineDutyID == 0)
            {
                this.DuplicateToolForAllMaterialsAndDuties(ToolNameID, OpID, newToolNameID);
                return;
            }
            //Duplicate Tool for All materials and a specific Duty
            if (MaterialID == 0)
            {
                this.DuplicateToolForAllMaterials(ToolNameID, MachineDutyID, OpID, newToolNameID);
                return;
            }
            //Duplicate Tool for a Specific material and for the specified operation, but all duties
            if (MachineDutyID == 0)
            {
                this.DuplicateToolForAllDuties(MaterialID, ToolNameID, OpID, newToolNameID);
                return;
            }
            //Duplicate Tool for a Specific material, a specific duty and for the specified operation
            SharedStructures.Database.executeSQL(GetBaseSQLForDuplicateTool(ToolNameID, OpID, newToolNameID)
                   + string.Format(" AND MachineDutyID = {0} ", MachineDutyID) + string.Format(" AND MaterialID = {0} ", MaterialID), false);
        }

        private void DuplicateToolForAllMaterials(long ToolNameID, long MachineDutyID, long OpID, long newToolNameID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDuplicateTool(ToolNameID, OpID, newToolNameID)
                + string.Format(" AND MachineDutyID = {0} ", MachineDutyID), false);
        }

        private void DuplicateToolForAllDuties(long MaterialID, long ToolNameID, long OpID, long newToolNameID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDuplicateTool(ToolNameID, OpID, newToolNameID)
                + string.Format(" AND MaterialID = {0} ", MaterialID), false);
        }

        private void DuplicateToolForAllMaterialsAndDuties(long ToolNameID, long OpID, long newToolNameID)
        {
            SharedStructures.Database.executeSQL(GetBaseSQLForDuplicateTool(ToolNameID, OpID, newToolNameID), false);
        }

        /// <summary>
        /// Appended filters extend the SELECT's WHERE, so they choose which source rows get copied.
        /// {0} puts newToolNameID as a literal in the select list, and SpeedFeedID is not in the
        /// column list, so copies don't carry the source IDs.
        /// </summary>
        private string GetBaseSQLForDuplicateTool(long ToolNameID, long OpID, long newToolNameID)
        {
            return string.Format(
            @"INSERT INTO tblMaterialSF 
                (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, RangeUnitID, Measure1, Measure2, Measure3, Measure4, Measure1UnitID, Measure2UnitID, Measure3UnitID, Measure4UnitID) 
            SELECT
                MaterialID, 
                {0}, 
                MachineDutyID, 
                OpID, 
                RangeMeasure, 
                RangeTitle, 
                RangeUnitID, 
			    Measure1,
			    Measure2,
			    Measure3,
			    Measure4,
			    Measure1UnitID,
			    Measure2UnitID,
			    Measure3UnitID,
			    Measure4UnitID
		    FROM
			    tblMaterialSF
			WHERE 
                ToolNameID = {1} 
                AND OpID = {2}", newToolNameID, ToolNameID, OpID);
        }

    }

}
