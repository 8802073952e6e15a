/*
 * End-to-end tests that drive the whole game as a player would. Each test builds a GamePlay, which
 * starts the game from a fresh copy of its Data folder and feeds it one line of held keys per
 * frame, then checks the frames the trace printed. The checks look at the sprite assets a frame
 * draws, the bitmap-font text read back from glyphs, the numbers after HUD labels and the sound
 * cues. GamePlay.Field reaches private fields only for state the trace cannot show. A frame prints
 * only when its records differ from the previous frame's, so a frame number picked with Single
 * must be one where the screen or the sound changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace SkyBurner.Tests
{
    /// <summary>
    /// One test a job, from the program's start, with the player's keys as input.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Asset path of the main menu screen as sprite records name it. Finding it in play.Last is
        /// how several tests tell that the game is back on the menu.
        /// </summary>
        private const string MainScreen = @"Data\Screens\SkyBurnerMainScreen";

        [Fact]
        public void StartShowsTheMainMenuAndPlaysTheTheme()
        {
            var play = new GamePlay(Keys.Hold("", 1));

            // This frame prints because the trace starts with no previous records, so any record
            // at all counts as a change.
            Frame first = play.Frames.Single();
            Assert.Equal(new[] { "MainTheme" }, first.Cues);
            Assert.True(first.Draws(MainScreen));
            Assert.True(first.Draws(@"Data\Textures\GUI\Start_Selected"));
            Assert.True(first.Draws(@"Data\Textures\GUI\Exit"));
        }

        [Fact]
        public void MainMenuMovesTheSelectionWrapsAndExits()
        {
            // Down to Hiscores, Up twice wraps from Start to Exit, ButtonA there ends the game.
            var play = new GamePlay(Keys.Tap("S").Concat(Keys.Tap("W", 2)).Concat(Keys.Tap("RightShift")).Concat(Keys.Hold("", 20)));

            // The lines run S, empty, W, empty, W, empty, RightShift, empty. Frame 2 moves the
            // selection to Hiscores, frame 4 moves it back to Start, frame 6 wraps it to Exit and
            // frame 8 selects it.
            Frame down = play.Frames.Single(f => f.Number == 2);
            Assert.Equal(new[] { "Click" }, down.Cues);
            Assert.True(down.Draws(@"Data\Textures\GUI\Hiscores_Selected"));
            Assert.True(play.Frames.Single(f => f.Number == 6).Draws(@"Data\Textures\GUI\Exit_Selected"));
            // No frame after 8 printed, so Exit's Highlight cue is the last change seen even
            // though twenty more lines were supplied.
            Assert.Equal(8, play.Last.Number);
            Assert.Equal(new[] { "Highlight" }, play.Last.Cues);
        }

        [Fact]
        public void LevelChooserShowsThePlanetsAndSkipsMissingLevels()
        {
            // Left on the first planet shows the last; Right there wraps to the first, also when
            // ButtonA comes in the same frame.
            var play = new GamePlay(Keys.Hold("", 1).Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("A")).Concat(Keys.Tap("D", 4))
                                    .Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("Back"))
                                    .Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("A")).Concat(Keys.Tap("D RightShift")).Concat(Keys.Hold("", 3)));

            // The opening lines are empty (1), RightShift and empty (2, 3) to open the chooser,
            // then A and empty (4, 5) to step left. The D releases at 7, 9, 11 and 13 each step
            // right, and four steps from the last planet come back to it, so the chooser holds
            // four planets.
            Frame first = play.Frames.Single(f => f.Number == 3);
            Assert.Equal(new[] { "TERRA", "GREEN HILLS AND A CALM SKY" }, first.Texts);
            Assert.True(play.Frames.Single(f => f.Number == 9).Shows("AQUA"));
            Frame missing = play.Frames.Single(f => f.Number == 13);
            Assert.Equal(new[] { "NOT AVAILABLE", "NOX", "A DARK WORLD STILL IN THE MAKING" }, missing.Texts);
            Assert.Equal(missing.Texts, play.Frames.Single(f => f.Number == 5).Texts);
            // ButtonA on a missing level stays in the chooser; Back returns to the main menu.
            Assert.True(play.Frames.Where(f => f.Number > 13 && f.Number < 17).All(f => f.Shows("NOX")));
            // Frames 14 to 16 may not print at all, because an unchanged screen prints nothing,
            // and All is true when there is nothing to check. Frame 17 is the release of Back.
            Assert.True(play.Frames.Single(f => f.Number == 17).Draws(MainScreen));
            // The closing lines press A, then D together with RightShift, so wrapping to the first
            // planet and starting its level happen in one frame, and the HUD's SCORE label
            // appears.
            Assert.True(play.Last.Shows("SCORE"));
        }

        [Fact]
        public void FlyingScoresKillsCostsEnergyAndSpendsRockets()
        {
            // ToLevel(3) takes nine lines: one empty, two for Start, two for each of the two
            // Rights and two for ButtonA. Both keys are then held for 1800 frames.
            var play = new GamePlay(Keys.ToLevel(3).Concat(Keys.Hold("Enter Delete", 1800)));

            Frame start = play.FirstShowing("SCORE");
            // Value gives -1 for a label that is not on screen, so a HUD missing any of the five
            // labels fails here. Select(start.Value) passes the method itself as the selector.
            Assert.Equal(new[] { 0, 1000, 100, 0, 3 }, new[] { "SCORE", "HISCORE", "ENERGY", "SHIELD", "ROCKETS" }.Select(start.Value));
            Assert.Contains(play.Frames, f => f.Value("ROCKETS") == 0);
            Assert.Contains(play.Frames, f => f.Value("SCORE") == 100);
            Assert.Contains(play.Frames, f => f.Value("ENERGY") > 0 && f.Value("ENERGY") < 100);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void TerrainPatchesAreRecycledAheadAsThePlayerFlies(int nLevel)
        {
            var play = new GamePlay(Keys.ToLevel(nLevel).Concat(Keys.Hold("", 400)));

            // Field walks private fields one object at a time: the world, then its terrain, then
            // the two-dimensional array of patches.
            var patches = (TerrainPatchBase[,])GamePlay.Field(GamePlay.Field(play.World, "m_tcInfiniteTerrain"), "m_terrainPatches");
            float fCameraZ = ((Camera)GamePlay.Field(play.World, "m_Camera")).Position.Z;
            // After 400 idle frames the camera has passed Z 100. M43 is the Z translation of each
            // patch's world matrix, because these row-vector matrices keep translation in the
            // fourth row.
            Assert.True(fCameraZ > 100);
            // Every row has moved on with the camera: the farthest one lies ahead of it.
            for (int x = 0; x < patches.GetLength(0); x++)
                Assert.True(patches[x, patches.GetLength(1) - 1].World.M43 > fCameraZ);
            Assert.False(play.Last.Shows("EXCEPTION"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void EveryLevelsWavesEndForAPlayerWhoHoldsFire(int nLevel)
        {
            // Last is the last frame that printed, so a level that ends on an unchanging LEVEL
            // COMPLETE screen passes even when many later frames went unprinted.
            var play = new GamePlay(Keys.ToLevel(nLevel).Concat(Keys.Hold("Enter", 3000)));

            Assert.True(play.Last.Shows("LEVEL COMPLETE"));
            Assert.True(play.Last.Value("ENERGY") > 0);
        }

        [Fact]
        public void BonusAddsEnergyRocketOrShield()
        {
            var play = new GamePlay(Keys.ToLevel(2).Concat(Keys.Hold("Enter", 1300)));

            // Before is the last printed frame ahead of the bonus. Any frames between the two
            // printed nothing, so their HUD matched it. Example: energy 95 before a bonus_health
            // gives min(105, 100) = 100.
            Frame bonus = play.Frames.First(f => f.Cues.Any(c => c.StartsWith("bonus_")));
            Frame before = play.Frames.Last(f => f.Number < bonus.Number);
            Assert.True(bonus.Number > 600);
            if (bonus.Cues.Contains("bonus_health"))
                Assert.Equal(Math.Min(before.Value("ENERGY") + 10, 100), bonus.Value("ENERGY"));
            else
                Assert.True(bonus.Value("ROCKETS") == before.Value("ROCKETS") + 1 || bonus.Value("SHIELD") == before.Value("SHIELD") + 25);
        }

        [Fact]
        public void GameOverWhenEnergyIsGoneThenBackToTheMenu()
        {
            // Seekers never leave by themselves: a player who neither steers nor fires is shot down.
            var play = new GamePlay(Keys.ToLevel(3).Concat(Keys.Hold("", 3000)).Concat(Keys.Tap("RightShift")));

            // FirstShowing gives null when no printed frame shows the text, and NotNull turns that
            // into a test failure instead of a null reference in the checks below.
            Frame gameOver = play.FirstShowing("GAME OVER");
            Assert.NotNull(gameOver);
            // The fighter falls once its energy is gone (a bonus may still be picked up on the way).
            Frame energyGone = play.Frames.First(f => f.Value("ENERGY") == 0);
            Assert.Contains(play.Frames.Where(f => f.Number > energyGone.Number && f.Number < gameOver.Number), f => f.Cues.Contains("Explosion3"));
            // A score of 0 is no hiscore, so ButtonA goes to the main menu.
            Assert.True(play.Last.Draws(MainScreen));
        }

        [Fact]
        public void WaterOfTheDynamicCodeReflectsTheSkyCube()
        {
            var play = new GamePlay(Keys.ToLevel(2).Concat(Keys.Hold("", 10)));

            // The private list is read as a plain IEnumerable, so the check does not depend on its
            // element type. Single requires exactly one dynamic object in level 2.
            var objects = (System.Collections.IEnumerable)GamePlay.Field(play.World.DynamicCodeManager, "m_dynamicObjects");
            Water water = Assert.IsType<Water>(Assert.Single(objects.Cast<object>()));
            // Same checks reference identity: the water must use the very texture object of the
            // sky cube, not a second copy.
            Assert.Same(play.World.SkyCube.Texture, water.CubeMapTexture);
            Assert.Equal(0.2f, water.Level);
        }

        [Fact]
        public void PauseFreezesAndQuitPopupCancelsOrLeaves()
        {
            // ToLevel(1) takes five lines, followed by five idle lines. After that, Home is
            // tapped, five more idle lines pass, and then Home, Back, End, Back and RightShift are
            // each tapped over two lines.
            var play = new GamePlay(Keys.ToLevel(1).Concat(Keys.Hold("", 5)).Concat(Keys.Tap("Home")).Concat(Keys.Hold("", 5))
                                    .Concat(Keys.Tap("Home")).Concat(Keys.Tap("Back")).Concat(Keys.Tap("End"))
                                    .Concat(Keys.Tap("Back")).Concat(Keys.Tap("RightShift")));

            // Paused, the HUD is no longer drawn over the last image of the scene.
            Frame paused = play.After(play.FirstShowing("SCORE")).First(f => !f.Shows("SCORE"));
            // The paused frame's records are exactly this one full-screen sprite of the render
            // target, so nothing else was drawn in that frame.
            Assert.Equal(new[] { "sprite RenderTarget2D 0,0,800,600" }, paused.Records);
            // Idle paused frames print nothing, so the next printed frame is the one where the HUD
            // comes back.
            Frame resumed = play.After(paused).First();
            Assert.True(resumed.Shows("SCORE"));
            // The popup comes in the very next change. The change after it shows the HUD again,
            // and the last taps end on the main menu.
            Frame popup = play.After(resumed).First();
            Assert.True(popup.Draws(@"Data\Textures\GUI\PopupQuitGame"));
            Assert.True(play.After(popup).First().Shows("SCORE"));
            Assert.True(play.Last.Draws(MainScreen));
        }

        [Fact]
        public void HiscoreEntryChoosesDeletesAndSavesTheName()
        {
            // Every entry at 0, so the 0 points of a level flown idle qualify.
            Action<string> allZero = folder => File.WriteAllText(Path.Combine(folder, "Data/Config/Hiscores.xml"),
                "<Hiscores>" + string.Concat(Enumerable.Repeat("<Entry><Score>0</Score><Name>old</Name></Entry>", 10)) + "</Hiscores>");
            // The prepared file holds ten entries scored 0, so the level's 0 points still rank.
            // The file read afterwards is the copy inside play.Folder.
            var play = new GamePlay(Keys.ToLevel(1).Concat(Keys.Hold("", 1700)).Concat(Keys.Tap("RightShift"))
                                    .Concat(Keys.Tap("D", 2)).Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("D")).Concat(Keys.Tap("End"))
                                    .Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("D")).Concat(Keys.Tap("RightShift", 3)), allZero);

            Assert.True(play.FirstShowing("INSERT YOU NAME").Shows("A"));
            Assert.NotNull(play.FirstShowing("CB"));
            var doc = new XmlDocument();
            doc.Load(Path.Combine(play.Folder, "Data/Config/Hiscores.xml"));
            // Ten entries remain with the new one first, so a qualifying name pushes an old entry
            // out rather than growing the table. The file stores the name in lower case while the
            // screen shows it in upper case.
            Assert.Equal(10, doc.DocumentElement.ChildNodes.Count);
            Assert.Equal("cba", doc.DocumentElement.ChildNodes[0].SelectSingleNode("Name").InnerText);
            Assert.True(play.Last.Shows("CBA"));

            // Confirm (ButtonY) at once saves the one letter chosen, the others left blank.
            var early = new GamePlay(Keys.ToLevel(1).Concat(Keys.Hold("", 1700)).Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("Y")), allZero);
            doc.Load(Path.Combine(early.Folder, "Data/Config/Hiscores.xml"));
            // The saved name is three characters long: the chosen letter followed by two spaces.
            Assert.Equal("a  ", doc.DocumentElement.ChildNodes[0].SelectSingleNode("Name").InnerText);
        }

        [Fact]
        public void HiscoresViewShowsTheTableOfTen()
        {
            // The input taps Down to Hiscores, opens the table, then leaves it with Back.
            var play = new GamePlay(Keys.Tap("S").Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("Back")));

            Frame table = play.FirstShowing("HI SCORE");
            // The frame holds eleven lines, a heading and the ten entries, ordered by where their
            // glyphs first appear. Gaps between glyphs become spaces, so ACE with seven spaces
            // before 1000 and JON with eight before 100 show both scores ending at the same
            // column.
            Assert.Equal(11, table.Texts.Count);
            Assert.Equal("ACE       1000", table.Texts[1]);
            Assert.Equal("JON        100", table.Texts[10]);
            Assert.True(play.Last.Draws(MainScreen));
        }

        [Fact]
        public void CreditsShowVersionAndAuthor()
        {
            // Two Downs reach Credits. The first RightShift opens it and the second returns to the
            // menu.
            var play = new GamePlay(Keys.Tap("S", 2).Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("RightShift")));

            Frame credits = play.FirstShowing("CREDITS");
            Assert.Equal(new[] { "SKY BURNER   CREDITS", "SKYBURNER GAME VER 1.0.0.0", "BY JANE DOE" }, credits.Texts);
            Assert.True(play.Last.Draws(MainScreen));
        }

        [Fact]
        public void ConfigSwitchesAudioOffAndOn()
        {
            // Off, Back to the menu in silence, Config again (still selected), on again.
            var play = new GamePlay(Keys.Tap("S", 3).Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("D")).Concat(Keys.Tap("Back"))
                                    .Concat(Keys.Tap("RightShift")).Concat(Keys.Tap("A")));

            // The frame that first shows AUDIO OFF still plays the Click of the switch.
            Frame off = play.FirstShowing("AUDIO OFF");
            Assert.Equal(new[] { "Click" }, off.Cues);
            // No printed frame between that one and the last has a cue, so going Back and
            // reopening Config are silent. The last frame, where audio comes back on, plays only
            // the MainTheme.
            Assert.Empty(play.After(off).Where(f => f.Number < play.Last.Number).SelectMany(f => f.Cues));
            Assert.True(play.Last.Shows("AUDIO ON"));
            Assert.Equal(new[] { "MainTheme" }, play.Last.Cues);
        }

        [Fact]
        public void ConsoleShowsTheBannerOnO()
        {
            // The first release of O, in frame 2, opens the console. The second tap closes it, so
            // the last frame no longer draws the console background.
            var play = new GamePlay(Keys.Tap("O", 2));

            Frame console = play.Frames.Single(f => f.Number == 2);
            Assert.True(console.Draws(@"Data\Textures\console_background"));
            // Text records carry the font asset, the position and the quoted string itself. Sprite
            // glyphs, by contrast, have to be decoded by Texts.
            Assert.Contains(@"text Data\Textures\Courier New 4,0 ""SkyBurner Game ver 1.0.0.0 by Jane Doe""", console.Records);
            Assert.False(play.Last.Draws(@"Data\Textures\console_background"));
        }

        [Fact]
        public void SoundsOnEventsAndBlurUnderThePopup()
        {
            // Level 3 is flown with fire held for 1600 frames, then Back opens the quit popup,
            // which becomes the last printed screen.
            var play = new GamePlay(Keys.ToLevel(3).Concat(Keys.Hold("Enter", 1600)).Concat(Keys.Tap("Back")));

            var cues = play.Frames.SelectMany(f => f.Cues).ToList();
            Assert.Contains("Highlight", cues);
            Assert.Contains("Metal", cues);
            Assert.Contains("Explosion3", cues);
            // Under the popup the scene goes through the motion blur and the blur.
            Assert.Equal(2, play.Last.Records.Count(r => r == "sprite RenderTarget2D 0,0,800,600"));
            // The effects list is private, so Field reads it. The assertion fixes both its
            // contents and its order: motion blur first, then blur.
            var effects = (System.Collections.IEnumerable)GamePlay.Field(play.Game.PostScreenEffectsManager, "m_effectsList");
            Assert.Equal(new[] { typeof(PostScreenEffectMotionBlur), typeof(PostScreenEffectBlur) }, effects.Cast<object>().Select(e => e.GetType()));
        }
    }
}
