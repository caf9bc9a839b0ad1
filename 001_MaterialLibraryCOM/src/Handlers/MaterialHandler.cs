/*
 * Reads, inserts, updates and deletes rows of tblMaterial. Inserts go through one parameterized
 * INSERT command that is built once per instance on the given connection. Its MaterialID comes
 * from an in-memory counter seeded from MAX(MaterialID) when the handler is constructed. Reads,
 * updates and deletes build SQL text through SharedStructures.Database, quoting text with Escape.
 * When useLookupTable is set, a CommonName-to-MaterialID dictionary with lowercased keys is loaded
 * first and kept in step by Create and ClearAll, so GetID and GetOrCreate can resolve names
 * without querying the table.
 */
using MaterialLibraryCOM.Models;

using SharedStructures;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace MaterialLibraryCOM.Handlers
{
	/// <summary>
	/// Each instance holds its own command and ID counter, so one instance should serve a run of
	/// inserts. A second instance starts counting from whatever MAX(MaterialID) is when it is
	/// constructed.
	/// </summary>
	class MaterialHandler
	{
		/// <summary>
		/// The ValueTypeIDs of tblMaterialValue that the upgrade seeds and the import writes.
		/// </summary>
		public enum ScrapValueTypes
		{
			ScrapValue = 1,
			AverageCost = 2
		}

		/// <summary>
		/// Maps lowercased CommonName to MaterialID. It stays null until PopulateDictionary runs,
		/// or until ClearAll assigns an empty one with the lookup table on.
		/// </summary>
		Dictionary<string, long> IDs;

		/// <summary>
		/// INSERT command shared by both Create overloads; only its parameter values change between
		/// calls, so GetCreateCommand must have built it before any Create.
		/// </summary>
		DbCommand command;
		DbParameter paramID;
		DbParameter paramCommonName;
		DbParameter paramUNS;
		DbParameter paramASTM;
		DbParameter paramSAE;
		DbParameter paramMaterialClassID;
		DbParameter paramMaterialDutyID;
		DbParameter paramDensity;
		DbParameter paramHPTurn;
		DbParameter paramHPDrill;
		DbParameter paramHPMill;
		DbParameter paramMATINDEX;

		/// <summary>
		/// Last MaterialID handed out. Create pre-increments it, so with a table whose maximum ID
		/// is 41 the next insert gets 42.
		/// </summary>
		long currentID;
		/// <summary>
		/// Set only by the connection constructor. When false, IDs is not loaded at construction
		/// and GetID queries the table on every call.
		/// </summary>
		bool useLookupTable;

		/// <summary>
		/// Uses the connection from ConnectionHandler and leaves the lookup table off.
		/// </summary>
		public MaterialHandler()
		{
			GetCreateCommand(ConnectionHandler.GetConnection());
			currentID = GetLastID();
		}

		public MaterialHandler(DbConnection connection, bool useLookupTable = false)
		{
			this.useLookupTable = useLookupTable;
			// The dictionary is loaded before the command and counter are set up, so GetID can
			// answer from memory from its first call.
			if (useLookupTable)
				PopulateDictionary();
			GetCreateCommand(connection);
			currentID = GetLastID();
		}

		/// <summary>
		/// Doubles each single quote so text such as it's becomes it''s inside a quoted SQL
		/// literal. Null comes back as null, which concatenation and interpolation then write as
		/// empty text.
		/// </summary>
		static string Escape(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// Loads the dictionary on first use if it is still null. It returns the live instance, so
		/// callers see entries that Create adds later with the lookup table on.
		/// </summary>
		public Dictionary<string, long> GetAllIDs()
		{
			if (IDs == null)
				PopulateDictionary();

			return IDs;
		}

		public long GetID(string CommonName)
		{
			// With the lookup table on, the name is matched through its lowercased key; otherwise
			// the table is queried by the CommonName text.
			if (useLookupTable)
			{
				return GetIDLocal(CommonName);
			}
			else
			{
				// long.Parse throws if the returned text is not a whole number.
				return long.Parse(SharedStructures.Database.getSingleDBValue("Select MaterialID, CommonName FROM tblMaterial WHERE CommonName = '" + Escape(CommonName) + "'", "0"));
			}
		}

		public static long GetIDByIndex(long MATINDEX)
		{
			return long.Parse(SharedStructures.Database.getSingleDBValue($@"SELECT MaterialID FROM tblMaterial WHERE MATINDEX = {MATINDEX}", "0"));
		}

		/// <summary>
		/// Returns 0 for an unknown name, which GetOrCreate reads as not found, since the counter
		/// issues IDs from 1 upward.
		/// </summary>
		long GetIDLocal(string CommonName)
		{
			// CommonName must not be null and IDs must already be loaded. The key is lowercased to
			// match how PopulateDictionary and Create store names.
			if (IDs.TryGetValue(CommonName.ToLower(), out var id))
			{
				return id;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Null Density or horsepower columns become 0: Field&lt;double?&gt; is checked first
		/// because Field&lt;double&gt; throws on DBNull.
		/// </summary>
		public Models.MaterialBaseInfo[] GetAllMaterialsBaseInfo() {

			var dt = SharedStructures.Database.executeSQL(@"SELECT
            *
            FROM
                tblMaterial 
            ORDER BY
                CommonName ASC", false);

			var list = new List<Models.MaterialBaseInfo>();
			foreach (System.Data.DataRow row in dt.Tables[0].Rows)
			{
				list.Add(new Models.MaterialBaseInfo {
					MaterialID = row.Field<long>("MaterialID"),
					CommonName = row.Field<string>("CommonName"),
					Description = row.Field<string>("Description"),
					MaterialClassID = row.Field<long>("MaterialClassID"),
					MATINDEX = row.Field<long>("MATINDEX"),

					Density = row.Field<double?>("Density") != null ? row.Field<double>("Density") : 0,
					HPTurn = row.Field<double?>("HPTurn") != null ? row.Field<double>("HPTurn") : 0,
					HPDrill = row.Field<double?>("HPDrill") != null ? row.Field<double>("HPDrill") : 0,
					HPMill = row.Field<double?>("HPMill") != null ? row.Field<double>("HPMill") : 0,
				});
			}

			return list.ToArray();

		}

		/// <summary>
		/// When no row has that name, this returns a default MaterialBaseInfo rather than null, so
		/// callers should check MaterialID. If several rows match, only the first is used.
		/// </summary>
		public Models.MaterialBaseInfo GetMaterialBaseInfo(string CommonName) {

			var dt = SharedStructures.Database.executeSQL(@"SELECT
            *
            FROM
                tblMaterial 
            WHERE
                CommonName = '" + Escape(CommonName) + @"'
            ORDER BY
                CommonName ASC", false);

			if (dt.Tables[0].Rows.Count == 0)
			{
					return new MaterialBaseInfo();
			}

			var row = dt.Tables[0].Rows[0];
			var ret = new Models.MaterialBaseInfo {
				MaterialID = row.Field<long>("MaterialID"),
				CommonName = row.Field<string>("CommonName"),
				Description = row.Field<string>("Description"),
				MaterialClassID = row.Field<long>("MaterialClassID"),
				MATINDEX = row.Field<long>("MATINDEX"),

				Density = row.Field<double?>("Density") != null ? row.Field<double>("Density") : 0,
				HPTurn = row.Field<double?>("HPTurn") != null ? row.Field<double>("HPTurn") : 0,
				HPDrill = row.Field<double?>("HPDrill") != null ? row.Field<double>("HPDrill") : 0,
				HPMill = row.Field<double?>("HPMill") != null ? row.Field<double>("HPMill") : 0,
			};

			return ret;
		}

		public Models.MaterialLibraryManageObject[] GetAllMaterialsInfo() {

			var dt = SharedStructures.Database.executeSQL(@"SELECT
                *
            FROM
                tblMaterial 
            ORDER BY
                MATINDEX ASC", false);

			var list = new List<Models.MaterialLibraryManageObject>(dt.Tables.Count);

			// An empty table yields a one-element array holding a default object, not an empty
			// array.
			if (dt.Tables[0].Rows.Count == 0)
			{
				list.Add(new Models.MaterialLibraryManageObject());
				return list.ToArray();
			}

			foreach (System.Data.DataRow row in dt.Tables[0].Rows)
			{
				list.Add(new MaterialLibraryManageObject
				{
					MaterialID = row.Field<long>("MaterialID"),

					CommonName = row.Field<string>("CommonName"),
					UnifiedNumber = row.Field<string>("UnifiedNumber"),
					ASTM = row.Field<string>("ASTM"),
					SAE = row.Field<string>("SAE"),
					Description = row.Field<string>("Description"),
					MaterialClassID = row.Field<long>("MaterialClassID"),
					MaterialDutyID = row.Field<long>("MaterialDutyID"),

					Density = row.Field<double?>("Density") != null ? row.Field<double>("Density") : 0,
					HPTurn = row.Field<double?>("HPTurn") != null ? row.Field<double>("HPTurn") : 0,
					HPDrill = row.Field<double?>("HPDrill") != null ? row.Field<double>("HPDrill") : 0,
					HPMill = row.Field<double?>("HPMill") != null ? row.Field<double>("HPMill") : 0,

					MaterialName5 = row.Field<string>("MaterialName5"),
					MaterialName6 = row.Field<string>("MaterialName6"),
					MaterialName7 = row.Field<string>("MaterialName7"),
					MaterialName8 = row.Field<string>("MaterialName8"),
					MaterialName9 = row.Field<string>("MaterialName9"),
					MaterialName10 = row.Field<string>("MaterialName10"),

					Comments = row.Field<string>("Comments"),
					MFactor = row.Field<long>("MFactor"),
					PrimaryFlag = row.Field<long>("PrimaryFlag"),
					ActiveFlag = row.Field<long>("ActiveFlag"),

					MATINDEX = row.Field<long>("MATINDEX"),
				});
			}

			return list.ToArray();
		}

		/// <summary>
		/// The lookup dictionary is emptied to match the table, but currentID keeps its value, so
		/// new rows continue numbering after the old maximum.
		/// </summary>
		public void ClearAll()
		{
			SharedStructures.Database.executeSQL($@"DELETE FROM tblMaterial", false);

			if (useLookupTable)
				IDs = new Dictionary<string, long>();
		}

		/// <summary>
		/// Description, MaterialName5 to 10, Comments, MFactor and the flags are not part of this
		/// INSERT. With the lookup table on, IDs.Add throws if a name with the same lowercase form
		/// is already present, and this happens after the row has been inserted.
		/// </summary>
		public long Create(Models.MaterialLibraryManageObject mat, long MATINDEX) {

			paramID.Value = ++currentID;
			paramCommonName.Value = mat.CommonName;
			paramUNS.Value = mat.UnifiedNumber;
			paramASTM.Value = mat.ASTM;
			paramSAE.Value = mat.SAE;
			paramMaterialDutyID.Value = mat.MaterialDutyID;
			paramMaterialClassID.Value = mat.MaterialClassID;
			paramDensity.Value = mat.Density;
			paramHPTurn.Value = mat.HPTurn;
			paramHPDrill.Value = mat.HPDrill;
			paramHPMill.Value = mat.HPMill;
			paramMATINDEX.Value = MATINDEX;
			command.ExecuteNonQuery();

			if (useLookupTable)
			{
				IDs.Add(mat.CommonName.ToLower(), currentID);
			}

			return currentID;
		}

		/// <summary>
		/// Same insert as the object overload, with name1 to name4 bound to CommonName,
		/// UnifiedNumber, ASTM and SAE.
		/// </summary>
		public long Create(string name1, string name2, string name3, string name4, double density, double hpturn, double hpdrill, double hpmill, long mClass, long mDuty, long mIndex) {

			paramID.Value = ++currentID;
			paramCommonName.Value = name1;
			paramUNS.Value = name2;
			paramASTM.Value = name3;
			paramSAE.Value = name4;
			paramMaterialDutyID.Value = mDuty;
			paramMaterialClassID.Value = mClass;
			paramDensity.Value = density;
			paramHPTurn.Value = hpturn;
			paramHPDrill.Value = hpdrill;
			paramHPMill.Value = hpmill;
			paramMATINDEX.Value = mIndex;
			command.ExecuteNonQuery();

			if (useLookupTable)
			{
				IDs.Add(name1.ToLower(), currentID);
			}

			return currentID;
		}

		/// <summary>
		/// Only name1 is compared, so when the name already exists its ID is returned and the other
		/// arguments are ignored.
		/// </summary>
		public long GetOrCreate(string name1, string name2, string name3, string name4, double density, double hpturn, double hpdrill, double hpmill, long mClass, long mDuty, long mIndex)
		{
			var ID = GetID(name1);

			if (ID > 0)
				return ID;

			return Create(name1, name2, name3, name4, density, hpturn, hpdrill, hpmill, mClass, mDuty, mIndex);
		}

		/// <summary>
		/// MAX over an empty table gives no value; blank text is treated as 0, so the first Create
		/// issues ID 1.
		/// </summary>
		long GetLastID()
		{
			var ret = SharedStructures.Database.getSingleDBValue("SELECT MAX(MaterialID) FROM tblMaterial", "");

			return long.Parse(string.IsNullOrWhiteSpace(ret) ? "0" : ret);
		}

		/// <summary>
		/// Rewrites the editable columns of one row, found by MaterialID. MaterialDutyID, MATINDEX,
		/// PrimaryFlag and ActiveFlag are left as they are, and the lookup dictionary is not
		/// updated for a renamed CommonName. Doubles use the invariant culture, so 7.85 is written
		/// with a dot even where the current culture uses a comma, which would otherwise split the
		/// SQL value.
		/// </summary>
		public void Update(MaterialLibraryManageObject mat) {
			Database.executeSQL($@"UPDATE tblMaterial SET
                CommonName = '{Escape(mat.CommonName)}',
                UnifiedNumber = '{Escape(mat.UnifiedNumber)}',
                ASTM = '{Escape(mat.ASTM)}',
                SAE = '{Escape(mat.SAE)}',
                Description = '{Escape(mat.Description)}',
                MaterialClassID = {mat.MaterialClassID},
                Density = {mat.Density.ToString(CultureInfo.InvariantCulture)},
                HPTurn = {mat.HPTurn.ToString(CultureInfo.InvariantCulture)},
                HPDrill = {mat.HPDrill.ToString(CultureInfo.InvariantCulture)},
                HPMill = {mat.HPMill.ToString(CultureInfo.InvariantCulture)},
                MaterialName5 = '{Escape(mat.MaterialName5)}',
                MaterialName6 = '{Escape(mat.MaterialName6)}',
                MaterialName7 = '{Escape(mat.MaterialName7)}',
                MaterialName8 = '{Escape(mat.MaterialName8)}',
                MaterialName9 = '{Escape(mat.MaterialName9)}',
                MaterialName10 = '{Escape(mat.MaterialName10)}',
                Comments = '{Escape(mat.Comments)}',
                MFactor = {mat.MFactor.ToString(CultureInfo.InvariantCulture)}
            WHERE
                MaterialID = {mat.MaterialID}", false);

		}

		/// <summary>
		/// Static, so it touches no instance's dictionary or counter.
		/// </summary>
		public static void Delete(long MaterialID) {

			Database.executeSQL($@"DELETE FROM tblMaterial WHERE MaterialID = {MaterialID}", false);
		}

		/// <summary>
		/// Builds IDs from every row. Two names that are equal after lowercasing make
		/// Dictionary.Add throw, and a null CommonName makes ToLower throw.
		/// </summary>
		void PopulateDictionary()
		{
			var da = SharedStructures.Database.GetDataAdapter("Select MaterialID, CommonName FROM tblMaterial", "");
			var ds = new System.Data.DataSet();
			da.Fill(ds);
			IDs = new Dictionary<string, long>(ds.Tables[0].Rows.Count);

			foreach(System.Data.DataRow row in ds.Tables[0].Rows)
			{
				IDs.Add(row.Field<string>("CommonName").ToLower(), row.Field<long>("MaterialID"));
			}
		}

		DbCommand GetCreateCommand(DbConnection connection)
		{
			if (command != null)
				return command;

			command = connection.CreateCommand();
			command.CommandText = @"INSERT INTO tblMaterial
				    (MaterialID, CommonName, UnifiedNumber, ASTM, SAE, MaterialClassID, MaterialDutyID, Density, HPTurn, HPDrill, HPMill, MATINDEX)
			        VALUES
				    (@MaterialID, @Name1, @Name2, @Name3, @Name4, @MaterialClassID, @MaterialDutyID, @Density, @HPTurn, @HPDrill, @HPMill, @MATINDEX)";

			paramID = command.CreateParameter();
			paramID.ParameterName = "@MaterialID";
			command.Parameters.Add(paramID);

			paramCommonName = command.CreateParameter();
			paramCommonName.ParameterName = "@Name1";
			command.Parameters.Add(paramCommonName);

			paramUNS = command.CreateParameter();
			paramUNS.ParameterName = "@Name2";
			command.Parameters.Add(paramUNS);

			paramASTM = command.CreateParameter();
			paramASTM.ParameterName = "@Name3";
			command.Parameters.Add(paramASTM);

			paramSAE = command.CreateParameter();
			paramSAE.ParameterName = "@Name4";
			command.Parameters.Add(paramSAE);

			paramMaterialClassID = command.CreateParameter();
			paramMaterialClassID.ParameterName = "@MaterialClassID";
			command.Parameters.Add(paramMaterialClassID);

			paramMaterialDutyID = command.CreateParameter();
			paramMaterialDutyID.ParameterName = "@MaterialDutyID";
			command.Parameters.Add(paramMaterialDutyID);

			paramDensity = command.CreateParameter();
			paramDensity.ParameterName = "@Density";
			command.Parameters.Add(paramDensity);

			paramHPTurn = command.CreateParameter();
			paramHPTurn.ParameterName = "@HPTurn";
			command.Parameters.Add(paramHPTurn);

			paramHPDrill = command.CreateParameter();
			paramHPDrill.ParameterName = "@HPDrill";
			command.Parameters.Add(paramHPDrill);

			paramHPMill = command.CreateParameter();
			paramHPMill.ParameterName = "@HPMill";
			command.Parameters.Add(paramHPMill);

			paramMATINDEX = command.CreateParameter();
			paramMATINDEX.ParameterName = "@MATINDEX";
			command.Parameters.Add(paramMATINDEX);

			return command;
		}
	}
}
