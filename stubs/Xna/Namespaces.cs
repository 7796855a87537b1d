// Stand-in for Microsoft XNA Framework 3.1: placeholders so that the namespaces Media and Design exist (the game imports them).
namespace Microsoft.Xna.Framework.Media
{
    internal static class MediaPlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Design
{
    internal static class DesignPlaceholder
    {
    }
}
