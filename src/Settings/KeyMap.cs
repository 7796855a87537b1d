/*
 * A serializable list of key pairs in which AddUnique keeps each Value at most once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace GlasshouseEngine.Settings
{
    [Serializable]
    public class KeyMap : List<KeyValuePair<Keys,Keys>>
    {
        /// <summary>
        /// Ensures that there is only one item per value in the collection
        /// </summary>
        public void AddUnique(KeyValuePair<Keys,Keys> item)
        {
            // A pair with Keys.None on either side is dropped without notice.
            if (item.Key == Keys.None || item.Value == Keys.None)
            {
                return;
            }

            // Removes the first pair with the same Value, then appends the new one. For example,
            // adding (B,W) to [(A,W)] leaves [(B,W)]. The break matters because removing during
            // foreach would throw on the next step. Duplicate Keys are allowed, and the inherited
            // Add skips this check.
            foreach (KeyValuePair<Keys, Keys> pair in this)
            {
                if (pair.Value == item.Value)
                {
                    Remove(pair);
                    break;
                }
            }

            Add(item);
        }
    }
}
