/*
 * Exposes to COM a minimal range shape: an OpRangeID with a title and a metric title, and no
 * timestamp.
 */
using System;
using System.Runtime.InteropServices;


namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("70249BDB-C3D8-4C8F-9FF9-30B8E2070254")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOpRange
    {
        long OpRangeID { get; set; }


        string RangeTitle { get; set; }


        string RangeTitleMetric { get; set; }


    }
}
