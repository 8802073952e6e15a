using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace SkyBurner
{
    /// <summary>
    /// Fighter states; Alive is zero, so it is the default value of this type.
    /// </summary>
    public enum StarFighterStatus
    {
        Alive = 0,
        Falling,
        Exploding,
        Dead,
        Escape,
        LevelComplete
    }

    /// <summary>
    /// Input actions independent of device; None is zero, so it is the default meaning no action.
    /// </summary>
    public enum UserAction
    {
        None = 0,
        Left,
        Right,
        Up,
        Down,
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY,
        RightTrigger,
        LeftTrigger,
        RightShoulder,
        LeftShoulder,
        Start,
        Back
    }
}
