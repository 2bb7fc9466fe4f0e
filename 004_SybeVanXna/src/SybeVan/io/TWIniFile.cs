/*
 * Keeps INI-style settings in memory and reads or writes them as plain text, with [section]
 * headers and name=value lines. LoadFromFile clears the store, then fills it line by line through
 * SetValue. SaveToFile writes the entries in the dictionary's order and starts a new header
 * whenever the section changes. The typed getters and setters sit on top of the string-based
 * GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SybeVan.io
{
    public class TWIniFile
    {
        // Config file section helper
        protected class TWIniFileValue
        {
            public string Section = "";
            public string Name = "";
            public string Value = "";
        }

        /// <summary>
        /// The key is the section followed directly by the name, with no separator. For example,
        /// section "video" and name "width" give the key "videowidth".
        /// </summary>
        protected Dictionary<string, TWIniFileValue> m_Content = new Dictionary<string, TWIniFileValue>();

        [DllImport("kernel32")]
        public extern static long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        public extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public bool SaveToFile(string p_Path)
        {
            StreamWriter loc_File = File.CreateText(p_Path);
            if (loc_File == null)
            {
                return false;
            }

            string loc_CurrentSection = "";

            foreach (TWIniFileValue loc_Value in m_Content.Values)
            {
                // A header is written only when the section changes. Entries of one section
                // separated by another section's entries therefore produce the header twice.
                if (loc_CurrentSection != loc_Value.Section)
                {
                    loc_CurrentSection = loc_Value.Section;
                    loc_File.WriteLine("[" + loc_CurrentSection + "]");
                }

                loc_File.WriteLine(loc_Value.Name + "=" + loc_Value.Value);
            }

            loc_File.Close();

            return true;
        }

        public bool LoadFromFile(string p_Path)
        {
            Clear();

            string loc_CurrentSection = "";

            StreamReader loc_File = File.OpenText(p_Path);
            if (loc_File == null)
            {
                return false;
            }

            string loc_LineStr = loc_File.ReadLine();
            while (loc_LineStr != null)
            {
                // Surrounding whitespace is removed first, so blank or indented lines are handled
                // the same way.
                loc_LineStr = loc_LineStr.Trim();

                if (loc_LineStr.Length > 0)
                {
                    // First check if it's a section
                    if (loc_LineStr[0] == '[')
                    {
                        string loc_CharsToTrim = "[]";
                        // Strips every leading and trailing bracket, so "[Video]" becomes "Video".
                        // Later pairs go into this section until the next header.
                        loc_CurrentSection = loc_LineStr.Trim(loc_CharsToTrim.ToCharArray());
                    }
                    else
                    {
                        // Only lines with exactly one '=' are kept. "a=b=c" splits into three
                        // parts and is dropped, and so is any line with no '='.
                        string[] loc_LineValues = loc_LineStr.Split('=');
                        if (loc_LineValues.Length == 2)
                        {
                            SetValue(loc_CurrentSection, loc_LineValues[0].Trim(), loc_LineValues[1].Trim());
                        }
                    }
                }

                loc_LineStr = loc_File.ReadLine();
            }

            loc_File.Close();

            return true;
        }

        public void Clear()
        {
            m_Content.Clear();
        }

        /// <summary>
        /// Returns p_Default when the section and name pair is absent.
        /// </summary>
        public string GetValue(string p_Section, string p_Name, string p_Default)
        {
            TWIniFileValue loc_Value;
            if (m_Content.TryGetValue(p_Section + p_Name, out loc_Value))
            {
                p_Default = loc_Value.Value;
            }
            return p_Default;
        }

        public void SetValue(string p_Section, string p_Name, string p_Value)
        {
            TWIniFileValue loc_Value = null;

            if (!m_Content.TryGetValue(p_Section + p_Name, out loc_Value))
            {
                loc_Value = new TWIniFileValue();
                loc_Value.Name = p_Name;
                loc_Value.Section = p_Section;
                m_Content.Add(p_Section + p_Name, loc_Value);
            }

            loc_Value.Value = p_Value;
        }

        /// <summary>
        /// A missing, empty or non-integer value gives the default. "12" gives 12, while "12.5"
        /// makes int.Parse throw, which is caught, so the default is returned.
        /// </summary>
        public int GetIntValue(string p_Section, string p_Name, int p_Default)
        {
            string loc_Value = GetValue(p_Section, p_Name, "");

            try
            {
                if (loc_Value != "")
                {
                    p_Default = int.Parse(loc_Value);
                }
            }
            catch (Exception)
            {
            }

            return p_Default;
        }

        public void SetIntValue(string p_Section, string p_Name, int p_Value)
        {
            SetValue(p_Section, p_Name, p_Value.ToString());
        }

        /// <summary>
        /// Returns the names stored under the exact section string, in the dictionary's order. An
        /// unknown section gives an empty list.
        /// </summary>
        public List<string> GetSectionKeys(string p_Section)
        {
            List<string> loc_List = new List<string>();
            foreach (TWIniFileValue loc_Value in m_Content.Values)
            {
                if (loc_Value.Section == p_Section)
                {
                    loc_List.Add(loc_Value.Name);
                }
            }

            return loc_List;
        }
    }
}
