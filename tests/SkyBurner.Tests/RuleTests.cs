/*
 * Checks the game's rules one class at a time: hiscores, XML settings, box and sphere collisions,
 * the camera, models, sound, input, particles, terrain, enemy waves, the shared score and energy,
 * and level loading. RuleHelpers supplies the common pieces: game time for a given 16 ms frame, a
 * root XmlNode built from a string, a started game, a vector comparison with tolerance, and a way
 * to run code under a comma-decimal culture. Tests that need a device, content or the Data files
 * start a game first, which also sets the working folder that relative paths such as
 * Data/Models/box.mood resolve against. Tests that touch static state (the hiscore table instance,
 * SkyBurnerGlobal) reset it at their start, so they do not depend on the order in which tests run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SkyBurner.AI;
using Xunit;

namespace SkyBurner.Tests
{
    /// <summary>
    /// Small things the rule tests share: game time of a 16 ms frame, XML nodes, a started game.
    /// </summary>
    static class RuleHelpers
    {
        /// <summary>
        /// Frame n ends at 16 * n ms, so At(1) is 16 ms and At(1000) is 16 s; the elapsed time is
        /// always one 16 ms frame.
        /// </summary>
        public static GameTime At(int nFrame)
        {
            TimeSpan total = TimeSpan.FromMilliseconds(16 * nFrame), elapsed = TimeSpan.FromMilliseconds(16);
            // The same total and elapsed values fill both the real-time and the game-time slots,
            // so code that reads either sees the same clock.
            return new GameTime(total, elapsed, total, elapsed);
        }

        /// <summary>
        /// Returns the root element, so the XML given must have exactly one top element, which is
        /// the node the tested loaders read their children from.
        /// </summary>
        public static XmlNode Node(string pXml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(pXml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// A game that has started and ended, so its device, content and shaders are usable; the
        /// working folder is its own copy of Data.
        /// </summary>
        public static SkyBurnerGame StartedGame()
        {
            return new GamePlay(Keys.Hold("", 1)).Game;
        }

        public static void Near(Vector3 pExpected, Vector3 pActual)
        {
            // Compares by straight-line distance with a tolerance of 1e-4, so rotation and
            // normalization rounding pass; the message shows both vectors when the check fails.
            Assert.True(Vector3.Distance(pExpected, pActual) < 1e-4f, "expected " + pExpected + ", got " + pActual);
        }

        /// <summary>
        /// Runs the action on a machine set to Italian: comma as decimal mark, dot between thousands.
        /// </summary>
        public static void InCommaCulture(Action pAction)
        {
            // The current culture is saved first so that the finally block can put it back even if
            // the action throws, and later tests are not run in Italian.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            try
            {
                pAction();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }

    public class HiscoreTableTests
    {
        /// <summary>
        /// Resets the table before asking for the instance, so the result holds only what pFile
        /// contains and not scores left over from an earlier test.
        /// </summary>
        private static HiscoreTable Reloaded(string pFile)
        {
            GamePlay.ResetHiscoreTable();
            HiscoreTable table = HiscoreTable.Instance();
            table.Load(pFile);
            return table;
        }

        /// <summary>
        /// Resolved from GamePlay.DataFolder rather than the working folder, so this path works
        /// without starting a game.
        /// </summary>
        private static readonly string Shipped = Path.Combine(GamePlay.DataFolder, "Config", "Hiscores.xml");

        [Fact]
        public void AddScoreKeepsTenInOrderAndDropsTheLowest()
        {
            // Adding 2000 at the top of a full ten pushes the old last entry (100) out, which
            // leaves 200 as the lowest score.
            HiscoreTable table = Reloaded(Shipped);   // 1000 ace ... 100 jon

            table.AddScore(2000, "top");
            Assert.Equal(Tuple.Create(2000, "top"), Tuple.Create(table.GetAt(0).Score, table.GetAt(0).Name));
            Assert.Equal(200, table.GetAt(9).Score);

            // A score equal to an existing one is placed above it, so the older 200 entry falls
            // off the end and "hal" stays directly above the new entry.
            table.AddScore(200, "low");     // equal to the lowest: goes before it and pushes it out
            Assert.Equal("low", table.GetAt(9).Name);
            Assert.Equal("hal", table.GetAt(8).Name);

            table.AddScore(199, "out");     // below the lowest: dropped
            // Adding a score below the lowest leaves the count at ten and the order unchanged.
            Assert.Equal(10, table.ItemCount);
            Assert.DoesNotContain("out", Enumerable.Range(0, 10).Select(i => table.GetAt(i).Name));
            Assert.Equal("low", table.GetAt(9).Name);
        }

        [Fact]
        public void IsHiscoreFromTheLowestEntryUp()
        {
            HiscoreTable table = Reloaded(Shipped);

            // The shipped table's lowest score is 100, so 100 itself still counts as a hiscore
            // while 99 does not: the boundary is inclusive.
            Assert.True(table.IsHiscore(100));
            Assert.True(table.IsHiscore(5000));
            Assert.False(table.IsHiscore(99));
        }

        [Fact]
        public void SaveThenLoadGivesTheSameTable()
        {
            // Starting the game both sets the working folder to a private Data copy and loads the
            // table, so the Save below writes only to that copy.
            RuleHelpers.StartedGame();    // its own Data copy as working folder, the table loaded from it
            HiscoreTable table = HiscoreTable.Instance();
            table.AddScore(555, "new");
            var saved = Enumerable.Range(0, 10).Select(i => table.GetAt(i).Score + " " + table.GetAt(i).Name).ToList();

            // A relative path with backslashes, resolved against the working folder that the
            // started game set.
            table.Save("Data\\Config\\Hiscores.xml");
            // Reloading resets the instance, so the comparison checks what was written to disk and
            // not the table kept in memory.
            table = Reloaded("Data\\Config\\Hiscores.xml");

            // Comparing "score name" strings checks the order, the values and the count (ItemCount
            // must also be 10) in one assertion.
            Assert.Equal(saved, Enumerable.Range(0, table.ItemCount).Select(i => table.GetAt(i).Score + " " + table.GetAt(i).Name));
        }
    }

    public class XMLPropertyBagTests
    {
        [Fact]
        public void ValuesReadAsStringIntegerOrFloatWithZeroForNonNumbers()
        {
            var bag = new XMLPropertyBag(RuleHelpers.Node("<R><Count>42</Count><Speed>0.5</Speed><Name>ace</Name></R>"));

            // Integers are parsed strictly: "0.5" and "ace" read as integers both give 0 instead
            // of rounding or throwing.
            Assert.Equal(42, bag.GetValue<int>("Count", XMLPropertyBagValueType.vtInteger));
            Assert.Equal(0.5f, bag.GetValue<float>("Speed", XMLPropertyBagValueType.vtFloat));
            Assert.Equal(0, bag.GetValue<int>("Speed", XMLPropertyBagValueType.vtInteger));
            Assert.Equal("ace", bag.GetValue<string>("Name", XMLPropertyBagValueType.vtString));
            Assert.Equal(0, bag.GetValue<int>("Name", XMLPropertyBagValueType.vtInteger));
            Assert.Equal(0f, bag.GetValue<float>("Name", XMLPropertyBagValueType.vtFloat));
        }

        [Fact]
        public void TheNumberOfPartsPicksTheVectorTypeTheOthersStayZero()
        {
            // Vectors are read from space-separated parts; the number of parts must equal the
            // vector size, otherwise the result is all zeros.
            var bag = new XMLPropertyBag(RuleHelpers.Node("<R><A>1 2</A><B>1 2 3</B><C>1 2 3 4</C></R>"));

            Assert.Equal(new Vector2(1, 2), bag.GetValue<Vector2>("A", XMLPropertyBagValueType.vtVector2));
            Assert.Equal(new Vector3(1, 2, 3), bag.GetValue<Vector3>("B", XMLPropertyBagValueType.vtVector3));
            Assert.Equal(new Vector4(1, 2, 3, 4), bag.GetValue<Vector4>("C", XMLPropertyBagValueType.vtVector4));
            // "1 2 3" read as a Vector2 gives zero rather than (1, 2), so a size mismatch is not
            // truncated.
            Assert.Equal(new Vector2(), bag.GetValue<Vector2>("B", XMLPropertyBagValueType.vtVector2));
            Assert.Equal(Vector3.Zero, bag.GetValue<Vector3>("C", XMLPropertyBagValueType.vtVector3));
        }

        [Fact]
        public void DotDecimalsReadTheSameUnderACommaCulture()
        {
            XMLPropertyBag bag = null;
            // Only the construction runs under the Italian culture, because that is when the
            // values are parsed; the reads below then return what was stored.
            RuleHelpers.InCommaCulture(() => bag = new XMLPropertyBag(RuleHelpers.Node("<R><Speed>0.05</Speed><Light>0.4 -1 0.5</Light></R>")));

            // Under it-IT, parsing with the current culture would treat the dot as a thousands
            // separator, so getting 0.05 exactly shows the bag parses dot decimals independently
            // of culture.
            Assert.Equal(0.05f, bag.GetValue<float>("Speed", XMLPropertyBagValueType.vtFloat));
            Assert.Equal(new Vector3(0.4f, -1, 0.5f), bag.GetValue<Vector3>("Light", XMLPropertyBagValueType.vtVector3));
        }

        [Fact]
        public void AMissingKeyThrowsAndADuplicateGivesTheFirst()
        {
            var bag = new XMLPropertyBag(RuleHelpers.Node("<R><Wave>1</Wave><Wave>2</Wave></R>"));

            // Two <Wave> children: the first in document order wins.
            Assert.Equal(1, bag.GetValue<int>("Wave", XMLPropertyBagValueType.vtInteger));
            // A key that is missing throws a plain Exception whose message names the key, so the
            // failing setting can be found from the error.
            var e = Assert.Throws<Exception>(() => bag.GetValue<int>("Speed", XMLPropertyBagValueType.vtInteger));
            Assert.Contains("Speed", e.Message);
        }
    }

    public class BoundingBoxExTests
    {
        /// <summary>
        /// A 2 x 2 x 2 cube centred on the origin, shared by the tests below.
        /// </summary>
        private static readonly BoundingBoxEx Unit = new BoundingBoxEx(new Vector3(-1, -1, -1), new Vector3(1, 1, 1));

        [Fact]
        public void BoxesIntersectWhenOverlappingButNotWhenOnlyTouching()
        {
            Assert.True(Unit.Intersect(new BoundingBoxEx(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(3, 3, 3))));
            // This box only shares the face x = 1 with Unit; a touching face does not count as an
            // intersection.
            Assert.False(Unit.Intersect(new BoundingBoxEx(new Vector3(1, -1, -1), new Vector3(3, 1, 1))));
            // Starts at z = 2, one unit beyond Unit's face at z = 1, so there is a gap between
            // them.
            Assert.False(Unit.Intersect(new BoundingBoxEx(new Vector3(0, 0, 2), new Vector3(1, 1, 3))));
        }

        [Fact]
        public void SphereHitsWhenTheNearestPointIsCloserThanItsRadius()
        {
            Assert.True(Unit.Intersect(new BoundingSphere(Vector3.Zero, 0.1f)));               // center inside
            // Sphere centre at x = 3, radius 2: the nearest point on the box is x = 1, at distance
            // exactly 2, so touching is not a hit.
            Assert.False(Unit.Intersect(new BoundingSphere(new Vector3(3, 0, 0), 2)));         // touching
            // Centre at x = -2.9, nearest point x = -1, distance 1.9 < 2: the test on the side
            // below Min is a hit.
            Assert.True(Unit.Intersect(new BoundingSphere(new Vector3(-2.9f, 0, 0), 2)));      // below Min
            // Off a corner the squared distances of all axes add up: 4 + 4 + 4 = 12.
            Assert.True(Unit.Intersect(new BoundingSphere(new Vector3(3, -3, 3), 3.5f)));
            // The nearest box point to (3, -3, 3) is the corner (1, -1, 1); the squared distance
            // is 12, whose root is about 3.46, so radius 3.5 hits and 3.4 misses.
            Assert.False(Unit.Intersect(new BoundingSphere(new Vector3(3, -3, 3), 3.4f)));
        }

        [Fact]
        public void TransformStartsFromTheSourceBoxEveryTime()
        {
            var box = new BoundingBoxEx(new Vector3(0, 0, 0), new Vector3(2, 1, 1));

            // This translation must not carry into the next call; each Transform starts from the
            // box given to the constructor.
            box.Transform(Matrix.CreateTranslation(10, 0, 0));
            box.Transform(Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(0, 5, 0));

            // The 2-long side now lies along -Z, and the first translation is gone.
            RuleHelpers.Near(new Vector3(0, 5, -2), box.Min);
            // A 90 degree turn about Y maps (x, y, z) to (z, y, -x): x in [0, 2] becomes z in [-2,
            // 0], z in [0, 1] becomes x in [0, 1], and the lift by 5 puts y in [5, 6].
            RuleHelpers.Near(new Vector3(1, 6, 0), box.Max);
        }
    }

    public class CameraTests
    {
        [Fact]
        public void SettingViewNormalizesItAndRebuildsRightAndUp()
        {
            // A null argument is enough here because only the vector math is checked.
            var camera = new Camera(null) { Position = new Vector3(1, 2, 3) };

            camera.View = new Vector3(0, 3, 3);     // looking forward and 45 degrees up

            // (0, 3, 3) has length 3 * sqrt(2), so normalized it is (0, h, h) with h = sqrt(0.5),
            // about 0.707.
            float h = (float)Math.Sqrt(0.5);
            RuleHelpers.Near(new Vector3(0, h, h), camera.View);
            // Right stays along +X because the view only tilts about X; Up is then perpendicular
            // to both Right and View.
            RuleHelpers.Near(new Vector3(1, 0, 0), camera.Right);
            RuleHelpers.Near(new Vector3(0, h, -h), camera.Up);
            // LookAt is the position plus the unit view vector, (1, 2, 3) + (0, h, h).
            RuleHelpers.Near(new Vector3(1, 2 + h, 3 + h), camera.LookAt);
        }
    }

    public class MOODModelTests
    {
        [Fact]
        public void OnlySignatureM00dVersion1Loads()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            byte[] box = File.ReadAllBytes("Data/Models/box.mood");
            byte[] badSignature = (byte[])box.Clone();
            // Changing the fourth byte of the file's signature is enough to make it rejected.
            badSignature[3] = (byte)'D';
            byte[] badVersion = (byte[])box.Clone();
            // Writes the integer 2 over the four bytes at offset 4, the field read as the version.
            BitConverter.GetBytes(2).CopyTo(badVersion, 4);
            File.WriteAllBytes("signature.mood", badSignature);
            File.WriteAllBytes("version.mood", badVersion);

            // The file left as it was must load and yield triangles, which shows the checks reject
            // only the altered copies.
            Assert.NotEmpty(new MOODModel(game, "Data/Models/box.mood").Triangles);
            foreach (string file in new[] { "signature.mood", "version.mood" })
            {
                var e = Assert.Throws<Exception>(() => new MOODModel(game, file));
                // Both a bad signature and a bad version give the same message.
                Assert.Contains("Invalid signature or version", e.Message);
            }
        }

        [Fact]
        public void AnUntexturedMaterialIsDrawnWithoutTheLastTexture()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            var model = new MOODModel(game, "Data/Models/box.mood");
            var effect = (BasicEffect)GamePlay.Field(model, "m_moodBasicEffect");

            // Draw with a texture first, so that the effect's state comes from the previous draw
            // call.
            model.Materials[0].Texture = game.ContentManager.Load<Texture2D>("Data/Textures/terrain_detail");
            model.Draw(RuleHelpers.At(1), new Camera(null));
            Assert.True(effect.TextureEnabled);
            // With the texture cleared, the next draw must turn texturing off instead of keeping
            // the texture set by the last draw.
            model.Materials[0].Texture = null;
            model.Draw(RuleHelpers.At(2), new Camera(null));
            Assert.False(effect.TextureEnabled);
        }
    }

    public class SoundManagerTests
    {
        [Fact]
        public void StoppedMusicIsNotStartedAgainByUpdate()
        {
            SoundManager sound = RuleHelpers.StartedGame().SoundManager;

            // Stop first, then Update: the check is that Update does not restart music that was
            // stopped on purpose.
            sound.StopBackgroundMusic();
            sound.Update();

            var music = (Cue)GamePlay.Field(sound, "m_cueBackgroundMusic");
            // Passes if there is no cue at all or the cue exists but is not playing.
            Assert.False(music != null && music.IsPlaying);
        }
    }

    public class UserInputStateTests
    {
        /// <summary>
        /// A bare game that, each frame, lets a fresh UserInputState read the keys and records
        /// whether ButtonA (RightShift) is reported.
        /// </summary>
        private class Probe : Microsoft.Xna.Framework.Game
        {
            /// <summary>
            /// Created once with the Probe, so key state carries over from one frame to the next;
            /// detecting a release depends on that.
            /// </summary>
            public UserInputState Input = new UserInputState();
            public Action<UserInputState, GameTime> Process;
            public List<bool> ButtonA = new List<bool>();

            protected override void Update(GameTime gameTime)
            {
                Process(Input, gameTime);
                // Records the answer after the chosen processing method has run for this frame,
                // one entry per frame.
                ButtonA.Add(Input.IsUserAction(UserAction.ButtonA));
            }
        }

        private static List<bool> Run(Action<UserInputState, GameTime> pProcess, params string[] pFrames)
        {
            var probe = new Probe { Process = pProcess };
            // Each string gives the keys held in one frame; the run lasts as many frames as
            // strings are given.
            GamePlay.Run(probe, pFrames);
            return probe.ButtonA;
        }

        [Fact]
        public void ProcessExFiresOnceOnTheReleaseAfterAPress()
        {
            var fired = Run((input, time) => input.ProcessEx(time), "", "RightShift", "RightShift", "RightShift", "", "");

            // Key held in frames 2 to 4 and released in frame 5: ProcessEx reports ButtonA only in
            // frame 5, the first frame after the release, and nothing while the key is held.
            Assert.Equal(new[] { false, false, false, false, true, false }, fired);
        }

        [Fact]
        public void ProcessReportsEveryFrameTheKeyIsHeld()
        {
            var held = Run((input, time) => input.Process(time), "", "RightShift", "RightShift", "RightShift", "", "");

            // Process follows the key directly: true in every frame it is down, false as soon as
            // it is released.
            Assert.Equal(new[] { false, true, true, true, false, false }, held);
        }
    }

    public class ParticleEmitterBaseTests
    {
        [Fact]
        public void ExplosionStopsAfterMaxCountAndDiesWhenItsParticlesRunOut()
        {
            var world = new SkyBurnerWorld(RuleHelpers.StartedGame());
            var camera = new Camera(null);
            // Explosion: MaxCount 40, 20 per emit, an emit each time more than 16 ms have passed.
            ParticleEmitterBase emitter = world.ParticleSystemManager.CreateEmitter("Explosion");
            var particles = (ICollection<Particle>)GamePlay.Field(emitter, "m_ParticleList");

            int nFrame = 0;
            // The frame cap of 100 keeps the loop finite if the emitter never stops.
            while (emitter.Active && nFrame < 100)
                emitter.Update(RuleHelpers.At(++nFrame), camera);
            // Two emits of 20 reach MaxCount 40; since an emit needs more than 16 ms to have
            // passed, each emit takes two 16 ms frames, so spawning ends after frame 4.
            Assert.Equal(40, particles.Count);
            Assert.Equal(4, nFrame);

            // Stopping spawning is separate from being dead: the emitter stays alive until the
            // particles it already made have run out.
            int nStopped = nFrame;
            while (!emitter.Dead && nFrame < 200)
                emitter.Update(RuleHelpers.At(++nFrame), camera);
            Assert.True(emitter.Dead);
            Assert.Empty(particles);
            // The last particles live 1000 ms from frame 4, so death is expected between 1000 and
            // 1032 ms later, allowing up to two frames for the frame step and the check.
            Assert.InRange((nFrame - nStopped) * 16, 1000, 1000 + 2 * 16);    // Life is 1000 ms

            // With Loop set, an emitter goes on past MaxCount as its particles expire.
            ((ParticleEmitterConfig)GamePlay.Field(emitter, "m_currConfig")).Loop = true;
            // The Loop flag was set through the first emitter's config, and this emitter made with
            // the same name is expected to loop, so emitters made with that name use that config.
            ParticleEmitterBase looping = world.ParticleSystemManager.CreateEmitter("Explosion");
            for (nFrame = 1; nFrame <= 100; nFrame++)
                looping.Update(RuleHelpers.At(nFrame), camera);
            Assert.True(looping.Active);
            // More than 40 spawned in total shows that looping goes past MaxCount, refilling as
            // particles expire.
            Assert.True((int)GamePlay.Field(looping, "m_nParticleSpawned") > 40);
        }

        [Fact]
        public void AnEmitterIsMadeFromItsClassName()
        {
            var world = new SkyBurnerWorld(RuleHelpers.StartedGame());

            // Passes as long as no exception is thrown: the emitter type is found and constructed
            // from its full class name given as a string.
            world.ParticleSystemManager.CreateParticleEmitter("SkyBurner.ParticleEmitterExplosion", "Data/Textures/explosion", "PointSpriteShader",
                                                              Vector3.Zero, 1000, 2, 5, 16, 40, 0);
        }
    }

    public class InfiniteTerrainBaseTests
    {
        private class Terrain : ModelsTerrain
        {
            /// <summary>
            /// Exposes the patch grid, indexed [x, z], so the test can check where each patch lies
            /// and which object it is.
            /// </summary>
            public TerrainPatchBase[,] Patches { get { return m_terrainPatches; } }
        }

        [Fact]
        public void FlyingForwardMovesTheNearestRowOnePatchBeyondTheFarthest()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            var doc = new XmlDocument();
            doc.Load("Data/Levels/level2.xml");
            // level2: scale 4, size 64, 4 patches: rows of 64 units at Z -128, -64, 0, 64; a row
            // is recycled once the farthest is less than 128 ahead.
            var terrain = new Terrain();
            // The arguments follow the level2 setup described above, and Load then reads the
            // Terrain/Custom node from that level file.
            terrain.Initialize(game, 4, 1, 4, 64, 4, -2);
            terrain.Load(doc.SelectSingleNode("/Level/Terrain/Custom"));
            // The nearest row is row z = 0; the patch objects are kept so the test can check that
            // they are reused and not rebuilt.
            TerrainPatchBase[] nearest = Enumerable.Range(0, 4).Select(x => terrain.Patches[x, 0]).ToArray();
            var camera = new Camera(null) { Position = new Vector3(0, 1.5f, -64) };

            // At Z = -64 the farthest row (Z = 64) is 128 ahead, which is not less than 128, so
            // nothing moves yet.
            terrain.Update(RuleHelpers.At(1), camera);
            Assert.Equal(new float[] { -128, -64, 0, 64 }, Enumerable.Range(0, 4).Select(z => terrain.Patches[0, z].World.M43));

            camera.Position = new Vector3(0, 1.5f, -63);
            // At Z = -63 the farthest row is only 127 ahead, so the nearest row (Z = -128) is
            // moved to 64 + 64 = 128 and the other rows shift down one index.
            terrain.Update(RuleHelpers.At(2), camera);
            Assert.Equal(new float[] { -64, 0, 64, 128 }, Enumerable.Range(0, 4).Select(z => terrain.Patches[0, z].World.M43));
            for (int x = 0; x < 4; x++)
            {
                // The same objects now sit in the last row, so recycling moves patches instead of
                // creating new ones.
                Assert.Same(nearest[x], terrain.Patches[x, 3]);
                Matrix world = terrain.Patches[x, 3].World;
                // The X offsets (x - 2) * 64 give -128, -64, 0, 64, which centres the four columns
                // around the origin; Y is the -2 offset given to Initialize.
                Assert.Equal(new Vector3((x - 2) * 64, -2, 128), new Vector3(world.M41, world.M42, world.M43));
            }
        }

        [Fact]
        public void HeightmapPatchesShareTheirEdgesAndTakeTheirNormalsFromTheSlope()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            // A ramp along X, each cell 10 plus its X, on 64 x 64 cells: 4 x 4 patches of 16.
            File.WriteAllBytes("ramp.raw", Enumerable.Range(0, 64 * 64).Select(i => (byte)(10 + i % 64)).ToArray());
            // The ramp written above has height 10 + column in every row, so the height rises by 1
            // for each cell along X.
            var terrain = new HeightmapTerrain();
            terrain.Initialize(game, 1, 1, 1, 64, 4, 0);
            terrain.Load(RuleHelpers.Node("<Custom><Texture>t</Texture><TextureDetail>d</TextureDetail><Shader>s</Shader>" +
                                          "<Heightmap>ramp.raw</Heightmap><TextureRepeat>1 1</TextureRepeat></Custom>"));
            // Row 1 is used, and only the first three patches are checked, each 16 cells wide.
            var patches = (TerrainPatchBase[,])GamePlay.Field(terrain, "m_terrainPatches");
            Func<int, VertexPositionNormalTexture[]> vertices = x =>
                (VertexPositionNormalTexture[])GamePlay.Field(GamePlay.Field(patches[x, 1], "m_patchVertexBuffer"), "m_data");

            // Every vertex has the height of its own cell, so neighbours meet at their shared edge.
            for (int x = 0; x < 3; x++)
                Assert.All(vertices(x), v => Assert.Equal(10 + x * 16 + v.Position.X, v.Position.Y));
            // Inside a patch the normal is the ramp's.
            VertexPositionNormalTexture inner = vertices(1).First(v => v.Position.X == 5 && v.Position.Z == 5);
            // A height rise of 1 for each unit along X gives a surface normal along (-1, 1, 0),
            // normalized to about (-0.707, 0.707, 0).
            RuleHelpers.Near(Vector3.Normalize(new Vector3(-1, 1, 0)), inner.Normal);
        }

        [Fact]
        public void ScaledMOODTerrainPatchesTileEdgeToEdge()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            var terrain = new MOODTerrain();
            terrain.Initialize(game, 2, 1, 2, 64, 2, 0);
            terrain.Load(RuleHelpers.Node("<Custom><Model>Data/Models/box.mood</Model><Shader>s</Shader><Texture>t</Texture>" +
                                          "<TextureDetail>d</TextureDetail></Custom>"));
            var patches = (TerrainPatchBase[,])GamePlay.Field(terrain, "m_terrainPatches");
            // The model's own box gives the unscaled width; the assertion, to four decimal places,
            // expects the gap between neighbouring patches to equal that width halved and then
            // doubled.
            BoundingBoxEx box = new MOODModel(game, "Data/Models/box.mood").BoundingBox;

            // A patch is drawn scaled, then moved by its World, so the next one must start one
            // scaled patch width further on.
            Assert.Equal((box.Max.X - box.Min.X) / 2 * 2, patches[1, 0].World.M41 - patches[0, 0].World.M41, 4);
        }
    }

    public class SkyBurnerEnemyAIManagerTests
    {
        private class Manager : SkyBurnerEnemyAIManager
        {
            public Manager(BaseGame pGame, SkyBurnerWorld pWorld) : base(pGame, pWorld) { }
            /// <summary>
            /// Returns a copy of the wave queue, so the test keeps references to the waves even
            /// after the manager removes them.
            /// </summary>
            public List<EnemyAIHandlerBase> Queue { get { return m_enemyAIHandlersList.ToList(); } }
        }

        /// <summary>
        /// Spawn interval 0 and LifeTime 32 ms: the wave spawns its units at once, and each unit
        /// lasts two 16 ms frames.
        /// </summary>
        private const string Wave = "<Wave><Model>Data/Models/box.mood</Model><UnitCount>{0}</UnitCount>" +
            "<UnitSpawnInterval>0</UnitSpawnInterval><LifeTime>32</LifeTime><Speed>0</Speed><RotationSpeed>0</RotationSpeed></Wave>";

        [Fact]
        public void WavesRunInTheOrderAddedAndNoMoreEnemyOnlyAfterTheLast()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            var world = new SkyBurnerWorld(game);
            world.Load("Data\\Levels\\level1.xml");
            var manager = new Manager(game, world) { Active = true };
            // An empty manager reports NoMoreEnemy until a wave is added.
            Assert.True(manager.NoMoreEnemy);

            // The first wave has one asteroid living 32 ms; the second has none.
            manager.AddEnemyAttackWave(game, "SkyBurner.AI.EnemyAIHandler_Generic", "SkyBurner.AI.EnemyUnit_Asteroid", RuleHelpers.Node(string.Format(Wave, 1)));
            manager.AddEnemyAttackWave(game, "SkyBurner.AI.EnemyAIHandler_Generic", "SkyBurner.AI.EnemyUnit_Asteroid", RuleHelpers.Node(string.Format(Wave, 0)));
            List<EnemyAIHandlerBase> waves = manager.Queue;
            Assert.False(manager.NoMoreEnemy);

            var active = new List<EnemyAIHandlerBase>();
            var noMore = new List<bool>();
            for (int nFrame = 1; nFrame <= 7; nFrame++)
            {
                manager.Update(RuleHelpers.At(nFrame), world.Player, world);
                active.Add(manager.ActiveEnemyAIHandler);
                noMore.Add(manager.NoMoreEnemy);
            }

            // Wave 0 is active in frames 1 to 3 and ends once its unit's 32 ms are over; there is
            // a frame with no wave (frame 4) before wave 1 is taken; the empty wave 1 lasts a
            // single frame; after that nothing is active.
            Assert.Equal(new[] { waves[0], waves[0], waves[0], null, waves[1], null, null }, active);
            // NoMoreEnemy stays false through the gap and through the empty last wave, and becomes
            // true only in frame 7, a frame after the queue runs out.
            Assert.Equal(new[] { false, false, false, false, false, false, true }, noMore);
        }

        [Fact]
        public void ASeekerStepsByFrameTimeAndNeverEasesAwayFromThePlayer()
        {
            SkyBurnerGame game = RuleHelpers.StartedGame();
            var world = new SkyBurnerWorld(game);
            world.Load("Data\\Levels\\level1.xml");
            var manager = new Manager(game, world) { Active = true };
            // The player's place is taken once a second; the unit comes 0.5 units a ms to 40 ahead.
            manager.AddEnemyAttackWave(game, "SkyBurner.AI.EnemyAIHandler_Generic", "SkyBurner.AI.EnemyUnit_Seeker", RuleHelpers.Node(
                "<Wave><Model>Data/Models/box.mood</Model><UnitCount>1</UnitCount><UnitSpawnInterval>0</UnitSpawnInterval>" +
                "<PlayerPositionCheckInterval>1000</PlayerPositionCheckInterval><MinDistanceFromPlayer>40</MinDistanceFromPlayer>" +
                "<UnitSpeed>0.5</UnitSpeed><FireInterval>100000</FireInterval><FireRadius>0.4</FireRadius><FireDamage>3</FireDamage>" +
                "<FireSpeed>0.05</FireSpeed><FireLifeTime>2000</FireLifeTime></Wave>"));

            // Spawned 16 s into the game, 200 ahead, it comes 8 units in a 16 ms frame.
            manager.Update(RuleHelpers.At(1000), world.Player, world);
            // Starting at frame 1000 puts the spawn 16 s in; the next frame moves the unit 0.5
            // units/ms * 16 ms = 8 units, from 200 to 192.
            manager.Update(RuleHelpers.At(1001), world.Player, world);
            EnemyUnitBase unit = manager.ActiveEnemyAIHandler.GetEnemyUnitAt(0);
            Assert.Equal(192, unit.Position.Z);

            // The player moves aside; the next sample draws the unit toward it, never away.
            world.Player.Position = new Vector3(10, 1.5f, 0);
            // Over the next 128 frames (about 2 s, so at least one of the 1000 ms samples) the X
            // position is recorded after each update.
            var x = new List<float>();
            for (int nFrame = 1002; nFrame < 1130; nFrame++)
            {
                manager.Update(RuleHelpers.At(nFrame), world.Player, world);
                x.Add(unit.Position.X);
            }
            // X never goes below 0 or beyond the player's 10, so the unit never moves away from
            // the player or overshoots.
            Assert.InRange(x.Min(), 0, 10);
            // The maximum of at least 0.1 shows that the unit did turn toward the new position.
            Assert.InRange(x.Max(), 0.1f, 10);
        }
    }

    public class SkyBurnerGlobalTests
    {
        [Fact]
        public void EnergyAndShieldStopAt100AndRocketsAtNone()
        {
            SkyBurnerGlobal.Reset();

            // After Reset energy is already full, so adding 10 stays capped at 100.
            SkyBurnerGlobal.IncrementEnergy(10);
            SkyBurnerGlobal.IncrementShield(60);
            // Two increments of 60 would give 120; shield is capped at 100 the same way as energy.
            SkyBurnerGlobal.IncrementShield(60);
            Assert.Equal(100, SkyBurnerGlobal.Energy);
            Assert.Equal(100, SkyBurnerGlobal.Shield);

            // Reset gives three rockets: each use returns true until they are gone, and a use with
            // none left returns false and leaves the count at 0, not -1.
            Assert.True(SkyBurnerGlobal.UseRocket() && SkyBurnerGlobal.UseRocket() && SkyBurnerGlobal.UseRocket());
            Assert.False(SkyBurnerGlobal.UseRocket());
            Assert.Equal(0, SkyBurnerGlobal.Rockets);
        }

        [Fact]
        public void DamageTakesTheShieldFirstThenTheEnergyDownToZero()
        {
            SkyBurnerGlobal.Reset();
            SkyBurnerGlobal.IncrementShield(25);

            // 10 damage against 25 shield is taken entirely by the shield: 15 shield remains and
            // energy stays at 100.
            SkyBurnerGlobal.TakeDamage(10);
            Assert.Equal(new[] { 15, 100 }, new[] { SkyBurnerGlobal.Shield, SkyBurnerGlobal.Energy });
            // 30 damage: the 15 shield absorbs 15, the other 15 comes off energy, giving 0 and 85.
            SkyBurnerGlobal.TakeDamage(30);
            Assert.Equal(new[] { 0, 85 }, new[] { SkyBurnerGlobal.Shield, SkyBurnerGlobal.Energy });
            // Damage far beyond what remains stops both values at 0 instead of going negative.
            SkyBurnerGlobal.TakeDamage(500);
            Assert.Equal(new[] { 0, 0 }, new[] { SkyBurnerGlobal.Shield, SkyBurnerGlobal.Energy });
        }

        [Fact]
        public void TheHiscoreFollowsTheScoreOnlyOnceItIsPassed()
        {
            SkyBurnerGlobal.Reset();
            SkyBurnerGlobal.HiScore = 150;

            // A score of 100 is below the hiscore of 150, so the hiscore is unchanged.
            SkyBurnerGlobal.AddScore(100);
            Assert.Equal(150, SkyBurnerGlobal.HiScore);
            // At 200 the score passes 150, so the hiscore is raised to match it.
            SkyBurnerGlobal.AddScore(100);
            Assert.Equal(new[] { 200, 200 }, new[] { SkyBurnerGlobal.Score, SkyBurnerGlobal.HiScore });
        }
    }

    public class SkyBurnerWorldLoadTests
    {
        /// <summary>
        /// Changes a level file inside the given folder's Data copy and saves it, so the edited
        /// file is the one the game will load.
        /// </summary>
        private static void Edit(string pFolder, string pLevel, Action<XmlDocument> pChange)
        {
            string file = Path.Combine(pFolder, "Data", "Levels", pLevel);
            var doc = new XmlDocument();
            doc.Load(file);
            pChange(doc);
            doc.Save(file);
        }

        [Fact]
        public void ALevelFileWithAMissingNodeShowsExceptionCaught()
        {
            // The callback receives the game's own folder and edits the level there; the key
            // sequence plays into level 1 and then waits three frames.
            var play = new GamePlay(Keys.ToLevel(1).Concat(Keys.Hold("", 3)), folder =>
                Edit(folder, "level1.xml", doc => doc.DocumentElement.RemoveChild(doc.SelectSingleNode("/Level/SunLight"))));

            // The level is loaded without its SunLight node; the failure ends on the exception
            // screen instead of crashing the run.
            Assert.True(play.Last.Shows("EXCEPTION CAUGHT"));
            // SCORE is never shown at any point, so the game never gets as far as the level's
            // display.
            Assert.Null(play.FirstShowing("SCORE"));
        }

        [Fact]
        public void ALevelReadsItsDecimalsTheSameUnderACommaCulture()
        {
            var world = new SkyBurnerWorld(RuleHelpers.StartedGame());
            // Only the load runs under the Italian culture, because that is where the level's
            // decimals are parsed.
            RuleHelpers.InCommaCulture(() => world.Load("Data\\Levels\\level1.xml"));

            var terrain = (InfiniteTerrainBase)GamePlay.Field(world, "m_tcInfiniteTerrain");
            // 0.05 read exactly, not 5 or 0, shows that the level's dot decimals are parsed
            // regardless of culture.
            Assert.Equal(0.05f, (float)GamePlay.Field(terrain, "m_fTerrainScaleY"));
            Assert.Equal(new Vector3(0.4f, -1, 0.4f), terrain.LightDirection);
        }

        [Fact]
        public void AnUnknownDynamicCodeMethodIsSkippedWithAConsoleLine()
        {
            // Points the Water entry at a method name that does not exist, then plays into level
            // 2, waits and taps O.
            var play = new GamePlay(Keys.ToLevel(2).Concat(Keys.Hold("", 3)).Concat(Keys.Tap("O")), folder =>
                Edit(folder, "level2.xml", doc => ((XmlElement)doc.SelectSingleNode("/Level/DynamicCode/Water")).SetAttribute("InvokeMethod", "AddLava")));

            // Looks for a record that is a text line ending with the console message naming the
            // missing method.
            Assert.Contains(play.Last.Records, r => r.StartsWith("text ") && r.EndsWith("\"SkyBurnerWorld.Load : cannot invoke dyncode method AddLava\""));
            // Loading carries on after the skipped method: the level shows its SCORE display and
            // never reaches the exception screen.
            Assert.True(play.Last.Shows("SCORE"));
            Assert.Null(play.FirstShowing("EXCEPTION CAUGHT"));
        }
    }
}
