/*
 * Sends Console output and Debug trace to a timestamped log file in the temp folder, once per
 * process.
 */
using System;
using System.IO;

namespace MaterialLibraryCOM
{
    public class LoggerFactory
    {
        /// <summary>
        /// Shared by all instances, so only the first successful construction redirects output.
        /// </summary>
        static bool isInitialized = false;

        public LoggerFactory()
        {
            if (isInitialized)
            {
                return;
            }
            // Tick count keeps each file name distinct.
            string tempFile = Path.Combine(Path.GetTempPath(), String.Format("debugMaterialLibraryCOM{0}.log", DateTime.UtcNow.Ticks));
            try
            {
                var fs = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write);
                var writer = new StreamWriter(fs);
                System.Diagnostics.Debug.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(writer));
                System.Diagnostics.Debug.AutoFlush = true;

                Console.SetOut(writer);
                writer.AutoFlush = true;

                Console.WriteLine("Logger initalized");
                writer.Flush();
            }
            catch (Exception)
            {
                // This is (generally) the service layer for plugins that CAN be loaded multiple times by multiple in-proc clients.
                // Silently bypass.
                return;
            }

            // Set only on success, so a failed attempt lets a later construction try again.
            isInitialized = true;
        }
    }
}
