// Stand-in for Microsoft XNA Framework 1.0: namespaces that the game names only in using
// directives. A namespace exists for another assembly only when it holds a type, so each holds
// one empty internal type; nothing in them is stored, played or packed.
namespace Microsoft.Xna.Framework.Storage
{
    internal static class StoragePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class GamerServicesPlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Media
{
    internal static class MediaPlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    internal static class PackedVectorPlaceholder
    {
    }
}
