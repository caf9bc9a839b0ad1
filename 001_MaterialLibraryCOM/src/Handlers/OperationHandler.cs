/*
 * Maps operation rows in tblMaterialSFOp between their own OpID, an OpOrigID and a name, and
 * inserts placeholder operations for OpOrigID values that have no row yet. The constructor can
 * load the whole table into three dictionaries. It builds one reusable parameterized INSERT on the
 * given connection and seeds a counter from the table's highest OpID. Lookups read a dictionary
 * once one is filled and otherwise query through SharedStructures.Database, where a result of 0
 * means not found. GetOrCreateByOriginalOpID joins the two halves: a lookup, then Create when it
 * finds nothing, which takes the next counter value as the new OpID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace MaterialLibraryCOM.Handlers
{
    public class OperationHandler
    {
        /// <summary>
        /// Filled only by PopulateDictionary. If the handler is built without the lookup table,
        /// this stays null, and GetIDByOrigID, GetName and Create go to the database alone.
        /// </summary>
        private Dictionary<long, Tuple<long, string>> origIDs;
        /// <summary>
        /// Keyed by OpID, holding (OpOrigID, OpName), the reverse direction of origIDs.
        /// </summary>
        private Dictionary<long, Tuple<long, string>> IDs;
        /// <summary>
        /// OpID to RangeCols, read by GetNumberColumns.
        /// </summary>
        private Dictionary<long, long> OpRanges;
        private DbCommand createCommand;
        private DbParameter paramCreateOpID;
        private DbParameter paramCreateOpOrigID;
        /// <summary>
        /// Last OpID handed out, read from the table only once, in the constructor; with MAX(OpID)
        /// = 41 the first Create inserts 42.
        /// </summary>
        private long currentID = 0;
        private bool useLookupTable = false;

        public OperationHandler(DbConnection connection, bool useLookupTable = false)
        {
            this.useLookupTable = useLookupTable;

            // Without the lookup table the dictionaries stay null and every lookup queries the
            // database.
            if(useLookupTable)
            {
                PopulateDictionary();
            }
            
            // The command has to exist before any Create call, since Create only sets its two
            // parameters and executes it.
            GetCreateCommand(connection);
            currentID = GetLastID();
        }

        public Dictionary<long, Tuple<long, string>> GetAllIDs()
        {
            // A null IDs makes this load the table, which also fills origIDs and OpRanges, so
            // later GetIDByOrigID, GetName and GetNumberColumns calls are answered from memory.
            if (IDs == null)
                PopulateDictionary();
            return IDs;
        }

        public long GetIDByOrigID(long OpOrigID)
        {
            if (origIDs != null && origIDs.TryGetValue(OpOrigID, out Tuple<long, string> op))
                return op.Item1;

            // No matching row yields the default "0", so 0 means not found;
            // GetOrCreateByOriginalOpID relies on that.
            return long.Parse(SharedStructures.Database.getSingleDBValue(string.Format("SELECT OpID FROM tblMaterialSFOp WHERE OpOrigID = {0}", OpOrigID), "0"));
        }

        public string GetName(long OpOrigID)
        {
            if (origIDs != null && origIDs.TryGetValue(OpOrigID, out Tuple<long, string> op))
                return op.Item2;

            return SharedStructures.Database.getSingleDBValue(string.Format("SELECT OpName FROM tblMaterialSFOp WHERE OpOrigID = {0}", OpOrigID), "");
        }

        public static long GetIDByName(string OpName)
        {
            string sOpID = SharedStructures.Database.getSingleDBValue("SELECT OpID FROM tblMaterialSFOp WHERE OpName = '" + (OpName ?? "").Replace("'", "''") + "'", "0");
            return long.Parse(sOpID);
        }

        public long GetNumberColumns(long OpID)
        {
            if (OpRanges != null && OpRanges.TryGetValue(OpID, out long cols))
                return cols;
            return long.Parse(SharedStructures.Database.getSingleDBValue(string.Format("SELECT RangeCols FROM tblMaterialSFOp WHERE OpID = '{0}'", OpID), "0"));
        }

        public long Create(long origOpID)
        {
            paramCreateOpID.Value = ++currentID;
            paramCreateOpOrigID.Value = origOpID;
            createCommand.ExecuteNonQuery();
            // Only origIDs learns the new row; IDs and OpRanges keep what PopulateDictionary
            // loaded. The null-conditional skips the add when no table was loaded.
            origIDs?.Add(origOpID, new Tuple<long, string>(currentID, "Imported from MSE Previous Version"));
            return currentID;
        }

        public long GetOrCreateByOriginalOpID(long origOpID)
        {
            var tempID = GetIDByOrigID(origOpID);
            if (tempID > 0)
                return tempID;

            return Create(origOpID);
        }

        private long GetLastID()
        {
            var sMax = SharedStructures.Database.getSingleDBValue("SELECT MAX(OpID) FROM tblMaterialSFOp", "");
            // MAX over an empty table gives no value, so the "" default becomes 0 and the first
            // Create inserts OpID 1.
            return long.Parse(string.IsNullOrWhiteSpace(sMax) ? "0" : sMax);
        }

        private void PopulateDictionary()
        {
            var adapter = SharedStructures.Database.GetDataAdapter("SELECT OpID, OpOrigID, OpName, RangeCols FROM tblMaterialSFOp", "");
            var dt = new DataSet();
            adapter.Fill(dt);
            origIDs = new Dictionary<long, Tuple<long, string>>(dt.Tables[0].Rows.Count);
            IDs = new Dictionary<long, Tuple<long, string>>(dt.Tables[0].Rows.Count);
            OpRanges = new Dictionary<long, long>(dt.Tables[0].Rows.Count);
            foreach (DataRow row in dt.Tables[0].Rows)
            {
                // Dictionary.Add throws if two rows share an OpOrigID or an OpID.
                origIDs.Add(row.Field<long>("OpOrigID"), new Tuple<long, string>(row.Field<long>("OpID"), row.Field<string>("OpName")));
                IDs.Add(row.Field<long>("OpID"), new Tuple<long, string>(row.Field<long>("OpOrigID"), row.Field<string>("OpName")));
                OpRanges.Add(row.Field<long>("OpID"), row.Field<long>("RangeCols"));
            }

        }

        private DbCommand GetCreateCommand(DbConnection connection)
        {
            // Built once; repeat calls hand back the same command and the parameter fields Create
            // writes to.
            if (createCommand != null) return createCommand;

            createCommand = connection.CreateCommand();
            createCommand.CommandText =
                @"INSERT INTO tblMaterialSFOp
			        (OpID, OpName, OpOrigID, OpNote)
		        VALUES
			        (@OpID, 'Imported from MSE Previous Version', @OpOrigID,'Imported from MSE Previous Version - opID = ' || @OpOrigID )";

            paramCreateOpID = createCommand.CreateParameter();
            paramCreateOpID.ParameterName = "@OpID";
            createCommand.Parameters.Add(paramCreateOpID);

            paramCreateOpOrigID = createCommand.CreateParameter();
            paramCreateOpOrigID.ParameterName = "@OpOrigID";
            createCommand.Parameters.Add(paramCreateOpOrigID);

            return createCommand;

        }

    }
}
