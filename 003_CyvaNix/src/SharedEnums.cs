/*
 * Collects shared numeric codes: key type constants, plus enumerations for company codes, system
 * options, ERP systems and workcenter ids. The key type constants are the numbers LoadLicenseFile
 * writes to CompanyDataType.KeyType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaNix
{
	[ComVisible(true)]
	[Guid("C691A137-061A-4403-876B-EA6DF24B6CDC")]
	[ClassInterface(ClassInterfaceType.None)]
	public class SharedEnums
	{
		// Key Type Enumerations
		public const int KEYTYPE_NOTFOUND     = -1;
		/// <summary>
		/// LoadLicenseFile assigns only CLIENT, NETINEL, TEMPORARY, CLOUD and SUPERPRONET; it never
		/// produces NOTFOUND, SUPERPRO or ACTIVATOR.
		/// </summary>
		public const int KEYTYPE_CLIENT       = 1;
		public const int KEYTYPE_NETINEL      = 3;
		public const int KEYTYPE_TEMPORARY    = 4;
		public const int KEYTYPE_CLOUD		  = 5;
		public const int KEYTYPE_SUPERPRO     = 100;
		public const int KEYTYPE_SUPERPRONET  = 102;
		public const int KEYTYPE_ACTIVATOR    = 104;

		// Company Codes Users List
		public enum CompanyCodeEnum
		{
			/// <summary>
			/// Value 1 is also the Code value that LoadLicenseFile tests.
			/// </summary>
			VelveVelCompanyCode = 1,

			DalvaZaCompanyCode = 3269,

			JalsatoCompanyCode = 3317,

			PelvavelCompanyCode = 3272,

			GarvaliaCompanyCode = 3366,

			VALVOTRACompanyCode = 3556,

			MelriLorCompanyCode = 8145,

			MelviviaCompanyCode = 3512,

			GarbeRaCompanyCode = 2207,

			IXRANOCompanyCode = 8191,

			BelvotraCompanyCode = 2138
		}

		// System Option Company Codes
		public enum SystemOptionIDEnum
		{
			/// <summary>
			/// Values are explicit and start at 2, so a cast from a stored id maps straight to a
			/// member.
			/// </summary>
			CNCMachinesSystemOptionID = 2,

			ScrewMachinesSystemOptionID = 3,

			GeneralManufacturingSystemOptionID = 4,

			FabricationSystemOptionID = 5
		}

		// ERP Systems
		public enum ERPSystemEnum
		{
			/// <summary>
			/// Numbered implicitly from 0, so ERPSystemNone is 0 and ERPSystemMIETrak is 12.
			/// </summary>
			ERPSystemNone,
			ERPSystemPROFITKEY,
			ERPSystemE2,
			ERPSystemJobboss,
			ERPSystemEstiTrack,
			ERPSystemEpicor,
			ERPSystemINFOR,
			ERPSystemM1,
			ERPSystemGlobalshop,
			ERPSystemRealtrac,
			ERPSystemVisualMFG,
			ERPSystemOracleMFG,
			ERPSystemMIETrak,
			/// <summary>
			/// An alias for the last member that can serve as an inclusive loop bound; it must be
			/// moved if a system is added after MIETrak.
			/// </summary>
			ERPSystemMax = ERPSystemMIETrak
		}

		// Workcenter ID Enumerations
		public enum WorkcenterID
		{
			/// <summary>
			/// Explicit values leave gaps, for example 2, 7 and 16 have no member. Each member
			/// without a value is one more than the member before it.
			/// </summary>
			WorkcenteridNONE,
			WorkcenteridACME,
			WorkcenteridBROACH = 3,
			WorkcenteridBORE,
			WorkcenteridHARDINGE,
			WorkcenteridDRILLPRESS,
			WorkcenteridEDM = 8,
			WorkcenteridWARNERANDSWAYSEY,
			WorkcenteridDAVENPORT,
			WorkcenteridGREENLEE,
			WorkcenteridCONOMATIC,
			WorkcenteridGEARCUTTING,
			WorkcenteridGUNDRILL,
			WorkcenteridHONE,
			WorkcenteridINSPECTION = 17,
			WorkcenteridBRIDGEPORT,
			WorkcenteridMANUALLATHE,
			WorkcenteridLAP,
			WorkcenteridCNCMILL,
			WorkcenteridMANUALMILL,
			WorkcenteridBROWNANDSHARPE,
			WorkcenteridCNCLATHE,
			WorkcenteridPAINT,
			WorkcenteridCOILPUNCH = 28,
			WorkcenteridSAW,
			WorkcenteridSTAMP,
			WorkcenteridSTRAIGHTEN,
			WorkcenteridWICKMAN,
			WorkcenteridSTANDARDS = 35,
			WorkcenteridCAMSWISS,
			WorkcenteridCNCSWISS,
			WorkcenteridNEWBRITTAIN,
			WorkcenteridANGLEGRIND,
			WorkcenteridCOLLETGRIND,
			WorkcenteridRECIPROCALSURFACEGRIND,
			WorkcenteridROTARYSURFACEGRIND,
			WorkcenteridCENTERLESSGRIND,
			WorkcenteridTHREAD,
			WorkcenteridINLINETRANSFER,
			WorkcenteridROTARYTRANSFER,
			/// <summary>
			/// GRINDINGMACHINES is a second name for 49, so converting 49 back to a name may give
			/// either one.
			/// </summary>
			WorkcenteridINTERNALGRIND = 49, WorkcenteridGRINDINGMACHINES =WorkcenteridINTERNALGRIND,
			WorkcenteridPLUNGEGRIND,
			WorkcenteridTRAVERSEGRIND,
			WorkcenteridCASTING,
			WorkcenteridMOLDING,
			/// <summary>
			/// 55 is also the WC slot that LoadLicenseFile always clears.
			/// </summary>
			WorkcenteridTIMEANDMATERIALS = 55,
			WorkcenteridKMX,
			WorkcenteridINDEXMS,
			WorkcenteridTORNOSSAS = 59,
			WorkcenteridINDEXGB,
			WorkcenteridBORINGBAR = 65,
			WorkcenteridSPREADSHEET,
			WorkcenteridCYLINDRICALGRIND,
			WorkcenteridWELD,
			WorkcenteridTURRETPUNCH,
			WorkcenteridLASERPUNCH,
			WorkcenteridPLASMAPUNCH,
			WorkcenteridLASER,
			WorkcenteridPLASMA,
			WorkcenteridWATERJET,
			WorkcenteridOXYFUEL,
			WorkcenteridPRESSBRAKE,
			WorkcenteridHANDFABRICATION,
			WorkcenteridNIBBLE,
			WorkcenteridPOWERSHEAR,
			WorkcenteridJUMPSHEAR,
			WorkcenteridSINGLESTATIONPUNCH,
			WorkcenteridSECONDARYPUNCH,
			WorkcenteridGILDEMEISTER,
			WorkcenteridGEARHOBB,
			WorkcenteridGEARSHAVE,
			WorkcenteridGEARSHAPE,
			WorkcenteridEXCEL,
			/// <summary>
			/// Resolves to 87 (EXCEL), which fits inside the 101-slot WC arrays.
			/// </summary>
			WorkcenteridMax = WorkcenteridEXCEL
        }
    }

}
