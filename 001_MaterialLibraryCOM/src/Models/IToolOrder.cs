/*
 * Declares a COM dual interface for a tool-order row. A MaterialID, OpID, MachineDutyID and
 * ToolNameID combination is given a long Preference, with ToolOrderID as the row's own key.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("516B8CAE-B9DD-411A-8E79-9BA725E95EC8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToolOrder
    {
        long ToolOrderID { get; set; }  

        long MaterialID { get; set; }

        long OpID { get; set; }

        long MachineDutyID { get; set; }

        long ToolNameID { get; set; }

        long Preference { get; set; }

    }
}
