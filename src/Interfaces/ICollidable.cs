using System.Collections.Generic;
using JigLibX.Geometry;

namespace GlasshouseEngine.Interfaces
{
    /// <summary>
    /// Interface that when implemented results in the implementing class becoming collidable.
    /// </summary>
    public interface ICollidable
    {
        #region Variables

        /// <summary>
        /// General list of collision boxes for collidable object.
        /// </summary>
        List<Box> CollisionBoxes { get; }

        #endregion
    }
}
