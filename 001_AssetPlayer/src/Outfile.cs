/*
 * Holds the summary of one loaded asset and writes it as an INI-style [DIGEST] section with
 * AssetType, XnaFrameworkVersion, XNBPath and ExtractedPath, replacing any file at ParamsParser's
 * OutPath.
 */
using System;
using System.IO;
namespace AssetPlayer
{
    public class Outfile
    {
        public string AssetType = "-";
        public string ExtractedPath = "";
        public string XNBPath = "";
        public string XnaFrameworkVersion = "";

        public Outfile()
        {

            // Fixed at "3.1": AssetPlayer uses it to choose the Content31 root, and AssetSelector
            // shows it in the overlay.
            XnaFrameworkVersion = "3.1";

        }

        /// <summary>
        /// True once the file is written; a failure is shown in the info overlay.
        /// </summary>
        public bool Generate()
        {
            bool l_Success = false;
            try
            {
                string l_IniContent = "[DIGEST]\r\n";
                l_IniContent += "AssetType=" + AssetType + "\r\n";
                l_IniContent += "XnaFrameworkVersion=" + XnaFrameworkVersion + "\r\n";
                l_IniContent += "XNBPath=" + XNBPath + "\r\n";
                l_IniContent += "ExtractedPath=" + ExtractedPath + "\r\n";
                TextWriter tw = File.CreateText(ParamsParser.Instance.OutPath);
                tw.Write(l_IniContent);
                tw.Close();
                l_Success = true;
            }
            catch (Exception ex)
            {
                AssetPlayer.Instance.Infos = "Err: " + ex.Message;
            }
            return l_Success;
        }

        internal void GenerateExtractionPath(string p_Extention)
        {
            // GetTempFileName creates an empty file with a unique name and returns its path; the
            // extension is appended to that path, so the PNG is written to a separate file named
            // like "name.tmp.png".
            ExtractedPath = Path.GetTempFileName() + p_Extention;
        }
    }
}
