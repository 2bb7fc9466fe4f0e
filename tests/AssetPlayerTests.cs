/*
 * These tests start a player as a separate process through PlayerProcess, with options such as -i,
 * -extract, -output_dir and -embed, on XNB files that XnbWriter builds beforehand. Results are
 * checked in three ways: replies over the text link (Query, Send, Read), screen captures tested
 * pixel by pixel, and files the player writes. Viewing tests call Connect before they query or
 * capture, and extract tests wait for the process to exit instead. The colours used here are
 * System.Drawing colours, not the XNA Color type.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// The two asset players, 001 (XNA 3.1 content, version 31) and 002 (XNA 4.0, version 40),
    /// each started as a process on XNB files that the test writes.
    /// </summary>
    public class AssetPlayerTests
    {
        /// <summary>
        /// Version 31 maps to 4 and any other version maps to 5, and the result goes to XnbWriter
        /// as its format argument. Tests that run only version 40 pass 5 directly.
        /// </summary>
        private static int Format(int p_Version) { return p_Version == 31 ? 4 : 5; }

        /// <summary>
        /// Only R, G and B are compared, so the alpha of a captured pixel never affects the result.
        /// </summary>
        private static bool IsColor(Bitmap p_Shot, int p_X, int p_Y, Color p_Color)
        {
            Color c = p_Shot.GetPixel(p_X, p_Y);
            return c.R == p_Color.R && c.G == p_Color.G && c.B == p_Color.B;
        }

        /// <summary>
        /// Scans a band 200 pixels wide and 16 rows tall starting at row p_Top, and returns true at
        /// the first pixel whose blue exceeds 100. A pure red texture pixel (blue 0) never counts
        /// as text.
        /// </summary>
        private static bool HasText(Bitmap p_Shot, int p_Top)
        {
            for (int y = p_Top; y < p_Top + 16; y++)
                for (int x = 0; x < 200; x++)
                    if (p_Shot.GetPixel(x, y).B > 100)
                        return true;
            return false;
        }

        [Theory]
        [InlineData(31)]
        [InlineData(40)]
        public void View_ShowsTheTextureCentredAndAnswersQuery(int p_Version)
        {
            string l_File = Path.Combine(PlayerProcess.TempDir(), "red.xnb");
            XnbWriter.Texture(l_File, Format(p_Version), 64, 32, 0xFF0000FF);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-i " + l_File))
            {
                l_Player.Connect();
                // A reply takes the form INFOS|type|extensions, and the extension list is empty
                // for assets that are not textures.
                Assert.Equal("INFOS|Texture2D|png,jpg", l_Player.Query());
                using (Bitmap l_Shot = PlayerProcess.Screen())
                {
                    // An 800x600 window at the origin: the texture spans 368..431 x 284..315.
                    Assert.True(IsColor(l_Shot, 368, 284, Color.Red));
                    // These spans come from centring: (800 - 64) / 2 = 368 and 368 + 64 - 1 = 431;
                    // (600 - 32) / 2 = 284 and 284 + 32 - 1 = 315.
                    Assert.True(IsColor(l_Shot, 431, 315, Color.Red));
                    // One pixel past each edge must be black, so shifting the texture by even one
                    // pixel fails the test.
                    Assert.True(IsColor(l_Shot, 367, 284, Color.Black));
                    Assert.True(IsColor(l_Shot, 432, 316, Color.Black));
                    // Text must first be present in the band at row 20; the key press below must
                    // then remove it while the texture stays where it was.
                    Assert.True(HasText(l_Shot, 20));
                }
                PlayerProcess.PressKey("i");
                using (Bitmap l_Shot = PlayerProcess.Screen())
                {
                    Assert.False(HasText(l_Shot, 20));
                    Assert.True(IsColor(l_Shot, 368, 284, Color.Red));
                }
            }
        }

        [Fact]
        public void View_SecondPlayerShowsTheSocketError()
        {
            string l_File = Path.Combine(PlayerProcess.TempDir(), "red.xnb");
            // Format 5 is passed directly because only version 40 runs here.
            XnbWriter.Texture(l_File, 5, 4, 4, 0xFF0000FF);
            using (PlayerProcess l_First = new PlayerProcess(40, "-i " + l_File))
            {
                l_First.Connect();
                using (Bitmap l_Shot = PlayerProcess.Screen())
                    Assert.False(HasText(l_Shot, 200));
                using (PlayerProcess l_Second = new PlayerProcess(40, "-i " + l_File))
                {
                    // Nothing connects to the second player, so the screen is read until it has drawn.
                    bool l_Shown = false;
                    // Takes at most ten captures with no pause between them, and stops at the
                    // first one that shows text.
                    for (int i = 0; i < 10 && !l_Shown; i++)
                        using (Bitmap l_Shot = PlayerProcess.Screen())
                            l_Shown = HasText(l_Shot, 200);
                    Assert.True(l_Shown);
                }
            }
        }

        [Theory]
        [InlineData(31, "missing.xnb", "INFOS|Unknown|")]
        [InlineData(40, "notxnb.xnb", "INFOS|Unknown|")]
        [InlineData(31, "model.xnb", "INFOS|Model|")]
        [InlineData(40, "model.xnb", "INFOS|Model|")]
        [InlineData(31, "font.xnb", "INFOS|SpriteFont|")]
        [InlineData(40, "sound.xnb", "INFOS|AudioSfx|")]
        [InlineData(40, "song.xnb", "INFOS|AudioSong|")]
        [InlineData(40, "hidef.xnb", "INFOS|Texture2D|png,jpg")]
        public void View_RecognisesTheAssetType(int p_Version, string p_Name, string p_Expected)
        {
            string l_Dir = PlayerProcess.TempDir();
            // Every file is written on each run, whatever case is chosen. missing.xnb is never
            // created, and notxnb.xnb holds plain text, so both are expected to be reported as
            // Unknown.
            File.WriteAllText(Path.Combine(l_Dir, "notxnb.xnb"), "not an xnb file");
            XnbWriter.Model(Path.Combine(l_Dir, "model.xnb"), Format(p_Version), 0, 0, 0, 2);
            XnbWriter.Font(Path.Combine(l_Dir, "font.xnb"), Format(p_Version), "ABC");
            // Sound and song take no format argument, and only version 40 cases open them.
            XnbWriter.Sound(Path.Combine(l_Dir, "sound.xnb"), 500);
            XnbWriter.Song(Path.Combine(l_Dir, "song.xnb"), 500);
            // Unlike the other textures, this call passes an extra final argument of 1. Viewing
            // this file still reports Texture2D, but extracting the same file is expected to fail
            // further down.
            XnbWriter.Texture(Path.Combine(l_Dir, "hidef.xnb"), 5, 4, 4, 0xFF0000FF, 1);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-i " + Path.Combine(l_Dir, p_Name)))
            {
                l_Player.Connect();
                Assert.Equal(p_Expected, l_Player.Query());
                // The player is still drawing: it answers a second query.
                Assert.Equal(p_Expected, l_Player.Query());
            }
        }

        [Fact]
        public void View_LaysTheCubeFacesOutFlat()
        {
            string l_File = Path.Combine(PlayerProcess.TempDir(), "cube.xnb");
            uint[] l_Faces = { 0xFF0000FF, 0x00FF00FF, 0x0000FFFF, 0xFFFF00FF, 0xFF00FFFF, 0x00FFFFFF };
            XnbWriter.Cube(l_File, 5, 4, l_Faces);
            using (PlayerProcess l_Player = new PlayerProcess(40, "-i " + l_File))
            {
                l_Player.Connect();
                // The cube is reported with an empty extension list, unlike Texture2D.
                Assert.Equal("INFOS|TextureCube|", l_Player.Query());
                using (Bitmap l_Shot = PlayerProcess.Screen())
                {
                    // 200-pixel faces in a 4x3 cross from (0,0): +X at column 2, -X at 0, +Y on
                    // top, -Y below, +Z at column 1 and -Z at 3.
                    Assert.True(IsColor(l_Shot, 500, 300, Color.Red));
                    // Each probe is the centre of a 200-pixel cell: column 2, row 1 gives
                    // (2*200+100, 1*200+100) = (500, 300). The layout can therefore be off by up
                    // to 99 pixels and still pass.
                    Assert.True(IsColor(l_Shot, 100, 300, Color.Lime));
                    Assert.True(IsColor(l_Shot, 300, 100, Color.Blue));
                    Assert.True(IsColor(l_Shot, 300, 500, Color.Yellow));
                    Assert.True(IsColor(l_Shot, 300, 300, Color.Magenta));
                    Assert.True(IsColor(l_Shot, 700, 300, Color.Cyan));
                }
            }
        }

        [Theory]
        [InlineData(31)]
        [InlineData(40)]
        public void Digest_WritesTheIniAndAPngCopy(int p_Version)
        {
            string l_Dir = PlayerProcess.TempDir();
            string l_File = Path.Combine(l_Dir, "tex.xnb"), l_Ini = Path.Combine(l_Dir, "digest.ini");
            XnbWriter.Texture(l_File, Format(p_Version), 3, 2, 0x00FF00FF);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-i " + l_File + " -output_dir " + l_Ini))
            {
                l_Player.Connect();
                // The ini file is read right after Connect, so it must already exist once the link
                // is up. Its lines are checked by position, so their order matters.
                string[] l_Lines = File.ReadAllLines(l_Ini);
                Assert.Equal("[DIGEST]", l_Lines[0]);
                Assert.Equal("AssetType=Texture2D", l_Lines[1]);
                Assert.Equal("XnaFrameworkVersion=" + (p_Version == 31 ? "3.1" : "4.0"), l_Lines[2]);
                Assert.Equal("XNBPath=" + l_File, l_Lines[3]);
                // The fifth line gives the path after the ExtractedPath= prefix. That file must be
                // a 3x2 PNG whose bottom-right pixel (2, 1) matches the texture colour.
                string l_Png = l_Lines[4].Substring("ExtractedPath=".Length);
                Assert.EndsWith(".png", l_Png);
                using (Bitmap l_Image = new Bitmap(l_Png))
                {
                    Assert.Equal(new Size(3, 2), l_Image.Size);
                    // This compares full ARGB including alpha 255, which is stricter than IsColor.
                    Assert.Equal(Color.FromArgb(255, 0, 255, 0), l_Image.GetPixel(2, 1));
                }
            }
        }

        [Fact]
        public void Digest_IsNotWrittenForAnUnknownAsset()
        {
            string l_Dir = PlayerProcess.TempDir();
            string l_Ini = Path.Combine(l_Dir, "digest.ini");
            // No file named missing.xnb is written in this test.
            using (PlayerProcess l_Player = new PlayerProcess(40, "-i " + Path.Combine(l_Dir, "missing.xnb") + " -output_dir " + l_Ini))
            {
                l_Player.Connect();
                Assert.Equal("INFOS|Unknown|", l_Player.Query());
                // The check comes after the query has been answered, so the player had time to
                // write the ini if it were going to.
                Assert.False(File.Exists(l_Ini));
            }
        }

        [Theory]
        [InlineData(31, "")]
        [InlineData(40, "")]
        [InlineData(31, "out.jpg")]
        [InlineData(40, "out.png")]
        public void Extract_WritesTheImageAndExits(int p_Version, string p_Target)
        {
            string l_Dir = PlayerProcess.TempDir();
            string l_File = Path.Combine(l_Dir, "Hero.xnb");
            XnbWriter.Texture(l_File, Format(p_Version), 8, 4, 0x0000FFFF);
            // An empty target makes -output_dir the folder itself. The image is then expected as
            // hero.png, in lower case, beside Hero.xnb.
            string l_Out = p_Target == "" ? l_Dir : Path.Combine(l_Dir, p_Target);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-extract " + l_File + " -output_dir " + l_Out))
            {
                // No link is opened: extraction must finish and the process must exit within 30
                // seconds on its own.
                Assert.True(l_Player.WaitForExit(30000));
                string l_Image = p_Target == "" ? Path.Combine(l_Dir, "hero.png") : l_Out;
                using (Bitmap l_Bitmap = new Bitmap(l_Image))
                {
                    Assert.Equal(new Size(8, 4), l_Bitmap.Size);
                    // The colour is checked with thresholds instead of exact values because the
                    // JPEG case is lossy.
                    Assert.True(l_Bitmap.GetPixel(4, 2).B > 200 && l_Bitmap.GetPixel(4, 2).R < 50);
                }
            }
        }

        [Fact]
        public void Extract_OfAHiDefTextureWritesNoFileAndFails()
        {
            string l_Dir = PlayerProcess.TempDir();
            string l_File = Path.Combine(l_Dir, "hidef.xnb"), l_Out = Path.Combine(l_Dir, "out.png");
            XnbWriter.Texture(l_File, 5, 4, 4, 0xFF0000FF, 1);
            using (PlayerProcess l_Player = new PlayerProcess(40, "-extract " + l_File + " -output_dir " + l_Out))
            {
                Assert.True(l_Player.WaitForExit(30000));
                // Failure must show as a nonzero exit code, and no partial output file may be left
                // behind.
                Assert.NotEqual(0, l_Player.ExitCode);
                Assert.False(File.Exists(l_Out));
            }
        }

        [Theory]
        [InlineData(31)]
        [InlineData(40)]
        public void HostLink_EmbeddedWindowFollowsUpdatePosAndQuits(int p_Version)
        {
            string l_Dir = PlayerProcess.TempDir();
            string l_File = Path.Combine(l_Dir, "red.xnb");
            XnbWriter.Texture(l_File, Format(p_Version), 20, 10, 0xFF0000FF);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-embed -i " + l_File))
            {
                l_Player.Connect();
                using (Bitmap l_Shot = PlayerProcess.Screen())
                    Assert.False(IsColor(l_Shot, 400, 300, Color.Red));
                Assert.Equal("INFOS|Texture2D|png,jpg", l_Player.Query());
                // Two lines in one write, then one line across two writes.
                l_Player.Write("QUERY\r\nQUERY\r\nQU");
                l_Player.Write("ERY\r\n");
                // All three replies arrive, one per CRLF-terminated QUERY, which shows that the
                // player splits several lines in one write and joins a line split across two
                // writes.
                Assert.Equal(string.Join("\r\n", "INFOS|Texture2D|png,jpg", "INFOS|Texture2D|png,jpg", "INFOS|Texture2D|png,jpg"), l_Player.Read(3));
                l_Player.Send("UPDATEPOS|100|50|300|200");
                using (Bitmap l_Shot = PlayerProcess.Screen())
                {
                    // A 300x200 window at (100,50): the texture spans 240..259 x 145..154.
                    Assert.True(IsColor(l_Shot, 240, 145, Color.Red));
                    // The spans come from the new window: 100 + (300 - 20) / 2 = 240 and 240 + 19
                    // = 259; 50 + (200 - 10) / 2 = 145 and 145 + 9 = 154.
                    Assert.True(IsColor(l_Shot, 259, 154, Color.Red));
                    // Column 260 is the first one right of the texture.
                    Assert.True(IsColor(l_Shot, 260, 154, Color.Black));
                    // The point (101, 249) lies inside the window (100..399 x 50..249), near its
                    // bottom-left corner, where only background is drawn.
                    Assert.True(IsColor(l_Shot, 101, 249, Color.Black));
                }
                if (p_Version == 40)
                {
                    l_Player.Send("EXPORT|" + Path.Combine(l_Dir, "exported.png"));
                    // The file is opened straight after Send, so the test relies on the export
                    // being complete by then. It must have the texture's 20x10 size.
                    using (Bitmap l_Exported = new Bitmap(Path.Combine(l_Dir, "exported.png")))
                        Assert.Equal(new Size(20, 10), l_Exported.Size);
                }
                // QUIT alone must make the embedded player exit within 30 seconds.
                l_Player.Send("QUIT");
                Assert.True(l_Player.WaitForExit(30000));
            }
        }

        [Theory]
        [InlineData(31)]
        [InlineData(40)]
        public void HostLink_EmbeddedPlayerEndsWithTheLink(int p_Version)
        {
            string l_File = Path.Combine(PlayerProcess.TempDir(), "red.xnb");
            XnbWriter.Texture(l_File, Format(p_Version), 4, 4, 0xFF0000FF);
            using (PlayerProcess l_Player = new PlayerProcess(p_Version, "-embed -i " + l_File))
            {
                l_Player.Connect();
                // Closing the link, with no QUIT sent, must also end an embedded player.
                l_Player.Disconnect();
                Assert.True(l_Player.WaitForExit(30000));
            }
        }
    }
}
