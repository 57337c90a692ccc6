/*
 * Turns a line-based stage source into the stage data the game loads at run time.
 * StageImporter.read walks the source line by line, following use lines recursively, and collects
 * the name, type, art, platforms and spawn points. It keeps each link line as raw words. Import
 * resolves those links only after every line is read, because the floor's id depends on the final
 * platform count and its height on the art. StageProcessor then checks counts and link ids and
 * processes the art. The writers serialize each type field by field, in an order the named runtime
 * readers must read back the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Input;

namespace StagePipeline
{
    /// <summary>
    /// A stage as the game's StageReader reads it. Platform ids are their index; the walls and
    /// the floor are not listed, Stage.Load appends them with ids count, count + 1 and count + 2.
    /// </summary>
    public class StageContent
    {
        public string Name;
        public string Type;
        /// <summary>
        /// Required: Import throws without it and takes the floor height from the height of its
        /// first face's first image.
        /// </summary>
        public TextureContent Art;
        /// <summary>
        /// Each platform's Id equals its index here, because read assigns the count at the time it
        /// is added.
        /// </summary>
        public List<PlatformContent> Platforms = new List<PlatformContent>();
        /// <summary>
        /// Written as a list, while the angel and devil spawns are written as arrays by
        /// StageWriter.
        /// </summary>
        public List<Vector2> BallSpawns = new List<Vector2>();
        public List<Vector2> AngelSpawns = new List<Vector2>();
        public List<Vector2> DevilSpawns = new List<Vector2>();
        public List<AILinkContent> Links = new List<AILinkContent>();
    }

    public class PlatformContent
    {
        /// <summary>
        /// Import treats Y as the platform's top surface when it places a link's start point on it.
        /// </summary>
        public float X, Y, Width, Height;
        public bool Permeable;
        /// <summary>
        /// Its order among all platforms read, counting across used files.
        /// </summary>
        public uint Id;
    }

    // Structs, as the game's AILink and ControlState are: lists of them are written without type ids.
    public struct AILinkContent
    {
        /// <summary>
        /// Platform ids, where count, count + 1 and count + 2 are the walls and floor;
        /// StageProcessor rejects anything past count + 2 and a Start equal to End.
        /// </summary>
        public uint Start, End;
        /// <summary>
        /// One entry per game frame: the importer expands each run into that many copies.
        /// </summary>
        public List<ControlStateContent> Frames;
        /// <summary>
        /// The importer never sets StartVelocity, so it is written as zero.
        /// </summary>
        public Vector2 StartPosition, StartVelocity;
    }

    public struct ControlStateContent
    {
        /// <summary>
        /// Set from a run's signed numbers; RightTrigger is never set by the importer, so it stays
        /// at ButtonState's default, Released.
        /// </summary>
        public float StickX, StickY;
        public ButtonState A, RightTrigger;
    }

    /// <summary>
    /// Reads a stage source: one "key values" line each, # starts a comment.
    ///   use FILE               read FILE's lines here (a layout shared by several stages)
    ///   name TEXT | type heaven|earth|hell | art FILE.png (2048x2048)
    ///   p X Y W H [p]          platform, id = its order; a trailing p makes it permeable
    ///   ball|angel|devil X,Y ...   spawn points (a dude's top-left; 4 angels and 4 devils)
    ///   l FROM TO X FRAMES     link from platform FROM (F = the floor) to TO, starting with the
    ///                          dude standing still at X; FRAMES are runs "NA+S": N frames, A held if
    ///                          A is there, stick x S (and an optional second signed number for y)
    /// </summary>
    [ContentImporter(".stage", DisplayName = "Stage Importer", DefaultProcessor = "StageProcessor")]
    public class StageImporter : ContentImporter<StageContent>
    {
        // A dude's collision box bottom below its position at power 0: (17 + 106) * 0.7.
        const float DUDE_FEET = 17 * 0.7f + 106 * 0.7f;
        /// <summary>
        /// Groups: 1 the frame count, 2 an optional A, 3 a signed stick x, 4 a signed stick y that
        /// can only follow an x. "12A+0.5" gives 12 frames with A held, x 0.5 and y 0; "3-1-0.5"
        /// gives 3 frames with x -1 and y -0.5.
        /// </summary>
        static readonly Regex RUN = new Regex(@"^(\d+)(A?)([+-][\d.]+)?([+-][\d.]+)?$");

        /// <summary>
        /// Links are resolved here rather than in read, so an F given before every platform is
        /// known still gets the final floor id.
        /// </summary>
        public override StageContent Import(string filename, ContentImporterContext context)
        {
            StageContent stage = new StageContent();
            // Each link line is kept as its words: "l", FROM, TO, X, then the frame runs.
            List<string[]> links = new List<string[]>();
            read(filename, stage, links, context);
            if (stage.Art == null)
                throw new InvalidContentException("no art line", identity(filename));
            // The floor surface is the art height minus an offset for the world; for 2048-tall art
            // on earth that is 2048 - 115 = 1933. Any type other than heaven or earth takes 112,
            // and the processor rejects unknown types only later.
            float floor = stage.Art.Faces[0][0].Height - (stage.Type == "heaven" ? 70 : stage.Type == "earth" ? 115 : 112);
            foreach (string[] l in links)
            {
                AILinkContent link = new AILinkContent();
                link.Start = id(l[1], stage);
                link.End = id(l[2], stage);
                // A start id that is not a listed platform (a wall or the floor) takes the floor's
                // height.
                float top = link.Start < stage.Platforms.Count ? stage.Platforms[(int)link.Start].Y : floor;
                // Y is raised by DUDE_FEET (86.1) so the dude's collision box rests on the
                // surface: a top of 900 gives 813.9.
                link.StartPosition = new Vector2(num(l[3]), top - DUDE_FEET);
                link.Frames = new List<ControlStateContent>();
                // Words from index 4 onward are the frame runs.
                for (int i = 4; i < l.Length; i++)
                {
                    Match m = RUN.Match(l[i]);
                    if (!m.Success)
                        throw new InvalidContentException("bad frame run " + l[i], identity(filename));
                    ControlStateContent c = new ControlStateContent();
                    // An unmatched optional group has an empty value, so no A gives Released.
                    c.A = m.Groups[2].Length > 0 ? ButtonState.Pressed : ButtonState.Released;
                    c.StickX = m.Groups[3].Success ? num(m.Groups[3].Value) : 0;
                    c.StickY = m.Groups[4].Success ? num(m.Groups[4].Value) : 0;
                    // The same struct value is added N times; a count of 0 adds nothing, and a
                    // link left with no frames fails in StageProcessor.
                    for (int n = int.Parse(m.Groups[1].Value); n > 0; n--)
                        link.Frames.Add(c);
                }
                stage.Links.Add(link);
            }
            return stage;
        }

        /// <summary>
        /// Recurses on use, so a used file's lines count in place: its platforms take ids after
        /// those read so far. Every use and art file is registered as a dependency, so a change to
        /// it rebuilds the stage.
        /// </summary>
        void read(string filename, StageContent stage, List<string[]> links, ContentImporterContext context)
        {
            string dir = Path.GetDirectoryName(filename);
            foreach (string raw in File.ReadAllLines(filename))
            {
                // Everything after the first # is dropped, and then surrounding whitespace.
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                    continue;
                // A null separator array splits on whitespace; empty entries are dropped, so runs
                // of spaces are allowed.
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // The rest of the line after the keyword keeps its inner spaces, so names and
                // paths may contain them.
                string rest = line.Substring(w[0].Length).Trim();
                switch (w[0])
                {
                    case "use":
                        // Paths are relative to the directory of the file that names them, so a
                        // used file's own use lines resolve from its own directory.
                        context.AddDependency(Path.Combine(dir, rest));
                        read(Path.Combine(dir, rest), stage, links, context);
                        break;
                    case "name": stage.Name = rest; break;
                    case "type": stage.Type = rest; break;
                    case "art":
                        context.AddDependency(Path.Combine(dir, rest));
                        // A later art line replaces an earlier one.
                        stage.Art = new TextureImporter().Import(Path.Combine(dir, rest), context);
                        break;
                    case "p":
                        PlatformContent p = new PlatformContent();
                        p.X = num(w[1]); p.Y = num(w[2]); p.Width = num(w[3]); p.Height = num(w[4]);
                        // Only a sixth word that is exactly p makes the platform permeable; any
                        // other extra word leaves it solid.
                        p.Permeable = w.Length > 5 && w[5] == "p";
                        p.Id = (uint)stage.Platforms.Count;
                        stage.Platforms.Add(p);
                        break;
                    case "ball": points(w, stage.BallSpawns); break;
                    case "angel": points(w, stage.AngelSpawns); break;
                    case "devil": points(w, stage.DevilSpawns); break;
                    // Resolved in Import once all lines are read.
                    case "l": links.Add(w); break;
                    // Any unknown keyword stops the import, with the file named in the error.
                    default: throw new InvalidContentException("unknown line " + line, identity(filename));
                }
            }
        }

        /// <summary>
        /// Ties an error to the stage source file so the build reports where it came from.
        /// </summary>
        static ContentIdentity identity(string filename)
        {
            return new ContentIdentity(filename, "StageImporter");
        }

        static void points(string[] w, List<Vector2> to)
        {
            // Each word after the keyword is one X,Y pair with no space inside it.
            for (int i = 1; i < w.Length; i++)
            {
                string[] xy = w[i].Split(',');
                to.Add(new Vector2(num(xy[0]), num(xy[1])));
            }
        }

        // F is the floor, which Stage.Load appends after the two walls.
        static uint id(string s, StageContent stage)
        {
            // F maps past the two walls: with 5 platforms the walls are 5 and 6 and F is 7. Walls
            // are given by number.
            return s == "F" ? (uint)stage.Platforms.Count + 2 : uint.Parse(s);
        }

        static float num(string s)
        {
            // Invariant culture, so '.' is the decimal point whatever the build machine's locale.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Checks what the game relies on and turns the art into a texture written inline.
    /// </summary>
    [ContentProcessor(DisplayName = "Stage Processor")]
    public class StageProcessor : ContentProcessor<StageContent, StageContent>
    {
        public override StageContent Process(StageContent input, ContentProcessorContext context)
        {
            // The type must be exactly one of the three lowercase names.
            if (input.Name == null || Array.IndexOf(new[] { "heaven", "earth", "hell" }, input.Type) < 0)
                throw new InvalidContentException("a stage needs a name and a type heaven, earth or hell");
            // Exactly four angel and four devil spawns, and at least one ball spawn.
            if (input.AngelSpawns.Count != 4 || input.DevilSpawns.Count != 4 || input.BallSpawns.Count == 0)
                throw new InvalidContentException("a stage needs ball spawns and 4 angel and 4 devil spawns");
            // Valid ids run from 0 to count - 1: the listed platforms, the two walls and the
            // floor.
            uint count = (uint)input.Platforms.Count + 3;
            foreach (AILinkContent l in input.Links)
            {
                // Rejects out-of-range ids, a link to its own start, and a link with no frames.
                if (l.Start >= count || l.End >= count || l.Start == l.End || l.Frames.Count == 0)
                    throw new InvalidContentException("bad link " + l.Start + " to " + l.End);
            }
            // The art goes through the standard texture processor, so the texture written is the
            // processed one.
            input.Art = context.Convert<TextureContent, TextureContent>(input.Art, new TextureProcessor());
            return input;
        }
    }

    [ContentTypeWriter]
    public class StageWriter : ContentTypeWriter<StageContent>
    {
        /// <summary>
        /// StageReader reads these fields in this order, so any change here needs the same change
        /// there.
        /// </summary>
        protected override void Write(ContentWriter output, StageContent value)
        {
            output.WriteObject(value.Name);
            output.WriteObject(value.Type);
            output.WriteObject(value.Art);
            // Each platform is written through PlatformWriter.
            output.WriteObject(value.Platforms);
            output.WriteObject(value.BallSpawns);
            output.WriteObject(value.AngelSpawns.ToArray());
            output.WriteObject(value.DevilSpawns.ToArray());
            // Each link is written through AILinkWriter.
            output.WriteObject(value.Links);
        }

        /// <summary>
        /// The runtime reader and type are named as "type, assembly" strings that the game assembly
        /// must supply.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "meta.game.StageReader, meta"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "meta.game.Stage, meta"; }
    }

    [ContentTypeWriter]
    public class PlatformWriter : ContentTypeWriter<PlatformContent>
    {
        protected override void Write(ContentWriter output, PlatformContent value)
        {
            // PlatformReader must read back X, Y, Width, Height, Permeable and Id in this order.
            output.Write(value.X);
            output.Write(value.Y);
            output.Write(value.Width);
            output.Write(value.Height);
            output.Write(value.Permeable);
            output.Write(value.Id);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "meta.game.PlatformReader, meta"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "meta.game.Platform, meta"; }
    }

    [ContentTypeWriter]
    public class AILinkWriter : ContentTypeWriter<AILinkContent>
    {
        protected override void Write(ContentWriter output, AILinkContent value)
        {
            // Ids go out as raw uints, and frames as a list through ControlStateWriter.
            output.Write(value.Start);
            output.Write(value.End);
            output.WriteObject(value.Frames);
            output.WriteObject(value.StartPosition);
            output.WriteObject(value.StartVelocity);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "AI.AILinkReader, meta"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "AI.AILink, meta"; }
    }

    [ContentTypeWriter]
    public class ControlStateWriter : ContentTypeWriter<ControlStateContent>
    {
        protected override void Write(ContentWriter output, ControlStateContent value)
        {
            // The stick floats are written raw and the two button states as objects, in the order
            // the runtime reader expects.
            output.Write(value.StickX);
            output.Write(value.StickY);
            output.WriteObject(value.A);
            output.WriteObject(value.RightTrigger);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "AI.ControlStateReader, meta"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "AI.ControlState, meta"; }
    }
}
