/*
 * Holds a fixed list of loading-screen tip strings, filled once by the static constructor before
 * the class is first used.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Helpers
{
    class StringLibrary
    {
        public static List<string> loadingScreenTips;

        /// <summary>
        /// The list is a public mutable field, so other code can change it after these six tips are
        /// added.
        /// </summary>
        static StringLibrary()
        {
            loadingScreenTips = new List<string>();

            loadingScreenTips.Add( "Tip: Push and pull objects with the EMA device..." );
            loadingScreenTips.Add( "Tip: Stack boxes to climb up..." );
            loadingScreenTips.Add( "Tip: Affect objects through walls and glass with the EMA device..." );
            loadingScreenTips.Add( "Tip: Power up energy terminals to activate platforms and buttons..." );
            loadingScreenTips.Add( "Tip: Avoid electrified tram tracks..." );
            loadingScreenTips.Add( "Tip: Lost power cubes will respawn..." );
        }
    }
}
