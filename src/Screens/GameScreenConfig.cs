/*
 * Names the game's screens, numbered from zero in declaration order, and the two modes of the
 * high-score screen, View and Input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace SkyBurner.Screens
{
    public enum SkyBurnerScreenID
    {
        sbs_Main = 0,
        sbs_LevelChooser,
        sbs_Game,
        sbs_GameOver,
        sbs_Highscores,
        sbs_Credits,
        sbs_Config
    };

    public enum SkyBurnerScreenHiScoresMode
    {
        View,
        Input
    };
}
