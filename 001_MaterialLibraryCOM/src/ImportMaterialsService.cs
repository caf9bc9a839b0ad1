/*
 * Loads a legacy Access material library and copies every material row into the tblMaterialImport
 * table of the SQLite database in one transaction. LoadMaterialMDBFile first reads the file
 * through the "MSAccess" connection type, then through "MSAccess97", and finally runs an external
 * converter and reads the converted copy. Speed/feed columns stored as whitespace-separated text
 * or packed binary floats are parsed by SplitSFData and rewritten as pipe-prefixed text by
 * MergeSFData. The static helpers clear the import table, fill it from tblMaterialArchive for one
 * material name, or count its rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SharedStructures;
using MaterialLibraryCOM.Handlers;
using MaterialLibraryCOM.Models;

namespace MaterialLibraryCOM
{
    public class ImportMaterialsService
    {
        public void LoadMaterialMDBFile(string matMDBFilePath, IProgress<ProgressHolder> progress = null, string statusUpdateTemplate = "")
        {
            DataTable OldMaterialData = new DataTable();

            // Checking up front makes a missing or inaccessible file surface as
            // FileNotFoundException rather than as a provider error from one of the read attempts.
            if (!File.Exists(matMDBFilePath))
            {
                throw new FileNotFoundException("Cannot access file " + matMDBFilePath + ". Please verify that it exists and that your user has access to it.");
            }

            // different access file formats can be used.
            try
            {
                OldMaterialData = ExtractOldMatLibDataToDataTable(matMDBFilePath, "MSAccess");
            }
            catch (Exception first_exc)
            {
                // handle the exception for a different access format.
                if (first_exc.GetType() == typeof(OleDbException) && first_exc.Message != "Cannot open a database created with a previous version of your application.") { throw first_exc; }

                // Reaching this point means the first read threw either a non-OleDb exception or
                // an OleDbException whose message is exactly the previous-version text; any other
                // OleDbException was already rethrown.
                try
                {
                    // Order of database tries matter, for faster processing.
                    OldMaterialData = ExtractOldMatLibDataToDataTable(matMDBFilePath, "MSAccess97");
                }
                catch (Exception)
                {
                    // Opening the file directly failed, so convert the access file first.
                    string updatedMatDBFilePath = matMDBFilePath + "_converted2020.mdb";
                    // The converted copy sits beside the source with a fixed suffix; exceptions
                    // from the conversion or from this third read are not caught here and leave
                    // the method.
                    ConvertDatabaseToLatestAccessVersion(matMDBFilePath, updatedMatDBFilePath);
                    OldMaterialData = ExtractOldMatLibDataToDataTable(updatedMatDBFilePath, "MSAccess");
                }
            }

            try
            {
                // The Access data is already fully held in OldMaterialData, so the SQLite
                // connection is the only one open while inserting.
                using (DbConnection SQLConn = Database.CreateSQLConn("SQLite", null))
                {
                    SQLConn.Open();

                    using (DbTransaction transaction = SQLConn.BeginTransaction())
                    {
                        // One command is built and reused for every row; its parameters are
                        // created once below and only their Value changes per row.
                        var cmd = SQLConn.CreateCommand();

                        // The VALUES list must stay in step with the column list: note that the
                        // Misc column is filled from the source Class field through @Class.
                        cmd.CommandText = @"INSERT INTO tblMaterialImport 
                            (MatIndex, ToolName, OpIndex, ClassIndex, RowData, ColData, SFData, Name1, Name2, Name3, Name4, Density, HPTurn, HPDrill, HPMill, Misc, ClassName, EMillRatios, Preference, ScrapValue, ScrapValueDate, AverageCost, AverageCostDate) 
                            VALUES (@MATINDEX, @ToolName, @OpIndex, @ClassIndex, @rowData, @colData, @sfData, @Name1, @Name2, @Name3, @Name4, @Density, @HPTurn, @HPDrill, @HPMill, @Class, @ClassName, @EMillRatios, @Preference, @ScrapValue, @ScrapValueDate, @AverageCost, @AverageCostDate)";

                        DbParameter pMATINDEX = cmd.CreateParameter();
                        pMATINDEX.ParameterName = "@MATINDEX";
                        cmd.Parameters.Add(pMATINDEX);

                        DbParameter pToolName = cmd.CreateParameter();
                        pToolName.ParameterName = "@ToolName";
                        cmd.Parameters.Add(pToolName);

                        DbParameter pOpIndex = cmd.CreateParameter();
                        pOpIndex.ParameterName = "@OpIndex";
                        cmd.Parameters.Add(pOpIndex);

                        DbParameter pClassIndex = cmd.CreateParameter();
                        pClassIndex.ParameterName = "@ClassIndex";
                        cmd.Parameters.Add(pClassIndex);

                        DbParameter pRowData = cmd.CreateParameter();
                        pRowData.ParameterName = "@rowData";
                        cmd.Parameters.Add(pRowData);

                        DbParameter pColData = cmd.CreateParameter();
                        pColData.ParameterName = "@colData";
                        cmd.Parameters.Add(pColData);

                        DbParameter pSFData = cmd.CreateParameter();
                        pSFData.ParameterName = "@sfData";
                        cmd.Parameters.Add(pSFData);

                        DbParameter pName1 = cmd.CreateParameter();
                        pName1.ParameterName = "@Name1";
                        cmd.Parameters.Add(pName1);

                        DbParameter pName2 = cmd.CreateParameter();
                        pName2.ParameterName = "@Name2";
                        cmd.Parameters.Add(pName2);

                        DbParameter pName3 = cmd.CreateParameter();
                        pName3.ParameterName = "@Name3";
                        cmd.Parameters.Add(pName3);

                        DbParameter pName4 = cmd.CreateParameter();
                        pName4.ParameterName = "@Name4";
                        cmd.Parameters.Add(pName4);

                        DbParameter pDensity = cmd.CreateParameter();
                        pDensity.ParameterName = "@Density";
                        cmd.Parameters.Add(pDensity);

                        DbParameter pHPTurn = cmd.CreateParameter();
                        pHPTurn.ParameterName = "@HPTurn";
                        cmd.Parameters.Add(pHPTurn);

                        DbParameter pHPDrill = cmd.CreateParameter();
                        pHPDrill.ParameterName = "@HPDrill";
                        cmd.Parameters.Add(pHPDrill);

                        DbParameter pHPMill = cmd.CreateParameter();
                        pHPMill.ParameterName = "@HPMill";
                        cmd.Parameters.Add(pHPMill);

                        DbParameter pClass = cmd.CreateParameter();
                        pClass.ParameterName = "@Class";
                        cmd.Parameters.Add(pClass);

                        DbParameter pClassName = cmd.CreateParameter();
                        pClassName.ParameterName = "@ClassName";
                        cmd.Parameters.Add(pClassName);

                        DbParameter pEMillRatios = cmd.CreateParameter();
                        pEMillRatios.ParameterName = "@EMillRatios";
                        cmd.Parameters.Add(pEMillRatios);

                        DbParameter pPreference = cmd.CreateParameter();
                        pPreference.ParameterName = "@Preference";
                        cmd.Parameters.Add(pPreference);

                        DbParameter pScrapValue = cmd.CreateParameter();
                        pScrapValue.ParameterName = "@ScrapValue";
                        cmd.Parameters.Add(pScrapValue);

                        DbParameter pScrapValueDate = cmd.CreateParameter();
                        pScrapValueDate.ParameterName = "@ScrapValueDate";
                        cmd.Parameters.Add(pScrapValueDate);

                        DbParameter pAverageCost = cmd.CreateParameter();
                        pAverageCost.ParameterName = "@AverageCost";
                        cmd.Parameters.Add(pAverageCost);

                        DbParameter pAverageCostDate = cmd.CreateParameter();
                        pAverageCostDate.ParameterName = "@AverageCostDate";
                        cmd.Parameters.Add(pAverageCostDate);

                        // Starting at 1 counts the row about to be inserted, so with 4 rows the
                        // reports are 25, 50, 75 and 100; the int cast truncates, so 3 rows give
                        // 33, 66 and 100.
                        double rowsProcessed = 1;
                        foreach (DataRow drMat in OldMaterialData.Rows)
                        {
                            if (progress != null)
                            {
                                var status = statusUpdateTemplate.Replace("@materialName", drMat["Name1"].ToString());
                                progress.Report(new ProgressHolder { status = status, progress = (int)((rowsProcessed * 100) / OldMaterialData.Rows.Count) });
                            }

                            // DataRow.ToString of a DBNull yields an empty string, which
                            // SplitSFData turns into an empty array and MergeSFData into "".
                            // Passing true keeps zero values at their positions if the binary
                            // fallback is used.
                            var rowData = SplitSFData(drMat["RowData"].ToString(), true);
                            var colData = SplitSFData(drMat["ColData"].ToString(), true);
                            var sfData = SplitSFData(drMat["SFData"].ToString(), true);

                            var rowDataMerged = MergeSFData(rowData);
                            var colDataMerged = MergeSFData(colData); 
                            var sfDataMerged = MergeSFData(sfData);
                            var emRatios = MergeSFData(SplitSFData(drMat["EMillRatios"].ToString(), true));

                            // MATINDEX and ToolName are stored as strings, while the numeric and
                            // class fields pass through as the raw cell objects, DBNull included.
                            pMATINDEX.Value = drMat["MATINDEX"].ToString();
                            pToolName.Value = drMat["ToolName"].ToString();
                            pOpIndex.Value = drMat["OpIndex"];
                            pClassIndex.Value = drMat["ClassIndex"];                                       
                            pRowData.Value = rowDataMerged;
                            pColData.Value = colDataMerged;
                            pSFData.Value = sfDataMerged;
                            pName1.Value = drMat["Name1"].ToString();
                            pName2.Value = drMat["Name2"].ToString();
                            pName3.Value = drMat["Name3"].ToString();
                            pName4.Value = drMat["Name4"].ToString();
                            pDensity.Value = drMat["Density"];
                            pHPTurn.Value = drMat["HPTurn"];
                            pHPDrill.Value = drMat["HPDrill"];
                            pHPMill.Value = drMat["HPMill"];
                            pClass.Value = drMat["Class"];
                            pClassName.Value = drMat["ClassName"];
                            pEMillRatios.Value = emRatios;
                            // These five columns go through GetDRValue so a source table lacking
                            // any of them inserts null instead of failing the whole import.
                            pPreference.Value = GetDRValue(drMat, "Preference");
                            pScrapValue.Value = GetDRValue(drMat, "ScrapValue");
                            pScrapValueDate.Value = GetDRValue(drMat, "ScrapValueDate");
                            pAverageCost.Value = GetDRValue(drMat, "AverageCost");
                            pAverageCostDate.Value = GetDRValue(drMat, "AverageCostDate");
                            // If any insert throws, Commit below is never reached and the
                            // transaction is disposed uncommitted, so no partial import is kept.
                            cmd.ExecuteNonQuery();
                            rowsProcessed++;
                        }

                        transaction.Commit();
                    }
                }
            }
            catch (Exception exc)
            {
                // don't try to cleanup this error so you can see VS tracing.
                if (exc.GetType() == typeof(OleDbException) || exc.GetType() == typeof(System.Data.SQLite.SQLiteException)) { throw exc; }

                // OleDb and SQLite exceptions are rethrown without a progress report; any other
                // exception first reports its message with progress 0 and is then rethrown.
                if (progress != null)
                {
                    progress.Report(new ProgressHolder { status = "Error importing: " + exc.Message, progress = 0 });
                }
                throw exc;
            }
        }

        /// <summary>
        /// The DataRow indexer throws when the column name is not in the table; any exception from
        /// the lookup is turned into null.
        /// </summary>
        private object GetDRValue(DataRow dr, string key)
        {
            try
            {
                return dr[key];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs MatLibDBConverter.exe from the program directory with the source and destination
        /// paths, after seeding the destination with Resources\blank.mdb when it does not yet
        /// exist. Success is judged only by the converter writing nothing to standard output; text
        /// other than whitespace raises ArgumentException.
        /// </summary>
        private void ConvertDatabaseToLatestAccessVersion(string oldMDBFilePath, string updatedMDBFilePath)
        {
            // call MatLibDBConverter.exe to convert database info.
            APIUtils API = APIFactory.GetAPI();

            // determine if the converter exists.
            var converterExePath = Path.Combine(API.ProgramDirectory(), "MatLibDBConverter.exe");
            if (!File.Exists(converterExePath)) { throw new FileNotFoundException("Cannot access file " + converterExePath + ". Please verify that it exists and that your user has access to it."); }

            // locate the blank access file.
            var blankMDBPath = Path.Combine(API.ProgramDirectory(), "Resources\\blank.mdb");

            // copy blank file to converted file location.
            if (!File.Exists(updatedMDBFilePath))
            {
                // File.Copy throws if blank.mdb is missing; an existing destination is reused as
                // is and handed to the converter.
                File.Copy(blankMDBPath, updatedMDBFilePath);
            }

            // setup call.
            var converterProcess = new System.Diagnostics.Process();
            var converterStartInfo = new System.Diagnostics.ProcessStartInfo();
            converterStartInfo.UseShellExecute = false;
            converterStartInfo.RedirectStandardOutput = true;
            converterStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            converterStartInfo.FileName = converterExePath;
            // Each path is wrapped in double quotes so a path containing spaces reaches the
            // converter as a single argument.
            converterStartInfo.Arguments = "\"" + oldMDBFilePath + "\" \"" + updatedMDBFilePath + "\"";
            converterProcess.StartInfo = converterStartInfo;

            // start and wait for completion.
            converterProcess.Start();
            // Standard output is read to the end before WaitForExit so the converter cannot stall
            // on a full output pipe while this process waits for it.
            string output = converterProcess.StandardOutput.ReadToEnd();
            converterProcess.WaitForExit();
            converterProcess.Dispose();

            // if there is anything in stdout then throw exception because something happened.
            if (!string.IsNullOrWhiteSpace(output)) { throw new ArgumentException("Failed to convert database from previous version."); }
        }

        /// <summary>
        /// Joins SFTABLE to MATTABLE and CLASSTABLE, so speed/feed rows with no matching material
        /// or class are left out. ClassName, MATINDEX and ClassIndex are aliased ahead of the * so
        /// the later lookups by those names have a definite column. Rows come back sorted by Name1,
        /// which is the order the import reports progress in.
        /// </summary>
        private DataTable ExtractOldMatLibDataToDataTable(string matMDBFilePath, string dbType)
        {
            DataTable OldMaterialData = new DataTable();

            var cmdStr = @"SELECT 
                CLASSTABLE.CLASSNAME AS ClassName, SFTABLE.MATINDEX AS MATINDEX, SFTABLE.ClassIndex AS ClassIndex, * 
                FROM ((SFTABLE 
                INNER JOIN MATTABLE ON SFTABLE.MATINDEX = MATTABLE.MATINDEX )
                INNER JOIN CLASSTABLE ON SFTABLE.CLASSINDEX = CLASSTABLE.CLASSINDEX)
                ORDER By Name1;";

            // Only the connection string is taken from this connection; the adapter opens and
            // closes its own OleDb connection during Fill.
            DbConnection SQLConn = Database.CreateSQLConn(dbType, matMDBFilePath);
            using (OleDbDataAdapter adMat = new OleDbDataAdapter(cmdStr, SQLConn.ConnectionString))
            {
                // With AcceptChangesDuringFill off, the filled rows keep the Added row state
                // instead of being marked unchanged.
                adMat.AcceptChangesDuringFill = false;
                adMat.Fill(OldMaterialData);
            }
            return OldMaterialData;
        }

        #region Import Material Functions
        /// <summary>
        /// Removes every row of the import table, with no filter.
        /// </summary>
        public static void DeletePreviousImportData()
        {
            Database.executeSQL("DELETE FROM tblMaterialImport", false);
        }

        /// <summary>
        /// Replaces the whole import table with the archive rows whose Name1 equals MaterialName,
        /// then calls DeleteByMaterialName for that name. Single quotes are doubled before the name
        /// is placed in the SQL literal, so A'B becomes 'A''B'; a null name matches the empty
        /// string. Preference, ScrapValue, AverageCost and their date columns are not copied from
        /// the archive.
        /// </summary>
        public static void ImportMaterialFromArchive(string MaterialName)
        {
            ImportMaterialsService.DeletePreviousImportData();

            // write to import table
            Database.executeSQL(@"INSERT INTO tblMaterialImport
                    (ToolName,
		            OpIndex,
		            MatIndex,
		            ClassIndex,
		            RowData,
		            ColData,
		            SFData,
		            Name1,
		            Name2,
		            Name3,
		            Name4,
		            Density,
		            HPTurn,
		            HPDrill,
		            HPMill,
		            Misc,
                    ClassName)
	            SELECT
		            ToolName,
		            OpIndex,
		            MatIndex,
		            ClassIndex,
		            RowData,
		            ColData,
		            SFData,
		            Name1,
		            Name2,
		            Name3,
		            Name4,
		            Density,
		            HPTurn,
		            HPDrill,
		            HPMill,
		            Misc,
                    ClassName
	            FROM
		            tblMaterialArchive
	            WHERE
		            Name1 = '" + (MaterialName ?? "").Replace("'", "''") + "'", false);

            // This runs only after the archive rows have been written to the import table.
            MaterialSpeedFeedHandler msfh = new MaterialSpeedFeedHandler();
            msfh.DeleteByMaterialName(MaterialName);
        }

        /// <summary>
        /// long.Parse throws if the returned text is not an integer; "0" is passed to
        /// getSingleDBValue alongside the query.
        /// </summary>
        public static long MaterialToImportCount()
        {
            return long.Parse(Database.getSingleDBValue("SELECT COUNT(ImportID) FROM tblMaterialImport", "0"));
        }
        #endregion

        /// <summary>
        /// Parses the text first: Split with no arguments splits on whitespace, empty tokens are
        /// dropped and each token is read in the invariant culture, so "1.5  2" gives {1.5, 2}. An
        /// empty string yields an empty array without reaching the fallback. If any token fails to
        /// parse, the string's bytes are read instead as consecutive 4-byte floats.
        /// </summary>
        private static float[] SplitSFData(string rawRowData, bool saveZeros = false)
        {
            List<float> OutputList = new List<float>();
            try
            {
                // handle failures of encoding by switching to byte array if needed.
                OutputList = rawRowData.Split().Where(val => !val.Equals("")).Select(val => float.Parse(val, CultureInfo.InvariantCulture.NumberFormat)).ToList();
            }
            catch (Exception)
            {
                // The count comes from the character length, so an 8-character string is read as 2
                // floats.
                var floatCount = rawRowData.Length / 4;
                using (MemoryStream ms = new MemoryStream(System.Text.Encoding.Default.GetBytes(rawRowData)))
                {
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        for (int i = 0; i < floatCount; i++)
                        {
                            float tmpValue = br.ReadSingle();
                            // The text path keeps every value; only this binary path drops values
                            // that are not above zero, and only when saveZeros is false.
                            if (tmpValue > 0F | saveZeros)
                            {
                                OutputList.Add(tmpValue);
                            }
                        }
                    }
                }
            }

            return OutputList.ToArray();
        }

        /// <summary>
        /// Each value is prefixed with a pipe and written in the invariant culture, as the import
        /// reads it back: {1.5, 2} gives "|1.5|2". An empty array gives an empty string, not null.
        /// </summary>
        private static String MergeSFData(float[] data)
        {
            String mergedData = "";
            foreach (float item in data)
            {
                mergedData += "|" + item.ToString(CultureInfo.InvariantCulture);
            }
            return mergedData;
        }
    }
}
