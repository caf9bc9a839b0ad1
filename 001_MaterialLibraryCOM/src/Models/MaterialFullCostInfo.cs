/*
 * Flattens a full material record with scrap and average cost figures and their dates. The record
 * covers designations, class and duty IDs, density, power figures, MaterialName5 to
 * MaterialName10, comments, flags and MATINDEX. The copying constructor fills everything except
 * the cost fields from an IMaterialLibraryManageObject. Callers must set ScrapValue, AverageCost
 * and their dates separately, or they stay at their defaults.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// COM clients reach this object only through IMaterialFullCostInfo, because no class interface
    /// is generated; the Guid fixes its CLSID.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("67B2375A-4BD6-4B74-8C72-C936630F2701")]
    public class MaterialFullCostInfo : IMaterialFullCostInfo
    {
        public long MaterialID { get; set; }
        public string CommonName { get; set; }
        public string UnifiedNumber { get; set; }
        public string ASTM { get; set; }
        public string SAE { get; set; }
        public string Description { get; set; }
        public long MaterialClassID { get; set; }
        public long MaterialDutyID { get; set; }
        public double Density { get; set; }
        public double HPTurn { get; set; }
        public double HPDrill { get; set; }
        public double HPMill { get; set; }
        public string MaterialName5 { get; set; }
        public string MaterialName6 { get; set; }
        public string MaterialName7 { get; set; }
        public string MaterialName8 { get; set; }
        public string MaterialName9 { get; set; }
        public string MaterialName10 { get; set; }
        public string Comments { get; set; }
        public long MFactor { get; set; }
        public long PrimaryFlag { get; set; }
        public long ActiveFlag { get; set; }
        public long MATINDEX { get; set; }
        public double ScrapValue { get; set; }
        public DateTime ScrapValueDate { get; set; }
        public double AverageCost { get; set; }
        public DateTime AverageCostDate { get; set; }
        /// <summary>
        /// An empty record for COM creation or object initializers.
        /// </summary>
        public MaterialFullCostInfo() { }

        /// <summary>
        /// Copies all non-cost fields from mat one to one; ScrapValue and AverageCost stay 0 and
        /// both dates DateTime.MinValue. A null mat throws NullReferenceException at the first
        /// read.
        /// </summary>
        public MaterialFullCostInfo(IMaterialLibraryManageObject mat)
        {
            this.MaterialID = mat.MaterialID;
            this.CommonName = mat.CommonName;
            this.UnifiedNumber = mat.UnifiedNumber;
            this.ASTM = mat.ASTM;
            this.SAE = mat.SAE;
            this.Description = mat.Description;
            this.MaterialClassID = mat.MaterialClassID;
            this.MaterialDutyID = mat.MaterialDutyID;
            this.Density = mat.Density;
            this.HPTurn = mat.HPTurn;
            this.HPDrill = mat.HPDrill;
            this.HPMill = mat.HPMill;
            this.MaterialName5 = mat.MaterialName5;
            this.MaterialName6 = mat.MaterialName6;
            this.MaterialName7 = mat.MaterialName7;
            this.MaterialName8 = mat.MaterialName8;
            this.MaterialName9 = mat.MaterialName9;
            this.MaterialName10 = mat.MaterialName10;
            this.Comments = mat.Comments;
            this.MFactor = mat.MFactor;
            this.PrimaryFlag = mat.PrimaryFlag;
            this.ActiveFlag = mat.ActiveFlag;
            this.MATINDEX = mat.MATINDEX;
        }
    }
}
