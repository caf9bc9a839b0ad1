/*
 * A COM-visible row that joins an operation's labels with measure values. Label1 to Label4 each
 * have a unit ID, and each lines up with Measure1 to Measure4 by number, beside an imperial and a
 * metric range title.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("25E43480-1A9B-462F-B4FE-CAA06D93D5DF")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOpData : IMaterialSpeedFeedOpData {
		public long LabelID { get; set; }
		public long OpID { get; set; }
		public string RangeTitle { get; set; }
		public string RangeTitleMetric { get; set; }
		public string Label1 { get; set; }
		public long Label1UnitID { get; set; }
		public string Label2 { get; set; }
		public long Label2UnitID { get; set; }
		public string Label3 { get; set; }
		public long Label3UnitID { get; set; }
		public string Label4 { get; set; }
		public long Label4UnitID { get; set; }
		public double Measure1 { get; set; }
		public double Measure2 { get; set; }
		public double Measure3 { get; set; }
		public double Measure4 { get; set; }
	}
}
