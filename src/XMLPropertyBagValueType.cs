/*
 * Lists the value kinds a property-bag read can ask for: string, integer, float, and 2-, 3- or
 * 4-component vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    public enum XMLPropertyBagValueType
    {
        vtString,
        vtInteger,
        vtFloat,
        vtVector2,
        vtVector3,
        vtVector4
    };
}
