using System.Linq;
using Xunit;

namespace SkyBurner.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainMenuAndPlaysTheTheme()
        {
            var play = new GamePlay(Keys.Hold("", 2));

            Frame first = play.Frames[0];
            Assert.Equal(1, first.Number);
            Assert.Contains("MainTheme", first.Cues);
            Assert.True(first.Draws(@"Data\Screens\SkyBurnerMainScreen"));
            Assert.True(first.Draws(@"Data\Textures\GUI\Start_Selected"));
            Assert.Equal(new[] { "Hiscores", "Credits", "Config", "Exit" }.Select(b => @"Data\Textures\GUI\" + b),
                         first.Records.Where(r => r.StartsWith(@"sprite Data\Textures\GUI\") && !r.Contains("Start")).Select(r => r.Split(' ')[1]));
        }
    }
}
