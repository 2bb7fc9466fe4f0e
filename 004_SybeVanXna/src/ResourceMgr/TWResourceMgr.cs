/*
 * Loads game content through an XNA ContentManager and keeps it in dictionaries keyed by name, for
 * textures, models, shaders, sounds, songs, fonts and UI layouts. Init needs the content manager
 * to be set. It loads a fixed set of shared textures and fonts, then reads Content\assets.xml into
 * asset groups. Groups marked Immediate load on the calling thread. One background thread then
 * walks the Deferred groups that are not loaded yet, and WaitForCompleteLoad polls that thread.
 * The background thread reaches this manager only through the static TWObject.ResMgr.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Linq;
using System.IO;
using SybeVan.Xna.Descriptors.UI;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.ResourceMgr
{
    /// <summary>
    /// Content manager & resource holder.
    /// </summary>
    public class TWResourceMgr : TWObject
    {
        // Thread
        Thread m_LoadThread = new Thread(new ThreadStart(_ThreadLoop));

        /// <summary>
        /// Set from Game.Content in the constructor when a Game exists. Every Load call goes
        /// through it, so Init stops with an error while it is null.
        /// </summary>
        public ContentManager m_Content;

        // UI stuff
        public SpriteBatch SpriteBatch;
        /// <summary>
        /// Filled by Init from the Fonts folder. Each one stays null if its font fails to load,
        /// because Load returns default(T) on failure.
        /// </summary>
        public SpriteFont DefaultFont;
        public SpriteFont GameFont;
        public SpriteFont MenuFont;

        #region Shared ressources
        /// <summary>
        /// Shared textures loaded once by Init. Each stays null if none of LoadTexture's fallbacks
        /// can find its file.
        /// </summary>
        Texture2D m_SinglePixelTexture;
        Texture2D m_VGradientW2TTexture;
        Texture2D m_VGradientT2WTexture;
        Texture2D m_HGradientT2WTexture;
        Texture2D m_HGradientW2TTexture;
        Texture2D m_Noise2DTexture;

        public Texture2D SinglePixelTexture
        {
            get { return m_SinglePixelTexture; }
        }

        public Texture2D VGradientT2WTexture
        {
            get { return m_VGradientT2WTexture; }
        }

        public Texture2D VGradientW2TTexture
        {
            get { return m_VGradientW2TTexture; }
        }

        public Texture2D HGradientT2WTexture
        {
            get { return m_HGradientT2WTexture; }
        }

        public Texture2D HGradientW2TTexture
        {
            get { return m_HGradientW2TTexture; }
        }

        public Texture2D Noise2DTexture
        {
            get { return m_Noise2DTexture; }
        }
        #endregion

        // Content collections
        #region Collections

        private Dictionary<string, TWLayoutDescr> m_Layouts = new Dictionary<string, TWLayoutDescr>();
        /// <summary>
        /// Layout descriptors keyed by asset name, filled by LoadAsset for Layout entries.
        /// </summary>
        public Dictionary<string, TWLayoutDescr> Layouts
        {
            get { return m_Layouts; }
        }

        /// <summary>
        /// Texture cache keyed by the string passed to LoadTexture or by an asset's name.
        /// LoadTexture returns an entry from here before it touches the disk.
        /// </summary>
        private Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();
        public Dictionary<string, Texture2D> Textures
        {
            get { return m_Textures; }
        }

        private Dictionary<string, Model> m_Models = new Dictionary<string, Model>();
        public Dictionary<string, Model> Models
        {
            get { return m_Models; }
        }

        /// <summary>
        /// Shaders stored by LoadAsset. Unlike the other collections, this one has no public
        /// accessor.
        /// </summary>
        private Dictionary<string, Effect> m_Effects = new Dictionary<string, Effect>();
        private Dictionary<string, SoundEffect> m_Sounds = new Dictionary<string, SoundEffect>();
        public Dictionary<string, SoundEffect> Sounds
        {
            get { return m_Sounds; }
        }

        private Dictionary<string, Song> m_Soundtracks = new Dictionary<string, Song>();
        public Dictionary<string, Song> Soundtracks
        {
            get { return m_Soundtracks; }
        }

        private Dictionary<string, SpriteFont> m_Fonts = new Dictionary<string, SpriteFont>();
        public Dictionary<string, SpriteFont> Fonts
        {
            get { return m_Fonts; }
        }
        #endregion Collections




        //////////////////////////////////////////////////////////////////////////////////////////
        // Constructor
        public TWResourceMgr() : base()
        {
            // Game comes from TWObject. When it is null, the content manager stays unset and must
            // be assigned to m_Content before Init.
            if (Game != null)
            {
                m_Content = Game.Content;
            }
        }




        //////////////////////////////////////////////////////////////////////////////////////////
        // Methods

        #region Raw Loading Methods
        public T Load<T>(string p_Name)
        {
            // Returns default(T), which is null for the XNA content types, when both attempts
            // fail. Failures are logged as warnings and are never thrown.
            T loc_Tm = default(T);

            try
            {
                // First attempt: the name is taken relative to the main content manager's root.
                loc_Tm = m_Content.Load<T>(p_Name);
            }
            catch (Exception)
            {
                // Fallback: the name is treated as a file path. A temporary ContentManager is
                // rooted at its directory and loads the bare file name, because content names
                // carry no .xnb extension. For example, "C:\art\rock.xnb" loads "rock" from the
                // root "C:\art".
                try
                {
                    FileInfo loc_Info = new FileInfo(p_Name);
                    string loc_Name = loc_Info.Name;
                    if (loc_Info.Extension.ToLower() == ".xnb")
                    {
                        loc_Name = loc_Name.Substring(0, loc_Name.Length - 4);
                    }

                    ContentManager loc_Cm = new ContentManager(m_Content.ServiceProvider, loc_Info.DirectoryName);
                    loc_Tm = loc_Cm.Load<T>(loc_Name);
                }
                catch (Exception loc_Err)
                {
                    Logs.TraceWarning("Could not load the asset " + p_Name + ":\n" +
                        loc_Err.Message);
                }
            }

            return loc_Tm;
        }

        public Texture2D LoadTexture(string p_Name)
        {
            // The cache is looked up by the exact string passed in. A texture found by any route
            // below is cached under that same string.
            if (m_Textures.ContainsKey(p_Name))
            {
                return m_Textures[p_Name];
            }

            // Search order: Content\Textures\<name>, then <name> through Load's own two attempts,
            // then a raw image file.
            Texture2D loc_Texture = Load<Texture2D>("Textures\\" + p_Name);

            // Not in the content folder ?
            if (loc_Texture == null)
            {
                // Then it might be in the project folder ?
                loc_Texture = Load<Texture2D>(p_Name);
            }

            // or just somewhere on the hard drive ?
            if (loc_Texture == null)
            {
                try
                {
                    // A raw image file is decoded by Texture2D.FromStream without the content
                    // pipeline. Any error, such as a missing file, leaves the result null.
                    using (FileStream loc_Stream = new FileStream(p_Name, FileMode.Open))
                        loc_Texture = Texture2D.FromStream(GfxDevice, loc_Stream);
                }
                catch (Exception) { }
            }

            // Store the loaded texture
            if (loc_Texture != null)
            {
                m_Textures[p_Name] = loc_Texture;
            }

            return loc_Texture;
        }

        /// <summary>
        /// Loads from an explicit path but caches under a separate name. With an empty name the
        /// texture is returned but not cached, so each call loads it again.
        /// </summary>
        public Texture2D LoadTexture(string p_Path, string p_Name)
        {
            if (m_Textures.ContainsKey(p_Name))
            {
                return m_Textures[p_Name];
            }

            Texture2D loc_Texture = Load<Texture2D>(p_Path);

            // Store the loaded texture
            if (loc_Texture != null && p_Name != "")
            {
                m_Textures[p_Name] = loc_Texture;
            }

            return loc_Texture;
        }

        /// <summary>
        /// Cube maps, models, shaders, songs, sounds and fonts loaded by these helpers go into no
        /// dictionary here. Each one is loaded from its own folder under the content root.
        /// </summary>
        public TextureCube LoadTextureCube(string p_Name)
        {
            return Load<TextureCube>("Textures\\" + p_Name);
        }

        public Model LoadModel(string p_Name)
        {
            return Load<Model>("Models\\" + p_Name);
        }

        public Effect LoadEffect(string p_Name)
        {
            return Load<Effect>("Shaders\\" + p_Name);
        }

        public Song LoadSong(string p_Name)
        {
            return Load<Song>("Soundtracks\\" + p_Name);
        }

        public SoundEffect LoadSound(string p_Name)
        {
            return Load<SoundEffect>("AudioFX\\" + p_Name);
        }

        public SpriteFont LoadFont(string p_Name)
        {
            return Load<SpriteFont>("Fonts\\" + p_Name);
        }
        #endregion

        #region xml loading

        /// <summary>
        /// Called back from TWAsset.LoadAsset. It picks a loader by asset type, loads from the
        /// asset's Src and stores the result under the asset's Name, replacing any earlier entry. A
        /// failed load stores null under that name. Unknown types store nothing and return null.
        /// </summary>
        internal object LoadAsset(TWAsset p_Asset)
        {
            object loc_AssetObject = null;

            switch (p_Asset.AssetType)
            {
                case TWAssetType.Font:
                    loc_AssetObject = LoadFont(p_Asset.Src);
                    m_Fonts[p_Asset.Name] = loc_AssetObject as SpriteFont;
                    break;
                // Layouts are read from LayoutsPath plus Src. For example, Src "menu.xml" reads
                // Content/Layouts/menu.xml.
                case TWAssetType.Layout:
                    loc_AssetObject = new TWLayoutDescr();
                    ((TWLayoutDescr)loc_AssetObject).LoadFromFile(this.LayoutsPath + p_Asset.Src);
                    m_Layouts[p_Asset.Name] = loc_AssetObject as TWLayoutDescr;
                    break;
                case TWAssetType.Model:
                    loc_AssetObject = LoadModel(p_Asset.Src);
                    m_Models[p_Asset.Name] = loc_AssetObject as Model;
                    break;
                case TWAssetType.Shader:
                    loc_AssetObject = LoadEffect(p_Asset.Src);
                    m_Effects[p_Asset.Name] = loc_AssetObject as Effect;
                    break;
                case TWAssetType.Sound:
                    loc_AssetObject = LoadSound(p_Asset.Src);
                    m_Sounds[p_Asset.Name] = loc_AssetObject as SoundEffect;
                    break;
                case TWAssetType.Soundtrack:
                    loc_AssetObject = LoadSong(p_Asset.Src);
                    m_Soundtracks[p_Asset.Name] = loc_AssetObject as Song;
                    break;
                // Goes through the caching LoadTexture, so the texture can end up stored under
                // both its Src and its Name.
                case TWAssetType.Texture:
                    loc_AssetObject = LoadTexture(p_Asset.Src);
                    m_Textures[p_Asset.Name] = loc_AssetObject as Texture2D;
                    break;
                // XACT entries store nothing in a dictionary. They start the shared audio object
                // from a project file, a sound bank and a wave bank, all under Content/Audio, and
                // return that object.
                case TWAssetType.XACT:
                    TWObject.Audio.InitFromXACTProject("Content/Audio/" + p_Asset.Src,
                        "Content/Audio/" + p_Asset.SoundBank, "Content/Audio/" + p_Asset.WaveBank);
                    loc_AssetObject = TWObject.Audio;
                    break;
                default:
                    break;
            }

            return loc_AssetObject;
        }

        /// <summary>
        /// Walks a layout item tree depth first and loads each item's Texture and AltTexture from
        /// the base path. Each is cached under the bare texture name, so a name already cached is
        /// skipped.
        /// </summary>
        public void LoadAssets(TWLayoutItemDescr p_Descr, string p_BasePath)
        {
            if (!string.IsNullOrEmpty(p_Descr.Texture) && !m_Textures.ContainsKey(p_Descr.Texture))
            {
                LoadTexture(p_BasePath + "\\" + p_Descr.Texture, p_Descr.Texture);
            }

            if (!string.IsNullOrEmpty(p_Descr.AltTexture) && !m_Textures.ContainsKey(p_Descr.AltTexture))
            {
                LoadTexture(p_BasePath + "\\" + p_Descr.AltTexture, p_Descr.AltTexture);
            }

            foreach (TWLayoutItemDescr loc_ItemDescr in p_Descr.Children.Values)
            {
                LoadAssets(loc_ItemDescr, p_BasePath);
            }
        }

        /// <summary>
        /// Loads the textures of every UI state of a layout from an Assets folder beside the layout
        /// file, that is, the file's directory plus "\Assets".
        /// </summary>
        public void LoadAssets(TWLayoutDescr p_Descr)
        {
            FileInfo loc_FileInfo = new FileInfo(p_Descr.Filename);

            foreach (TWLayoutStateDescr loc_StateDescr in p_Descr.UIStates.Values)
            {
                LoadAssets(loc_StateDescr.MainFrame, loc_FileInfo.DirectoryName + "\\Assets");
            }
        }

        /// <summary>
        /// The order matters: shared textures and fonts load first, then assets.xml, which may
        /// start the background loader. A missing or broken assets.xml is only logged, at info
        /// level.
        /// </summary>
        public virtual void Init()
        {
            if (m_Content == null)
            {
                Logs.TraceError("Do not call ResMgr.Init before setting the content manager");
                return;
            }

            m_SinglePixelTexture = LoadTexture("single_pixel");
            m_VGradientT2WTexture = LoadTexture("VGradient_T2W");
            m_VGradientW2TTexture = LoadTexture("VGradient_W2T");
            m_HGradientT2WTexture = LoadTexture("HGradient_T2W");
            m_HGradientW2TTexture = LoadTexture("HGradient_W2T");
            m_Noise2DTexture = LoadTexture("noise2d");

            // Built on TWObject's GfxDevice, which must already exist.
            SpriteBatch = new SpriteBatch(GfxDevice);
            DefaultFont = LoadFont("verdana");
            MenuFont = LoadFont("MenuFont");
            GameFont = LoadFont("GameFont");

            if(!LoadFromAssetsXml())
            {
                Logs.TraceInfo("Could not load resources from Content/assets.xml");
            }
        }
        #endregion

        #region assets management
        /// <summary>
        /// Asset groups keyed by ID. LoadFromAssetsXml rebuilds them and the background loader
        /// reads them.
        /// </summary>
        private Dictionary<string, TWAssetsGroup> m_AssetsGroups = new Dictionary<string, TWAssetsGroup>();

        /// <summary>
        /// Protected, so a subclass can point layout loading at another folder.
        /// </summary>
        protected string LayoutsPath = "Content/Layouts/";

        /// <summary>
        /// Each child element of the root becomes one group, and a group that fails to parse is
        /// logged and skipped. A duplicate ID makes Add throw, which ends parsing and returns false
        /// before any group is loaded. After parsing, Immediate groups load in dictionary order and
        /// the background loader is started for Deferred ones.
        /// </summary>
        private bool LoadFromAssetsXml()
        {
            XmlDocument loc_Doc = new XmlDocument();
            XmlElement loc_Element;

            try
            {
                loc_Doc.Load("Content\\assets.xml");

                // Cleared only after the file has loaded, so a missing or malformed file leaves
                // the earlier groups in place.
                m_AssetsGroups.Clear();

                foreach (XmlNode loc_Node in loc_Doc.DocumentElement.ChildNodes)
                {
                    loc_Element = loc_Node as XmlElement;
                    if (loc_Element != null)
                    {
                        TWAssetsGroup loc_AssetsGp = new TWAssetsGroup();

                        if (loc_AssetsGp.LoadGroupFromNode(loc_Element))
                        {
                            m_AssetsGroups.Add(loc_AssetsGp.ID, loc_AssetsGp);
                        }
                        else
                        {
                            Logs.TraceError("Could not load the asset group from:\n" + loc_Element.OuterXml);
                        }
                    }
                }
            }
            catch (Exception loc_Ex)
            {
                Logs.TraceError("Err while loading assets:\n" + loc_Ex.Message);
                return false;
            }

            foreach (TWAssetsGroup loc_Group in m_AssetsGroups.Values)
            {
                if (loc_Group.LoadPriority == TWLoadPriority.Immediate)
                {
                    loc_Group.LoadAssets();
                }
            }


            StartAsyncLoad();
            return true;
        }

        /// <summary>
        /// Returns false only when starting the thread throws. A loader that is already running
        /// counts as success.
        /// </summary>
        private bool StartAsyncLoad()
        {
            bool loc_Result = true;

            try
            {
                // A loader that is still running reaches every deferred group not loaded yet, so it
                // is left to do so.
                if (m_LoadThread.IsAlive)
                {
                    return loc_Result;
                }

                // A Thread can run only once, so a finished loader is replaced.
                if (m_LoadThread.ThreadState != ThreadState.Unstarted)
                {
                    m_LoadThread = new Thread(new ThreadStart(_ThreadLoop));
                }

                m_LoadThread.Start();
            }
            catch (Exception loc_Ex)
            {
                Logs.TraceWarning("An error occured in TWResourceMgr::StartAsyncLoad:\n" + loc_Ex.Message);
                loc_Result = false;
            }

            return loc_Result;
        }

        /// <summary>
        /// A field initializer cannot refer to an instance method, so the thread starts here. It
        /// then works on whichever instance TWObject.ResMgr holds.
        /// </summary>
        private static void _ThreadLoop()
        {
            TWObject.ResMgr.ThreadLoop();
        }

        /// <summary>
        /// Makes one pass over the groups and loads each Deferred group that is not loaded yet,
        /// then the thread ends. A group marked Deferred after the pass has gone by it is reached
        /// only by a later StartAsyncLoad.
        /// </summary>
        private void ThreadLoop()
        {
            foreach (TWAssetsGroup loc_Group in m_AssetsGroups.Values)
            {
                if (loc_Group.LoadPriority == TWLoadPriority.Deferred && !loc_Group.Loaded)
                {
                    loc_Group.LoadAssets();
                }
            }
        }

        /// <summary>
        /// Waits while the loading thread runs and the group is not loaded; false for an unknown
        /// group.
        /// </summary>
        public bool WaitForCompleteLoad(string p_GroupId)
        {
            TWAssetsGroup loc_Group;
            if (!m_AssetsGroups.TryGetValue(p_GroupId, out loc_Group))
            {
                return false;
            }

            // Polls every 10 ms. If the loader has finished or never started, the loop ends at
            // once and the group's current Loaded flag is returned.
            while (!loc_Group.Loaded && m_LoadThread.IsAlive)
            {
                Thread.Sleep(10);
            }

            return loc_Group.Loaded;
        }

        /// <summary>
        /// Returns true for any known group, even one already loaded. An unloaded group is marked
        /// Deferred, and the loader is started or left to a run already in progress.
        /// </summary>
        public bool AsyncLoadAssetsGroup(string p_GroupID)
        {
            bool loc_Result = false;

            if (m_AssetsGroups.ContainsKey(p_GroupID))
            {
                if (!m_AssetsGroups[p_GroupID].Loaded)
                {
                    m_AssetsGroups[p_GroupID].LoadPriority = TWLoadPriority.Deferred;
                    StartAsyncLoad();
                }

                loc_Result = true;
            }

            return loc_Result;
        }

        /// <summary>
        /// Loads on the calling thread and returns true for any known group. Returns false only for
        /// an unknown ID.
        /// </summary>
        public bool LoadAssetsGroup(string p_GroupID)
        {
            bool loc_Result = false;

            if (m_AssetsGroups.ContainsKey(p_GroupID))
            {
                if (!m_AssetsGroups[p_GroupID].Loaded)
                {
                    m_AssetsGroups[p_GroupID].LoadAssets();
                }

                loc_Result = true;
            }

            return loc_Result;
        }

        /// <summary>
        /// Returns the id unchanged. Being virtual, it lets a subclass map text ids to display
        /// strings.
        /// </summary>
        public virtual string TranslateText(string p_Id)
        {
            return p_Id;
        }

        /// <summary>
        /// Static shortcut to TranslateText on the instance held by TWObject.ResMgr.
        /// </summary>
        public static string GetText(string p_Id)
        {
            return TWObject.ResMgr.TranslateText(p_Id);
        }
        #endregion
    }
}
