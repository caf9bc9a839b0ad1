/*
 * A COM-visible set of four speed and feed measures under one MeasureID;
 * MaterialSpeedFeedMetricEntry extends it with a unit ID for each measure.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("002668AB-BC5A-402A-BB8F-A7BD59A1EF40")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedMetric : IMaterialSpeedFeedMetric {
		public long MeasureID { get; set; }
		public double Measure1 { get; set; }
		public double Measure2 { get; set; }
		public double Measure3 { get; set; }
		public double Measure4 { get; set; }
	}
}
