/*
 * Holds facts about the loaded asset and writes them as a small "[DIGEST]" key=value text file at
 * the command-line output path. AssetSelector fills AssetType, XNBPath and ExtractedPath, then
 * calls Generate after a load succeeds. AssetPlayer reads only the framework version, to pick its
 * content root.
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
            // Fixed at "4.0"; nothing shown changes it.
            XnaFrameworkVersion = "4.0";
        }

        public bool Generate()
        {
            bool ok = false;

            try
            {
                string content = "[DIGEST]\r\n";
                content += "AssetType=" + this.AssetType + "\r\n";
                content += "XnaFrameworkVersion=" + this.XnaFrameworkVersion + "\r\n";
                content += "XNBPath=" + this.XNBPath + "\r\n";
                content += "ExtractedPath=" + this.ExtractedPath + "\r\n";

                // Overwrites any file at the output path; on failure the error goes to the overlay
                // and the result is false.
                TextWriter tw = File.CreateText(ParamsParser.Instance.OutPath);
                tw.Write(content);
                tw.Close();
                ok = true;
            }
            catch (Exception ex)
            {
                AssetPlayer.Instance.Infos = "Err: " + ex.Message;
            }

            return (ok);
        }

        internal void GenerateExtractionPath(string p_Extention)
        {
            // Adds the extension to a new temp name, so "...\tmp1A2.tmp" becomes
            // "...\tmp1A2.tmp.png".
            this.ExtractedPath = Path.GetTempFileName() + p_Extention;
        }
    }
}
