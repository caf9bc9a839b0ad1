/*
 * A COM-visible label set for an operation: four labels with unit IDs, a fifth label without one,
 * and long flags for allowing new rows and ranges.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("A8D374B4-4C00-4C0F-AC83-A8E586782E33")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOpLabel : IMaterialSpeedFeedOpLabel {
		public long LabelID { get; set; }
		public long OpID { get; set; }
		public string Label1 { get; set; }
		public long Label1UnitID { get; set; }
		public string Label2 { get; set; }
		public long Label2UnitID { get; set; }
		public string Label3 { get; set; }
		public long Label3UnitID { get; set; }
		public string Label4 { get; set; }
		public long Label4UnitID { get; set; }
		/// <summary>
		/// Unlike Label1 to Label4, it has no unit ID.
		/// </summary>
		public string Label5 { get; set; }
		public long AllowNewRows { get; set; }
		public long AllowNewRanges { get; set; }
		public DateTime modify_ts { get; set; }
	}
}
