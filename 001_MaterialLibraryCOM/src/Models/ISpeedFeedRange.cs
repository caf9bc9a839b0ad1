/*
 * Plain interface for a range: a double measure, its unit ID and two titles.
 */
namespace MaterialLibraryCOM.Models
{
    public interface ISpeedFeedRange
    {
        double RangeMeasure { get; set; }
        long RangeUnitID { get; set; }
        string RangeTitle { get; set; }
        string RangeTitleMetric { get; set; }


    }
}
