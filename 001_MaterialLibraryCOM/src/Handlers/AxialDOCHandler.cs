/*
 * Stores and reads rows of tblSFAxial, each keyed by MaterialID, ToolNameID, MachineDutyID and
 * OpID and holding an axial percent buried with a feed rate percent. An instance builds one
 * parameterized insert on the connection it is given and reuses it for every Create call. The
 * static methods build SQL text and run it through SharedStructures.Database. GetCutterModifier
 * calls GetSingleAxialDOCValues, which calls GetAxialDOC, to turn a cut depth into a feed rate
 * percent. The add, update and delete methods narrow their WHERE clauses through
 * SetSQLStatementIf, where an ID of zero means no filter on that column.
 */
using System.Data.Common;
using System.Globalization;
using System.Data;

namespace MaterialLibraryCOM.Handlers {
	public class AxialDOCHandler {

		/// <summary>
		/// Built once by GetCreateCommand; the six parameter fields below belong to it and are set
		/// again on each Create.
		/// </summary>
		private DbCommand createCommand;
		private DbParameter paramMaterialID;
		private DbParameter paramToolNameID;
		private DbParameter paramMachineDutyID;
		private DbParameter paramOpID;
		private DbParameter paramAxialPercentBuried;
		private DbParameter paramFeedRatePercent;


		/// <summary>
		/// The command stays bound to this connection, so every Create on the instance runs on it.
		/// </summary>
		public AxialDOCHandler(DbConnection connection, bool useLookupTable = false) {
			GetCreateCommand(connection);
		}

		/// <summary>
		/// Returns no ID; the table is left to assign AxialMeasureID.
		/// </summary>
		public void Create(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double AxialPercentBuried, double FeedRatePercent) {
			paramMaterialID.Value = MaterialID;
			paramToolNameID.Value = ToolNameID;
			paramMachineDutyID.Value = MachineDutyID;
			paramOpID.Value = OpID;
			paramAxialPercentBuried.Value = AxialPercentBuried;
			paramFeedRatePercent.Value = FeedRatePercent;

			createCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Runs through the shared database helper rather than the instance's connection, and
		/// removes rows for every key combination.
		/// </summary>
		public void ClearAll() {
			SharedStructures.Database.executeSQL(@"DELETE FROM tblSFAxial", false);
		}

		/// <summary>
		/// The ascending order on AxialPercentBuried is what lets GetSingleAxialDOCValues stop at
		/// the shallowest row that covers the depth.
		/// </summary>
		public static DataSet GetAxialDOC(long MaterialID, long ToolNameID, long MachineDutyID, long OpID) {
			DataSet ds = new DataSet();
			SharedStructures.Database.FillDataSet(ds, "axial", string.Format(@"SELECT AxialMeasureID, AxialPercentBuried, FeedRatePercent FROM tblSFAxial WHERE MaterialID = {0} AND ToolNameID = {1} AND MachineDutyID = {2} AND OpID = {3} ORDER BY AxialPercentBuried ASC",MaterialID, ToolNameID, MachineDutyID, OpID));

			return ds;
		}

		/// <summary>
		/// Returns [percent buried, feed rate percent] for the first row whose allowed depth
		/// reaches the requested depth.
		/// </summary>
		public static double[] GetSingleAxialDOCValues(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double cutterDiameter, double depth) {
			DataSet data = GetAxialDOC(MaterialID, ToolNameID, MachineDutyID, OpID);

			double[] axialMeasures = new double[2];
			foreach (DataRow row in data.Tables[0].Rows) {
				axialMeasures[0] = row.Field<double>("AxialPercentBuried");
				axialMeasures[1] = row.Field<double>("FeedRatePercent");

				// The allowed depth is the diameter times the percent, with 0.05% extra so a depth
				// just over the line still matches. For example, diameter 10 and depth 5: a 25%
				// row allows 2.50125 and is passed over, while a 50% row allows 5.0025 and is
				// returned.
				if (axialMeasures[0] > 0 && depth <= cutterDiameter * (axialMeasures[0] / 100) * 1.0005) {
					return axialMeasures;
				}
			}

			// Reached when no row matched: the array then holds the last row, the deepest, or [0,
			// 0] when there are no rows.
			return axialMeasures;
		}

		/// <summary>
		/// A depth of zero or less returns 100 at once, without a query.
		/// </summary>
		public static double GetCutterModifier(long MaterialID, long ToolNameID, long MachineDutyID, long OpID,
			double cutterDiameter, double depth = 0) {
			if (depth <= 0) {
				return 100;
			}

			double[] axialMeasures =
				GetSingleAxialDOCValues(MaterialID, ToolNameID, MachineDutyID, OpID, cutterDiameter, depth);

			// A zero feed percent, as when there are no rows, falls back to 100.
			if (axialMeasures[1] > 0) {
				return axialMeasures[1];
			}

			return 100;
		}

        public static DataSet GetAxialDOC(long AxialMeasureID) {
            DataSet ds = new DataSet();
            SharedStructures.Database.FillDataSet(ds, "axial", string.Format(@"SELECT * FROM tblSFAxial WHERE AxialMeasureID = {0}",AxialMeasureID));

            return ds;
        }

		/// <summary>
		/// Inserts one row for each distinct key combination in tblMaterialSF that matches the
		/// nonzero IDs; with all IDs zero, every combination gets the new values.
		/// </summary>
		public static void AddAxialDOC(long MaterialID, long ToolNameID, long MachineDutyID, long OpID,
			double axialPercentBuried, double feedRatePercent) {
            string command = @"INSERT INTO tblSFAxial (MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent) 
                        SELECT DISTINCT SF.MaterialID, SF.ToolNameID, SF.MachineDutyID, SF.OpID, "
                        + axialPercentBuried.ToString(CultureInfo.InvariantCulture) + ", "
                        + feedRatePercent.ToString(CultureInfo.InvariantCulture) + " FROM tblMaterialSF SF ";

            // WHERE is added only when some ID is positive, since only then will a condition
            // follow.
            command += (MaterialID > 0 || ToolNameID > 0 || MachineDutyID > 0 || OpID > 0) ? " WHERE " : "";

            // Starts false so the first condition gets no AND. For example, MaterialID 3 and OpID
            // 7 give "WHERE MaterialID = 3 AND OpID = 7".
            bool andFlag = false;
            SetSQLStatementIf(ref command, "MaterialID", MaterialID, ref andFlag);
            SetSQLStatementIf(ref command, "ToolNameID", ToolNameID, ref andFlag);
            SetSQLStatementIf(ref command, "MachineDutyID", MachineDutyID, ref andFlag);
            SetSQLStatementIf(ref command, "OpID", OpID, ref andFlag);

			SharedStructures.Database.executeSQL(command, false);
		}

        /// <summary>
        /// Invariant culture keeps a decimal point in the SQL whatever the machine's locale.
        /// </summary>
        public static void UpdateAxialDOC(long AxialMeasureID, double axialPercentBuried, double feedRatePercent) {
            SharedStructures.Database.executeSQL(
                string.Format(@"UPDATE tblSFAxial SET AxialPercentBuried = {0}, FeedRatePercent = {1} 
                        WHERE AxialMeasureID = {2}",
                        axialPercentBuried.ToString(CultureInfo.InvariantCulture), feedRatePercent.ToString(CultureInfo.InvariantCulture), AxialMeasureID), false);
        }

		/// <summary>
		/// Changes every row that shares the given row's AxialPercentBuried, narrowed by any
		/// nonzero IDs, not just that one row.
		/// </summary>
		public static void UpdateAxialDOC(long AxialMeasureID, long MaterialID, long ToolNameID, long MachineDutyID, long OpID,
			double axialPercentBuried, double feedRatePercent) {
			string sqlCommand = string.Format(@"UPDATE tblSFAxial SET AxialPercentBuried = {0}, FeedRatePercent = {1} WHERE AxialPercentBuried = (SELECT AxialPercentBuried FROM tblSFAxial WHERE AxialMeasureID = {2})",
				axialPercentBuried.ToString(CultureInfo.InvariantCulture), feedRatePercent.ToString(CultureInfo.InvariantCulture), AxialMeasureID);

			// True because the WHERE already holds a condition, so each added filter needs AND.
			bool andFlag = true;
			SetSQLStatementIf(ref sqlCommand, "MaterialID", MaterialID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "ToolNameID", ToolNameID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "MachineDutyID", MachineDutyID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "OpID", OpID, ref andFlag);

			SharedStructures.Database.executeSQL(sqlCommand, false);

		}

		/// <summary>
		/// Removes every row with the same percent buried as the given row within the nonzero ID
		/// filters, as UpdateAxialDOC does.
		/// </summary>
		public static void DeleteAxialDOC(long AxialMeasureID, long MaterialID, long ToolNameID, long MachineDutyID, long OpID) {
			string sqlCommand = string.Format(@"DELETE FROM tblSFAxial WHERE AxialPercentBuried = (SELECT AxialPercentBuried FROM tblSFAxial WHERE AxialMeasureID = {0}) ", AxialMeasureID);

			bool andFlag = true;
			SetSQLStatementIf(ref sqlCommand, "MaterialID", MaterialID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "ToolNameID", ToolNameID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "MachineDutyID", MachineDutyID, ref andFlag);
			SetSQLStatementIf(ref sqlCommand, "OpID", OpID, ref andFlag);

			SharedStructures.Database.executeSQL(sqlCommand, false);
		}

		public static void DeleteAxialDOC(long AxialMeasureID) {
			SharedStructures.Database.executeSQL(string.Format(@"DELETE FROM tblSFAxial WHERE AxialMeasureID = {0}", AxialMeasureID), false);
		}

		/// <summary>
		/// Gets the command used for inserting Axial DOC entries
		/// </summary>
		private DbCommand GetCreateCommand(DbConnection connection) {
			// Returns the existing command on a repeat call, so the parameters are not made twice.
			if (createCommand != null) {
				return createCommand;
			}

			createCommand = connection.CreateCommand();
			createCommand.CommandText = @"INSERT INTO tblSFAxial (MaterialID, ToolNameID, MachineDutyID, OpID, AxialPercentBuried, FeedRatePercent) 
                                        VALUES
                                        (@MaterialID, @ToolNameID, @MachineDutyID, @OpID, @AxialPercentBuried, @FeedRatePercent) ";

			paramMaterialID = createCommand.CreateParameter();
			paramMaterialID.ParameterName = "@MaterialID";
			createCommand.Parameters.Add(paramMaterialID);

			paramToolNameID = createCommand.CreateParameter();
			paramToolNameID.ParameterName = "@ToolNameID";
			createCommand.Parameters.Add(paramToolNameID);

			paramMachineDutyID = createCommand.CreateParameter();
			paramMachineDutyID.ParameterName = "@MachineDutyID";
			createCommand.Parameters.Add(paramMachineDutyID);

			paramOpID = createCommand.CreateParameter();
			paramOpID.ParameterName = "@OpID";
			createCommand.Parameters.Add(paramOpID);

			paramAxialPercentBuried = createCommand.CreateParameter();
			paramAxialPercentBuried.ParameterName = "@AxialPercentBuried";
			createCommand.Parameters.Add(paramAxialPercentBuried);

			paramFeedRatePercent = createCommand.CreateParameter();
			paramFeedRatePercent.ParameterName = "@FeedRatePercent";
			createCommand.Parameters.Add(paramFeedRatePercent);

			return createCommand;
		}

		/// <summary>
		/// Appends " name = value" when value is nonzero, with AND first if a condition already
		/// exists, then sets andFlag so later conditions get AND.
		/// </summary>
		private static void SetSQLStatementIf(ref string sql, string name, long value, ref bool andFlag) {
			if (value != 0) {
				sql += andFlag ? " AND " : "";
				sql += string.Format(" {0} = {1}", name, value);
				andFlag = true;
			}
		}
	}
}
