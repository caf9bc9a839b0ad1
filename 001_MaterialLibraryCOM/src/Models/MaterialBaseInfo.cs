/*
 * Holds one material's ID, designations, description, comment, class, density, turning, drilling
 * and milling power figures and MATINDEX as a COM-visible record reached through
 * IMaterialBaseInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("20896DD8-6F5B-4B5A-8510-4DE14DD9C7FD")]
    public class MaterialBaseInfo : IMaterialBaseInfo
    {
        public long MaterialID { get; set; }
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public long MaterialClassID { get; set; }
        public double Density { get; set; }
        public double HPTurn { get; set; }
        public double HPDrill { get; set; }
        public double HPMill { get; set; }
        public long MATINDEX { get; set; }
        /// <summary>
        /// There is no other constructor, so every value arrives through a property setter.
        /// </summary>
        public MaterialBaseInfo() { }

    }
}
