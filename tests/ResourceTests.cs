/*
 * Checks the file log and the HTML log hook, the resource manager and its assets groups, the INI
 * and XML helpers, the parsing helpers and the thread manager. WriteResources builds the game
 * folder that Engine.Run fills before start; each texture in it has a different width, 1 to 5, so
 * an assertion on Width tells which file was loaded. Resource tests run their bodies at the end of
 * the game's Initialize, after the immediate group has loaded, and read logs.htm from the working
 * folder.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SybeVan.io;
using SybeVan.Xna;
using SybeVan.Xna.Descriptors.TW3D;
using SybeVan.Xna.Descriptors.UI;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// 004: logging, the resource manager, settings and files, and threads.
    /// </summary>
    public class ResourceTests
    {
        [Fact]
        public void Log_AppendsTimestampedLinesAndStaysSilentWhenItCannotOpen()
        {
            string l_Path = Path.Combine(PlayerProcess.TempDir(), "Log.txt");
            // The file already holds a UTF-16 line, which must survive: the log appends, in the
            // same encoding.
            File.WriteAllText(l_Path, "old\r\n", Encoding.Unicode);
            TWLog l_Log = new TWLog(l_Path);
            l_Log.Trace("a");
            l_Log.TraceInfo("b");
            l_Log.TraceWarning("c");
            l_Log.TraceError("d");
            l_Log.Write("raw");
            l_Log.CloseLogFile();
            l_Log.TraceError("after close");
            // Each trace line is the time, then the tag padded to ten characters, then the text;
            // Write adds its text with no time or tag.
            string[] l_Lines = File.ReadAllText(l_Path, Encoding.Unicode).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal("old", l_Lines[0]);
            Assert.Matches(@"^\d{1,2}:\d\d:\d\d \[Trace\]   a$", l_Lines[1]);
            Assert.Matches(@"^\d{1,2}:\d\d:\d\d \[Info\]    b$", l_Lines[2]);
            Assert.Matches(@"^\d{1,2}:\d\d:\d\d \[WARNING\] c$", l_Lines[3]);
            Assert.Matches(@"^\d{1,2}:\d\d:\d\d \[ERROR\]   d$", l_Lines[4]);
            Assert.Equal("raw", l_Lines[5]);
            Assert.Equal("07", TWLog.DisplayTime(7, true));

            // A folder cannot be opened as a log file; tracing and closing still do not throw.
            TWLog l_Closed = new TWLog(PlayerProcess.TempDir());
            l_Closed.TraceInfo("nowhere");
            l_Closed.CloseLogFile();
        }

        [Fact]
        public void LogsHook_AppendsHtmlEntriesAndBecomesTheGlobalLogs()
        {
            // The hook writes logs.htm in the working folder, so a fresh folder keeps the file to
            // these two lines.
            Directory.SetCurrentDirectory(PlayerProcess.TempDir());
            TWLogsHook l_Hook = new TWLogsHook();
            Assert.Same(l_Hook, TWObject.Logs);
            TWObject.Logs.TraceError("broken");
            TWObject.Logs.TraceInfo("fine");
            string[] l_Lines = File.ReadAllLines("logs.htm");
            Assert.Equal(2, l_Lines.Length);
            // Each entry is one line holding a one-row table: the time in gray, then the text in
            // red for an error or black for info.
            Assert.Matches("^<table><tr><td><font color=gray>.+</font></td><td><font color=red>broken</font></td></tr></table>$", l_Lines[0]);
            Assert.EndsWith("<td><font color=black>fine</font></td></tr></table>", l_Lines[1]);
        }

        private static void WriteResources(string p_Dir)
        {
            // single_pixel is the shared texture the manager loads itself, outside the assets
            // list.
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/single_pixel"), 5, 1, 1, 0xFFFFFFFF);
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/hero"), 5, 2, 2, 0xFF0000FF);
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/tree"), 5, 3, 3, 0x00FF00FF);
            // root sits directly under Content, not under Textures; the lazy entry and
            // LoadTexture("root") still find it.
            XnbWriter.Texture(Engine.Xnb(p_Dir, "root"), 5, 4, 4, 0x0000FFFF);
            XnbWriter.Font(Engine.Xnb(p_Dir, "Fonts/verdana"), 5, "AB");
            XnbWriter.Model(Engine.Xnb(p_Dir, "Models/ship"), 5, 0, 0, 0, 1);
            // The layout's button texture lives under Layouts/Assets and is loaded through the
            // layout, not the assets list.
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Layouts/Assets/btn"), 5, 5, 5, 0xFFFFFFFF);
            TWLayoutDescr l_Layout = new TWLayoutDescr();
            l_Layout.FirstState.MainFrame.Texture = "btn";
            l_Layout.SaveToFile(Path.Combine(p_Dir, "Content/Layouts/menu.xml"));
            // Three groups: start loads at once, late is deferred, and later, with no load
            // attribute, waits until asked for. The tree texture has no name and is listed by its
            // src.
            File.WriteAllText(Path.Combine(p_Dir, "Content/assets.xml"),
                "<assets>" +
                "<group id='start' load='immediate'><texture name='hero' src='hero'/><Font name='title' src='verdana'/><layout name='menu' src='menu.xml'/></group>" +
                "<group id='late' load='deferred'><texture src='tree'/><model name='ship' src='ship'/></group>" +
                "<group id='later'><texture name='lazy' src='root'/></group>" +
                "</assets>");
            using (System.Drawing.Bitmap l_Png = new System.Drawing.Bitmap(2, 3))
                l_Png.Save(Path.Combine(p_Dir, "pic.png"), ImageFormat.Png);
        }

        [Fact]
        public void ResMgr_LoadsSharedResourcesThenTheAssetsList()
        {
            Engine.Run(WriteResources, p_Game =>
            {
                var l_Res = TWObject.ResMgr;
                Assert.Equal(1, l_Res.SinglePixelTexture.Width);
                Assert.Null(l_Res.Noise2DTexture);
                Assert.NotNull(l_Res.DefaultFont);
                Assert.NotNull(l_Res.SpriteBatch);
                // The immediate group is there at once, with its layout.
                Assert.Equal(2, l_Res.Textures["hero"].Width);
                Assert.NotNull(l_Res.Fonts["title"]);
                // Initial is the name the first state gets when a fresh TWLayoutDescr is saved.
                Assert.Equal("Initial", l_Res.Layouts["menu"].FirstState.Name);
                // Waiting on the deferred group returns true once tree and ship are in, both
                // usable right after.
                Assert.True(l_Res.WaitForCompleteLoad("late"));
                Assert.Equal(3, l_Res.Textures["tree"].Width);
                Assert.NotNull(l_Res.Models["ship"]);
                // A group id that is not in the list gives false for waiting and for both ways of
                // loading.
                Assert.False(l_Res.WaitForCompleteLoad("unknown"));
                Assert.False(l_Res.LoadAssetsGroup("unknown"));
                Assert.True(l_Res.LoadAssetsGroup("later"));
                Assert.Equal(4, l_Res.Textures["lazy"].Width);
                Assert.True(l_Res.AsyncLoadAssetsGroup("later"));
                Assert.False(l_Res.AsyncLoadAssetsGroup("unknown"));

                // Loading a layout's assets brings in the textures it names, from Layouts/Assets.
                l_Res.LoadAssets(l_Res.Layouts["menu"]);
                Assert.Equal(5, l_Res.Textures["btn"].Width);
                Assert.Equal("TITLE", TWResourceMgrText("TITLE"));
            });
        }

        [Fact]
        public void ResMgr_AsyncLoadWhileTheLoaderRunsLeavesTheGroupToIt()
        {
            Engine.Run(p_Dir =>
            {
                XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/single_pixel"), 5, 1, 1, 0xFFFFFFFF);
                File.WriteAllText(Path.Combine(p_Dir, "Content/assets.xml"), "<assets><group id='slow'><layout name='wait' src='wait.xml'/></group></assets>");
                // The loader waits in this layout until the test writes it.
                Directory.CreateDirectory(Path.Combine(p_Dir, "Content/Layouts"));
                // mkfifo makes wait.xml a named pipe, and opening it for reading blocks until a
                // writer opens it.
                using (System.Diagnostics.Process l_Fifo = System.Diagnostics.Process.Start("mkfifo", Path.Combine(p_Dir, "Content/Layouts/wait.xml")))
                    l_Fifo.WaitForExit();
            }, p_Game =>
            {
                var l_Res = TWObject.ResMgr;
                // Starts the load in the background; the call returns while the loader is held on
                // the pipe.
                Assert.True(l_Res.AsyncLoadAssetsGroup("slow"));
                // Another process writes it: the loader holds it open without sharing.
                File.WriteAllText("only.xml", "<ui><states/></ui>");
                using (System.Diagnostics.Process l_Copy = System.Diagnostics.Process.Start("cp", "only.xml Content/Layouts/wait.xml"))
                    l_Copy.WaitForExit();
                // Once cp has written the pipe the load finishes, the layout keeps its relative
                // file name, and nothing about StartAsyncLoad was logged.
                Assert.True(l_Res.WaitForCompleteLoad("slow"));
                Assert.Equal("Content/Layouts/wait.xml", l_Res.Layouts["wait"].Filename);
                Assert.DoesNotContain("StartAsyncLoad", File.ReadAllText("logs.htm"));
            });
        }

        private static string TWResourceMgrText(string p_Id) { return SybeVan.Xna.ResourceMgr.TWResourceMgr.GetText(p_Id); }

        [Fact]
        public void ResMgr_LoadTextureFallsBackAndCaches()
        {
            Engine.Run(WriteResources, p_Game =>
            {
                var l_Res = TWObject.ResMgr;
                Texture2D l_Hero = l_Res.LoadTexture("hero");
                // A second request for the same name returns the cached texture.
                Assert.Same(l_Hero, l_Res.LoadTexture("hero"));
                // A name not found under Textures is tried from the content root, and a full path
                // to an image is read from disk.
                Assert.Equal(4, l_Res.LoadTexture("root").Width);
                Texture2D l_Pic = l_Res.LoadTexture(Path.Combine(p_Game.Dir, "pic.png"));
                Assert.Equal(3, l_Pic.Height);
                // A missing texture gives null and leaves no entry behind; a missing model gives
                // null and logs the asset path, written with a backslash.
                Assert.Null(l_Res.LoadTexture("missing"));
                Assert.False(l_Res.Textures.ContainsKey("missing"));
                Assert.Null(l_Res.LoadModel("missing"));
                Assert.Contains("Could not load the asset Models\\missing", File.ReadAllText("logs.htm"));
            });
        }

        [Fact]
        public void ResMgr_InitWithoutAnAssetsListKeepsTheSharedResources()
        {
            Engine.Run(p_Dir => XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/single_pixel"), 5, 1, 1, 0xFFFFFFFF), p_Game =>
            {
                Assert.NotNull(TWObject.ResMgr.SinglePixelTexture);
                // Without assets.xml the failure is logged and the shared resources are still
                // loaded.
                Assert.Contains("Could not load resources from Content/assets.xml", File.ReadAllText("logs.htm"));
            });
        }

        [Fact]
        public void IniFile_SavesAndLoadsSectionsAndValues()
        {
            string l_Path = Path.Combine(PlayerProcess.TempDir(), "settings.ini");
            TWIniFile l_Ini = new TWIniFile();
            l_Ini.SetValue("video", "mode", "window");
            l_Ini.SetIntValue("video", "width", 800);
            l_Ini.SetValue("audio", "volume", "loud");
            // Setting width again replaces its value in place: sections keep the order they were
            // first used in, and keys their order within them.
            l_Ini.SetIntValue("video", "width", 1024);
            Assert.True(l_Ini.SaveToFile(l_Path));
            Assert.Equal(new[] { "[video]", "mode=window", "width=1024", "[audio]", "volume=loud" }, File.ReadAllLines(l_Path));

            // Added lines: one with two '=' signs, one with none, a doubled bracket header and a
            // padded key and value.
            File.AppendAllText(l_Path, "bad=a=b\n noequals \n[[extra]]\n key = value \n");
            TWIniFile l_Loaded = new TWIniFile();
            Assert.True(l_Loaded.LoadFromFile(l_Path));
            Assert.Equal(1024, l_Loaded.GetIntValue("video", "width", 0));
            Assert.Equal(7, l_Loaded.GetIntValue("audio", "volume", 7));
            // The doubled brackets still name section extra, and the key and value are trimmed;
            // loud is not a number, so the default 7 comes back above.
            Assert.Equal("value", l_Loaded.GetValue("extra", "key", ""));
            // The line with two '=' signs is not kept under audio.
            Assert.Equal("none", l_Loaded.GetValue("audio", "bad", "none"));
            Assert.Equal(new[] { "mode", "width" }, l_Loaded.GetSectionKeys("video"));
            // A missing file throws, and the keys loaded before are gone afterwards, so the load
            // clears its contents before opening the file.
            Assert.Throws<FileNotFoundException>(() => l_Loaded.LoadFromFile(l_Path + ".missing"));
            Assert.Empty(l_Loaded.GetSectionKeys("video"));
        }

        [Fact]
        public void IOHelper_SerialisesAndDeserialisesXml()
        {
            string l_Path = Path.Combine(PlayerProcess.TempDir(), "light.xml");
            TWLightDescr l_Light = new TWLightDescr { Name = "sun", Position = new Vector3(1, 2, 3) };
            Assert.True(TWIOHelper.XMLSerializeTo(l_Light, typeof(TWLightDescr), l_Path));
            object l_Read;
            Assert.True(TWIOHelper.XMLDeserializeFrom(out l_Read, typeof(TWLightDescr), l_Path));
            Assert.Equal("sun", ((TWLightDescr)l_Read).Name);
            Assert.Equal(new Vector3(1, 2, 3), ((TWLightDescr)l_Read).Position);
            Assert.False(TWIOHelper.XMLDeserializeFrom(out l_Read, typeof(TWLightDescr), l_Path + ".missing"));
            File.WriteAllText(l_Path, "<not a light");
            // Malformed XML gives false and sets the out value to null rather than throwing.
            Assert.False(TWIOHelper.XMLDeserializeFrom(out l_Read, typeof(TWLightDescr), l_Path));
            Assert.Null(l_Read);
        }

        [Fact]
        public void Helper_ParsesNumbersVectorsAndColours()
        {
            Assert.Equal(42, TWHelper.ParseInt("42"));
            // Input that is not a whole number parses to 0, and a leading # is not accepted for
            // hex.
            Assert.Equal(0, TWHelper.ParseInt("4x2"));
            Assert.Equal(255, TWHelper.ParseHex("FF"));
            Assert.Equal(0, TWHelper.ParseHex("#FF"));
            // FALSE and 0 read as false, yes as true.
            Assert.False(TWHelper.ParseBool("FALSE"));
            Assert.False(TWHelper.ParseBool("0"));
            Assert.True(TWHelper.ParseBool("yes"));
            Assert.Equal(1.5f, TWHelper.ParseFloat("1.5"));
            Assert.Equal(0f, TWHelper.ParseFloat("abc"));
            System.Globalization.CultureInfo l_Culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The dot groups thousands there: it is read as the decimal point all the same.
                Assert.Equal(1.5f, TWHelper.ParseFloat("1.5"));
                // The culture's own comma is read as the decimal point too.
                Assert.Equal(1.5f, TWHelper.ParseFloat("1,5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = l_Culture;
            }
            // Direction names map to unit vectors: Up in 2D gives negative Y, up in 3D positive Y,
            // back negative Z, and left, read from an attribute below, negative X.
            Assert.Equal(-Vector2.UnitY, TWHelper.ParseVector2("Up"));
            // Components sit in parentheses separated by ';'; a single component gives zero, and a
            // missing Z is 0.
            Assert.Equal(new Vector2(1, 2), TWHelper.ParseVector2("(1;2)"));
            Assert.Equal(Vector2.Zero, TWHelper.ParseVector2("(1)"));
            Assert.Equal(Vector3.UnitY, TWHelper.ParseVector3("up"));
            Assert.Equal(-Vector3.UnitZ, TWHelper.ParseVector3("back"));
            Assert.Equal(new Vector3(1, 2, 0), TWHelper.ParseVector3("(1;2)"));
            // Six hex digits give an opaque colour; eight put alpha first, so 80 gives alpha 128.
            Assert.Equal(new Color(255, 0, 0, 255), TWHelper.ParseColor("#FF0000"));
            Assert.Equal(new Color(255, 0, 0, 128), TWHelper.ParseColor("#80FF0000"));
            // An empty string gives white, a known name its colour, and an unknown name black.
            Assert.Equal(Color.White, TWHelper.ParseColor(""));
            Assert.Equal(Color.Gray, TWHelper.ParseColor("Gray"));
            Assert.Equal(Color.Black, TWHelper.ParseColor("purple"));
            Color l_Color = new Color(1, 2, 3, 4);
            // ColorToString writes #AARRGGBB, so (1, 2, 3, 4) becomes #04010203 and parses back to
            // the same colour.
            Assert.Equal("#04010203", TWHelper.ColorToString(l_Color));
            Assert.Equal(l_Color, TWHelper.ParseColor(TWHelper.ColorToString(l_Color)));
            for (int i = 0; i < 20; i++)
                Assert.InRange(TWHelper.Rand(1, 2), 1, 2);

            System.Xml.XmlDocument l_Doc = new System.Xml.XmlDocument();
            l_Doc.LoadXml("<a on='1' off='no' n='7' v='left'/>");
            // 1 counts as true, no as false, and a missing attribute as false.
            Assert.True(TWHelper.GetAttribAsBool(l_Doc.DocumentElement, "on"));
            Assert.False(TWHelper.GetAttribAsBool(l_Doc.DocumentElement, "off"));
            Assert.False(TWHelper.GetAttribAsBool(l_Doc.DocumentElement, "missing"));
            Assert.Equal(7, TWHelper.GetAttribAsInt(l_Doc.DocumentElement, "n"));
            Assert.Equal(-Vector3.UnitX, TWHelper.GetAttribAsVector3(l_Doc.DocumentElement, "v"));

            string l_Cwd = Directory.GetCurrentDirectory();
            TWHelper.SetCWD();
            // SetCWD moves the working folder to the binaries' folder; the ends are trimmed
            // because either path may carry a trailing slash.
            Assert.Equal(TWHelper.GetBinPath().TrimEnd('/'), Directory.GetCurrentDirectory().TrimEnd('/'));
            Directory.SetCurrentDirectory(l_Cwd);
        }

        [Fact]
        public void ThreadManager_StartsAndStopsThroughWorking()
        {
            Directory.SetCurrentDirectory(PlayerProcess.TempDir());
            new TWLogsHook();
            int l_Runs = 0;
            TWThreadDescr l_Worker = new TWThreadDescr { Name = "worker" };
            l_Worker.Thread = new Thread(() => { Interlocked.Increment(ref l_Runs); while (l_Worker.Working) Thread.Sleep(5); });
            TWThreadDescr l_Disabled = new TWThreadDescr { Name = "off", Enabled = false, Thread = new Thread(() => { }) };
            TWThreadManager l_Mgr = new TWThreadManager();
            l_Mgr.AddThread(l_Worker);
            // Adding the worker twice and starting it again while it runs still gives one run.
            l_Mgr.AddThread(l_Worker);
            l_Mgr.AddThread(l_Disabled);

            Assert.True(l_Mgr.StartAllThreads());
            Assert.True(l_Mgr.StartThread(l_Worker));
            Assert.True(l_Worker.Working && l_Worker.Thread.IsAlive);
            Assert.Equal(ThreadState.Unstarted, l_Disabled.Thread.ThreadState);
            // StopAllThreads clears Working and waits, so the worker has ended by the time it
            // returns, while the disabled thread was never started.
            Assert.True(l_Mgr.StopAllThreads());
            Assert.False(l_Worker.Working);
            Assert.False(l_Worker.Thread.IsAlive);
            Assert.Equal(1, l_Runs);

            // A finished thread cannot start again: the error is traced and Working reset.
            Assert.False(l_Mgr.StartThread(l_Worker));
            Assert.False(l_Worker.Working);
            Assert.Contains("Caught error while starting thread 'worker'", File.ReadAllText("logs.htm"));
        }
    }
}
