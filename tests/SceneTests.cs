/*
 * Exercises the 3D scene layer inside Engine.Run, which hands each test a game with a writable
 * directory and, where a setup step is given, writes xnb assets into content before the game
 * starts. Tests build worlds, cameras, models and effects either directly or from descriptors read
 * from XML. They drive Init, Update, PreDraw and Draw by hand with Engine.Time, then check fields,
 * effect parameters, primitive counts or render-target pixels. World and Probe expose what the
 * checks need: World publishes the object list, and Probe logs each lifecycle call to one static
 * list that tests clear before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SybeVan.Xna;
using SybeVan.Xna.Descriptors.TW3D;
using SybeVan.Xna.Descriptors.UI;
using SybeVan.Xna.TW3D;
using SybeVan.Xna.TW3D.Cameras;
using SybeVan.Xna.TW3D.Lights;
using SybeVan.Xna.TW3D.Materials;
using SybeVan.Xna.TW3D.Models;
using SybeVan.Xna.TW3D.Particles;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// 004: world and layout files, the world scene, cameras, models, particles, lights and
    /// materials.
    /// </summary>
    public class SceneTests
    {
        /// <summary>
        /// Exposes m_Objects so tests can see what FromDescr, Add and Remove placed in the object
        /// list; lights are checked separately through Lights.
        /// </summary>
        private class World : TWWorld
        {
            public List<TWRenderableObject> Objects { get { return m_Objects; } }
        }

        private class Probe : TWRenderableObject
        {
            /// <summary>
            /// Static and shared by every Probe, so the order of entries is the order in which the
            /// world visited all probes; tests clear it first.
            /// </summary>
            public static List<string> Calls = new List<string>();
            /// <summary>
            /// The name is the prefix of each logged entry, as in "A:Init".
            /// </summary>
            public Probe(string p_Name) { Name = p_Name; }
            /// <summary>
            /// Each override only logs "Name:Step" and returns, so the log shows which steps
            /// reached which object.
            /// </summary>
            public override bool Init() { Calls.Add(Name + ":Init"); return true; }
            public override void Update(GameTime p_GT) { Calls.Add(Name + ":Update"); }
            public override void PreDraw(GameTime p_GT) { Calls.Add(Name + ":PreDraw"); }
            public override void Draw(GameTime p_GT) { Calls.Add(Name + ":Draw"); }
        }

        /// <summary>
        /// Camera moves and rotations go through float math and miss exact values, so vectors count
        /// as equal within a Euclidean distance of 1e-4; the message shows both.
        /// </summary>
        private static void AssertNear(Vector3 p_Expected, Vector3 p_Actual)
        {
            Assert.True(Vector3.Distance(p_Expected, p_Actual) < 1e-4f, "expected " + p_Expected + " got " + p_Actual);
        }

        /// <summary>
        /// Positions are written as "(x;y;z)". The Lights section holds an XML comment node, one
        /// model names a class that does not exist, one model has no name, and triggers and helpers
        /// use no known class, so loading must cope with each.
        /// </summary>
        private const string WorldXml =
            "<world>" +
            "<Lights><light name='sun' classname='SybeVan.Xna.TW3D.Lights.TWOmniLight' position='(1;2;3)' lensflare='true'/><!-- note --></Lights>" +
            "<Models><model name='ship' classname='SybeVan.Xna.TW3D.TWModel' position='(0;0;-5)' model='ship'/>" +
            "<model name='ghost' classname='No.Such.Class'/><model classname='SybeVan.Xna.TW3D.TWModel'/></Models>" +
            "<Cameras><camera name='cam' classname='SybeVan.Xna.TW3D.Cameras.TWFreeCam' position='(0;0;10)' ctype='keyboard'><LookAt position='(0;0;1)'/></camera></Cameras>" +
            "<Triggers><trigger name='door' classname='x'/></Triggers>" +
            "<Helpers><helper name='h1'/></Helpers>" +
            "</world>";

        [Fact]
        public void WorldFile_LoadsItsSectionsAndTheWorldCreatesTheObjects()
        {
            // The callback receives the running game; p_Game.Dir is where the test writes its
            // level file.
            Engine.Run(p_Game =>
            {
                string l_Path = Path.Combine(p_Game.Dir, "level.xml");
                File.WriteAllText(l_Path, WorldXml);
                TWWorldDescr l_Descr = new TWWorldDescr();
                Assert.True(l_Descr.LoadFromFile(l_Path));
                Assert.Equal(new Vector3(1, 2, 3), l_Descr.Lights["sun"].Position);
                // An attribute with no matching property, such as lensflare, is kept as a string
                // parameter and read back with GetParam and a default.
                Assert.Equal("true", l_Descr.Lights["sun"].GetParam("lensflare", ""));
                // Three model elements give two entries: the nameless one is not kept, while ghost
                // with its unknown class is.
                Assert.Equal(2, l_Descr.Models.Count);
                Assert.Equal(new Vector3(0, 0, 1), l_Descr.Cameras["cam"].LookAt.Position);
                Assert.Single(l_Descr.Triggers);
                Assert.Single(l_Descr.Helpers);

                World l_World = new World();
                // FromDescr still succeeds although ghost's class cannot be created; only ship
                // becomes an object, and the light goes to Lights rather than Objects.
                Assert.True(l_World.FromDescr(l_Descr));
                TWModel l_Ship = Assert.IsType<TWModel>(Assert.Single(l_World.Objects));
                Assert.Equal("ship", l_Ship.Name);
                Assert.Equal(new Vector3(0, 0, -5), l_Ship.Position);
                // Objects made by the world point back to it through m_World.
                Assert.Same(l_World, l_Ship.m_World);
                TWOmniLight l_Sun = Assert.IsType<TWOmniLight>(Assert.Single(l_World.Lights));
                Assert.True(l_Sun.LensFlare);
                // The camera from the descriptor becomes the world's active camera, with its
                // LookAt taken from the nested element.
                TWFreeCam l_Cam = Assert.IsType<TWFreeCam>(l_World.m_ActiveCam);
                Assert.Equal(new Vector3(0, 0, 1), l_Cam.m_LookAt.Position);

                // The camera took the keyboard from its ctype parameter.
                l_Cam.Init();
                // Up held for one update moves the eye one unit toward the look-at point at
                // (0,0,1), from z=10 to z=9. ResetInput clears the key so it does not carry into
                // later code.
                Keyboard.SetKey(Keys.Up, true);
                l_Cam.Update(Engine.Time(0));
                Engine.ResetInput();
                AssertNear(new Vector3(0, 0, 9), l_Cam.Position);

                // A truncated document makes LoadFromFile return false instead of throwing.
                File.WriteAllText(l_Path, "<world><Lights>");
                Assert.False(l_Descr.LoadFromFile(l_Path));
            });
        }

        [Fact]
        public void WorldFile_SaveToFileWritesWhatTheDictionariesReadBack()
        {
            Engine.Run(p_Game =>
            {
                string l_Path = Path.Combine(p_Game.Dir, "level.xml");
                File.WriteAllText(l_Path, WorldXml);
                TWWorldDescr l_Descr = new TWWorldDescr();
                l_Descr.LoadFromFile(l_Path);
                string l_Saved = Path.Combine(p_Game.Dir, "saved.xml");
                // The saved file must deserialize with a plain XmlSerializer for TWWorldDescr, so
                // the descriptor's dictionaries serialize as XML.
                Assert.True(l_Descr.SaveToFile(l_Saved));

                TWWorldDescr l_Read;
                using (FileStream l_File = File.OpenRead(l_Saved))
                    l_Read = (TWWorldDescr)new XmlSerializer(typeof(TWWorldDescr)).Deserialize(l_File);
                Assert.Equal(new Vector3(1, 2, 3), l_Read.Lights["sun"].Position);
                // Extra attributes end up in the Params dictionary, keyed by their name.
                Assert.Equal("true", l_Read.Lights["sun"].Params["lensflare"]);
                // Keys keep their load order, ship before ghost, and the nameless model stays
                // absent.
                Assert.Equal(new[] { "ship", "ghost" }, l_Read.Models.Keys);
                Assert.Equal(new Vector3(0, 0, 1), l_Read.Cameras["cam"].LookAt.Position);
                Assert.Empty(new TWDictionary<string>());
                Assert.Single(l_Read.Helpers);

                // A target directory that does not exist makes SaveToFile return false.
                Assert.False(l_Descr.SaveToFile(Path.Combine(p_Game.Dir, "no", "such", "dir.xml")));
            });
        }

        [Fact]
        public void LayoutFile_StatesStayLinkedAndItemsRoundTrip()
        {
            Engine.Run(p_Game =>
            {
                // A new layout already has one state, FirstState, which the later checks find
                // under the name "Initial".
                TWLayoutDescr l_Layout = new TWLayoutDescr();
                TWLayoutStateDescr l_Initial = l_Layout.FirstState;
                TWLayoutStateDescr l_Menu = l_Layout.AddState("Menu");
                // Adding a name that already exists returns null and leaves the states unchanged.
                Assert.Null(l_Layout.AddState("Menu"));
                TWLayoutStateDescr l_Options = l_Layout.AddState("Options");
                // States form a doubly linked chain in the order they were added.
                Assert.Same(l_Menu, l_Initial.NextState);
                Assert.Same(l_Initial, l_Menu.PrevState);
                // Removing Menu joins its neighbours, so Initial and Options then point at each
                // other; a second removal finds nothing and returns false.
                Assert.True(l_Layout.RemoveState("Menu"));
                Assert.False(l_Layout.RemoveState("Menu"));
                Assert.Same(l_Options, l_Initial.NextState);
                Assert.Same(l_Initial, l_Options.PrevState);
                Assert.Same(l_Options, l_Layout.LastState);

                // Every state owns a MainFrame, the root of its item tree.
                TWLayoutItemDescr l_Frame = l_Options.MainFrame;
                l_Frame.Name = "frame";
                l_Frame.X = 100; l_Frame.Y = 50;
                TWLayoutItemDescr l_Ok = new TWLayoutItemDescr { Name = "ok", ClassName = "button", Text = "OK", Verb = "go", Texture = "btn",
                    ForeColor = new Color(255, 0, 0, 128), Position = new Rectangle(10, 20, 30, 40), Index = 2, SpriteMapCols = 4, Parent = l_Frame };
                l_Frame.Children.Add("ok", l_Ok);
                l_Ok.Children.Add("icon", new TWLayoutItemDescr { Name = "icon", Position = new Rectangle(1, 2, 3, 4), Parent = l_Ok });
                // AbsolutePosition adds each parent's offset: icon (1,2) plus ok (10,20) plus
                // frame (100,50) gives (111,72), with size 3x4 unchanged.
                Assert.Equal(new Rectangle(111, 72, 3, 4), l_Ok.Children["icon"].AbsolutePosition);

                string l_Path = Path.Combine(p_Game.Dir, "menu.xml");
                Assert.True(l_Layout.SaveToFile(l_Path));
                // Inserting comment nodes right after the opening states and children tags checks
                // that the loader skips them.
                File.WriteAllText(l_Path, File.ReadAllText(l_Path).Replace("<states>", "<states><!-- note -->").Replace("<children>", "<children><!-- note -->"));
                TWLayoutDescr l_Read = new TWLayoutDescr();
                Assert.True(l_Read.LoadFromFile(l_Path));
                // LoadFromFile remembers the path it read from.
                Assert.Equal(l_Path, l_Read.Filename);
                TWLayoutStateDescr l_ReadOptions = l_Read.UIStates["Options"];
                // Prev and Next links are rebuilt from the file order.
                Assert.Same(l_Read.UIStates["Initial"], l_ReadOptions.PrevState);
                // The file's states replace the layout's own, so its first state has none before it.
                Assert.Null(l_Read.FirstState.PrevState);
                // A layout emptied of its Initial state still loads; the file's two states come
                // back linked, so the first is the last one's predecessor.
                TWLayoutDescr l_Stateless = new TWLayoutDescr();
                l_Stateless.RemoveState("Initial");
                Assert.True(l_Stateless.LoadFromFile(l_Path));
                Assert.Same(l_Stateless.FirstState, l_Stateless.LastState.PrevState);
                TWLayoutItemDescr l_ReadOk = l_ReadOptions.MainFrame.Children["ok"];
                Assert.Equal("OK", l_ReadOk.Text);
                Assert.Equal("go", l_ReadOk.Verb);
                Assert.Equal("btn", l_ReadOk.Texture);
                // All four channels, alpha 128 included, survive the round trip.
                Assert.Equal(new Color(255, 0, 0, 128), l_ReadOk.ForeColor);
                Assert.Equal(new Rectangle(10, 20, 30, 40), l_ReadOk.Position);
                Assert.Equal(2, l_ReadOk.Index);
                Assert.Equal(4, l_ReadOk.SpriteMapCols);
                // Parent links are restored on load, pointing into the loaded tree.
                Assert.Same(l_ReadOptions.MainFrame, l_ReadOk.Parent);
                Assert.Equal(new Rectangle(111, 72, 3, 4), l_ReadOk.Children["icon"].AbsolutePosition);

                // CopyFrom copies the whole item tree into new objects whose parents lie inside
                // the copy, and takes the state's name.
                TWLayoutStateDescr l_Copy = new TWLayoutStateDescr();
                l_Copy.CopyFrom(l_ReadOptions);
                TWLayoutItemDescr l_CopyOk = l_Copy.MainFrame.Children["ok"];
                Assert.NotSame(l_ReadOk, l_CopyOk);
                Assert.Same(l_Copy.MainFrame, l_CopyOk.Parent);
                Assert.Equal("Options", l_Copy.Name);
                Assert.Equal("OK", l_CopyOk.Text);
                Assert.Equal(new Rectangle(10, 20, 30, 40), l_CopyOk.Position);
                l_CopyOk.Children["icon"].Text = "changed";
                // Changing the copy's icon leaves the loaded icon at its default empty text, so no
                // item is shared.
                Assert.Equal("", l_ReadOk.Children["icon"].Text);

                // A missing file makes LoadFromFile return false.
                Assert.False(l_Read.LoadFromFile(Path.Combine(p_Game.Dir, "missing.xml")));
            });
        }

        [Fact]
        public void World_RunsItsPartsInOrderAndRendersToItsTexture()
        {
            Engine.Run(p_Game =>
            {
                Probe.Calls.Clear();
                World l_World = new World();
                // Creating a camera for a world makes it that world's active camera.
                TWCamera l_Cam = new TWCamera(l_World);
                World l_Sub = new World();
                // H is hidden, so it should take part in every step except Draw.
                Probe l_A = new Probe("A"), l_B = new Probe("B"), l_Hidden = new Probe("H") { Visible = false };
                // B goes into the sub-world before the sub-world is added to the parent.
                l_Sub.Add(l_B);
                l_World.Add(l_A);
                l_World.Add(l_Hidden);
                l_World.Add(l_Sub);
                // Adding a sub-world passes on the parent's active camera.
                Assert.Same(l_Cam, l_Sub.m_ActiveCam);
                // The parent keeps its sub-world from clearing what was drawn before it.
                Assert.Same(l_World, l_Sub.m_World);
                Assert.Same(l_World, l_A.m_World);

                l_World.Init();
                l_World.Update(Engine.Time(0));
                l_World.PreDraw(Engine.Time(0));
                l_World.Draw(Engine.Time(0));
                // In every step the sub-world's object B comes before A and H, though the
                // sub-world was added last; the hidden H is never drawn.
                Assert.Equal(new[] { "B:Init", "A:Init", "H:Init", "B:Update", "A:Update", "H:Update",
                    "B:PreDraw", "A:PreDraw", "H:PreDraw", "B:Draw", "A:Draw" }, Probe.Calls);
                // The camera's view is the default eye at (0,0,10) looking at the origin with Y
                // up.
                Assert.Equal(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up), l_Cam.m_ViewMatrix);

                Probe.Calls.Clear();
                l_World.Remove(l_A);
                l_World.Remove(l_Sub);
                l_World.Draw(Engine.Time(0));
                // With A and the sub-world removed, only the hidden H is left, and Draw skips it.
                Assert.Empty(Probe.Calls);

                TWCamera l_Other = new TWCamera();
                l_World.Add(l_Sub);
                // SetActiveCam also hands the new camera to sub-worlds already added.
                l_World.SetActiveCam(l_Other);
                Assert.Same(l_Other, l_Sub.m_ActiveCam);

                // No target texture exists until a draw in render-to-texture mode creates one.
                Assert.Null(l_World.TargetTexture);
                l_World.m_BGColor = Color.Green;
                l_World.RenderToTexture = true;
                Assert.True(l_World.RenderToTexture);
                l_World.Draw(Engine.Time(0));
                Texture2D l_Target = l_World.TargetTexture;
                Assert.Equal(800, l_Target.Width);
                Color[] l_Pixels = new Color[l_Target.Width * l_Target.Height];
                l_Target.GetData(l_Pixels);
                // The target is 800 wide and nothing draws into it, so an arbitrary pixel shows
                // the clear color. Afterward no render target remains set.
                Assert.Equal(Color.Green, l_Pixels[12345]);
                Assert.Empty(TWObject.GfxDevice.GetRenderTargets());
                l_World.RenderToTexture = false;
                Assert.False(l_World.RenderToTexture);
            });
        }

        [Fact]
        public void Camera_ProjectsMovesRotatesAndGlides()
        {
            Engine.Run(p_Game =>
            {
                World l_World = new World();
                TWCamera l_Cam = new TWCamera(l_World);
                // The camera constructor makes it active; creating a TWRelativeCamera afterward
                // does not replace it.
                Assert.Same(l_Cam, l_World.m_ActiveCam);
                Assert.Same(l_World.m_ActiveCam, new TWRelativeCamera(l_World) { }.m_World.m_ActiveCam);
                l_Cam.Init();
                // Init builds a 45 degree projection with the 800x600 aspect, near plane 1 and far
                // plane 1,000,000.
                Assert.Equal(Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), 800f / 600f, 1, 1000000), l_Cam.m_ProjMatrix);
                l_Cam.Update(Engine.Time(0));
                // The origin lies 10 units ahead of the eye at (0,0,10), which is z = -10 in view
                // space.
                AssertNear(new Vector3(0, 0, -10), Vector3.Transform(Vector3.Zero, l_Cam.m_ViewMatrix));

                // MoveForward shifts both eye and look-at along the view direction: eye z 10 to 8,
                // look-at z 0 to -2.
                l_Cam.MoveForward(2);
                AssertNear(new Vector3(0, 0, 8), l_Cam.Position);
                AssertNear(new Vector3(0, 0, -2), l_Cam.m_LookAt.Position);
                // MoveRel shifts eye and look-at by the same offset.
                l_Cam.MoveRel(new Vector3(1, 3, 0));
                AssertNear(new Vector3(1, 3, 8), l_Cam.Position);
                AssertNear(new Vector3(1, 3, -2), l_Cam.m_LookAt.Position);

                // A quarter-turn yaw about the eye turns the look-at offset (0,0,-10) into
                // (-10,0,0), giving (1-10, 3, 8) = (-9,3,8); up stays Y.
                l_Cam.RotateLookAtRel(0, MathHelper.PiOver2, 0);
                AssertNear(new Vector3(-9, 3, 8), l_Cam.m_LookAt.Position);
                AssertNear(Vector3.UnitY, l_Cam.m_UpVect);

                // MoveTo glides in 4 updates: eye z from 8 to 0 is 2 per update, so two updates
                // reach z=4, and the later updates end on the target without overshoot.
                l_Cam.MoveTo(new Vector3(1, 3, 0), new Vector3(1, 3, -20), 4);
                l_Cam.Update(Engine.Time(0));
                l_Cam.Update(Engine.Time(0));
                AssertNear(new Vector3(1, 3, 4), l_Cam.Position);
                for (int i = 0; i < 4; i++)
                    l_Cam.Update(Engine.Time(0));
                AssertNear(new Vector3(1, 3, 0), l_Cam.Position);
                AssertNear(new Vector3(1, 3, -20), l_Cam.m_LookAt.Position);

                // The parent's (0,0,5) is added to the eye and look-at, putting the eye at
                // (1,3,5), so the origin maps to (-1,-3,-5) in view space.
                l_Cam.ParentObject = new TWRenderableObject { Position = new Vector3(0, 0, 5) };
                l_Cam.Update(Engine.Time(0));
                AssertNear(new Vector3(-1, -3, -5), Vector3.Transform(Vector3.Zero, l_Cam.m_ViewMatrix));

                // The relative camera aims at its target object, so the origin ends up 15 units
                // straight ahead on its axis.
                TWRelativeCamera l_Relative = new TWRelativeCamera(l_World) { TargetObject = new TWModel(l_World) { Position = new Vector3(0, 0, 5) } };
                l_Relative.Update(Engine.Time(0));
                AssertNear(new Vector3(0, 0, -15), Vector3.Transform(Vector3.Zero, l_Relative.m_ViewMatrix));
            });
        }

        /// <summary>
        /// Writes the assets the model, skybox, landscape and particle tests load: two models,
        /// plain textures, a 2x2 cube map, a heightmap and effects.
        /// </summary>
        private static void WriteModels(string p_Dir)
        {
            XnbWriter.Model(Engine.Xnb(p_Dir, "Models/ship"), 5, 1, 2, 3, 2);
            XnbWriter.Model(Engine.Xnb(p_Dir, "Models/skybox"), 5, 0, 0, 0, 1);
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/skin"), 5, 2, 2, 0xFFFFFFFF);
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/skin2"), 5, 2, 2, 0xFFFFFFFF);
            XnbWriter.Cube(Engine.Xnb(p_Dir, "Textures/sky"), 5, 2, new uint[] { 1, 2, 3, 4, 5, 6 });
            // A 3x3 heightmap made of three rows of identical pixels, so height changes only from
            // row to row.
            uint[] l_Heights = { 0x000000FF, 0x000000FF, 0x000000FF, 0x330000FF, 0x330000FF, 0x330000FF, 0xFF0000FF, 0xFF0000FF, 0xFF0000FF };
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/hm"), 5, 3, 3, l_Heights);
            foreach (string l_Fx in new[] { "fx", "TWSkybox", "twlandscape" })
                XnbWriter.Effect(Engine.Xnb(p_Dir, "Shaders/" + l_Fx));
            XnbWriter.Effect(Engine.Xnb(p_Dir, "Particles/ParticleEffect"));
            XnbWriter.Texture(Engine.Xnb(p_Dir, "Particles/smoke"), 5, 2, 2, 0xFFFFFFFF);
        }

        /// <summary>
        /// Returns a world whose camera has been initialized and updated, so view and projection
        /// matrices are set before anything draws.
        /// </summary>
        private static World CameraWorld(out TWCamera p_Cam)
        {
            World l_World = new World();
            p_Cam = new TWCamera(l_World);
            p_Cam.Init();
            p_Cam.Update(Engine.Time(0));
            return l_World;
        }

        [Fact]
        public void Model_DrawsThroughBasicEffectOrItsOwnEffect()
        {
            // This overload runs WriteModels on the content directory before the game starts.
            Engine.Run(WriteModels, p_Game =>
            {
                TWCamera l_Cam;
                World l_World = CameraWorld(out l_Cam);
                TWModel l_Ship = new TWModel(l_World) { ModelName = "ship", TextureName = "skin", Position = new Vector3(0, 1, 0) };
                l_World.Add(l_Ship);
                l_World.Init();
                l_World.Update(Engine.Time(0));
                int l_Drawn = TWObject.GfxDevice.PrimitivesDrawn;
                l_World.Draw(Engine.Time(0));
                // One draw of the ship adds exactly one primitive to the device counter.
                Assert.Equal(l_Drawn + 1, TWObject.GfxDevice.PrimitivesDrawn);
                // Without a material the model draws through BasicEffect, fed the object's
                // translation, the camera matrices and the loaded texture, with lighting on.
                BasicEffect l_Basic = Assert.IsType<BasicEffect>(l_Ship.m_Model.Meshes[0].Effects[0]);
                Assert.Equal(Matrix.CreateTranslation(0, 1, 0), l_Basic.World);
                Assert.Equal(l_Cam.m_ViewMatrix, l_Basic.View);
                Assert.Equal(l_Cam.m_ProjMatrix, l_Basic.Projection);
                Assert.Same(l_Ship.m_Texture, l_Basic.Texture);
                Assert.True(l_Basic.TextureEnabled && l_Basic.LightingEnabled);

                BoundingBox l_Box = TWModel.GetBoundingBoxFromModel(l_Ship.m_Model);
                Assert.Equal(new Vector3(-1, 0, 1), l_Box.Min);
                Assert.Equal(new Vector3(3, 4, 5), l_Box.Max);
                // A bone transform of (1,1,1) shifts the box by one on each axis, so min (-1,0,1)
                // becomes (0,1,2). The bone is reset so later draws see the plain model.
                l_Ship.m_Model.Bones[0].Transform = Matrix.CreateTranslation(1, 1, 1);
                l_Box = TWModel.GetBoundingBoxFromModel(l_Ship.m_Model);
                l_Ship.m_Model.Bones[0].Transform = Matrix.Identity;
                Assert.Equal(new Vector3(0, 1, 2), l_Box.Min);
                Assert.Equal(new Vector3(4, 5, 6), l_Box.Max);

                Effect l_Fx = TWObject.ResMgr.LoadEffect("fx");
                TWBaseMaterial l_Material = new TWBaseMaterial(l_World) { Shader = l_Fx, DiffuseMap = l_Ship.m_Texture };
                // Applying the material puts its shader on every mesh part; a second Apply leaves
                // the same effect in place.
                l_Material.Apply(l_Ship);
                l_Material.Apply(l_Ship);
                Assert.Same(l_Fx, l_Ship.m_Model.Meshes[0].MeshParts[0].Effect);
                TWOmniLight l_Light = new TWOmniLight(l_World) { Position = new Vector3(5, 5, 5) };
                // The light added to the world feeds LightPosition, and the camera's eye (0,0,10)
                // feeds CameraPosition.
                l_World.Add(l_Light);
                l_World.Draw(Engine.Time(0));
                Assert.Equal(Matrix.CreateTranslation(0, 1, 0), l_Fx.Parameters["World"].GetValueMatrix());
                Assert.Equal(l_Cam.m_ViewMatrix, l_Fx.Parameters["View"].GetValueMatrix());
                Assert.Same(l_Ship.m_Texture, l_Fx.Parameters["DiffuseTexture"].GetValueTexture2D());
                Assert.Equal(new Vector3(5, 5, 5), l_Fx.Parameters["LightPosition"].GetValueVector3());
                Assert.Equal(new Vector3(0, 0, 10), l_Fx.Parameters["CameraPosition"].GetValueVector3());
                // Once discarded, the material no longer sets the model's effect parameters.
                l_Material.Discard(l_Ship);
                l_Material.DiffuseMap = TWObject.ResMgr.LoadTexture("skin2");
                l_World.Draw(Engine.Time(0));
                Assert.Same(l_Ship.m_Texture, l_Fx.Parameters["DiffuseTexture"].GetValueTexture2D());

                // A failed load returns false and clears the model; loading "ship" again sets
                // ModelName.
                Assert.False(l_Ship.Load("missing"));
                Assert.Null(l_Ship.m_Model);
                Assert.True(l_Ship.Load("ship"));
                Assert.Equal("ship", l_Ship.ModelName);
            });
        }

        [Fact]
        public void CubeSkyboxAndLandscape_DrawTheirGeometry()
        {
            Engine.Run(WriteModels, p_Game =>
            {
                TWCamera l_Cam;
                World l_World = CameraWorld(out l_Cam);
                int l_Drawn = TWObject.GfxDevice.PrimitivesDrawn;
                TWCube l_Cube = new TWCube(l_World);
                l_Cube.Draw(Engine.Time(0));
                // A cube is six faces of two triangles, so 12 primitives.
                Assert.Equal(l_Drawn + 12, TWObject.GfxDevice.PrimitivesDrawn);
                // Each face is two triangles that meet on its diagonal: two shared corners that
                // differ on two axes.
                int[] l_Indices = (int[])typeof(TWCube).GetField("m_Indices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_Cube);
                for (int f = 0; f < 36; f += 6)
                {
                    int[] l_Shared = l_Indices.Skip(f).Take(3).Intersect(l_Indices.Skip(f + 3).Take(3)).ToArray();
                    Assert.Equal(2, l_Shared.Length);
                    // Two shared indices whose XOR has exactly two bits set, as 0 and 3 give 3,
                    // are corners that differ on two axes.
                    Assert.Contains(l_Shared[0] ^ l_Shared[1], new[] { 3, 5, 6 });
                }

                TWRenderableObjectDescr l_SkyDescr = new TWRenderableObjectDescr { Name = "sky" };
                // The skybox reads its cube map name from the "cubemap" parameter.
                l_SkyDescr.Params["cubemap"] = "sky";
                TWSkybox l_Sky = new TWSkybox(l_World);
                l_Sky.FromDescr(l_SkyDescr);
                l_Sky.Init();
                l_Sky.Draw(Engine.Time(0));
                // Draw moves the skybox to the camera's absolute position, so it stays centred on
                // the viewer.
                Assert.Equal(l_Cam.AbsolutePosition, l_Sky.Position);
                Effect l_SkyFx = l_Sky.m_Effect;
                Assert.Equal("TWSkyboxCube", l_SkyFx.CurrentTechnique.Name);
                Assert.Equal(2, l_SkyFx.Parameters["xCubemap"].GetValueTextureCube().Size);
                // The world matrix scales by 100 and then moves to the camera at (0,0,10).
                Assert.Equal(Matrix.CreateScale(100) * Matrix.CreateTranslation(0, 0, 10), l_SkyFx.Parameters["xWorld"].GetValueMatrix());

                TWRenderableObjectDescr l_LandDescr = new TWRenderableObjectDescr { Name = "land" };
                l_LandDescr.Params["heightmap"] = "hm";
                TWLandscape l_Land = new TWLandscape(l_World);
                // Before any heightmap is loaded InitGeometry fails, and a heightmap name with no
                // asset fails to load.
                Assert.False(l_Land.InitGeometry());
                Assert.False(l_Land.LoadHighField("missing"));
                l_Land.FromDescr(l_LandDescr);
                l_Land.Init();
                // The bottom image row is the first row of the field.
                Assert.Equal(1.0f, l_Land.GetHeight(0, 0));
                // The middle image row gives the middle height of the field.
                Assert.Equal(0.2f, l_Land.GetHeight(1, 1));
                Assert.Equal(0.0f, l_Land.GetHeight(2, 2));
                l_Drawn = TWObject.GfxDevice.PrimitivesDrawn;
                l_Land.Draw(Engine.Time(0));
                // A 3x3 field has 2x2 cells of two triangles, so 8 primitives.
                Assert.Equal(l_Drawn + 8, TWObject.GfxDevice.PrimitivesDrawn);
                Assert.Equal("MultiTextured", l_Land.m_Effect.CurrentTechnique.Name);
                l_Land.SmoothHighField();
                // Smoothing moves the centre from 0.2 to 7/17, about 0.41, while the point at
                // (1,0) keeps 1.0.
                Assert.Equal(7.0f / 17, l_Land.GetHeight(1, 1), 5);
                Assert.Equal(1.0f, l_Land.GetHeight(1, 0));
            });
        }

        [Fact]
        public void Particles_MoveThroughTheQueue()
        {
            Engine.Run(WriteModels, p_Game =>
            {
                TWCamera l_Cam;
                World l_World = CameraWorld(out l_Cam);
                TWSmokeTrailSystem l_Smoke = new TWSmokeTrailSystem(l_World);
                l_Smoke.Init();
                Effect l_Fx = p_Game.Content.Load<Effect>("Particles\\ParticleEffect");
                // Init sets a particle duration of 3 on the effect and picks the rotating
                // technique.
                Assert.Equal(3f, l_Fx.Parameters["Duration"].GetValueSingle());
                Assert.Equal("RotatingParticles", l_Fx.CurrentTechnique.Name);

                // A new particle counts as live: time runs on until Draw has uploaded it and it
                // has lived its duration.
                l_Smoke.AddParticle(Vector3.Zero, Vector3.Zero);
                l_Smoke.Update(Engine.Time(1));
                l_Smoke.Update(Engine.Time(5));
                l_Smoke.Draw(Engine.Time(0));
                // ViewportHeight comes from the 600 pixel back buffer; CurrentTime is the 1 + 5
                // seconds of updates.
                Assert.Equal(600, l_Fx.Parameters["ViewportHeight"].GetValueInt32());
                Assert.Equal(6f, l_Fx.Parameters["CurrentTime"].GetValueSingle());
                Assert.Equal(l_Cam.m_ViewMatrix, l_Fx.Parameters["View"].GetValueMatrix());
                l_Smoke.Update(Engine.Time(1));
                l_Smoke.Draw(Engine.Time(0));
                // One more second pushes the uploaded particle past its duration, and with nothing
                // live the clock resets to 0.
                Assert.Equal(0f, l_Fx.Parameters["CurrentTime"].GetValueSingle());

                l_Smoke.AddParticle(Vector3.Zero, Vector3.Zero);
                l_Smoke.Draw(Engine.Time(0));
                l_Smoke.Update(Engine.Time(1));
                l_Smoke.Draw(Engine.Time(0));
                // The new particle's clock counts from that reset, so one update of one second
                // gives 1.
                Assert.Equal(1f, l_Fx.Parameters["CurrentTime"].GetValueSingle());
            });
        }

        [Fact]
        public void Light_CarriesALensFlareThatFollowsIt()
        {
            // The setup step writes only the one-pixel texture the flare needs.
            Engine.Run(p_Dir => XnbWriter.Texture(Engine.Xnb(p_Dir, "Textures/single_pixel"), 5, 1, 1, 0xFFFFFFFF), p_Game =>
            {
                TWCamera l_Cam;
                World l_World = CameraWorld(out l_Cam);
                TWLightDescr l_Descr = new TWLightDescr { Name = "sun" };
                // A "lensflare" parameter makes FromDescr switch the flare on.
                l_Descr.Params["lensflare"] = "1";
                Xna.TW3D.Lights.TWLight l_Light = new Xna.TW3D.Lights.TWLight(l_World);
                l_Light.FromDescr(l_Descr);
                l_World.Add(l_Light);
                // A black clear and render-to-texture let the test read back the pixels the flare
                // covers.
                l_World.m_BGColor = Color.Black;
                l_World.RenderToTexture = true;
                Xna.TW3D.Lights.TWLight l_Late = new Xna.TW3D.Lights.TWLight(l_World);
                l_World.Add(l_Late);
                // Init creates a flare object for each light that has one switched on.
                l_World.Init();
                // A flare switched on after Init is not made, and the light still updates.
                l_Late.LensFlare = true;
                l_Late.Update(Engine.Time(0));
                l_World.Remove(l_Late);
                // With the late light removed, Lights holds the first light and Objects holds only
                // its flare, since lights are not kept among the objects.
                Assert.Same(l_Light, Assert.Single(l_World.Lights));
                TWLensFlare l_Flare = Assert.IsType<TWLensFlare>(Assert.Single(l_World.Objects));
                l_Light.Position = new Vector3(1, 0, 0);
                l_World.Update(Engine.Time(0));
                // World.Update moves the flare onto its light's current position.
                Assert.Equal(l_Light.Position, l_Flare.Position);
                l_World.Draw(Engine.Time(0));
                Color[] l_Pixels = new Color[800 * 600];
                l_World.TargetTexture.GetData(l_Pixels);
                // Projecting the light through the camera gives its screen point, right of centre
                // for a light at x=1.
                Vector3 l_Screen = TWObject.GfxDevice.Viewport.Project(l_Light.Position, l_Cam.m_ProjMatrix, l_Cam.m_ViewMatrix, Matrix.Identity);
                Assert.True(l_Screen.X > 400);
                // The flare paints white at the projected point, indexed as y * 800 + x, while the
                // pixel at (350,300) keeps the black clear color.
                Assert.Equal(Color.White, l_Pixels[(int)l_Screen.Y * 800 + (int)l_Screen.X]);
                Assert.Equal(Color.Black, l_Pixels[300 * 800 + 350]);
            });
        }
    }
}
