/*
 * Extends the base material record with a scrap value and an average cost, each with its date, and
 * can be built from a MaterialBaseInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("F02E33F1-6421-40FC-8A72-8CC4B31852CC")]
    public class MaterialBaseCostInfo : IMaterialBaseCostInfo
    {
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public long MaterialID { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public long MaterialClassID { get; set; }
        public double Density { get; set; }
        public double HPTurn { get; set; }
        public double HPDrill { get; set; }
        public double HPMill { get; set; }
        public long MATINDEX { get; set; }
        public double ScrapValue { get; set; }
        public DateTime ScrapValueDate { get; set; }
        public double AverageCost { get; set; }
        public DateTime AverageCostDate { get; set; }
        /// <summary>
        /// The public parameterless constructor lets COM clients and object initializers create an
        /// empty record.
        /// </summary>
        public MaterialBaseCostInfo() { }
        /// <summary>
        /// Copies every MaterialBaseInfo field. ScrapValue and AverageCost stay 0 and both dates
        /// stay DateTime.MinValue, so the caller must set the cost part separately.
        /// </summary>
        public MaterialBaseCostInfo(MaterialBaseInfo mat)
        {
            this.MaterialID = mat.MaterialID;
            this.CommonName = mat.CommonName;
            this.UnifiedNumber = mat.UnifiedNumber;
            this.ASTM = mat.ASTM;
            this.SAE = mat.SAE;
            this.Description = mat.Description;
            this.Comment = mat.Comment;
            this.MaterialClassID = mat.MaterialClassID;
            this.Density = mat.Density;
            this.HPTurn = mat.HPTurn;
            this.HPDrill = mat.HPDrill;
            this.HPMill = mat.HPMill;
            this.MATINDEX = mat.MATINDEX;
        }

    }

}
