/*
 * Looks up a value in an INI-style file: each call rereads the file, tracks the latest [section]
 * header and returns the trimmed text after the first '=' of the first matching key,
 * case-insensitively, or an empty string.
 */
using System;
using System.IO;

namespace selreBex
{
    public class IniFile
    {
        private string strPath;

        public IniFile(string strIniPath)
        {
            strPath = strIniPath;
        }

        public string IniReadValue(string strSection, string strKey)
        {
            string strCurrentSection = "";

            foreach (string strLine in File.ReadAllLines(strPath))
            {
                string strTrimmed = strLine.Trim();
                // A line with no '=' or with '=' at position 0 is skipped, so keys are never
                // empty, and any later '=' signs stay in the value.
                int intEquals = strTrimmed.IndexOf('=');

                if (strTrimmed.StartsWith("[") && strTrimmed.EndsWith("]"))
                {
                    strCurrentSection = strTrimmed.Substring(1, strTrimmed.Length - 2).Trim();
                }
                else if (intEquals > 0 && String.Equals(strCurrentSection, strSection, StringComparison.OrdinalIgnoreCase)
                    && String.Equals(strTrimmed.Substring(0, intEquals).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                {
                    return strTrimmed.Substring(intEquals + 1).Trim();
                }
            }

            return "";
        }
    }
}
