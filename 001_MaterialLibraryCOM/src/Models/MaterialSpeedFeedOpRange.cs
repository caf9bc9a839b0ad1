/*
 * A COM-visible range entry carrying its ID with imperial and metric titles.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("438E93DE-F349-43E3-A505-CF8230E4346E")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOpRange : IMaterialSpeedFeedOpRange {
		public long OpRangeID { get; set; }
		public string RangeTitle { get; set; }
		public string RangeTitleMetric { get; set; }
	}
}
