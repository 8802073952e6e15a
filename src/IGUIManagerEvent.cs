/*
 * Defines the two popup buttons and a callback that receives the sender and whichever button was
 * clicked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace SkyBurner
{
    public enum GUIButtons
    {
        btOK,
        btCancel
    }

    public interface IGUIManagerEvent
    {
        void OnGUIPopupClick(object pSender, GUIButtons pButton);
    }
}
