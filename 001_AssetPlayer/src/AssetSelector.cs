/*
 * Identifies and loads the one compiled XNB asset named on the command line, so the player can
 * draw it and report on it. Init builds a content manager rooted at the file's folder and tries
 * the asset as a Texture2D, then a TextureCube, then a Model, then a SpriteFont. The first load
 * that works sets m_AssetType and the matching public field. Init then fills Infos for the overlay
 * and, when a summary file is wanted, writes it through an Outfile. ExportTo and
 * GetExportableFormat rely on Init having run, and they act only on textures.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

namespace AssetPlayer
{
    public class AssetSelector
    {
        //Textures
        public Texture2D Texture;
        public TextureCube CubeTexture;
        public Model Model;
        public SpriteFont Font;

        /// <summary>
        /// Stays Unknown until one of the Load methods succeeds; AssetPlayer.Draw switches on it to
        /// choose what to draw, and HostReader sends it in its QUERY reply.
        /// </summary>
        public AssetType m_AssetType = AssetType.Unknown;

        //Loading stuffs
        private ContentManager m_AppContent;
        /// <summary>
        /// Rooted at the XNB's own folder, so the asset is loaded by its bare name rather than
        /// through the application's Content root.
        /// </summary>
        private ContentManager m_ContextContent;
        private bool m_GenerateOut;
        private FileInfo m_XNBFileInfo;
        private Outfile m_Outfile = new Outfile();
        private string m_ExtInfos = "";
        /// <summary>
        /// Overlay text as lines joined with '\n'; AssetPlayer.Draw counts these lines to size the
        /// dark backing behind them.
        /// </summary>
        public string Infos = "";


        /// <summary>
        /// Holds the loaded texture's size, with X and Y set to centre it on each axis where it
        /// fits in the viewport; an axis where it does not fit keeps its earlier offset, zero at
        /// first.
        /// </summary>
        public Rectangle TextureBestRect = Rectangle.Empty;

        /// <summary>
        /// Initialization Method: load the asset under the cursor
        /// </summary>
        /// <param name="p_Content">MainEntry contentManager. Used for base resources like FX or Font</param>
        /// <returns>true if the Xnb file is loaded</returns>
        public bool Init(ContentManager p_Content)
        {
            bool l_Success = false;
            string l_XNBName = "";
            m_AppContent = p_Content;
            // In extract mode OutPath is the export target, not the summary file.
            m_GenerateOut = ParamsParser.Instance.OutPath != "" && !ParamsParser.Instance.ExtractMode;
            m_Outfile.XNBPath = ParamsParser.Instance.XNBPath;
            // Check filepath
            if (m_Outfile.XNBPath != "")
            {

                try
                {
                    m_XNBFileInfo = new FileInfo(ParamsParser.Instance.XNBPath);
                    l_XNBName = m_XNBFileInfo.Name;
                    if (m_XNBFileInfo.Extension.ToLower() == ".xnb")
                    {
                        // Content managers take asset names without the extension, so "Hero.XNB"
                        // becomes "Hero"; a name with any other extension is passed whole.
                        l_XNBName = l_XNBName.Substring(0, l_XNBName.Length - 4);
                    }
                    m_ContextContent = new ContentManager(p_Content.ServiceProvider, m_XNBFileInfo.DirectoryName);                   // We load the content


                    // The first load that succeeds stops the chain, and each failed attempt only
                    // returns false; a file of none of the four types leaves l_Success false and
                    // Infos as it was.
                    l_Success = LoadTexture2D(l_XNBName);
                    if (!l_Success)
                    {
                        l_Success = LoadTextureCube(l_XNBName);
                    }
                    if (!l_Success)
                    {
                        l_Success = LoadModel(l_XNBName);
                    }
                    if (!l_Success)
                    {
                        l_Success = LoadFont(l_XNBName);
                    }
                    if (l_Success)
                    {
                        // Only a texture writes an extracted file before this; for the other types
                        // the summary keeps AssetType "-" and an empty ExtractedPath, because only
                        // LoadTexture2D sets them.
                        if (m_GenerateOut)
                        {
                            m_Outfile.Generate();
                        }
                        // For a 256x256 texture the result is "Asset Type: Texture2D\nFramework
                        // Version: 3.1\nSize: 256x256\n".
                        Infos = "Asset Type: " + m_AssetType.ToString() + "\n";
                        Infos += "Framework Version: " + m_Outfile.XnaFrameworkVersion + "\n";
                        Infos += m_ExtInfos;

                    }
                }
                catch (Exception ex)
                {
                    // Reached for a path FileInfo rejects, or for a texture whose extraction
                    // failed after loading; in both cases Init returns false.
                    Infos = "An error occured while loading the asset.\n" + ex.Message;
                }
            }
            return l_Success;
        }

        /// <summary>
        /// Returns the comma-separated formats ExportTo accepts for the current type, which the
        /// host receives in the QUERY reply; the result is empty for every type but Texture2D.
        /// </summary>
        public string GetExportableFormat()
        {
            string l_Exportable = "";
            switch (m_AssetType)
            {
                case AssetType.Texture2D:
                    l_Exportable = "png,jpg";
                    break;

            }

            return l_Exportable;
        }

        /// <summary>
        /// Writes the loaded texture to p_path, which may name a folder or a file; the file's
        /// extension picks PNG or JPG. Any other extension, or any asset type but Texture2D,
        /// returns false without writing.
        /// </summary>
        public bool ExportTo(string p_path)
        {
            bool l_Success = false;
            FileInfo l_FileInfo = null;
            switch (m_AssetType)
            {
                case AssetType.Texture2D:
                    // A folder gets a name derived from the XNB: "Hero.XNB" gives "hero.png",
                    // because the whole name is lowercased, and "hero" with no .xnb gives
                    // "hero.png".
                    if (Directory.Exists(p_path))
                    {
                        if (m_XNBFileInfo.Extension.ToLower() == ".xnb")
                        {
                            p_path = p_path + "\\" + m_XNBFileInfo.Name.ToLower().Replace(".xnb", ".png");
                        }
                        else
                        {
                            p_path = p_path + "\\" + m_XNBFileInfo.Name + ".png";
                        }
                    }
                    l_FileInfo = new FileInfo(p_path);
                    // A Save that throws leaves ExportTo by exception, so only an unknown
                    // extension turns this back to false.
                    l_Success = true;
                    if (l_FileInfo.Extension.ToLower() == ".png")
                    {

                        Texture.Save(p_path, ImageFileFormat.Png);
                    }
                    else if (l_FileInfo.Extension.ToLower() == ".jpg")
                    {

                        Texture.Save(p_path, ImageFileFormat.Jpg);
                    }
                    else l_Success = false;
                    break;

            }
            return l_Success;
        }



      
        private bool LoadTexture2D(string p_Path)
        {
            bool l_Success = false;
            try
            {
                Texture = m_ContextContent.Load<Texture2D>(p_Path);
                if (Texture != null)
                {
                    TextureBestRect.Width = Texture.Width;
                    TextureBestRect.Height = Texture.Height;
                    // Example: a 200-pixel-wide texture in an 800-pixel viewport gets X = (800 -
                    // 200) >> 1 = 300, since the subtraction binds before the shift.
                    if (TextureBestRect.Width < AssetPlayer.Instance.GraphicsDevice.Viewport.Width)
                    {
                        TextureBestRect.X = AssetPlayer.Instance.GraphicsDevice.Viewport.Width - TextureBestRect.Width >> 1;
                    }
                    if (TextureBestRect.Height < AssetPlayer.Instance.GraphicsDevice.Viewport.Height)
                    {
                        TextureBestRect.Y = AssetPlayer.Instance.GraphicsDevice.Viewport.Height - TextureBestRect.Height >> 1;
                    }
                    l_Success = true;
                    m_Outfile.AssetType = "Texture2D";
                    m_AssetType = AssetType.Texture2D;
                    m_ExtInfos =  "Size: "+Texture.Width + "x" + Texture.Height + "\n";
                    // The path is stored on m_Outfile before Init calls Generate, so the summary
                    // names the PNG written here.
                    if (m_GenerateOut)
                    {
                        m_Outfile.GenerateExtractionPath(".png");
                        Texture.Save(m_Outfile.ExtractedPath, ImageFileFormat.Png);
                    }
                }
            }
            catch (Exception ex)
            {
                // A texture that loaded but could not be extracted: Init reports it and writes
                // no summary.
                if (l_Success)
                    throw;
                // This file is not a texture Format
            }
            return l_Success;
        }

        private bool LoadTextureCube(string p_Path)
        {
            bool l_Success = false;
            try
            {
                // Any exception from this load means the file is not a cube texture, and the
                // method returns false.
                CubeTexture = m_ContextContent.Load<TextureCube>(p_Path);

                l_Success = (CubeTexture != null);
                if (l_Success)
                {
                    m_AssetType = AssetType.TextureCube;

                }
            }
            catch (Exception ex)
            {
                // This file is not a texture Format
            }
            return l_Success;
        }

        private bool LoadModel(string p_Path)
        {
            bool l_Success = false;
            try
            {
                Model = m_ContextContent.Load<Model>(p_Path);


                l_Success = (Model != null);
                if (l_Success)
                {
                    m_AssetType = AssetType.Model;

                }
            }
            catch (Exception ex)
            {
            }
            return l_Success;
        }


        private bool LoadFont(string p_Path)
        {
            bool l_Success = false;
            try
            {
                Font = m_ContextContent.Load<SpriteFont>(p_Path);


                l_Success = (Font != null);
                if (l_Success)
                {
                    m_AssetType = AssetType.SpriteFont;

                }
            }
            catch (Exception ex)
            {
            }
            return l_Success;
        }



    }
}
