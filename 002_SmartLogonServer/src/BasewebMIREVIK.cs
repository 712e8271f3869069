/*
 * A base page class that holds one process-wide key/value table of UI strings, read from a
 * per-language file under the application's Lang folder. LoadLang refills that shared table, using
 * DivideDic to split each key=value line, and pages read it back through GetString and
 * GetQuoteString. The table is static, so a call to LoadLang changes the strings for every page in
 * the process until the next call.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;

namespace SmartLogonServer
{
    public class BasewebMIREVIK : System.Web.UI.Page
    {
        /// <summary>
        /// Ends in a backslash so that a file name can be appended directly.
        /// </summary>
        public static string LangFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Lang\";
        public static Dictionary<string, string> LangResource = new Dictionary<string, string>();
        public static void LoadLang(string langindex)
        {
            // Clearing first means an unreadable file leaves the table empty rather than holding
            // the previous language.
            LangResource.Clear();
            string lineString;
            string key, value;
            string filepath = LangFilePath + langindex + ".lang";
            // Example: langindex "2" reads Lang\2.lang; if that file is absent, Lang\0.lang is
            // read instead.
            if (!File.Exists(filepath))
            {
                filepath = LangFilePath + "0.lang";
            }
            try
            {
                using (StreamReader sr = new StreamReader(filepath, Encoding.UTF8))
                {
                    while ((lineString = sr.ReadLine()) != null)
                    {
                        if (DivideDic(lineString, out key, out value))
                        {
                            // When a key repeats, the first line wins and later duplicates are
                            // skipped.
                            if (!LangResource.ContainsKey(key))
                            {
                                LangResource.Add(key, value);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        public static bool DivideDic(string line, out string key, out string value)
        {
            key = "";
            value = "";
            int index = line.IndexOf("=");
            // A line with no '=' or with '=' at position 0 (an empty key) is rejected, for example
            // a blank line.
            if (index <= 0)
            {
                return false;
            }
            key = line.Substring(0, index).Trim();
            // Only the key is trimmed, and the value may itself contain '='; "a = b=c" gives key
            // "a" and value " b=c".
            value = line.Substring(index + 1);
            return true;
        }
        public string GetString(string key)
        {
            if (LangResource.ContainsKey(key))
            {
                return LangResource[key];
            }
            return "";
        }
        public string GetQuoteString(string key)
        {
            if (LangResource.ContainsKey(key))
            {
                // Wraps the value in single quotes; an unknown key gives "" with no quotes.
                return "'" + LangResource[key] + "'";
            }
            return "";
        }

    }
}
