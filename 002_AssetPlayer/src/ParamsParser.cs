/*
 * Parses the command line into one shared instance that every other class reads. Flags that take a
 * value consume the next argument, and unrecognised arguments are skipped. A flag with no value
 * after it throws; parsing then stops, LastError is set, and values read so far are kept.
 */
using System;

namespace AssetPlayer
{
    public class ParamsParser
    {
        public string XNBPath = "";
        public string OutPath = "";
        public uint WindowHandle;
        public string LastError = "";
        public string PipeName = "";
        public bool IsEmbedded;
        public bool ExtractMode;
        /// <summary>
        /// No argument sets the port, so the channel always uses 23.
        /// </summary>
        public int Port = 23;

        public void FromArgs(string[] p_Args)
        {
            int i = 0;

            try
            {
                for (; i < p_Args.Length; i++)
                {
                    if (p_Args[i] == "-i")
                        this.XNBPath = p_Args[++i];
                    else if (p_Args[i] == "-extract")
                    {
                        // Also sets the path, so whichever of "-i" and "-extract" comes last
                        // decides XNBPath.
                        this.XNBPath = p_Args[++i];
                        this.ExtractMode = true;
                    }

                    else if (p_Args[i] == "-output_dir")
                        this.OutPath = p_Args[++i];

                    else if (p_Args[i] == "-pipename")
                        this.PipeName = p_Args[++i];

                    else if (p_Args[i] == "-embed")
                        this.IsEmbedded = true;

                    else if (p_Args[i] == "-wh")
                        uint.TryParse(p_Args[++i], out this.WindowHandle);
                }
            }
            catch (Exception)
            {
                this.LastError = "Invalid arguments";
            }
        }

        /// <summary>
        /// Initialised statically, so it exists before Main calls FromArgs.
        /// </summary>
        public static ParamsParser Instance = new ParamsParser();
    }
}
