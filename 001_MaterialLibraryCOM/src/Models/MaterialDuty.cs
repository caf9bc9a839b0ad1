/*
 * Names a material duty by ID and name, with value equality over those two fields so duties can be
 * compared and hashed.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("A827662C-DE6B-41F9-9186-CC479F78F33A")]
    public class MaterialDuty : IMaterialDuty
    {
        public long MaterialDutyID {get; set; }
        public string DutyName { get; set; }
        public DateTime modify_ts { get; set; }


        public MaterialDuty() {}

        public MaterialDuty(long MaterialDutyID, string DutyName)
        {
            this.MaterialDutyID = MaterialDutyID;
            this.DutyName = DutyName;
        }

        /// <summary>
        /// modify_ts is ignored, so (3, "Heavy duty") stamped at two different times still compares
        /// equal; any non-MaterialDuty, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MaterialDuty)) return false;
            MaterialDuty compare = (MaterialDuty)obj;
            return (this.MaterialDutyID == compare.MaterialDutyID &&
                    this.DutyName == compare.DutyName);
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal duties always hash alike;
        /// Tuple accepts a null DutyName.
        /// </summary>
        public override int GetHashCode()
        {
            return new Tuple<long, string>(MaterialDutyID, DutyName).GetHashCode();
        }
    }
}
