/*
 * Reads and writes ini settings through IniFile, one instance per call. Every reader goes through
 * GetKey, which never throws and maps null to empty, then parses the text and falls back to the
 * caller's default. Writers trim the value and format non-strings as text; the Try variants catch
 * and log any exception so a read-only ini cannot abort the caller.
 */
using System;

namespace LiveUpdateCOM
{
    public class IniUtils
    {

        /// <summary>
        /// A fresh IniFile is built on every call, so reads always reflect the current file
        /// contents.
        /// </summary>
        private static string GetKey(string FileName, string SectionName, string sKeyName)
        {

            ///' IMPORTANT:  returns an empty string on exception rather than the NUL terminated string returned by Windows API
            var iniFile = new IniFile(FileName);

            try
            {
                string ret = iniFile.Read(sKeyName, SectionName);
                return ret ?? "";
            }
            catch (Exception)
            {
                return "";
            }

        }


        public static string GetINIString(string FileName, string SectionName, string sKeyName, string defaultValue)
        {
            string keyValue = GetKey(FileName, SectionName, sKeyName);
            // An empty value counts as missing, so a key written as empty still returns the
            // default.
            return !String.IsNullOrEmpty(keyValue) ? keyValue : defaultValue;
        }

        public static float GetINIValue(string FileName, string SectionName, string sKeyName, float defaultValue)
        {
            float result;
            string keyValue = GetKey(FileName, SectionName, sKeyName);
            // Parsing uses the current culture, so a timeout of 300 reads back as 300, while a
            // fractional value depends on the local decimal separator.
            return float.TryParse(keyValue, out result) ? result : defaultValue;
        }

        public static DateTime GetINIDate(string FileName, string SectionName, string sKeyName, DateTime defaultValue = default(DateTime))
        {
            DateTime result;
            string keyValue = GetKey(FileName, SectionName, sKeyName);
            // Parses with the current culture; values written by SetINIDate use an abbreviated
            // month name, which must match that culture to read back.
            return DateTime.TryParse(keyValue, out result) ? result : defaultValue;
        }

        public static bool GetINIBoolean(string FileName, string SectionName, string sKeyName, bool defaultValue)
        {
            bool result;
            string keyValue = GetKey(FileName, SectionName, sKeyName);
            // Boolean.TryParse accepts only true or false, in any letter case, so 1 or yes fall
            // back to the default.
            return Boolean.TryParse(keyValue, out result) ? result : defaultValue;
        }


        public static void SetINIString(string FileName, string SectionName, string sKeyName, string KeyValue, bool VerifyFlag = false)
        {
            var iniFile = new IniFile(FileName);
            // The value is trimmed, so leading or trailing spaces never reach the file; a null
            // value would throw here.
            iniFile.Write(sKeyName, KeyValue.Trim(), SectionName);
        }

        public static void SetINIValue(string FileName, string SectionName, string sKeyName, object KeyValue, bool VerifyFlag = false)
        {
            SetINIString(FileName, SectionName, sKeyName, KeyValue.ToString(), VerifyFlag);
        }

        public static void SetINIBoolean(string FileName, string SectionName, string sKeyName, bool KeyValue, bool VerifyFlag = false)
        {
            SetINIString(FileName, SectionName, sKeyName, KeyValue ? "true" : "false", VerifyFlag);
        }

        public static void SetINIDate(string FileName, string SectionName, string sKeyName, DateTime KeyValue, bool VerifyFlag = false)
        {
            // Month abbreviation, day, four-digit year, then a 24-hour time; the month name
            // follows the current culture.
            SetINIString(FileName, SectionName, sKeyName, KeyValue.ToString("MMM-dd-yyyy HH:mm:ss"), VerifyFlag);
        }



        public static void TrySetINIString(string FileName, string SectionName, string sKeyName, string KeyValue, bool VerifyFlag = false)
        {
            try
            {
                SetINIString(FileName, SectionName, sKeyName, KeyValue, VerifyFlag);
            }
            catch (Exception ex)
            {
                // Failures only reach debug output and the caller continues without knowing the
                // write was lost.
                System.Diagnostics.Debug.Print($"{ex}");
            }
        }

        public static void TrySetINIValue(string FileName, string SectionName, string sKeyName, object KeyValue, bool VerifyFlag = false)
        {
            TrySetINIString(FileName, SectionName, sKeyName, KeyValue.ToString(), VerifyFlag);
        }

        public static void TrySetINIBoolean(string FileName, string SectionName, string sKeyName, bool KeyValue, bool VerifyFlag = false)
        {
            TrySetINIString(FileName, SectionName, sKeyName, KeyValue ? "true" : "false", VerifyFlag);
        }

        public static void TrySetINIDate(string FileName, string SectionName, string sKeyName, DateTime KeyValue, bool VerifyFlag = false)
        {
            TrySetINIString(FileName, SectionName, sKeyName, KeyValue.ToString("MMM-dd-yyyy HH:mm:ss"), VerifyFlag);
        }
    }
}
