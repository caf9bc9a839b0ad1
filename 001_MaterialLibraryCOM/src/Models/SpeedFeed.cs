/*
 * Splits a speed and feed row into views. SpeedFeedMeasures holds the four measures keyed by
 * SpeedFeedID, and SpeedFeedRange holds the material, operation, duty, tool and range. SpeedFeed
 * carries both plus a unit ID for each measure. Its fields mirror the tblMaterialSF columns built
 * in the upgrade, apart from RangeTitleMetric, which has no column there.
 */
namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// Only the row key and the four measures, for work on measures without the definition.
    /// </summary>
    public class SpeedFeedMeasures : ISpeedFeedMeasure
    {
        public long SpeedFeedID { get; set; }
        public double Measure1 { get; set; }
        public double Measure2 { get; set; }
        public double Measure3 { get; set; }
        public double Measure4 { get; set; }
    }

    /// <summary>
    /// A row's material, operation, duty, tool and range, without its measures.
    /// </summary>
    public class SpeedFeedRange : ISpeedFeedDefinition, ISpeedFeedRange
    {
        public long SpeedFeedID { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public long MachineDutyID { get; set; }
        public long ToolNameID { get; set; }
        public double RangeMeasure { get; set; }
        public long RangeUnitID { get; set; }
        public string RangeTitle { get; set; }
        public string RangeTitleMetric { get; set; }

    }
    /// <summary>
    /// Implements all four interfaces, so one object can be handed to code that expects any one of
    /// the views.
    /// </summary>
    public class SpeedFeed : ISpeedFeedDefinition, ISpeedFeedRange, ISpeedFeedMeasure, ISpeedFeedMeasureUnits
    {
        public long SpeedFeedID { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public long MachineDutyID { get; set; }
        public long ToolNameID { get; set; }
        public double RangeMeasure { get; set; }
        public long RangeUnitID { get; set; }
        public string RangeTitle { get; set; }
        public string RangeTitleMetric { get; set; }
        public double Measure1 { get; set; }
        public double Measure2 { get; set; }
        public double Measure3 { get; set; }
        public double Measure4 { get; set; }
        public long Measure1UnitID { get; set; }
        public long Measure2UnitID { get; set; }
        public long Measure3UnitID { get; set; }
        public long Measure4UnitID { get; set; }

        public SpeedFeed() { }
    }
}
