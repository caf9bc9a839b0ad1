/*
 * Declares a COM dual interface for managing one op range. It links OpRangeID to DefinitionID and
 * carries titles, a double measure, its unit ID and a modify time.
 */
using System;
using System.Runtime.InteropServices;
namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("C2ED814D-3FF9-49A2-A639-F2F65757FB56")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOpRangeManageObject
    {
        long OpRangeID { get; set; }
        long DefinitionID { get; set; }
        string RangeTitle { get; set; }
        string RangeTitleMetric { get; set; }
        double RangeMeasure { get; set; }
        long RangeUnitID { get; set; }
        /// <summary>
        /// In COM interop, a DateTime property is marshaled as an OLE DATE value.
        /// </summary>
        DateTime modify_ts { get; set; }
    }
}
