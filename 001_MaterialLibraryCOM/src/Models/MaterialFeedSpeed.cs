/*
 * Holds a feed and speed row with four measures keyed by material, operation, duty and tool
 * material. A subclass adds a unit ID for each measure. MaterialValue holds one typed value per
 * material.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("89FFB84F-7308-4A28-B858-F0C5F8D177B0")]
    public class MaterialFeedSpeed : IMaterialFeedSpeedDefinition
        , IMaterialFeedSpeedMeasures
    {
        public long SpeedFeedID { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public long DutyID { get; set; }
        public long ToolMaterialID { get; set; }
        public double Measure1 { get; set; }
        public double Measure2 { get; set; }
        public double Measure3 { get; set; }
        public double Measure4 { get; set; }

        public MaterialFeedSpeed() { }
    }
    /// <summary>
    /// Adds a unit ID for each measure; Measure1 pairs with Measure1UnitID, and so on up to 4.
    /// </summary>
    public class MaterialFeedSpeedEntry : MaterialFeedSpeed
    {
        public long Measure1UnitID { get; set; }
        public long Measure2UnitID { get; set; }
        public long Measure3UnitID { get; set; }
        public long Measure4UnitID { get; set; }

        public MaterialFeedSpeedEntry() { }
    }

    /// <summary>
    /// Its fields match the tblMaterialValue columns created in the upgrade, where ValueTypeID
    /// refers to a tblMaterialValueType row such as Scrap.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("B6D7D2CC-FA73-4A06-9C1A-20FC11801407")]
    public class MaterialValue : IMaterialValue
    {
        public long MaterialValueID { get; set; }
        public long MaterialID { get; set; }
        public long ValueTypeID { get; set; }
        public double Value { get; set; }
        public DateTime modify_ts { get; set; }

        public MaterialValue() { }
    }
}
