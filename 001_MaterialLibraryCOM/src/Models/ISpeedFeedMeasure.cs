/*
 * Plain interface holding four double measures, with no unit information of its own.
 */
namespace MaterialLibraryCOM.Models
{
    public interface ISpeedFeedMeasure
    {
        double Measure1 { get; set; }

        double Measure2 { get; set; }

        double Measure3 { get; set; }

        double Measure4 { get; set; }

    }
}
