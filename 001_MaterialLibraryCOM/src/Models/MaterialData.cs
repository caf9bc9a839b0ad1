/*
 * A COM-visible record that pairs the material, duty and tool-material names with their IDs,
 * alongside an operation ID and a definition ID.
 */
using System;
using System.CodeDom;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("24248961-E8D7-4732-BB63-6A230F60D9BB")]
    public class MaterialData : IMaterialData
    {
        public string MaterialName { get; set; }
        public long MaterialID { get; set; }
        public long OpID { get; set; }
        public string DutyName { get; set; }
        public long DutyID { get; set; }
        public string ToolMaterialName { get; set; }
        public long ToolMaterialID { get; set; }
        public long DefinitionID { get; set; }

        /// <summary>
        /// Strings start null and IDs 0 until set.
        /// </summary>
        public MaterialData() { }

    }
}
