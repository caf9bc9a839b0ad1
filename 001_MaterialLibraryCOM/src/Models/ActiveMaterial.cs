/*
 * Carries a material's identity and standard designations in two shapes: the COM-exposed
 * ActiveMaterial, and ActiveMaterialDisplay, which adds class and primary-flag fields. Explicit
 * casts convert in both directions. Casting to ActiveMaterial drops MaterialClassID and
 * PrimaryFlag, and casting back fills them with -1, so a round trip does not keep them.
 * MaterialClassEqualityComparer works on the shared IActiveMaterial interface, so it can group
 * either shape by ClassName.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach this
    /// object only through IActiveMaterial; the Guid fixes its CLSID.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("BF6C826D-EBA8-415C-9EBA-F6D0BF83B8F4")]
    public class ActiveMaterial : IActiveMaterial
    {
        public long MaterialID { get; set; }
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public string Description { get; set; }
        public string ClassName { get; set; }

        /// <summary>
        /// Copies the seven fields both shapes share; a null displayMaterial throws
        /// NullReferenceException at the first property read.
        /// </summary>
        public static explicit operator ActiveMaterial(ActiveMaterialDisplay displayMaterial)
        {
            ActiveMaterial material = new ActiveMaterial
            {
                MaterialID = displayMaterial.MaterialID,
                CommonName = displayMaterial.CommonName,
                UnifiedNumber = displayMaterial.UnifiedNumber,
                ASTM = displayMaterial.ASTM,
                SAE = displayMaterial.SAE,
                Description = displayMaterial.Description,
                ClassName = displayMaterial.ClassName
            };
            return material;
        }

    }

    /// <summary>
    /// Public progress and status fields with no behaviour, so whatever holds the object reads and
    /// writes them directly.
    /// </summary>
    public class ProgressHolder
    {
        public int progress;
        public string status;
    }
    public class ActiveMaterialDisplay : IActiveMaterial
    {
        public long MaterialID { get; set; }
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public string Description { get; set; }
        public string ClassName { get; set; }
        public long MaterialClassID { get; set; }
        public long PrimaryFlag { get; set; }
        
        public static explicit operator ActiveMaterialDisplay(ActiveMaterial material)
        {
            // ActiveMaterial has no class or primary-flag data, so both fields are set to -1.
            ActiveMaterialDisplay displayMaterial = new ActiveMaterialDisplay
            {
                MaterialID = material.MaterialID,
                CommonName = material.CommonName,
                UnifiedNumber = material.UnifiedNumber,
                ASTM = material.ASTM,
                SAE = material.SAE,
                Description = material.Description,
                ClassName = material.ClassName,
                MaterialClassID = -1,
                PrimaryFlag = -1
            };
            return displayMaterial;
        }
    }

    /// <summary>
    /// Equality looks only at ClassName: two materials with different IDs but the same ClassName
    /// "Heavy duty" compare equal.
    /// </summary>
    class MaterialClassEqualityComparer : IEqualityComparer<IActiveMaterial>
    {
        public bool Equals(IActiveMaterial mat1, IActiveMaterial mat2)
        {
            // Two nulls are equal and exactly one null is unequal; only then are the ClassName
            // values compared with ordinal string ==, where two null names also match.
            if (mat2 == null && mat1 == null)
                return true;
            else if (mat1 == null || mat2 == null)
                return false;
            else if (mat1.ClassName == mat2.ClassName)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A null ClassName hashes to 0, as Equals accepts it.
        /// </summary>
        public int GetHashCode(IActiveMaterial mat)
        {
            return mat.ClassName?.GetHashCode() ?? 0;
        }
    }
}
