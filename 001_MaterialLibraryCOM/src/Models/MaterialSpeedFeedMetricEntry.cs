namespace MaterialLibraryCOM.Models {
	/// <summary>
	/// Speedfeed Metric with associaated Units
	/// </summary>
	public class MaterialSpeedFeedMetricEntry : MaterialSpeedFeedMetric {
		/// <summary>
		/// Each unit ID pairs with the Measure of the same number in the base class.
		/// </summary>
		public long Measure1UnitID { get; set; }
		public long Measure2UnitID { get; set; }
		public long Measure3UnitID { get; set; }
		public long Measure4UnitID { get; set; }
	}
}
