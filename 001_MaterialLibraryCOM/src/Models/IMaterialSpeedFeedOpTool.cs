/*
 * Declares a COM dual interface that pairs an OpID with a tool's ID and name, plus a modify
 * timestamp.
 */
using System;
using System.Runtime.InteropServices;


namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("64C98591-6AC6-4E89-A124-C355438CD671")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMaterialSpeedFeedOpTool
    {
        long OpID { get; set; }
        long ToolNameID { get; set; }
        string ToolName { get; set; }
        DateTime modify_ts { get; set; }


    }
}
