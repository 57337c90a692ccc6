/*
 * Content pipeline readers that rebuild a Stage and its Platforms from compiled content.
 * ContentReader reads the stream in sequence, so each Read must consume values in exactly the
 * order they were written.
 */
using Microsoft.Xna.Framework.Graphics;
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using AI;

namespace meta.game
{
    internal class StageReader : ContentTypeReader<Stage>
    {
        override protected Stage Read(ContentReader input, Stage existingInstance)
        {
            existingInstance = new Stage();
            // Arguments are evaluated left to right. The stream must therefore hold two strings, a
            // texture, a Platform list, a Vector2 list, two Vector2 arrays and an AILink list, in
            // that order. The second string is mapped by get_stage_type.
            existingInstance.Load(input.ReadObject<string>(), get_stage_type(input.ReadObject<string>()), input.ReadObject<Texture2D>(), input.ReadObject<List<Platform>>(), input.ReadObject<List<Vector2>>(), input.ReadObject<Vector2[]>(), input.ReadObject<Vector2[]>(), input.ReadObject<List<AILink>>());
            return existingInstance;
        }

        private e_stage_type get_stage_type(string stage_type)
        {
            switch (stage_type)
            {
                case "heaven":
                    return e_stage_type.HEAVEN_STAGE;
                case "earth":
                    return e_stage_type.EARTH_STAGE;
                case "hell":
                    return e_stage_type.HELL_STAGE;
            }
            // Any other string, including null, falls back to HEAVEN_STAGE instead of failing.
            return e_stage_type.HEAVEN_STAGE;
        }

    }

    internal class PlatformReader : ContentTypeReader<Platform>
    {
        override protected Platform Read(ContentReader input, Platform existingInstance)
        {
            existingInstance = new Platform(input.ReadSingle(), input.ReadSingle(), input.ReadSingle(), input.ReadSingle(), input.ReadBoolean(), input.ReadUInt32());
            return existingInstance;
        }

    }

    public class Platform
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public Vector2 center { get; set; }
        public bool permeable { get; set; }
        public uint id { get; set; }

        public Platform(float x, float y, float width, float height, bool permeable, uint id)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            // center is computed once here. Later changes to x, y, width or height leave it stale;
            // for example, x 10 and width 4 give center.X 12.
            center = new Vector2(x + width / 2, y + height / 2);
            this.permeable = permeable;
            this.id = id;
        }

    }
}
