/*
 * Stores and edits speed/feed rows in tblMaterialSF. Each row is keyed by material, tool name,
 * machine duty and operation IDs, plus a RangeMeasure threshold, and carries four measures with
 * their unit IDs. Each instance builds three parameterized commands once on one connection:
 * insert, copy-range and update-by-ID. Its instance methods fill the shared parameter fields and
 * then execute them. The static methods and the delete methods instead format SQL text and pass it
 * to Database. Range-based reads, moves, copies and deletes pick their rows by the same
 * nearest-range lookup.
 */
using MaterialLibraryCOM.Models;
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Globalization;
using SharedStructures;

namespace MaterialLibraryCOM.Handlers {

    /// <summary>
    /// Instance members reuse the prepared commands and their parameter fields, so one instance
    /// holds one set of parameter values at a time. Static members touch no instance state and can
    /// be called without constructing the handler.
    /// </summary>
    class MaterialSpeedFeedHandler {
       
        /// <summary>
        /// Insert command and its parameters. GetCreateCommand fills these fields, and each Create
        /// call overwrites every value before it executes. Measures0..3 feed columns Measure1..4,
        /// and MeasuresLabel0..3 feed Measure1UnitID..Measure4UnitID.
        /// </summary>
        DbCommand command;
        DbParameter paramID;
        DbParameter paramMaterialID;
        DbParameter paramToolNameID;
        DbParameter paramMachineDutyID;
        DbParameter paramOpID;
        DbParameter paramRangeMeasure;
        DbParameter paramRangeTitle;
        DbParameter paramRangeUnitID;
        DbParameter paramMeasures0;
        DbParameter paramMeasures1;
        DbParameter paramMeasures2;
        DbParameter paramMeasures3;
        DbParameter paramMeasuresLabel0;
        DbParameter paramMeasuresLabel1;
        DbParameter paramMeasuresLabel2;
        DbParameter paramMeasuresLabel3;

        /// <summary>
        /// Update-by-ID command and its parameters. GetUpdateCommand fills these fields, and Update
        /// sets all of them on every call.
        /// </summary>
        DbCommand commandUpdate;
        DbParameter paramUpdateID;
        DbParameter paramUpdateMaterialID;
        DbParameter paramUpdateToolNameID;
        DbParameter paramUpdateMachineDutyID;
        DbParameter paramUpdateOpID;
        DbParameter paramUpdateRangeMeasure;
        DbParameter paramUpdateRangeTitle;
        DbParameter paramUpdateMeasures1;
        DbParameter paramUpdateMeasures2;
        DbParameter paramUpdateMeasures3;
        DbParameter paramUpdateMeasures4;

        /// <summary>
        /// Copy-range command and its parameters. OldOpRange selects the source range through the
        /// nearest-range lookup, and NewOpRange becomes RangeMeasure on every copied row.
        /// </summary>
        DbCommand commandDuplicate;
        DbParameter paramDuplicateMaterialID;
        DbParameter paramDuplicateToolNameID;
        DbParameter paramDuplicateMachineDutyID;
        DbParameter paramDuplicateOpID;
        DbParameter paramOldOpRange;
        DbParameter paramNewOpRange;


        /// <summary>
        /// Prepares all three commands on the connection returned by
        /// ConnectionHandler.GetConnection, so every later Create, Duplicate and Update on this
        /// instance runs on that connection.
        /// </summary>
        public MaterialSpeedFeedHandler() {
            DbConnection connection = ConnectionHandler.GetConnection();
            GetCreateCommand(connection);
            GetDuplicateCommand(connection);
            GetUpdateCommand(connection);
        }

        /// <summary>
        /// Prepares the three commands on the caller's connection, which must stay open for as long
        /// as this instance executes them.
        /// </summary>
        public MaterialSpeedFeedHandler(DbConnection connection, bool useLookupTable = false) {
            GetCreateCommand(connection);
            GetDuplicateCommand(connection);
            GetUpdateCommand(connection);
        }

        /// <summary>
        /// The index reset makes IDs start again after the table is emptied.
        /// </summary>
        public void ClearAll(){
            Database.executeSQL("DELETE FROM tblMaterialSF", false);
            Database.ResetTableIndex("tblMaterialSF");
        }

        /// <summary>
        /// Builds a WHERE fragment that picks the range covering a measure. It matches rows whose
        /// RangeMeasure equals the smallest stored threshold at or above the measure, and also rows
        /// stored with RangeMeasure 0. Example: stored thresholds 0.25, 0.5 and 1. A measure of 0.6
        /// selects 1, and 0.5 selects 0.5. A measure of 2 finds no threshold, so the subquery
        /// yields NULL and only the 0 rows match.
        /// </summary>
        private static string GetSQLRangeMeasureWhereGreater(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, decimal RangeMeasure) {
            decimal minimum = 0.0000000001m;

            // Lowering the bound by 1e-10 lets a stored threshold equal to the measure still pass
            // the >= test even if its stored form is a hair lower. For example, 0.5 is compared as
            // 0.4999999999.
            RangeMeasure = RangeMeasure - minimum;

            // The measure is written with invariant culture so its decimal separator is always
            // '.'. The IDs are formatted straight into the text.
            string query = string.Format(@"RangeMeasure IN ( 
                    (SELECT RangeMeasure FROM tblMaterialSF 
                        WHERE MaterialID = {0} AND ToolNameID = {1} AND MachineDutyID = {2} AND OpID = {3} 
                        AND RangeMeasure >= '{4}' ORDER BY RangeMeasure ASC LIMIT 1),
                    0)", MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure.ToString(CultureInfo.InvariantCulture));
            
            return query;
        }

        /// <summary>
        /// Mirror of the greater-than lookup: picks the largest stored threshold at or below the
        /// measure, plus rows stored at 0. With thresholds 0.25, 0.5 and 1, a measure of 2 selects
        /// 1.
        /// </summary>
        private static string GetSQLRangeMeasureWhereLess(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, decimal RangeMeasure) {
            decimal minimum = 0.0000000001m;

            // Raising the bound by 1e-10 keeps a threshold equal to the measure inside the <=
            // test.
            RangeMeasure = RangeMeasure + minimum;

            string query = string.Format(@"RangeMeasure IN ( 
                    (SELECT RangeMeasure FROM tblMaterialSF 
                        WHERE MaterialID = {0} AND ToolNameID = {1} AND MachineDutyID = {2} AND OpID = {3} 
                        AND RangeMeasure <= '{4}' ORDER BY RangeMeasure DESC LIMIT 1),
                    0)", MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure.ToString(CultureInfo.InvariantCulture));

            return query;
        }

        /// <summary>
        /// Returns the rows of the range covering a measure, ordered by RangeMeasure and then
        /// Measure1. Only SpeedFeedID and the four measures are copied into each result, and an
        /// empty array comes back when neither lookup matches.
        /// </summary>
        public static SpeedFeedMeasures[] GetRangeMeasuresInclusive(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, decimal RangeMeasure) {
            DataSet dsMaterial = new DataSet();
            string sql = string.Format(@"SELECT SpeedFeedID, RangeMeasure, Measure1, Measure2, Measure3, Measure4 FROM tblMaterialSF 
            WHERE 
                MaterialID = {0} 
                AND ToolNameID = {1} 
                AND MachineDutyID = {2} 
                AND OpID = {3} 
                AND {4}
            ORDER BY RangeMeasure ASC,
                Measure1 ASC", MaterialID, ToolNameID, MachineDutyID, OpID, GetSQLRangeMeasureWhereGreater(MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure));
            Database.FillDataSet(dsMaterial, "fs", sql);
            // Falls back to the largest range below the measure only when the upward lookup
            // returned nothing, which happens when the measure exceeds every stored threshold and
            // no 0 rows exist. If 0 rows exist, they alone are returned and no fallback runs.
            if (dsMaterial.Tables[0].Rows.Count < 1) {
                // Fills the same "fs" table, which is still empty at this point, so Tables[0] then
                // holds only the fallback rows.
                Database.FillDataSet(dsMaterial, "fs",
                    string.Format(@"SELECT SpeedFeedID, RangeMeasure, Measure1, Measure2, Measure3, Measure4 FROM tblMaterialSF 
                WHERE 
                    MaterialID = {0} 
                    AND ToolNameID = {1} 
                    AND MachineDutyID = {2} 
                    AND OpID = {3} 
                    AND {4}
                ORDER BY RangeMeasure ASC,
                    Measure1 ASC", MaterialID, ToolNameID, MachineDutyID, OpID, GetSQLRangeMeasureWhereLess(MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure)));
            }

            List<SpeedFeedMeasures> rows = new List<SpeedFeedMeasures>();
            foreach (DataRow dr in dsMaterial.Tables[0].Rows) {
                rows.Add(new SpeedFeedMeasures() {
                    SpeedFeedID = dr.Field<long>("SpeedFeedID"),
                    Measure1 = dr.Field<double>("Measure1"),
                    Measure2 = dr.Field<double>("Measure2"),
                    Measure3 = dr.Field<double>("Measure3"),
                    Measure4 = dr.Field<double>("Measure4")
                });
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Lists every distinct range stored under one key, sorted by RangeMeasure. Distinctness
        /// covers measure, title and unit together, so one measure stored with two different titles
        /// yields two entries.
        /// </summary>
        public static SpeedFeedRange[] GetRanges(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, bool withTitles = false) {
            string sql = string.Format(@"SELECT DISTINCT
			    RangeMeasure,
                RangeTitle,
                RangeUnitID
		    FROM
			    tblMaterialSF
		    WHERE
			    MaterialID = {0} 
                AND ToolNameID = {1} 
                AND MachineDutyID = {2} 
                AND OpID = {3}
		    ORDER BY RangeMeasure ASC", MaterialID, ToolNameID, MachineDutyID, OpID);

            DataSet ds = new DataSet();
            Database.FillDataSet(ds, "origRanges", sql);

            List<SpeedFeedRange> ranges = new List<SpeedFeedRange>();
            foreach (DataRow dr in ds.Tables["origRanges"].Rows) {
                SpeedFeedRange range = new SpeedFeedRange() {
                    MaterialID = MaterialID,
                    ToolNameID = ToolNameID,
                    MachineDutyID = MachineDutyID,
                    OpID = OpID,
                    RangeTitle = dr.Field<string>("RangeTitle"),
                    RangeMeasure = dr.Field<double>("RangeMeasure"),
                    RangeUnitID = dr.Field<long>("RangeUnitID")
                };

                // When titles are requested, the stored title is replaced by "<= measure".
                // Example: 0.5 becomes "<= 0.5", and RangeTitleMetric gets the inch-to-millimetre
                // conversion of 0.5 after "<= ".
                if (withTitles) {
                    range.RangeTitle = string.Format("<= {0}", range.RangeMeasure);
                    range.RangeTitleMetric = string.Format("<= {0}", MathFunctions.convertUnit("in", "mm", (decimal)range.RangeMeasure));
                }
                
                ranges.Add(range);
            }

            return ranges.ToArray();
        }

        /// <summary>
        /// Inserts one row from a SpeedFeed. The object's own RangeTitle is changed as a side
        /// effect when it was null.
        /// </summary>
        public void Create(SpeedFeed sf) {
            // A null title becomes the measure's ToString with no culture given, so 0.5 reads
            // "0,5" where the current culture uses a comma.
            if (sf.RangeTitle == null) {
                sf.RangeTitle = sf.RangeMeasure.ToString();
            }

            // The range unit and all four measure unit IDs are written as 1. Any other unit must
            // go through the long overload.
            Create(sf.MaterialID, sf.ToolNameID, sf.MachineDutyID, sf.OpID, sf.RangeMeasure, sf.RangeTitle, 1, sf.Measure1, sf.Measure2, sf.Measure3, sf.Measure4, 1, 1, 1, 1);
        }

        /// <summary>
        /// SpeedFeedID is left for the database to assign, as in Duplicate, so rows inserted by
        /// other means after construction are never given the same ID.
        /// </summary>
        public void Create(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double RangeMeasure, string RangeTitle, long RangeUnitID,  double Measure1, double Measure2, double Measure3, double Measure4, long Measure1UnitID, long Measure2UnitID, long Measure3UnitID, long Measure4UnitID) {
       
            // DBNull here sends NULL for SpeedFeedID, so the insert names no ID of its own.
            paramID.Value = DBNull.Value;
            paramMaterialID.Value = MaterialID;
            paramToolNameID.Value = ToolNameID;
            paramMachineDutyID.Value = MachineDutyID;
            paramOpID.Value = OpID;
            paramRangeMeasure.Value = RangeMeasure;
            paramRangeTitle.Value = RangeTitle;
            paramRangeUnitID.Value = RangeUnitID;
            // The Measure1..4 arguments land in the zero-based Measures0..3 parameters, and these
            // map to columns Measure1..Measure4 in the insert text.
            paramMeasures0.Value = Measure1;
            paramMeasures1.Value = Measure2;
            paramMeasures2.Value = Measure3;
            paramMeasures3.Value = Measure4;
            paramMeasuresLabel0.Value = Measure1UnitID;
            paramMeasuresLabel1.Value = Measure2UnitID;
            paramMeasuresLabel2.Value = Measure3UnitID;
            paramMeasuresLabel3.Value = Measure4UnitID;

            command.ExecuteNonQuery();            
        }
        
        /// <summary>
        /// Forwards the object's fields. RangeTitle and every unit ID come from the long overload's
        /// own rules, not from the object.
        /// </summary>
        public void Update(SpeedFeed sf) {
            Update(sf.SpeedFeedID, sf.MaterialID, sf.ToolNameID, sf.MachineDutyID, sf.OpID, sf.RangeMeasure, sf.Measure1, sf.Measure2, sf.Measure3, sf.Measure4);
        }

        /// <summary>
        /// Rewrites the key, measure and title columns of the row with this SpeedFeedID.
        /// RangeUnitID and the four measure unit IDs are not in the SET list and keep their stored
        /// values. An ID that matches no row changes nothing.
        /// </summary>
        public void Update(long SpeedFeedID, long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double RangeMeasure, double Measure1, double Measure2, double Measure3, double Measure4) {
            paramUpdateID.Value = SpeedFeedID;
            paramUpdateMaterialID.Value = MaterialID;
            paramUpdateToolNameID.Value = ToolNameID;
            paramUpdateMachineDutyID.Value = MachineDutyID;
            paramUpdateOpID.Value = OpID;
            paramUpdateRangeMeasure.Value = RangeMeasure;
            // The title is always regenerated from the measure using the current culture, so a
            // custom title stored earlier is replaced.
            paramUpdateRangeTitle.Value = RangeMeasure.ToString();
            paramUpdateMeasures1.Value = Measure1;
            paramUpdateMeasures2.Value = Measure2;
            paramUpdateMeasures3.Value = Measure3;
            paramUpdateMeasures4.Value = Measure4;

            commandUpdate.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Moves a whole range to a new threshold. Every row matched by the upward lookup for the
        /// old measure gets the new RangeMeasure, and that includes rows stored at 0. The new value
        /// is written with invariant culture. Any exception is discarded, so the caller gets no
        /// signal when the statement fails.
        /// </summary>
        public void UpdateRangeMeasure(SpeedFeed oldSpeedFeed, Decimal newRangeMeasure) {
            try {
                Database.executeSQL(string.Format(@"UPDATE tblMaterialSF SET RangeMeasure = '{0}' 
                                        WHERE 
                                        MaterialID = {1}  
                                        AND ToolNameID = {2}  
                                        AND MachineDutyID = {3} 
                                        AND OpID = {4} 
                                        AND {5}",
                                        newRangeMeasure.ToString(CultureInfo.InvariantCulture),
                                        oldSpeedFeed.MaterialID, 
                                        oldSpeedFeed.ToolNameID, 
                                        oldSpeedFeed.MachineDutyID, 
                                        oldSpeedFeed.OpID, 
                                        GetSQLRangeMeasureWhereGreater(oldSpeedFeed.MaterialID, oldSpeedFeed.ToolNameID, oldSpeedFeed.MachineDutyID, oldSpeedFeed.OpID, (Decimal)oldSpeedFeed.RangeMeasure)), false);
            } catch(Exception){ }
        }

        /// <summary>
        /// Copies every row of the range the lookup picks for the old measure, including rows
        /// stored with measure 0, under the new measure. SpeedFeedID is left for the database to
        /// assign.
        /// </summary>
        public void Duplicate(SpeedFeed oldSpeedFeed, Decimal newRangeMeasure) {
            paramDuplicateMaterialID.Value = oldSpeedFeed.MaterialID;
            paramDuplicateToolNameID.Value = oldSpeedFeed.ToolNameID;
            paramDuplicateMachineDutyID.Value = oldSpeedFeed.MachineDutyID; 
            paramDuplicateOpID.Value = oldSpeedFeed.OpID;
            // The old measure goes to @OldOpRange, which selects the source range in the
            // copy-range command; the new measure goes to @NewOpRange and becomes RangeMeasure on
            // every copy.
            paramOldOpRange.Value = oldSpeedFeed.RangeMeasure;
            paramNewOpRange.Value = newRangeMeasure;
            try {
                commandDuplicate.ExecuteNonQuery();
            } catch (Exception) { }
        }

        /// <summary>
        /// Same copy as the SpeedFeed overload, but both thresholds arrive as whole numbers.
        /// Exceptions are likewise discarded.
        /// </summary>
        public void Duplicate(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, long oldRangeMeasure, long newRangeMeasure) {
            paramDuplicateMaterialID.Value = MaterialID;
            paramDuplicateToolNameID.Value = ToolNameID;
            paramDuplicateMachineDutyID.Value = MachineDutyID;
            paramDuplicateOpID.Value = OpID;
            paramOldOpRange.Value = oldRangeMeasure;
            paramNewOpRange.Value = newRangeMeasure;
            try {
                commandDuplicate.ExecuteNonQuery();
            } catch (Exception) { }
        }

        /// <summary>
        /// Copies every speed/feed row of one material to another. New IDs are assigned by the
        /// database.
        /// </summary>
        public static void DuplicateMaterialSpeedFeeds(long MaterialID, long MaterialIDToDuplicate) {
            // A single INSERT ... SELECT copies all rows of the source material, replacing only
            // MaterialID. Titles, units and measures are carried over unchanged. A source with no
            // rows inserts nothing.
            Database.executeSQL(string.Format(@"INSERT INTO tblMaterialSF 
                    (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, RangeUnitID, Measure1, Measure2, Measure3, Measure4, Measure1UnitID, Measure2UnitID, Measure3UnitID, Measure4UnitID) 
                SELECT
                    {0}, 
                    ToolNameID, 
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
			        MaterialID = {1}", MaterialID, MaterialIDToDuplicate), false);

        }

        /// <summary>
        /// Copies one material's rows to another while scaling measures by operation label. For
        /// measure n, Measure n is multiplied by SFPercentage when LabelnUnitID is 2, by
        /// CLPercentage when it is above 2, and is left unchanged otherwise. The values act as
        /// direct factors. Example: Measure1 100 with Label1UnitID 2 and SFPercentage 1.1 copies as
        /// 110.
        /// </summary>
        public static void DuplicateMaterialSpeedFeedWithIncrease(long MaterialID, long MaterialIDToDuplicate, double SFPercentage, double CLPercentage) {

            // Invariant culture keeps the factors in '.' decimal form inside the SQL, so 1.1 is
            // written as "1.1" whatever the machine's locale.
            string fsPercent = SFPercentage.ToString(CultureInfo.InvariantCulture);
            string clPercent = CLPercentage.ToString(CultureInfo.InvariantCulture);

            // The inner join means a source row is copied only when tblMaterialSFOpLabel has a row
            // for its OpID. Format slots 1, 3, 5 and 7 take the speed factor, and slots 2, 4, 6
            // and 8 take the other factor.
            string sql = string.Format(@"INSERT INTO tblMaterialSF
					        (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeUnitID, RangeTitle, Measure1, Measure1UnitID, Measure2, Measure2UnitID, Measure3, Measure3UnitID, Measure4, Measure4UnitID)
					        SELECT
                                {0},
				                ToolNameID,
				                MachineDutyID,
				                S.OpID,
                                RangeMeasure,
                                RangeUnitID,
                                RangeTitle,
						        (CASE WHEN Label1UnitID = 2
							        THEN (Measure1 * '{1}')
							        ELSE ((CASE WHEN Label1UnitID> 2
								        THEN (Measure1 * '{2}')
								        ELSE (Measure1) END)) END),
						        Measure1UnitID, 
						        (CASE WHEN Label2UnitID = 2
							        THEN (Measure2 * '{3} ')
							        ELSE ((CASE WHEN Label2UnitID > 2
								        THEN (Measure2 * '{4}')
								        ELSE (Measure2) END)) END),
						        Measure2UnitID, 
						        (CASE WHEN Label3UnitID = 2
							        THEN (Measure3 * '{5}')
							        ELSE ((CASE WHEN Label3UnitID > 2
								        THEN (Measure3 * '{6}')
								        ELSE (Measure3) END)) END),
						        Measure3UnitID,
						        (CASE WHEN Label4UnitID = 2
							        THEN (Measure4 * '{7}')
							        ELSE ((CASE WHEN Label4UnitID > 2
								        THEN (Measure4 * '{8}')
								        ELSE (Measure4) END)) END), 
						        Measure4UnitID
					        FROM
	                            tblMaterialSF S
	                            INNER JOIN tblMaterialSFOpLabel L  
	                            ON L.OpID = S.OpID
                            WHERE
	                            S.MaterialID = {9}", MaterialID, fsPercent, clPercent, fsPercent, clPercent, fsPercent, clPercent, fsPercent, clPercent, MaterialIDToDuplicate);

            Database.executeSQL(sql, false);
        }

        /// <summary>
        /// Scales measures in place using the same label rule as the copy, with SpeedPercentage for
        /// label 2 and FeedPercentage for labels above 2. An ID of 0 acts as a wildcard for that
        /// column.
        /// </summary>
        public static void UpdateMaterialSpeedFeedWithIncrease(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, double SpeedPercentage, double FeedPercentage) {
            string sqlWhere = "";
            // With all four IDs zero, no WHERE clause is added and every row in tblMaterialSF is
            // scaled. Example: MaterialID 5 and OpID 3 with the other IDs 0 give " WHERE
            // SF.MaterialID = 5  AND  SF.OpID = 3 ".
            if (MaterialID != 0 || ToolNameID != 0 || MachineDutyID != 0 || OpID != 0) {
                sqlWhere += " WHERE ";
                bool andFlag = false;
                sqlWhere += BuildSQLWhere("MaterialID", MaterialID, ref andFlag);
                sqlWhere += BuildSQLWhere("ToolNameID", ToolNameID, ref andFlag);
                sqlWhere += BuildSQLWhere("MachineDutyID", MachineDutyID, ref andFlag);
                sqlWhere += BuildSQLWhere("OpID", OpID, ref andFlag);
            }

            Database.executeSQL(GetSQLBaseForUpdateFSFactor(SpeedPercentage, FeedPercentage, sqlWhere), false);
        }

        /// <summary>
        /// Returns one condition for a nonzero ID and an empty string for 0. andFlag records
        /// whether an earlier condition was written, so " AND " is placed only between conditions,
        /// never before the first.
        /// </summary>
        private static string BuildSQLWhere(string IDName, long ID, ref bool andFlag, string tableID = "SF") {
            string sqlWhere = "";
            if (ID != 0) {
                sqlWhere = (andFlag) ? " AND " : "";
                // The "SF." prefix matches the alias given to the updated table in
                // GetSQLBaseForUpdateFSFactor.
                sqlWhere += string.Format(" {0}{1} = {2} ", tableID + ".", IDName, ID);
                andFlag = true;
            }

            return sqlWhere;
        }

        /// <summary>
        /// Joins four SET assignments, one per measure column, and appends the caller's WHERE text,
        /// which may be empty.
        /// </summary>
        private static string GetSQLBaseForUpdateFSFactor(double SpeedPercentage, double FeedPercentage, string where) {

            return @"UPDATE tblMaterialSF AS SF
                SET 
                    " + GetSQLBaseForUpdateFSFactorMeasure(1, SpeedPercentage, FeedPercentage) + @",
                    " + GetSQLBaseForUpdateFSFactorMeasure(2, SpeedPercentage, FeedPercentage) + @",
                    " + GetSQLBaseForUpdateFSFactorMeasure(3, SpeedPercentage, FeedPercentage) + @",
                    " + GetSQLBaseForUpdateFSFactorMeasure(4, SpeedPercentage, FeedPercentage) + @"
                " +  where;
        }

        /// <summary>
        /// Builds one assignment whose correlated subquery finds the label for this row's operation
        /// through SpeedFeedID. Slots 0, 1, 2, 4, 5 and 7 all take the measure number. Example: for
        /// 2 with factors 1.1 and 0.9, it yields "Measure2 = (SELECT (CASE WHEN Label2UnitID = 2
        /// THEN (Measure2 * '1.1') ELSE ... Measure2 * '0.9' ...".
        /// </summary>
        private static string GetSQLBaseForUpdateFSFactorMeasure(int MeasureNumber, double SpeedPercentage, double FeedPercentage) {
            return string.Format(@"Measure{0} = (SELECT (CASE WHEN Label{1}UnitID = 2
							        THEN (Measure{2} * '{3}')
							        ELSE ((CASE WHEN Label{4}UnitID > 2
								        THEN (Measure{5} * '{6}')
								        ELSE (Measure{7}) END)) END)
					                FROM
	                                    tblMaterialSF S
	                                INNER JOIN tblMaterialSFOpLabel L  
	                                    ON L.OpID = S.OpID
                                    WHERE S.SpeedFeedID = SF.SpeedFeedID)",
                MeasureNumber, MeasureNumber, MeasureNumber, SpeedPercentage.ToString(CultureInfo.InvariantCulture), MeasureNumber, MeasureNumber, FeedPercentage.ToString(CultureInfo.InvariantCulture), MeasureNumber);
        }
        
        /// <summary>
        /// Removes a single row by its ID. An unknown ID deletes nothing.
        /// </summary>
        public void Delete(long SpeedFeedID) {
            Database.executeSQL(string.Format(@"DELETE FROM tblMaterialSF
			                WHERE 
				            SpeedFeedID = {0}", SpeedFeedID), false);
        }

        /// <summary>
        /// Deletes the range chosen by the upward lookup, so rows stored at 0 under the same key
        /// are deleted along with it.
        /// </summary>
        public void DeleteRange(long MaterialID, long ToolNameID, long MachineDutyID, long OpID, decimal RangeMeasure) {
            Database.executeSQL(string.Format(@"DELETE FROM tblMaterialSF
			                WHERE 
			                    MaterialID = {0}
                                AND ToolNameID = {1}
                                AND MachineDutyID = {2}
                                AND OpID = {3}
			                    AND {4}", MaterialID, ToolNameID, MachineDutyID, OpID, GetSQLRangeMeasureWhereGreater(MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure)), false);
        }   

        /// <summary>
        /// Removes every range of one material, tool, duty and operation key, regardless of
        /// RangeMeasure.
        /// </summary>
        public void DeleteByDefinition(long MaterialID, long ToolNameID, long MachineDutyID, long OpID) {
            Database.executeSQL(string.Format(@"DELETE FROM tblMaterialSF
			                WHERE 
			                    MaterialID = {0}
                                AND ToolNameID = {1}
                                AND MachineDutyID = {2}
                                AND OpID = {3}", MaterialID, ToolNameID, MachineDutyID, OpID), false);
        }

        /// <summary>
        /// Resolves the name to an ID through MaterialHandler on a connection from
        /// ConnectionHandler, then deletes every row of that material.
        /// </summary>
        public void DeleteByMaterialName(string MaterialName){
            MaterialHandler mh = new MaterialHandler(ConnectionHandler.GetConnection(), false);
            DeleteByMaterialID(mh.GetID(MaterialName));
        }

        /// <summary>
        /// Deletes all the records in the tblMaterialSF table that have the provided MaterialID
        /// </summary>
        /// <param name="MaterialID"></param>
        public static void DeleteByMaterialID(long MaterialID) {
            Database.executeSQL(string.Format(@"DELETE FROM tblMaterialSF
	            WHERE
		            MaterialID = {0}", MaterialID), false);
        }


        /// <summary>
        /// Builds the insert command on first call and returns the cached one after that. The
        /// constructors rely on this to create each parameter object exactly once.
        /// </summary>
        DbCommand GetCreateCommand(DbConnection connection) {
            if (this.command != null) {
                return this.command;
            }

            this.command = connection.CreateCommand();
            // Parameters are bound by name, so the order of the Add calls below does not have to
            // follow the column list.
            command.CommandText = @"INSERT INTO tblMaterialSF 
(SpeedFeedID, MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, RangeUnitID, Measure1, Measure1UnitID, Measure2, Measure2UnitID, Measure3, Measure3UnitID, Measure4, Measure4UnitID) 
VALUES 
(@SpeedFeedID, @MaterialID, @ToolNameID, @MachineDutyID, @OpID, @RangeMeasure, @RangeTitle, @RangeUnitID, @Measures0, @MeasuresLabel0, @Measures1, @MeasuresLabel1, @Measures2, @MeasuresLabel2, @Measures3, @MeasuresLabel3)";

            paramID = command.CreateParameter();
            paramID.ParameterName = "@SpeedFeedID";
            command.Parameters.Add(paramID);

            paramMaterialID = command.CreateParameter();
            paramMaterialID.ParameterName = "@MaterialID";
            command.Parameters.Add(paramMaterialID);

            paramToolNameID = command.CreateParameter();
            paramToolNameID.ParameterName = "@ToolNameID";
            command.Parameters.Add(paramToolNameID);

            paramMachineDutyID = command.CreateParameter();
            paramMachineDutyID.ParameterName = "@MachineDutyID";
            command.Parameters.Add(paramMachineDutyID);

            paramOpID = command.CreateParameter();
            paramOpID.ParameterName = "@OpID";
            command.Parameters.Add(paramOpID);

            paramRangeMeasure = command.CreateParameter();
            paramRangeMeasure.ParameterName = "@RangeMeasure";
            command.Parameters.Add(paramRangeMeasure);

            paramRangeTitle = command.CreateParameter();
            paramRangeTitle.ParameterName = "@RangeTitle";
            command.Parameters.Add(paramRangeTitle);

            paramRangeUnitID = command.CreateParameter();
            paramRangeUnitID.ParameterName = "@RangeUnitID";
            command.Parameters.Add(paramRangeUnitID);

            paramMeasures0 = command.CreateParameter();
            paramMeasures0.ParameterName = "@Measures0";
            command.Parameters.Add(paramMeasures0);

            paramMeasures1 = command.CreateParameter();
            paramMeasures1.ParameterName = "@Measures1";
            command.Parameters.Add(paramMeasures1);

            paramMeasures2 = command.CreateParameter();
            paramMeasures2.ParameterName = "@Measures2";
            command.Parameters.Add(paramMeasures2);

            paramMeasures3 = command.CreateParameter();
            paramMeasures3.ParameterName = "@Measures3";
            command.Parameters.Add(paramMeasures3);

            paramMeasuresLabel0 = command.CreateParameter();
            paramMeasuresLabel0.ParameterName = "@MeasuresLabel0";
            command.Parameters.Add(paramMeasuresLabel0);

            paramMeasuresLabel1 = command.CreateParameter();
            paramMeasuresLabel1.ParameterName = "@MeasuresLabel1";
            command.Parameters.Add(paramMeasuresLabel1);

            paramMeasuresLabel2 = command.CreateParameter();
            paramMeasuresLabel2.ParameterName = "@MeasuresLabel2";
            command.Parameters.Add(paramMeasuresLabel2);

            paramMeasuresLabel3 = command.CreateParameter();
            paramMeasuresLabel3.ParameterName = "@MeasuresLabel3";
            command.Parameters.Add(paramMeasuresLabel3);

            return command;
        }

        /// <summary>
        /// Builds the copy-range command once and caches it, the same way GetCreateCommand does.
        /// </summary>
        DbCommand GetDuplicateCommand(DbConnection connection) {
            if (this.commandDuplicate != null) {
                return this.commandDuplicate;
            }

            this.commandDuplicate = connection.CreateCommand();
            // The copy keeps the source rows' RangeTitle, so copies carry the old range's title
            // under the new measure. The inner subquery is the upward lookup with no tolerance
            // added, and the IN list also matches rows at 0. Each key parameter is used twice in
            // the text but is bound by a single named parameter.
            commandDuplicate.CommandText = @"INSERT INTO tblMaterialSF 
    (MaterialID, ToolNameID, MachineDutyID, OpID, RangeMeasure, RangeTitle, RangeUnitID, Measure1, Measure2, Measure3, Measure4, Measure1UnitID, Measure2UnitID, Measure3UnitID, Measure4UnitID) 
SELECT
                MaterialID, 
                ToolNameID, 
                MachineDutyID, 
                OpID, 
                @NewOpRange, 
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
			    MaterialID = @MaterialID
                AND ToolNameID = @ToolNameID
                AND MachineDutyID = @MachineDutyID
                AND OpID = @OpID
			    AND RangeMeasure IN ( 
                    (SELECT RangeMeasure FROM tblMaterialSF 
                        WHERE MaterialID = @MaterialID AND ToolNameID = @ToolNameID AND MachineDutyID = @MachineDutyID AND OpID = @OpID 
                        AND RangeMeasure >= @OldOpRange ORDER BY RangeMeasure ASC LIMIT 1),
                    0)";

            paramDuplicateMaterialID = commandDuplicate.CreateParameter();
            paramDuplicateMaterialID.ParameterName = "@MaterialID";
            commandDuplicate.Parameters.Add(paramDuplicateMaterialID);

            paramDuplicateToolNameID = commandDuplicate.CreateParameter();
            paramDuplicateToolNameID.ParameterName = "@ToolNameID";
            commandDuplicate.Parameters.Add(paramDuplicateToolNameID);

            paramDuplicateMachineDutyID = commandDuplicate.CreateParameter();
            paramDuplicateMachineDutyID.ParameterName = "@MachineDutyID";
            commandDuplicate.Parameters.Add(paramDuplicateMachineDutyID);

            paramDuplicateOpID = commandDuplicate.CreateParameter();
            paramDuplicateOpID.ParameterName = "@OpID";
            commandDuplicate.Parameters.Add(paramDuplicateOpID);

            paramOldOpRange = commandDuplicate.CreateParameter();
            paramOldOpRange.ParameterName = "@OldOpRange";
            commandDuplicate.Parameters.Add(paramOldOpRange);

            paramNewOpRange = commandDuplicate.CreateParameter();
            paramNewOpRange.ParameterName = "@NewOpRange";
            commandDuplicate.Parameters.Add(paramNewOpRange);

            return commandDuplicate;
        }

        /// <summary>
        /// Builds the update-by-ID command once and caches it.
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection connection) {
            if (this.commandUpdate != null) {
                return this.commandUpdate;
            }

            this.commandUpdate = connection.CreateCommand();
            // Only rows whose SpeedFeedID equals @SpeedFeedID are changed, so at most the one row
            // with that ID is affected.
            commandUpdate.CommandText = @"UPDATE tblMaterialSF 
                SET
                    MaterialID = @MaterialID, 
                    ToolNameID = @ToolNameID, 
                    MachineDutyID = @MachineDutyID, 
                    OpID = @OpID, 
                    RangeMeasure = @RangeMeasure, 
                    RangeTitle = @RangeTitle, 
                    Measure1 = @Measure1, 
                    Measure2 = @Measure2, 
                    Measure3 = @Measure3, 
                    Measure4 = @Measure4
                WHERE
                    SpeedFeedID = @SpeedFeedID";

            paramUpdateID = commandUpdate.CreateParameter();
            paramUpdateID.ParameterName = "@SpeedFeedID";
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

            paramUpdateRangeMeasure = commandUpdate.CreateParameter();
            paramUpdateRangeMeasure.ParameterName = "@RangeMeasure";
            commandUpdate.Parameters.Add(paramUpdateRangeMeasure);

            paramUpdateRangeTitle = commandUpdate.CreateParameter();
            paramUpdateRangeTitle.ParameterName = "@RangeTitle";
            commandUpdate.Parameters.Add(paramUpdateRangeTitle);

            paramUpdateMeasures1 = commandUpdate.CreateParameter();
            paramUpdateMeasures1.ParameterName = "@Measure1";
            commandUpdate.Parameters.Add(paramUpdateMeasures1);

            paramUpdateMeasures2 = commandUpdate.CreateParameter();
            paramUpdateMeasures2.ParameterName = "@Measure2";
            commandUpdate.Parameters.Add(paramUpdateMeasures2);

            paramUpdateMeasures3 = commandUpdate.CreateParameter();
            paramUpdateMeasures3.ParameterName = "@Measure3";
            commandUpdate.Parameters.Add(paramUpdateMeasures3);

            paramUpdateMeasures4 = commandUpdate.CreateParameter();
            paramUpdateMeasures4.ParameterName = "@Measure4";
            commandUpdate.Parameters.Add(paramUpdateMeasures4);

            return commandUpdate;
        }

    }   
}
