/*
 * Declares a COM dual interface for one stored material value. It ties a MaterialID and
 * ValueTypeID to a double Value, with its own ID and modify time.
 */
using System;
using System.Runtime.InteropServices;



namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("BDD05084-4F75-4BF2-878A-0E15443D0084")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialValue
    {
        long MaterialValueID { get; set; }

        long MaterialID { get; set; }

        long ValueTypeID { get; set; }

        double Value { get; set; }

        DateTime modify_ts { get; set; }

    }
}
