/*
 * Maintains tblToolOrder rows, each linking a MaterialID, ToolNameID, MachineDutyID and OpID to a
 * Preference. The constructor prepares one parameterized INSERT and one parameterized UPDATE on
 * the given connection, and seeds an ID counter from MAX(ToolOrderID). Create and Update then only
 * set parameter values and execute. GetOrCreate matches existing rows by OpID alone, while
 * lookups, clearing and deletes run as SQL text through SharedStructures.Database.
 */
using SharedStructures;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace MaterialLibraryCOM.Handlers
{
	class ToolOrderHandler
	{
		/// <summary>
		/// Maps OpID to ToolOrderID. PopulateDictionary fills it, and ClearAll resets it to empty
		/// when the lookup table is on.
		/// </summary>
		Dictionary<long, long> IDs;

		DbCommand command;
		DbParameter paramID;
		DbParameter paramMaterialID;
		DbParameter paramToolNameID;
		DbParameter paramMachineDutyID;
		DbParameter paramOpID;
		DbParameter paramPreference;

		/// <summary>
		/// Separate prepared UPDATE, so the INSERT and the UPDATE each keep their own parameter
		/// set.
		/// </summary>
		DbCommand commandUpdate;
		DbParameter paramUpdateID;
		DbParameter paramUpdateMaterialID;
		DbParameter paramUpdateToolNameID;
		DbParameter paramUpdateMachineDutyID;
		DbParameter paramUpdateOpID;
		DbParameter paramUpdatePreference;

		/// <summary>
		/// Last ToolOrderID issued. Create pre-increments it, so a table whose maximum is 5 gets 6
		/// next.
		/// </summary>
		long currentID;
		bool useLookupTable;

		/// <summary>
		/// Both commands are prepared before the counter is read. GetLastID queries through
		/// SharedStructures.Database, not through the connection passed in.
		/// </summary>
		public ToolOrderHandler(DbConnection connection, bool useLookupTable = false)
		{
			this.useLookupTable = useLookupTable;
			GetCreateCommand(connection);
			GetUpdateCommand(connection);
			currentID = GetLastID();
		}

		public long GetID(long OpID)
		{
			// OpID is compared as quoted text, and long.Parse throws if the returned text is not a
			// whole number.
			return long.Parse(SharedStructures.Database.getSingleDBValue($"SELECT ToolOrderID FROM tblToolOrder WHERE OpID = '{OpID}'", "0"));
		}

		/// <summary>
		/// Returns 0 for an OpID not in the dictionary, the same not-found value GetOrCreate
		/// checks.
		/// </summary>
		long GetIDLocal(long OpID)
		{
			if (IDs.TryGetValue(OpID, out var id))
			{
				return id;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Inserts with the next counter ID, whether or not a row already exists for the same OpID.
		/// </summary>
		public long Create(Models.ToolOrder toolOrder) {

			paramID.Value = ++currentID;
			paramMaterialID.Value = toolOrder.MaterialID;
			paramOpID.Value = toolOrder.OpID;
			paramMachineDutyID.Value = toolOrder.MachineDutyID;
			paramToolNameID.Value = toolOrder.ToolNameID;
			paramPreference.Value = toolOrder.Preference;
			command.ExecuteNonQuery();
			return currentID;
		}

		/// <summary>
		/// Existence is decided by OpID only, so a different MaterialID or Preference for an OpID
		/// already present is not written; Update is the path for that.
		/// </summary>
		public long GetOrCreate(Models.ToolOrder toolOrder) {

			var ID = GetID(toolOrder.OpID);

			if (ID > 0)
				return ID;

			return Create(toolOrder);
		}

		long GetLastID()
		{
			var ret = SharedStructures.Database.getSingleDBValue("SELECT MAX(ToolOrderID) FROM tblToolOrder", "");

			return long.Parse(string.IsNullOrWhiteSpace(ret) ? "0" : ret);
		}

		/// <summary>
		/// Rewrites every column of the row whose ToolOrderID matches; a ToolOrderID that matches
		/// no row changes nothing.
		/// </summary>
		public void Update(Models.ToolOrder toolOrder) {

			paramUpdateID.Value = toolOrder.ToolOrderID;
			paramUpdateMaterialID.Value = toolOrder.MaterialID;
			paramUpdateToolNameID.Value = toolOrder.ToolNameID;
			paramUpdateMachineDutyID.Value = toolOrder.MachineDutyID;
			paramUpdateOpID.Value = toolOrder.OpID;
			paramUpdatePreference.Value = toolOrder.Preference;
			commandUpdate.ExecuteNonQuery();
		}

		/// <summary>
		/// currentID is not reset, so numbering continues after the old maximum.
		/// </summary>
		public void ClearAll()
		{
			SharedStructures.Database.executeSQL($@"DELETE FROM tblToolOrder", false);

			if (useLookupTable)
				IDs = new Dictionary<long, long>();
		}

		public void Delete(long ToolOrderID) {

			SharedStructures.Database.executeSQL($@"DELETE FROM tblToolOrder 
                WHERE ToolOrderID = {ToolOrderID}", false);
		}

		/// <summary>
		/// Dictionary.Add throws if two rows share an OpID.
		/// </summary>
		void PopulateDictionary()
		{
			var da = SharedStructures.Database.GetDataAdapter("Select ToolOrderID, OpID FROM tblToolOrder", "");
			var ds = new System.Data.DataSet();
			da.Fill(ds);
			IDs = new Dictionary<long, long>(ds.Tables[0].Rows.Count);

			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				IDs.Add(row.Field<long>("OpID"), row.Field<long>("ToolOrderID"));
			}
		}

		/// <summary>
		/// Built once; a later call returns the existing command and its stored parameters.
		/// </summary>
		DbCommand GetCreateCommand(DbConnection connection)
		{
			if (command != null)
				return command;

			command = connection.CreateCommand();
			command.CommandText = @"INSERT INTO tblToolOrder
			        (ToolOrderID, MaterialID, OpID, MachineDutyID, ToolNameID, Preference)
		        VALUES
			        (@ToolOrderID, @MaterialID, @OpID, @MachineDutyID, @ToolNameID, @Preference)";

			paramID = command.CreateParameter();
			paramID.ParameterName = "@ToolOrderID";
			command.Parameters.Add(paramID);

			paramMaterialID = command.CreateParameter();
			paramMaterialID.ParameterName = "@MaterialID";
			command.Parameters.Add(paramMaterialID);

			paramOpID = command.CreateParameter();
			paramOpID.ParameterName = "@OpID";
			command.Parameters.Add(paramOpID);

			paramMachineDutyID = command.CreateParameter();
			paramMachineDutyID.ParameterName = "@MachineDutyID";
			command.Parameters.Add(paramMachineDutyID);

			paramToolNameID = command.CreateParameter();
			paramToolNameID.ParameterName = "@ToolNameID";
			command.Parameters.Add(paramToolNameID);

			paramPreference = command.CreateParameter();
			paramPreference.ParameterName = "@Preference";
			command.Parameters.Add(paramPreference);

			return command;
		}

		DbCommand GetUpdateCommand(DbConnection connection)
		{
			if (commandUpdate != null)
				return commandUpdate;

			commandUpdate = connection.CreateCommand();
			commandUpdate.CommandText = @"UPDATE tblToolOrder 
                SET
                    MaterialID = @MaterialID, 
                    ToolNameID = @ToolNameID, 
                    MachineDutyID = @MachineDutyID, 
                    OpID = @OpID, 
                    Preference = @Preference
                WHERE
                    ToolOrderID = @ToolOrderID";

			paramUpdateID = commandUpdate.CreateParameter();
			paramUpdateID.ParameterName = "@ToolOrderID";
			commandUpdate.Parameters.Add(paramUpdateID);

			paramUpdateMaterialID = commandUpdate.CreateParameter();
			paramUpdateMaterialID.ParameterName = "@MaterialID";
			commandUpdate.Parameters.Add(paramUpdateMaterialID);

			paramUpdateToolNameID = commandUpdate.CreateParameter();
			paramUpdateToolNameID.ParameterName = "@ToolNameID";
			commandUpdate.Parameters.Add(paramUpdateToolNameID);

			paramUpdateMachineDutyID = commandUpdate.CreateParameter();
			paramUpdateMachineDutyID.ParameterName = "@MachineDutyID";
			commandUpdate.Parameters.Add(paramUpdateMachineDutyID);

			paramUpdateOpID = commandUpdate.CreateParameter();
			paramUpdateOpID.ParameterName = "@OpID";
			commandUpdate.Parameters.Add(paramUpdateOpID);

			paramUpdatePreference = commandUpdate.CreateParameter();
			paramUpdatePreference.ParameterName = "@Preference";
			commandUpdate.Parameters.Add(paramUpdatePreference);

			return commandUpdate;
		}
	}
}
