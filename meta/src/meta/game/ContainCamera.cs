using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace meta.game
{
    /// <summary>
    /// A camera that keeps the tracked objects in view. HORIZONTAL_BOUNDARY and VERTICAL_BOUNDARY
    /// are the world units of room added to the width and height of the box around the tracked
    /// objects, half on each side: a lone fighter (90 units) wants an 836 by 510 view, just inside
    /// the near zoom's 960 by 540. CAMERA_SPEED and ZOOM_SPEED are the fractions of the remaining
    /// distance to the wanted centre and zoom that the camera covers each frame.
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
            Vector2 target;
            float target_zoom;
            if (find_view(tracked, out target, out target_zoom))
            {
                _position = target;
                _zoom = target_zoom;
            }
        }

        /// <summary>
        /// Moves and zooms one frame toward the view that holds the tracked objects. With nothing
        /// to track the camera stays where it is.
        /// </summary>
        public void update(GameTime game_time, IEnumerable<ITrackedObject> tracked)
        {
            Vector2 target;
            float target_zoom;
            if (find_view(tracked, out target, out target_zoom))
            {
                _position += (target - _position) * GameParams.instance.get(GameParams.ParameterRef.CAMERA_SPEED);
                _zoom += (target_zoom - _zoom) * GameParams.instance.get(GameParams.ParameterRef.ZOOM_SPEED);
            }
        }

        /// <summary>
        /// The centre and zoom that frame every active high-priority object, and each active
        /// low-priority one that still fits inside CAMERA_MAX_WIDTH by CAMERA_MAX_HEIGHT with the
        /// boundaries. The zoom stays between NEAR_ZOOM and FAR_ZOOM and never shows more than the
        /// max view. False when no object is active.
        /// </summary>
        bool find_view(IEnumerable<ITrackedObject> tracked, out Vector2 centre, out float view_zoom)
        {
            GameParams p = GameParams.instance;
            float room_x = p.get(GameParams.ParameterRef.HORIZONTAL_BOUNDARY);
            float room_y = p.get(GameParams.ParameterRef.VERTICAL_BOUNDARY);
            float max_width = p.get(GameParams.ParameterRef.CAMERA_MAX_WIDTH);
            float max_height = p.get(GameParams.ParameterRef.CAMERA_MAX_HEIGHT);

            Vector2 min = new Vector2(float.MaxValue);
            Vector2 max = new Vector2(float.MinValue);
            foreach (ITrackedObject obj in tracked)
            {
                if (obj.track_active() && obj.priority() == e_track_priority.HIGH)
                {
                    min = Vector2.Min(min, obj.position());
                    max = Vector2.Max(max, obj.position() + obj.dimensions());
                }
            }
            foreach (ITrackedObject obj in tracked)
            {
                if (obj.track_active() && obj.priority() == e_track_priority.LOW)
                {
                    Vector2 new_min = Vector2.Min(min, obj.position());
                    Vector2 new_max = Vector2.Max(max, obj.position() + obj.dimensions());
                    if (new_max.X - new_min.X + room_x <= max_width && new_max.Y - new_min.Y + room_y <= max_height)
                    {
                        min = new_min;
                        max = new_max;
                    }
                }
            }

            centre = (min + max) / 2;
            view_zoom = Math.Max((max.X - min.X + room_x) / GameParams.preferred_screen_width,
                                 (max.Y - min.Y + room_y) / GameParams.preferred_screen_height);
            float far = Math.Min(p.get(GameParams.ParameterRef.FAR_ZOOM),
                                 Math.Min(max_width / GameParams.preferred_screen_width, max_height / GameParams.preferred_screen_height));
            view_zoom = MathHelper.Clamp(view_zoom, p.get(GameParams.ParameterRef.NEAR_ZOOM), far);
            return min.X <= max.X;
        }
    }
}
