/*
 * Sends Debug output to a log file in the temp folder once per process; the isInitialized flag
 * stops repeat setups from adding duplicate listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace LiveUpdateCOM
{
    // Simple file logger.
    class LoggerFactory
    {
        static bool isInitialized;

        public static void SetupLogger()
        {
            try
            {
                if (isInitialized)
                {
                    return;
                }

                var debugFilePath = Path.Combine(Path.GetTempPath(), "debugLiveUpdateCOM.log");
                // File.CreateText truncates, so each process start overwrites the previous log.
                var myTextListener = new TextWriterTraceListener(File.CreateText(debugFilePath));
                Debug.Listeners.Add(myTextListener);
                Debug.AutoFlush = true;
                Debug.WriteLine("Debugger initalized");
                Debug.Flush();

                isInitialized = true;
            }
            catch (Exception)
            {
                //silent fail
            }
        }
    }

    
}
