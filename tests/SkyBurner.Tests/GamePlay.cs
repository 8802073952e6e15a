using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The game, the hiscore table, SkyBurnerGlobal and the working folder are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SkyBurner.Tests
{
    /// <summary>
    /// Input as a player types it: one line per frame, naming the keys held in that frame.
    /// </summary>
    public static class Keys
    {
        /// <summary>
        /// Menus act when a key is released, so a tap is a frame with the key and one without.
        /// </summary>
        public static IEnumerable<string> Tap(string pKey, int nTimes = 1)
        {
            for (int i = 0; i < nTimes; i++)
            {
                yield return pKey;
                yield return "";
            }
        }

        public static IEnumerable<string> Hold(string pKeys, int nFrames)
        {
            return Enumerable.Repeat(pKeys, nFrames);
        }

        /// <summary>
        /// From the main menu: Start, then Right to the chosen planet (1 is the first), then ButtonA.
        /// </summary>
        public static IEnumerable<string> ToLevel(int nLevel)
        {
            return Hold("", 1).Concat(Tap("RightShift")).Concat(Tap("D", nLevel - 1)).Concat(Tap("RightShift"));
        }
    }

    /// <summary>
    /// One printed frame of the trace, with the bitmap-font glyphs read back as text lines.
    /// </summary>
    public class Frame
    {
        public int Number;
        public List<string> Records = new List<string>();

        public IEnumerable<string> Cues
        {
            get { return Records.Where(r => r.StartsWith("cue ")).Select(r => r.Substring(4)); }
        }

        /// <summary>
        /// Lines printed with the bitmap font, upper case, glyphs of one line joined with the gaps
        /// between them as spaces.
        /// </summary>
        public List<string> Texts
        {
            get
            {
                var lines = new List<KeyValuePair<string, List<Tuple<int, char>>>>();
                foreach (string r in Records)
                {
                    Match m = Regex.Match(r, @"^sprite \S+\\bw_(Letters|Numbers) (-?\d+),(-?\d+),(\d+),\d+ src (\d+),");
                    if (!m.Success)
                        continue;
                    int index = int.Parse(m.Groups[5].Value) / 26;
                    char c = m.Groups[1].Value == "Letters" ? (char)('A' + index) : (index == 10 ? '.' : (char)('0' + index));
                    string key = m.Groups[3].Value + "/" + m.Groups[4].Value;
                    var line = lines.FirstOrDefault(l => l.Key == key).Value;
                    if (line == null)
                        lines.Add(new KeyValuePair<string, List<Tuple<int, char>>>(key, line = new List<Tuple<int, char>>()));
                    line.Add(Tuple.Create(int.Parse(m.Groups[2].Value), c));
                }
                return lines.Select(l => ToText(l.Value, int.Parse(l.Key.Split('/')[1]))).ToList();
            }
        }

        private static string ToText(List<Tuple<int, char>> pGlyphs, int nSize)
        {
            string text = "";
            int nLastX = 0;
            foreach (var g in pGlyphs.OrderBy(g => g.Item1))
            {
                if (text.Length > 0)
                    text += new string(' ', (g.Item1 - nLastX) / (nSize + 1) - 1);
                text += g.Item2;
                nLastX = g.Item1;
            }
            return text;
        }

        public bool Shows(string pText)
        {
            return Texts.Any(t => t.Contains(pText));
        }

        public bool Draws(string pAsset)
        {
            return Records.Any(r => r.StartsWith("sprite " + pAsset + " "));
        }

        /// <summary>
        /// The number after a label on the screen, e.g. Value("ENERGY") of the HUD, or -1.
        /// </summary>
        public int Value(string pLabel)
        {
            foreach (string text in Texts)
            {
                Match m = Regex.Match(text, pLabel + @" +(\d+)");
                if (m.Success)
                    return int.Parse(m.Groups[1].Value);
            }
            return -1;
        }
    }

    /// <summary>
    /// Runs SkyBurnerGame as Program.Main does, from a fresh copy of the game's Data folder, with
    /// the given input on standard input; keeps the printed frames.
    /// </summary>
    public class GamePlay
    {
        public List<Frame> Frames = new List<Frame>();
        public string Folder;
        public SkyBurnerGame Game;

        public static string DataFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        /// <param name="pPrepare">Changes the working folder's data before the game starts.</param>
        public GamePlay(IEnumerable<string> pInput, Action<string> pPrepare = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "skyburner-tests", Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(DataFolder, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Folder, "Data", file.Substring(DataFolder.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.CurrentDirectory = Folder;
            if (pPrepare != null)
                pPrepare(Folder);

            ResetHiscoreTable();
            Game = new SkyBurnerGame();
            string output;
            using (Game)
                output = Run(Game, pInput);

            foreach (string line in output.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (line.StartsWith("frame "))
                    Frames.Add(new Frame { Number = int.Parse(line.Substring(6)) });
                else if (line.Length > 0)
                    Frames.Last().Records.Add(line);
            }
        }

        /// <summary>
        /// The table is a singleton whose Load appends: each game starts from an empty one.
        /// </summary>
        public static void ResetHiscoreTable()
        {
            typeof(HiscoreTable).GetField("m_HiscoreTableInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Runs the game with the input lines on standard input; gives what it printed.
        /// </summary>
        public static string Run(Microsoft.Xna.Framework.Game pGame, IEnumerable<string> pInput)
        {
            TextReader oldIn = System.Console.In;
            TextWriter oldOut = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetIn(new StringReader(string.Join("\n", pInput) + "\n"));
            System.Console.SetOut(output);
            try
            {
                pGame.Run();
            }
            finally
            {
                System.Console.SetIn(oldIn);
                System.Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        public Frame Last
        {
            get { return Frames.Last(); }
        }

        /// <summary>
        /// The first printed frame that shows the text, or null.
        /// </summary>
        public Frame FirstShowing(string pText)
        {
            return Frames.FirstOrDefault(f => f.Shows(pText));
        }

        /// <summary>
        /// A field of the game's objects, private or inherited, for what the trace cannot show.
        /// </summary>
        public static object Field(object pObject, string pName)
        {
            for (Type t = pObject.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field.GetValue(pObject);
            }
            throw new ArgumentException(pName);
        }

        /// <summary>
        /// The world of the level being flown.
        /// </summary>
        public SkyBurnerWorld World
        {
            get { return (SkyBurnerWorld)Field(Game.ScreenManager.GetScreen(SkyBurner.Screens.SkyBurnerScreenID.sbs_Game), "m_tcSkyBurnerWorld"); }
        }

        /// <summary>
        /// Everything the game printed after the given frame.
        /// </summary>
        public IEnumerable<Frame> After(Frame pFrame)
        {
            return Frames.Where(f => f.Number > pFrame.Number);
        }
    }
}
