/*
 * A COM-visible carrier of one material's editable fields. ClassInterfaceType.None means COM
 * clients reach it only through IMaterialLibraryManageObject.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// Used to transport data from the Manage Materials Window to middleware
    /// </summary>
    [Guid("463C0C1C-16A2-47E1-B887-206C5E34D3D4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MaterialLibraryManageObject : IMaterialLibraryManageObject
    {
        public long MaterialID { get; set; }
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public string Description { get; set; }
        public long MaterialClassID { get; set; }
        /// <summary>
        /// Matches the MaterialDutyID key of tblMaterialDuty.
        /// </summary>
        public long MaterialDutyID { get; set; }
        public double Density { get; set; }
        public double HPTurn { get; set; }
        public double HPDrill { get; set; }
        public double HPMill { get; set; }
        /// <summary>
        /// MaterialName5 to MaterialName10 are separate plain strings with no shared handling here.
        /// </summary>
        public string MaterialName5 { get; set; }
        public string MaterialName6 { get; set; }
        public string MaterialName7 { get; set; }
        public string MaterialName8 { get; set; }
        public string MaterialName9 { get; set; }
        public string MaterialName10 { get; set; }
        public string Comments { get; set; }
        public long MFactor { get; set; }
        /// <summary>
        /// The flags are held as long, and nothing here limits them to 0 or 1.
        /// </summary>
        public long PrimaryFlag { get; set; }
        public long ActiveFlag { get; set; }
        
        public long MATINDEX { get; set; }        
    }
}
