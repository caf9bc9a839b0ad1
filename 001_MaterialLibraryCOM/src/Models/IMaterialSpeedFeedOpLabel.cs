/*
 * Declares a COM dual interface for an op's label set. It holds up to five labels, unit IDs for
 * the first four, two long flags and a modify timestamp.
 */
using System;
using System.Runtime.InteropServices;


namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// In a dual interface, vtable slots follow declaration order. Inserting or reordering members
    /// here breaks early-bound clients that were compiled against the old layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("95C9B494-F1EC-47AD-A6A7-B76C6A4AB5F7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOpLabel
    {

        long LabelID { get; set; }

        long OpID { get; set; }


        string Label1 { get; set; }


        long Label1UnitID { get; set; }


        string Label2 { get; set; }


        long Label2UnitID { get; set; }


        string Label3 { get; set; }


        long Label3UnitID { get; set; }


        string Label4 { get; set; }


        long Label4UnitID { get; set; }


        string Label5 { get; set; }


        long AllowNewRows { get; set; }


        long AllowNewRanges { get; set; }

        DateTime modify_ts { get; set; }

    }
}
