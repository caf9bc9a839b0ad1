using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using MaterialLibraryCOM;
using MaterialLibraryCOM.Handlers;
using MaterialLibraryCOM.Models;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// Gives each test its own copy of the shipped database, made current the way a caller does it:
    /// a MaterialLibrary.config naming it, then APIFactory.Initialize.
    /// </summary>
    internal static class TestDatabase
    {
        public static string ShippedDatabase => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "VelveVelMaterials.meb");

        public static string FilePath { get; private set; }

        /// <summary>
        /// A shop with two classes, two duties, two operations (turning and op 9, end milling),
        /// two tools, three active materials and one inactive one, and turning speeds and feeds for
        /// 1018 in three rows of one range.
        /// </summary>
        public const string Shop = @"
            INSERT INTO tblUnit (UnitID, UnitName) VALUES (1, ''), (2, 'SFM'), (3, 'IPR'), (7, 'IPM'), (9, 'in');
            INSERT INTO tblMaterialClass (MaterialClassID, ClassName) VALUES (1, 'Steel'), (2, 'Aluminum'), (3, 'Plastics');
            INSERT INTO tblMaterialDuty (MaterialDutyID, DutyName) VALUES (1, 'Light duty'), (2, 'Medium duty');
            INSERT INTO tblMaterialSFOp (OpID, OpName, OpOrigID, RangeCols) VALUES (1, 'Turning', 11, 4), (9, 'End milling', 9, 4), (5, 'Hidden', 5, 4);
            UPDATE tblMaterialSFOp SET MainActiveFlag = 0 WHERE OpID = 5;
            INSERT INTO tblMaterialSFOpLabel (OpID, Label1, Label1UnitID, Label2, Label2UnitID, Label3, Label3UnitID, Label4, Label4UnitID)
                VALUES (1, 'Diameter', 9, 'Speed', 2, 'Feed', 3, 'Feed rate', 7), (9, 'Diameter', 9, 'Speed', 2, 'Feed', 3, 'Feed rate', 7);
            INSERT INTO tblMaterialToolName (ToolNameID, ToolName) VALUES (1, 'Carbide'), (2, 'HSS');
            INSERT INTO tblMaterial (MaterialID, CommonName, UnifiedNumber, Description, MaterialClassID, MaterialDutyID, Density, PrimaryFlag, MATINDEX)
                VALUES (1, '1018', 'G10180', 'Low carbon', 1, 1, 0.284, 1, 30),
                       (2, '4140', 'G41400', NULL, 1, 1, 0.284, 0, 10),
                       (3, '6061', 'A96061', NULL, 2, 1, 0.098, 1, 20);
            INSERT INTO tblMaterial (MaterialID, CommonName, MaterialClassID, MaterialDutyID, ActiveFlag, MATINDEX) VALUES (4, 'Retired', 1, 1, 0, 40);
            INSERT INTO tblMaterialSF (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, Measure1, Measure2, Measure3, Measure4)
                VALUES (1, 1, 1, 1, 0, '0', 0.25, 300, 0.002, 0.6),
                       (1, 1, 1, 1, 0, '0', 0.5, 350, 0.004, 1.2),
                       (1, 1, 1, 1, 0, '0', 1.0, 400, 0.006, 1.8);";

        /// <summary>
        /// Copies the shipped database (or makes an empty file when shipped is false), runs the
        /// given SQL on it and initializes the library on it.
        /// </summary>
        public static APIUtils Create(string sql = Shop, bool metric = false, bool checkUpgrade = false, bool shipped = true)
        {
            string folder = Path.Combine(Path.GetTempPath(), "materials-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            FilePath = Path.Combine(folder, "materials.meb");
            if (shipped)
            {
                File.Copy(ShippedDatabase, FilePath);
            }
            else
            {
                SQLiteConnection.CreateFile(FilePath);
            }
            Run(sql);

            string config = Path.Combine(folder, "MaterialLibrary.config");
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<MaterialLibraryConfigSettings MetricMode=\"" + metric
                + "\" DecimalPrecision=\"4\" DBPath=\"" + FilePath + "\" DBType=\"SQLite\" Language=\"Default\" ApplicationSetting=\"Default\" />");

            // The library keeps one shared connection: close it so that it opens on the new file.
            ConnectionHandler.GetConnection().Close();
            return APIFactory.Initialize(config, checkUpgrade);
        }

        public static void Run(string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + FilePath))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + FilePath))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }

        public static long Count(string sql)
        {
            return Convert.ToInt64(Scalar(sql));
        }

        /// <summary>
        /// The rows of a query, each as its columns joined with '|', in the query's order.
        /// </summary>
        public static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var conn = new SQLiteConnection("Data Source=" + FilePath))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(string.Join("|", values));
                    }
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// Records each report at once, on the reporting thread.
    /// </summary>
    internal class ProgressLog : IProgress<ProgressHolder>
    {
        public List<ProgressHolder> Reports { get; } = new List<ProgressHolder>();

        public void Report(ProgressHolder value)
        {
            Reports.Add(value);
        }
    }
}
