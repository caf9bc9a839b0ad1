/*
 * COM-visible entry point that forwards each call to either UpdateUtils or DownloadUtils. The
 * fixed GUID and ClassInterfaceType.None mean COM clients see only the ILiveUpdate interface. Some
 * methods catch exceptions and return false or an empty string, while others let exceptions reach
 * the COM caller as failures.
 */
using System;
using System.Runtime.InteropServices;

namespace LiveUpdateCOM
{
    [Guid("78AB4493-F3F3-40E3-BBA6-1B0D0C4B794F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class LiveUpdate : ILiveUpdate
    {
        private UpdateUtils updateUtils = new UpdateUtils();
        /// <summary>
        /// Field initializers run before the constructor body, so this creates the temp download
        /// folder before logging is set up.
        /// </summary>
        private DownloadUtils downloadUtils = new DownloadUtils();



        public LiveUpdate()
        {
            try
            {
                // Any logging setup failure is ignored so object creation still succeeds for the
                // COM client.
                LoggerFactory.SetupLogger();
                System.Diagnostics.Debug.WriteLine("LiveUpdate constructor called");
            }
            catch (Exception)
            {
            }
        }

        #region Method Implementations

        public bool DownloadLicenseFile(bool SilentFlag = false, bool VBRunFlag = false)
        {
            return downloadUtils.DownloadLicenseFile(SilentFlag, VBRunFlag);
        }

        /// <summary>
        /// UpdateList is passed by reference so the callee can return the list text through it
        /// while the result reports success.
        /// </summary>
        public bool CheckForLiveUpdates(ref string UpdateList)
        {
            try
            {
                return updateUtils.CheckForLiveUpdates(ref UpdateList);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool UpdateStatistics()
        {
            return updateUtils.UpdateStatistics();

        }

        public string DownloadLiveUpdater(bool silent = true)
        {
            try
            {
                return downloadUtils.DownloadLiveUpdater(silent);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool RegisterSoftware(string MessageString)
        {
            try
            {
                return updateUtils.RegisterSoftware(MessageString);
            }
            catch (Exception)
            {                
                return false;
            }
        }

        public string DownloadMatLib(bool silent = true)
        {
            // No catch here, unlike DownloadLiveUpdater, so download exceptions propagate to the
            // COM caller.
            return downloadUtils.DownloadMatLib(silent);
        }

        public bool InstallMatLib(string dest, bool silent = true)
        {
            return downloadUtils.InstallMatLib(dest, silent);
        }


        #endregion
    }
}
