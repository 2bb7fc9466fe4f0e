/*
 * Reads the command line into one shared settings object, Instance, which the game, the asset
 * selector, the host reader and the summary writer all read.
 */
using System;

namespace AssetPlayer
{
    public class ParamsParser
    {
        public string XNBPath = "";
        public string OutPath = "";
        public string LastError = "";
        public uint WindowHandle;
        public string PipeName = "";
        public int Port = 23;
        public bool IsEmbedded;
        public bool ExtractMode;
        /// <summary>
        /// Every flag but -embed takes the next argument as its value. Unknown arguments are
        /// skipped, and a repeated flag keeps its last value. A value-taking flag at the end of the
        /// line indexes past the array, which stops parsing, keeps what was read so far and sets
        /// LastError.
        /// </summary>
        public void FromArgs(string[] p_Args)
        {
            int l_Index = 0;
            try
            {
                for (l_Index = 0; l_Index < p_Args.Length; l_Index++)
                {
                    if (p_Args[l_Index] == "-i")
                    {
                        XNBPath = p_Args[++l_Index];
                    }
                    else if (p_Args[l_Index] == "-extract")
                    {
                        // Names the XNB like -i and also turns OutPath into the export target
                        // instead of the summary file.
                        XNBPath = p_Args[++l_Index];
                        ExtractMode = true;
                    }
                    else if (p_Args[l_Index] == "-output_dir")
                    {
                        OutPath = p_Args[++l_Index];
                    }
                    else if (p_Args[l_Index] == "-pipename")
                    {
                        PipeName = p_Args[++l_Index];
                    }
                    else if (p_Args[l_Index] == "-embed")
                    {
                        IsEmbedded = true;
                    }
                    else if (p_Args[l_Index] == "-wh")
                    {
                        // A value that is not an unsigned integer leaves WindowHandle at 0.
                        UInt32.TryParse(p_Args[++l_Index], out WindowHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = "Invalid arguments";
            }
        }
        public static ParamsParser Instance = new ParamsParser();
    }
}
