/*
 * A configuration section, also visible to COM, whose properties read and write the base indexer
 * under their attribute names. A value missing from the config file yields the DefaultValue shown.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models {

	[Guid("54324F46-C90B-456E-AD29-E51C1B962872")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public sealed class MaterialLibrarySettings : ConfigurationSection {

		[ConfigurationProperty("MetricMode", DefaultValue = false, IsKey = true, IsRequired = true)]
		public bool MetricMode {
			// The cast expects the stored value to be a bool, as the declared default is.
			get { return (bool)this["MetricMode"]; }
			set { this["MetricMode"] = value; }
		}

		/// <summary>
		/// Defaults to 4 when the attribute is absent.
		/// </summary>
		[ConfigurationProperty("DecimalPrecision", DefaultValue = 4, IsKey = true, IsRequired = true)]
		public int DecimalPrecision {
			get { return (int)this["DecimalPrecision"]; }
			set { this["DecimalPrecision"] = value; }
		}

		/// <summary>
		/// The default is a relative path.
		/// </summary>
		[ConfigurationProperty("DBPath", DefaultValue = @".\Resources\VelveVelMaterials.meb", IsKey = true, IsRequired = true)]
		public string DBPath {
			get { return (string)this["DBPath"]; }
			set { this["DBPath"] = value; }
		}

		/// <summary>
		/// ConnectionHandler passes "SQLite" itself and does not read this value.
		/// </summary>
		[ConfigurationProperty("DBType", DefaultValue = "SQLite", IsKey = true, IsRequired = true)]
		public string DBType {
			get { return (string)this["DBType"]; }
			set { this["DBType"] = value; }
		}

		/// <summary>
		/// Defaults to "English" when the attribute is absent.
		/// </summary>
		[ConfigurationProperty("Language", DefaultValue = "English", IsKey = true, IsRequired = true)]
		public string Language {
			get { return (string)this["Language"]; }
			set { this["Language"] = value; }
		}
		[ConfigurationProperty("ApplicationSetting", DefaultValue = "Default", IsKey = true, IsRequired = true)]
		public string ApplicationSetting {
			get { return (string)this["ApplicationSetting"]; }
			set { this["ApplicationSetting"] = value; }
		}
	}
}
