using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using SharedStructures;

namespace MaterialLibraryCOM.Handlers {

	/// <summary>
	/// Methods and data pertaining to Material Duty CRUD actions
	/// </summary>
	internal class MaterialDutyHandler {
		/// <summary>
		/// Keys are lower-cased duty names, so lookups ignore case; filled only when useLookupTable
		/// is true.
		/// </summary>
		private Dictionary<string, long> IDs;

		private DbCommand command;
		private DbParameter paramID;
		private DbParameter paramDutyName;

		/// <summary>
		/// Highest MaterialDutyID seen so far. Create hands out IDs by pre-incrementing it, so rows
		/// inserted by other writers after construction can collide with it.
		/// </summary>
		private long currentID;
		private bool useLookupTable;

		/// <summary>
		/// Uses the shared connection with the lookup table off, so every GetID call queries the
		/// database.
		/// </summary>
		public MaterialDutyHandler() {
			GetCreateCommand(ConnectionHandler.GetConnection());

			currentID = GetLastID();
		}

		public MaterialDutyHandler(DbConnection connection, bool useLookupTable = false) {
			this.useLookupTable = useLookupTable;
			// The dictionary must be filled before GetID is used, or the lookup path would hit a
			// null field.
			if (useLookupTable) {
				PopulateDictionary();
			}

			GetCreateCommand(connection);

			currentID = GetLastID();
		}

		/// <summary>
		/// Gets the MachineDutyID corresponding to a DutyName.
		/// </summary>
		public long GetID(string DutyName) {
			if (useLookupTable) {
				long ID;
				// A name missing from the dictionary returns 0, the same "not found" value as the
				// SQL path. DutyName must not be null here.
				if (IDs.TryGetValue(DutyName.ToLower(), out ID)) {
					return ID;
				}

				return 0;
			}

			// Single quotes are doubled so the name can sit inside the SQL literal; null is
			// treated as an empty name, and a missing row gives "0".
			return long.Parse(SharedStructures.Database.getSingleDBValue(
				@"Select MaterialDutyID
                                                            FROM tblMaterialDuty
                                                            WHERE DutyName = '" + (DutyName ?? "").Replace("'", "''") + "'",
				"0"));
		}

		/// <summary>
		/// Gets all machine duties IDs. 
		/// </summary>
		public DataSet GetAllMachineDutyIDs() {
			string commandString = "SELECT * FROM tblMaterialDuty";

			DataSet data = new DataSet();
			Database.FillDataSet(data, "temp", commandString);
			return data;
		}

		/// <summary>
		/// Gets all machine duty IDs relating to Material and Operation
		/// </summary>
		public DataSet GetAllMachineDutyIDs(long MaterialID, long OpID) {
			// DISTINCT because tblMaterialSF holds many rows per duty, one for each tool and
			// range.
			string commandString = string.Format(@"SELECT DISTINCT MaterialDutyID, DutyName FROM tblMaterialDuty D
            INNER JOIN tblMaterialSF SF
            ON D.MaterialDutyID = SF.MachineDutyID
            WHERE
                SF.MaterialID = {0}
                AND SF.OpID = {1}", MaterialID, OpID);
			DataSet data = new DataSet();
			Database.FillDataSet(data, "temp", commandString);
			return data;
		}

		/// <summary>
		/// Creates a new entry for a Machine Duty.
		/// </summary>
		/// <returns>The ID of the new entry</returns>
		public long Create(string DutyName) {
			// The ID is assigned here in code rather than by the database, so it depends on
			// currentID being up to date.
			paramID.Value = ++currentID;
			paramDutyName.Value = DutyName;

			command.ExecuteNonQuery();

			if (useLookupTable) {
				// Add throws on a duplicate key, so creating a name that differs only in case from
				// an existing one fails after the row is already inserted.
				IDs.Add(DutyName.ToLower(), currentID);
			}

			return currentID;
		}


		/// <summary>
		/// Gets the machine dutyID or Creates a new Machine duty ID and returns it.
		/// </summary>
		public long GetOrCreate(string DutyName) {
			long ID = GetID(DutyName);
			// IDs start at 1, so 0 means not found and leads to an insert.
			if (ID > 0) {
				return ID;
			}

			return Create(DutyName);
		}

		/// <summary>
		/// Deletes all material duties 
		/// </summary>
		public void ClearAll() {
			// Removes only the duty rows; speed and feed rows in tblMaterialSF that point to them
			// are left in place.
			Database.executeSQL(@"DELETE FROM tblMaterialDuty", false);

			if (useLookupTable) {
				// Clears the cache without resetting currentID, so new IDs keep counting up from
				// the old maximum.
				IDs = new Dictionary<string, long>();
			}
		}
		/// <summary>
		/// Deletes a Material Duty given the name
		/// </summary>
		public static void DeleteByDutyName(string DutyName) {
			Database.executeSQL(@"DELETE FROM tblMaterialDuty
			                WHERE DutyName = '" + (DutyName ?? "").Replace("'", "''") + "'", false);
		}

		/// <summary>
		/// Deletes a Material Duty based on ID
		/// </summary>
		public void Delete(long MachineDutyID) {
			Database.executeSQL(string.Format(@"DELETE FROM tblMaterialDuty
			WHERE MaterialDutyID = {0}", MachineDutyID), false);

			if (useLookupTable) {
				// The cached names of the deleted duty go too, so GetOrCreate makes it again.
				foreach (var pair in IDs.Where(p => p.Value == MachineDutyID).ToList()) {
					IDs.Remove(pair.Key);
				}
			}
		}

		/// <summary>
		/// Deletes all machine duty speeds and feeds for a specific material duty ID
		/// </summary>
		public void DeleteMachineDutySpeedFeeds(long MaterialDutyID) {
			Database.executeSQL(string.Format(@"DELETE FROM tblMaterialSF
			WHERE MachineDutyID = {0}", MaterialDutyID), false);
		}

		/// <summary>
		/// Adds key and value pairs to the lookup table
		/// </summary>
		public void AddTranslationKeys(Dictionary<string, long> translatedValues) {
			if (useLookupTable) {
				foreach (var pair in translatedValues) {
					// The indexer overwrites any existing entry, unlike Add in Create, so repeated
					// keys are allowed here.
					IDs[pair.Key.ToLower()] = pair.Value;
				}
			}
		}

		/// <summary>
		/// Get the highest ID in the MaterialDuty table
		/// </summary>
		private long GetLastID() {
			var value = SharedStructures.Database.getSingleDBValue("SELECT MAX(MaterialDutyID) FROM tblMaterialDuty", "");
			// MAX over an empty table returns NULL, which comes back blank; that becomes 0, so the
			// first duty gets ID 1.
			return long.Parse(string.IsNullOrWhiteSpace(value) ? "0" : value);
		}

		/// <summary>
		/// Populates the Machine Duty corresponding to a DutyName using a Dictionary instead of a data table. 
		/// Potentially more efficient.
		/// </summary>
		private void PopulateDictionary() {
			var adapter = SharedStructures.Database.GetDataAdapter(
				"Select MaterialDutyID, DutyName FROM tblMaterialDuty", "");
			DataSet ds = new DataSet();
			adapter.Fill(ds);

			IDs = new Dictionary<string, long>(ds.Tables[0].Rows.Count);
			foreach (DataRow row in ds.Tables[0].Rows) {
				// Field<string> throws on a null DutyName when ToLower is called, and a duplicate
				// name that differs only in case makes Add throw.
				IDs.Add(row.Field<string>("DutyName").ToLower(), row.Field<long>("MaterialDutyID"));
			}
		}

		/// <summary>
		/// Sets up the Create Command for MaterialDutyHandler
		/// </summary>
		private DbCommand GetCreateCommand(DbConnection connection) {
			// The insert command and its parameters are built once per handler and reused by every
			// Create call.
			if (command != null) {
				return command;
			}

			command = connection.CreateCommand();
			command.CommandText = @"INSERT INTO tblMaterialDuty
			        (MaterialDutyID, DutyName)
		        VALUES
			        (@MaterialDutyID, @DutyName)";

			paramID = command.CreateParameter();
			paramID.ParameterName = "@MaterialDutyID";
			command.Parameters.Add(paramID);

			paramDutyName = command.CreateParameter();
			paramDutyName.ParameterName = "@DutyName";
			command.Parameters.Add(paramDutyName);

			return command;
		}

		/// <summary>
		/// Given an existing Machine Duty ID, duplicate all speed and feeds attached to it to the new
		/// Machine Duty ID.
		/// </summary>
		public void DuplicateMachineDutySpeedsFeeds(long MachineDutyID, long newMachineDutyID) {
			DuplicateMachineDutyForAllMaterialsAndOperations(MachineDutyID, newMachineDutyID);
		}

		/// <summary>
		/// Duplicates a Material Duty for all existing Materials and Operations
		/// Used when creating a new Material Duty
		/// </summary>
		private void DuplicateMachineDutyForAllMaterialsAndOperations(long MachineDutyID, long newMachineDutyID) {
			var commandString = GetBaseSQLForDuplicateMachineDuty(MachineDutyID, newMachineDutyID);

			Database.executeSQL(commandString, false);
		}

		/// <summary>
		/// Gets the base SQL statement for duplicating a machine duty
		/// </summary>
		private string GetBaseSQLForDuplicateMachineDuty(long MachineDutyID, long newMachineDutyID) {
			// Copies every speed and feed row of the old duty under the new duty ID; all other
			// columns keep their values. Example: old duty 3 with 40 rows and new duty 7 gives 40
			// new rows with MachineDutyID 7.
			return string.Format(@"INSERT INTO tblMaterialSF 
                (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, RangeUnitID, Measure1, Measure2, Measure3, Measure4, Measure1UnitID, Measure2UnitID, Measure3UnitID, Measure4UnitID) 
            SELECT
                MaterialID, 
                ToolNameID, 
                {0}, 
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
                MachineDutyID = {1}", newMachineDutyID, MachineDutyID);
		}
	}
}
