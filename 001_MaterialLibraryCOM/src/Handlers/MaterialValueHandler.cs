/*
 * Reads and writes tblMaterialValue rows, each holding a numeric Value for a MaterialID and
 * ValueTypeID, with a modify_ts timestamp. New rows go through a prepared INSERT, with IDs from an
 * in-memory counter seeded from MAX(MaterialValueID); reads and updates build SQL text. GetLatest
 * and Update work as a pair: a missing value comes back with MaterialValueID 0, and Update turns
 * that into an insert.
 */
using SharedStructures;

using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;

namespace MaterialLibraryCOM.Handlers
{
	class MaterialValueHandler
	{
		DbCommand command;
		DbParameter paramID;
		DbParameter paramMaterialID;
		DbParameter paramValueTypeID;
		DbParameter paramValue;
		DbParameter parammodify_ts;

		long currentID;
		bool useLookupTable;

		public MaterialValueHandler()
		{
			GetCreateCommand(ConnectionHandler.GetConnection());
			currentID = GetLastID();
		}

		public MaterialValueHandler(DbConnection connection, bool useLookupTable = false)
		{
			this.useLookupTable = useLookupTable;
			GetCreateCommand(connection);
			currentID = GetLastID();
		}

		/// <summary>
		/// Returns 0.0 when the returned text does not parse as a double under the current culture.
		/// </summary>
		public double GetMaterialValue(long MaterialID, long ValueTypeID)
		{
			string query = $@"Select Value FROM tblMaterialValue WHERE MaterialID = {MaterialID} AND ValueTypeID = {ValueTypeID}";

			var str = Database.getSingleDBValue(query, "0");

			if (double.TryParse(str, out var value))
			{
				return value;
			}
			else
			{
				return 0.0D;
			}
		}

		/// <summary>
		/// When several rows share the pair, the newest by modify_ts wins. With no match, the
		/// result has MaterialValueID 0 and every other field at its default.
		/// </summary>
		public Models.MaterialValue GetLatest(long MaterialID, long ValueTypeID) {
			string query = $@"Select * FROM tblMaterialValue WHERE MaterialID = {MaterialID} AND ValueTypeID = {ValueTypeID} ORDER BY modify_ts desc";

			var dt = Database.executeSQL(query, false);

			if (dt.Tables[0].Rows.Count == 0) {
				return new Models.MaterialValue {
					MaterialValueID = 0
				};
			}

			var row = dt.Tables[0].Rows[0];


			return new Models.MaterialValue {
				MaterialValueID = row.Field<long>("MaterialValueID"),
				MaterialID = row.Field<long>("MaterialID"),
				ValueTypeID = row.Field<long>("ValueTypeID"),
				Value = row.Field<double>("Value"),
				modify_ts = row.Field<DateTime>("modify_ts"),
			};
		}

		/// <summary>
		/// Pre-increments the counter, so if MAX(MaterialValueID) was 9 the first insert gets 10,
		/// which is returned.
		/// </summary>
		public long Create(Models.MaterialValue mat) {

			paramID.Value = ++currentID;
			paramMaterialID.Value = mat.MaterialID;
			paramValueTypeID.Value = mat.ValueTypeID;
			paramValue.Value = mat.Value;
			parammodify_ts.Value = mat.modify_ts;
			command.ExecuteNonQuery();
			return currentID;
		}

		long GetLastID()
		{
			var ret = SharedStructures.Database.getSingleDBValue("SELECT MAX(MaterialValueID) FROM tblMaterialValue", "");

			return long.Parse(string.IsNullOrWhiteSpace(ret) ? "0" : ret);
		}

		/// <summary>
		/// A MaterialValueID of 0 means the value is not yet stored, so the call inserts and
		/// returns the new ID; otherwise the row is rewritten and its own ID returned. Value uses
		/// the invariant culture, and modify_ts is sent as yyyy-MM-dd HH:mm:ss text through
		/// SQLite's datetime().
		/// </summary>
		public long Update(Models.MaterialValue mat) {
			if (mat.MaterialValueID == 0)
				return Create(mat);


			Database.executeSQL($@"UPDATE tblMaterialValue SET
                MaterialID = '{mat.MaterialID}',
                ValueTypeID = '{mat.ValueTypeID}',
                Value = '{mat.Value.ToString(CultureInfo.InvariantCulture)}',
                modify_ts = datetime('{mat.modify_ts.ToString(@"yyyy-MM-dd HH:mm:ss")}')
            WHERE
                MaterialValueID = {mat.MaterialValueID}", false);

			return mat.MaterialValueID;

		}

		public static void Delete(long MaterialValueID) {

			Database.executeSQL($@"DELETE FROM tblMaterialValue WHERE MaterialValueID = {MaterialValueID}", false);
		}

		/// <summary>
		/// Built once per instance; later calls return the same command with its stored parameters.
		/// </summary>
		DbCommand GetCreateCommand(DbConnection connection)
		{
			if (command != null)
				return command;

			command = connection.CreateCommand();

			command.CommandText = @"INSERT INTO tblMaterialValue
				    (MaterialValueID, MaterialID, ValueTypeID, Value, modify_ts)
			        VALUES
				    (@MaterialValueID, @MaterialID, @ValueTypeID, @Value, @modify_ts)";

			paramID = command.CreateParameter();
			paramID.ParameterName = "@MaterialValueID";
			command.Parameters.Add(paramID);

			paramMaterialID = command.CreateParameter();
			paramMaterialID.ParameterName = "@MaterialID";
			command.Parameters.Add(paramMaterialID);

			paramValueTypeID = command.CreateParameter();
			paramValueTypeID.ParameterName = "@ValueTypeID";
			command.Parameters.Add(paramValueTypeID);

			paramValue = command.CreateParameter();
			paramValue.ParameterName = "@Value";
			command.Parameters.Add(paramValue);

			parammodify_ts = command.CreateParameter();
			parammodify_ts.ParameterName = "@modify_ts";
			command.Parameters.Add(parammodify_ts);

			return command;
		}
	}
}
