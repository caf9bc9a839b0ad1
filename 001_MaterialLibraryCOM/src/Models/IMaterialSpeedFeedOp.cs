/*
 * Declares a COM-visible dual interface of read/write properties for one speed-feed op record. It
 * holds no logic, so callers read and write each value directly.
 */
using System;
using System.Runtime.InteropServices;


namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// The fixed Guid is the interface ID that COM clients bind to. Changing it breaks clients that
    /// were registered or compiled against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("1D490E97-F3F9-44B3-B574-E25A56ABB774")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOp
    {

        long OpID { get; set; }


        string OpName { get; set; }


        long OpOrigID { get; set; }


        string OpNote { get; set; }


        long RangeCols { get; set; }

        long MainActiveFlag { get; set; }
        long SDKActiveFlag { get; set; }
        DateTime modify_ts { get; set; }


    }
}
