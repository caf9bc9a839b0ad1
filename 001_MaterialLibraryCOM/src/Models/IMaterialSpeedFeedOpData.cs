/*
 * Defines a COM dual interface that combines two range titles, four label strings with their unit
 * IDs, and four double measures. The record is keyed by LabelID and OpID, and the interface
 * declares only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// The dual type lets clients call through the vtable or late-bound through IDispatch by name,
    /// so both kinds of caller see the same members.
    /// </summary>
    [ComVisible(true)]
    [Guid("8D471E50-080A-47E0-AF92-69DD5B10461C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOpData
    {
        long LabelID { get; set; }


        long OpID { get; set; }


        string RangeTitle { get; set; }


        string RangeTitleMetric { get; set; }


        string Label1 { get; set; }


        long Label1UnitID { get; set; }


        string Label2 { get; set; }


        long Label2UnitID { get; set; }


        string Label3 { get; set; }


        long Label3UnitID { get; set; }


        string Label4 { get; set; }


        long Label4UnitID { get; set; }


        double Measure1 { get; set; }


        double Measure2 { get; set; }


        double Measure3 { get; set; }


        double Measure4 { get; set; }


    }
}
