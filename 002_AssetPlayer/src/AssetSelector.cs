/*
 * Identifies and loads one .xnb file named on the command line by trying content readers in a
 * fixed order: Texture2D, TextureCube, Model, SpriteFont, then SoundEffect and Song. The first
 * reader that succeeds sets m_AssetType and the matching public field, which AssetPlayer draws or
 * plays. Loading goes through a second ContentManager rooted at the file's own folder, so the
 * asset resolves there. Init also builds the overlay text. With an output path outside extract
 * mode, it saves a texture to a temp PNG and has Outfile write a digest. ExportTo needs Init to
 * have run first, because it reads the file info that Init stores.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace AssetPlayer
{
    public enum AssetType
    {
        /// <summary>
        /// Stays Unknown when Init loads nothing.
        /// </summary>
        Unknown = 0,
        Texture2D,
        TextureCube,
        Model,
        SpriteFont,
        AudioSfx,
        AudioSong
    }

    public class AssetSelector
    {
        public Texture2D Texture;
        public TextureCube CubeTexture;
        public Model Model;
        public SpriteFont Font;
        public SoundEffect AudioSfx;
        public Song AudioSong;
        public AssetType m_AssetType;
        public string Infos = "";

        private ContentManager m_AppContent;
        private ContentManager m_ContextContent;

        /// <summary>
        /// A centred rectangle filled in when a texture loads; an axis stays at 0 when the texture
        /// is not smaller than the viewport.
        /// </summary>
        public Rectangle TextureBestRect = Rectangle.Empty;
        private bool m_GenerateOut;
        private Outfile m_Outfile = new Outfile();
        private FileInfo m_XNBFileInfo;
        /// <summary>
        /// Type-specific lines appended to Infos; only the texture loader fills it.
        /// </summary>
        private string m_ExtInfos = "";

        /// <summary>
        /// Returns false when no path was given, when no reader accepts the file, or when an
        /// exception escapes; only the last case writes an error into Infos.
        /// </summary>
        public bool Init(ContentManager p_Content)
        {
            bool ok = false;
            string validName = "";
            this.m_AppContent = p_Content;

            // In extract mode OutPath is the export target, not the digest.
            this.m_GenerateOut = (ParamsParser.Instance.OutPath != "" && !ParamsParser.Instance.ExtractMode);
            this.m_Outfile.XNBPath = ParamsParser.Instance.XNBPath;

            if (this.m_Outfile.XNBPath != "")
            {
                try
                {
                    this.m_XNBFileInfo = new FileInfo(ParamsParser.Instance.XNBPath);
                    validName = this.m_XNBFileInfo.Name;
                    // ContentManager takes asset names without the extension, so "Hero.XNB"
                    // becomes "Hero". Names with any other extension are passed through unchanged.
                    if (this.m_XNBFileInfo.Extension.ToLower() == ".xnb")
                        validName = validName.Substring(0, validName.Length - 4);

                    // Shares the game's services but resolves names in the asset's folder, keeping
                    // the player's own content under its own root.
                    this.m_ContextContent = new ContentManager(p_Content.ServiceProvider, this.m_XNBFileInfo.DirectoryName);

                    // Each loader swallows its own failure and returns false, so the next one is
                    // tried. The texture loader can still rethrow, and the outer catch then
                    // reports it.
                    ok = this.LoadTexture2D(validName);

                    if (!ok)
                        ok = this.LoadTextureCube(validName);

                    if (!ok)
                        ok = this.LoadModel(validName);

                    if (!ok)
                        ok = this.LoadFont(validName);

                    if (!ok)
                        ok = this.LoadAudio(validName);

                    if (ok)
                    {
                        // The digest is written only after a successful load; Outfile reports its
                        // own write errors on the game's Infos line.
                        if (this.m_GenerateOut)
                            this.m_Outfile.Generate();

                        // Replaces any text LoadAudio set, with the same type and version lines.
                        this.Infos = "Asset Type: " + this.m_AssetType + "\n";
                        this.Infos += "Framework Version: " + this.m_Outfile.XnaFrameworkVersion + "\n";
                        this.Infos += this.m_ExtInfos;
                    }
                }
                catch (Exception ex)
                {
                    // An exception here leaves ok false, so Init returns false even if a reader
                    // had already matched.
                    this.Infos = "An error occured while loading the asset.\n" + ex.Message;
                }
            }

            return (ok);
        }

        /// <summary>
        /// The comma list sent in the QUERY reply; it is empty for every type except Texture2D.
        /// </summary>
        public string GetExportableFormat()
        {
            string rtn = "";

            switch (this.m_AssetType)
            {
                case AssetType.Texture2D: rtn = "png,jpg"; break;
            }

            return (rtn);
        }

        /// <summary>
        /// The target is either a folder, in which case a .png name is made from the asset's name,
        /// or a file whose extension picks the encoder. Any other extension, or any other asset
        /// type, returns false with nothing written.
        /// </summary>
        public bool ExportTo(string p_path)
        {
            bool ok = false;
            FileInfo l_Info = null;
            
            switch (this.m_AssetType)
            {
                case AssetType.Texture2D:
                    // A texture built for the HiDef profile is known but was not loaded.
                    if (this.Texture == null)
                        break;
                    if (Directory.Exists(p_path))
                    {
                        // Folder "C:\out" with "Hero.XNB" gives "C:\out\hero.png"; "Hero.dat"
                        // gives "C:\out\Hero.dat.png".
                        if (this.m_XNBFileInfo.Extension.ToLower() == ".xnb")
                            p_path = p_path + "\\" + this.m_XNBFileInfo.Name.ToLower().Replace(".xnb", ".png");
                        else
                            p_path = p_path + "\\" + this.m_XNBFileInfo.Name + ".png";
                    }

                    l_Info = new FileInfo(p_path);
                    ok = true;
                    // The comparison is on lower case, so ".PNG" and ".JPG" are accepted too.
                    if (l_Info.Extension.ToLower() == ".png")
                    {
                        // FileMode.Create overwrites any file already at the target.
                        using (FileStream stream = new FileStream(p_path, FileMode.Create))
                            this.Texture.SaveAsPng(stream, this.Texture.Width, this.Texture.Height);
                    }
                    else if (l_Info.Extension.ToLower() == ".jpg")
                    {
                        using (FileStream stream = new FileStream(p_path, FileMode.Create))
                            this.Texture.SaveAsJpeg(stream, this.Texture.Width, this.Texture.Height);
                    }
                    else
                        ok = false;
                    break;
            }

            return (ok);
        }

        private bool LoadTexture2D(string p_Path)
        {
            bool ok = false;

            try
            {
                this.Texture = this.m_ContextContent.Load<Texture2D>(p_Path);
                if (this.Texture != null)
                {
                    this.TextureBestRect.Width = this.Texture.Width;
                    this.TextureBestRect.Height = this.Texture.Height;

                    // An 800-pixel viewport and a 300-pixel texture give X = (800 - 300) / 2 =
                    // 250.
                    if (this.TextureBestRect.Width < AssetPlayer.Instance.GraphicsDevice.Viewport.Width)
                        this.TextureBestRect.X = (AssetPlayer.Instance.GraphicsDevice.Viewport.Width - this.TextureBestRect.Width) >> 1;

                    if (this.TextureBestRect.Height < AssetPlayer.Instance.GraphicsDevice.Viewport.Height)
                        this.TextureBestRect.Y = (AssetPlayer.Instance.GraphicsDevice.Viewport.Height - this.TextureBestRect.Height) >> 1;

                    ok = true;

                    this.m_Outfile.AssetType = "Texture2D";
                    this.m_AssetType = AssetType.Texture2D;
                    this.m_ExtInfos = "Size: " + this.Texture.Width + "x" + this.Texture.Height + "\n";

                    // The temp path is stored in ExtractedPath, which the digest then reports.
                    if (this.m_GenerateOut)
                    {
                        this.m_Outfile.GenerateExtractionPath(".png");
                        using (FileStream stream = new FileStream(this.m_Outfile.ExtractedPath, FileMode.Create))
                            this.Texture.SaveAsPng(stream, this.Texture.Width, this.Texture.Height);
                    }
                }
            }
            catch (Exception ex)
            {
                // A texture that loaded but could not be extracted: Init reports it and writes no
                // digest.
                if (ok)
                    throw;
                // Any load failure whose message contains this phrase is recorded as a Texture2D
                // with Texture left null. Returning true stops Init from trying the other readers.
                if (ex.Message.IndexOf("for the HiDef profile") > 0)
                {
                    this.m_Outfile.AssetType = "Texture2D";
                    this.m_AssetType = AssetType.Texture2D;
                    // Shows under the type and version lines. A digest is still written, with an
                    // empty ExtractedPath.
                    this.m_ExtInfos += "Error: GXView cannot load assets compiled for the HiDef profile";
                    ok = true;
                }
            }

            return (ok);
        }

        /// <summary>
        /// Tries a sound effect first, then a song.
        /// </summary>
        private bool LoadAudio(string p_Path)
        {
            bool ok = false;

            try
            {
                // A failed Load never assigns, so AudioSfx stays null and at most one of the two
                // audio fields is ever set.
                this.AudioSfx = this.m_ContextContent.Load<SoundEffect>(p_Path);
                ok = (this.AudioSfx != null);
                if (ok)
                {
                    this.m_AssetType = AssetType.AudioSfx;
                }
            }
            catch (Exception)
            {
            }

            if (!ok)
            {
                try
                {
                    this.AudioSong = this.m_ContextContent.Load<Song>(p_Path);
                    ok = (this.AudioSong != null);
                    if (ok)
                    {
                        this.m_AssetType = AssetType.AudioSong;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (ok)
            {
                // Init overwrites this with the same text once it sees success.
                this.Infos = "Asset Type: " + this.m_AssetType + "\n";
                this.Infos += "Framework Version: " + this.m_Outfile.XnaFrameworkVersion + "\n";
                this.Infos += this.m_ExtInfos;
            }

            return (ok);
        }

        /// <summary>
        /// Like the model and font loaders below, it swallows any exception and reports only
        /// success or failure.
        /// </summary>
        private bool LoadTextureCube(string p_Path)
        {
            bool ok = false;

            try
            {
                this.CubeTexture = this.m_ContextContent.Load<TextureCube>(p_Path);
                ok = (this.CubeTexture != null);
                if (ok)
                {
                    this.m_AssetType = AssetType.TextureCube;
                }
            }
            catch (Exception)
            {
            }

            return (ok);
        }

        private bool LoadModel(string p_Path)
        {
            bool ok = false;

            try
            {
                this.Model = this.m_ContextContent.Load<Model>(p_Path);
                ok = (this.Model != null);
                if (ok)
                {
                    this.m_AssetType = AssetType.Model;
                }
            }
            catch (Exception)
            {
            }

            return (ok);
        }

        private bool LoadFont(string p_Path)
        {
            bool ok = false;

            try
            {
                this.Font = this.m_ContextContent.Load<SpriteFont>(p_Path);
                ok = (this.Font != null);
                if (ok)
                {
                    this.m_AssetType = AssetType.SpriteFont;
                }
            }
            catch (Exception)
            {
            }

            return (ok);
        }
    }
}
