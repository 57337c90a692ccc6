/*
 * Checks how the game camera maps world rectangles to the screen and how the following camera
 * picks its zoom and centre from the objects it tracks; Follow snaps the camera onto the objects
 * before any updates, and the tests then move the objects and update repeatedly so the eased zoom
 * and position settle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using meta.game;
using Xunit;

namespace tests
{
    public class CameraTests
    {
        class Tracked : ITrackedObject
        {
            /// <summary>
            /// Fields are public so tests can move, hide or demote an object between updates; every
            /// object is 90 by 90.
            /// </summary>
            public Vector2 pos;
            public bool active = true;
            public ContainCamera.e_track_priority prio = ContainCamera.e_track_priority.HIGH;

            public Tracked(float x, float y) { pos = new Vector2(x, y); }
            public Vector2 position() { return pos; }
            public Vector2 dimensions() { return new Vector2(90, 90); }
            public ContainCamera.e_track_priority priority() { return prio; }
            public bool track_active() { return active; }
        }

        static ContainCamera Follow(List<ITrackedObject> tracked, int frames)
        {
            ContainCamera camera = new ContainCamera();
            camera.snap(tracked);
            for (int i = 0; i < frames; i++) camera.update(new GameTime(), tracked);
            return camera;
        }

        public CameraTests()
        {
            GameParams.instance.initialize();
        }

        [Fact]
        public void WorldRectangleLandsAroundTheScreenCentre()
        {
            Camera camera = new Camera { position = new Vector2(1024, 1024), zoom = 2 };
            // Zoom 2 halves sizes and distances: a 100 by 50 rectangle at the camera's own
            // position becomes 50 by 25 at 640, 360, and one 100 left and 50 up becomes 590, 335.
            Assert.Equal(new Rectangle(640, 360, 50, 25), camera.calculate_draw_rectangle(1024, 1024, 100, 50));
            Assert.Equal(new Rectangle(590, 335, 50, 25), camera.calculate_draw_rectangle(924, 974, 100, 50));
        }

        [Fact]
        public void ViewGrowsForObjectsFarApartAndShrinksWhenTheyCloseIn()
        {
            Tracked left = new Tracked(1000, 1900), right = new Tracked(1040, 1900);
            List<ITrackedObject> tracked = new List<ITrackedObject> { left, right };
            ContainCamera camera = Follow(tracked, 0);
            // With no updates, only snap has set the zoom.
            Assert.Equal(0.75f, camera.zoom, 3);

            left.pos = new Vector2(150, 100);
            right.pos = new Vector2(1800, 1900);
            for (int i = 0; i < 200; i++) camera.update(new GameTime(), tracked);
            Assert.True(camera.zoom > 2.5f);
            Rectangle view = camera.calculate_draw_rectangle(150, 100, 1740, 1890);
            // The whole span of both objects must fit inside a 1280 by 720 screen.
            Assert.True(view.Left >= 0 && view.Top >= 0 && view.Right <= 1280 && view.Bottom <= 720);

            left.pos = new Vector2(1000, 1900);
            right.pos = new Vector2(1040, 1900);
            for (int i = 0; i < 200; i++) camera.update(new GameTime(), tracked);
            Assert.Equal(0.75f, camera.zoom, 2);
            // The two 90-wide boxes cover 1000 to 1130 across and 1900 to 1990 down, whose centre
            // is 1065, 1945.
            Assert.InRange(Vector2.Distance(new Vector2(1065, 1945), camera.position), 0, 0.1f);
        }

        [Fact]
        public void InactiveObjectIsNotFollowed()
        {
            Tracked dude = new Tracked(1000, 1900), dead = new Tracked(100, -500) { active = false };
            ContainCamera camera = Follow(new List<ITrackedObject> { dude, dead }, 100);
            Assert.Equal(0.75f, camera.zoom, 3);
            // Only the active object counts: its box spans 1000 to 1090 and 1900 to 1990, centred
            // on 1045, 1945.
            Assert.InRange(Vector2.Distance(new Vector2(1045, 1945), camera.position), 0, 0.1f);
        }

        [Fact]
        public void LowPriorityObjectBeyondTheMaxViewIsLeftOut()
        {
            Tracked dude = new Tracked(1000, 1900), ball = new Tracked(1000, -1000) { prio = ContainCamera.e_track_priority.LOW };
            ContainCamera camera = Follow(new List<ITrackedObject> { dude, ball }, 100);
            Assert.InRange(Vector2.Distance(new Vector2(1045, 1945), camera.position), 0, 0.1f);
        }
    }
}
