/*
 * Plain interface holding four long unit IDs, one for each numbered measure.
 */
namespace MaterialLibraryCOM.Models
{
    public interface ISpeedFeedMeasureUnits
    {
        long Measure1UnitID { get; set; }

        long Measure2UnitID { get; set; }

        long Measure3UnitID { get; set; }

        long Measure4UnitID { get; set; }

    }
}
