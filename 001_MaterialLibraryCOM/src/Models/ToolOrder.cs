/*
 * Records where a tool stands in the preferred order for a material, operation and machine duty,
 * and ToolOrderNamed adds the tool's display name. The fields match the tblToolOrder columns
 * created in the upgrade.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("A9C7228B-233E-4C93-8A29-FC698E84D33B")]
    public class ToolOrderNamed : IToolOrderNamed
    {
        public long ToolOrderID { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public long MachineDutyID { get; set; }
        public long ToolNameID { get; set; }
        public long Preference { get; set; }
        public string ToolName { get; set; }

        public ToolOrderNamed () { }
        /// <summary>
        /// Copies every ToolOrder field; ToolName stays null until the caller looks it up and sets
        /// it.
        /// </summary>
        public ToolOrderNamed(ToolOrder tool)
        {
            ToolOrderID = tool.ToolOrderID;
            MaterialID = tool.MaterialID;
            OpID = tool.OpID;
            MachineDutyID = tool.MachineDutyID;
            ToolNameID = tool.ToolNameID;
            Preference = tool.Preference;
        }
    }

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("CEED4D3A-01F6-438D-BE97-3C9DF8F414F3")]
    public class ToolOrder : IToolOrder
    {
        public long ToolOrderID { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public long MachineDutyID { get; set; }
        public long ToolNameID { get; set; }
        /// <summary>
        /// In tblToolOrder, Preference defaults to 0 when no value is given.
        /// </summary>
        public long Preference { get; set; }

        public ToolOrder() { }
    }
}
