/*
 * A COM-visible editable range: both titles, a numeric measure with its unit, a definition ID and
 * a modify timestamp.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("1C2B09FF-9228-4820-BD7E-FE4B12823B0F")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class MaterialSpeedFeedOpRangeManageObject : IMaterialSpeedFeedOpRangeManageObject {
		public long OpRangeID { get; set; }
		public long DefinitionID { get; set; }
		public string RangeTitle { get; set; }

		public string RangeTitleMetric { get; set; }

		/// <summary>
		/// Read together with RangeUnitID, which names its unit.
		/// </summary>
		public double RangeMeasure { get; set; }
		public long RangeUnitID { get; set; }
		public DateTime modify_ts { get; set; }
	}
}
