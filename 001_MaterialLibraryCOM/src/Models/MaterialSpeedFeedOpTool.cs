/*
 * A COM-visible link between an operation and a tool, with the tool's name and a modify timestamp.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("A45D488B-3E15-41BA-9615-A78CE4AAA6D2")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOpTool : IMaterialSpeedFeedOpTool {
		public long OpID { get; set; }
		public long ToolNameID { get; set; }
		public string ToolName { get; set; }
		public DateTime modify_ts { get; set; }
	}
}
