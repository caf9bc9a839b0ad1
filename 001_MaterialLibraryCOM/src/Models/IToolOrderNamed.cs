/*
 * Extends IToolOrder with a ToolName string, so COM clients get the tool's name alongside all the
 * inherited ID fields.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ComVisible(true)]
    [Guid("D7981BAB-7320-4C5F-BEC3-BAF91878151C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToolOrderNamed : IToolOrder
    {
        string ToolName { get; set; }
    }
}
