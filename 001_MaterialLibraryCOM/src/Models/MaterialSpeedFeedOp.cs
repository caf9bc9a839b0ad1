/*
 * A COM-visible description of one speed and feed operation, with its note, range column count,
 * two activity flags and a modify timestamp.
 */
using System;
using System.Runtime.InteropServices;
namespace MaterialLibraryCOM.Models {

	[Guid("A77E7603-A1C2-4C52-BEEC-855CAA9942CD")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOp : IMaterialSpeedFeedOp {
		public long OpID { get; set; }
		public string OpName { get; set; }
		public long OpOrigID { get; set; }
		public string OpNote { get; set; }
		public long RangeCols { get; set; }
		/// <summary>
		/// Held as long rather than bool.
		/// </summary>
		public long MainActiveFlag { get; set; }
		public long SDKActiveFlag { get; set; }
		public DateTime modify_ts { get; set; }
	}
}
