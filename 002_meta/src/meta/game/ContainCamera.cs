using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace meta.game
{
    /// <summary>
    /// A camera that keeps the tracked objects in view.
    /// </summary>
    public class ContainCamera : Camera
    {
        public enum e_track_priority
        {
            HIGH,
            LOW
        }

        /// <summary>
        /// Jumps straight to the view that holds the tracked objects.
        /// </summary>
        public void snap(IEnumerable<ITrackedObject> tracked)
        {
        }

        /// <summary>
        /// Moves and zooms one frame toward the view that holds the tracked objects.
        /// </summary>
        public void update(GameTime game_time, IEnumerable<ITrackedObject> tracked)
        {
        }
    }
}
