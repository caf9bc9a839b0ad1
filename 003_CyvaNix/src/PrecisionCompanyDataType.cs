/*
 * Holds a company's license and account record, with a named flag for each feature, and can fill
 * itself from a name-to-value dictionary. Initialize(input) walks this class's public properties
 * by reflection. For each property whose name is a key in the dictionary, it converts or copies
 * the value in; properties with no matching key keep their defaults. ExpirationDate and WC get
 * special handling, Int32 and DateTime properties are converted, and every other value is assigned
 * without conversion, so it must already fit the property type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;


namespace CyvaNix
{
    [ComVisible(true)]
    [Guid("FF590FC0-A763-49C6-858D-DF78D955BD62")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PrecisionCompanyDataType
    {
        public bool PerpetualLicense { get; set; }

        public Double MaintenanceValue { get; set; }

        public Double MaintenanceAmount { get; set; }

        public string CompanyName { get; set; }

        public Int32 CompanyCode { get; set; }

        public Int32 PrecisionID { get; set; }

        public string ScCompanyID { get; set; }

        public string ScUserID { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Contact { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string SalesRep { get; set; }

        public string Email { get; set; }

        public string Status { get; set; }

        public float CurrentVersion { get; set; }

        public float LicensedVersion { get; set; }

        public DateTime PurchaseDate { get; set; }

        public DateTime MaintExpDate { get; set; }

        public string ExpirationDate { get; set; }

        public string MaintLevel { get; set; }

        public string SystemType { get; set; }

        public string KeyType { get; set; }

        public Int32 EUsers { get; set; }

        public Int32 CUsers { get; set; }

        public Int32 AFRUsers { get; set; }

        public bool AFR3d { get; set; }

        public bool AFR2d { get; set; }

        public bool FullSystem { get; set; }

        public bool DataExport { get; set; }

        public bool ReportWriter { get; set; }

        public bool Assembly_Renamed { get; set; }

        public bool ACTInterface { get; set; }

        public bool Dashboard { get; set; }

        public bool SQLServer { get; set; }

        public bool FloatingLicense { get; set; }

        public bool ToolLibrary { get; set; }

        public bool AnalysisTool { get; set; }

        public bool JobBoss { get; set; }

        public bool EstiTrak { get; set; }

        public bool E2 { get; set; }

        public bool Epicor { get; set; }

        public bool GlobalShop { get; set; }

        public bool RealTrak { get; set; }

        public bool M1 { get; set; }

        public bool ProfitKey { get; set; }

        public bool VisualMFG { get; set; }

        public bool OracleMFG { get; set; }

        public bool API { get; set; }

        public bool MIETrak { get; set; }

        public bool INFOR { get; set; }

        public bool[] WC { get; set; }

        public PrecisionCompanyDataType()
        {

        }


        /// <summary>
        /// Delegates to Initialize(input), so the same matching rules apply. A null dictionary
        /// throws NullReferenceException at the first key lookup.
        /// </summary>
        public PrecisionCompanyDataType(IDictionary<string, object> input)
        {
            Initialize(input);
        }

        public void Initialize()
        {
            // Allocates a 101-slot WC array; every other property keeps its default.
            WC = new bool[101];
        }

        public void Initialize(IDictionary<string, object> input)
        {

            // Set before the loop so WC is non-null even when the input has no WC key. A WC entry
            // replaces this array with one of the input's length.
            WC = new bool[101];

            var props = GetType().GetProperties().ToList();

            foreach (var prop in props)
            {
                // Only keys that match a property name are used; any other keys are ignored.
                if (input.ContainsKey(prop.Name))
                {
                    // Convert.ToString accepts any input type, so both DateTime values and text
                    // end up stored as a string.
                    if (prop.Name == "ExpirationDate")
                    {
                        // Because some ExpirationDates are strings containing the text "Fully Activated".

                        prop.SetValue(this, Convert.ToString(input[nameof(this.ExpirationDate)]));

                        continue;
                    }
                    else if (prop.Name == "WC")
                    {
                        // The WC value must be an object[]; any other type makes the cast throw
                        // InvalidCastException. Each element goes through Convert.ToBoolean, so
                        // for example 1 or "True" becomes true.
                        var WCList = ((object[])input[nameof(this.WC)]).Select(x => Convert.ToBoolean(x)).ToArray();
                        prop.SetValue(this, WCList);
                        continue;
                    }
                    else
                    {
                        // The type is matched by the text of its name. Int32 properties get
                        // Convert.ToInt32, so for example a stored 12.0 or "12" becomes 12.
                        if (prop.PropertyType.Name.Contains("Int32"))
                        {
                            prop.SetValue(this, Convert.ToInt32(input[prop.Name]));
                        }
                        else if (prop.PropertyType.Name.Contains("DateTime"))
                        {
                            // DateTime properties receive whatever Utils.NulDate returns for the
                            // stored value.
                            prop.SetValue(this, Utils.NulDate(input[prop.Name]));
                        }
                        else
                        {
                            // The remaining types (bool, Double, float and string) get the raw
                            // value. SetValue throws ArgumentException when that value can't be
                            // assigned to the property.
                            prop.SetValue(this, input[prop.Name]);
                        }
                    }

                }
            }
        }

    }

}
