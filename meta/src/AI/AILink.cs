/*
 * Holds a recorded movement between two platforms, made of start and end platform IDs, one
 * ControlState per frame, and the starting position and velocity. AILinkReader rebuilds a link
 * from XNA content in a fixed order: two uint IDs, a ControlState list, then two Vector2 values.
 * That order must match how the content was written.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;

namespace AI
{
    public struct AILink
    {
        private uint _StartPlatformID;
        private uint _EndPlatformID;
        private List<ControlState> _InputFrames;
        private Vector2 _StartPosition;
        private Vector2 _StartVelocity;

        public uint StartPlatformID
        {
            get
            {
                return _StartPlatformID;
            }
            set
            {
                _StartPlatformID = value;
            }
        }
        public uint EndPlatformID
        {
            get
            {
                return _EndPlatformID;
            }
            set
            {
                _EndPlatformID = value;
            }
        }
        public List<ControlState> InputFrames
        {
            get
            {
                return _InputFrames;
            }
            set
            {
                _InputFrames = value;
            }
        }
        public Vector2 StartPosition
        {
            get
            {
                return _StartPosition;
            }
            set
            {
                _StartPosition = value;
            }
        }
        public Vector2 StartVelocity
        {
            get
            {
                return _StartVelocity;
            }
            set
            {
                _StartVelocity = value;
            }
        }

        /// <summary>
        /// The list's capacity comes from suggestedFrameCount. Use this constructor rather than new
        /// AILink(), because the default struct value leaves the list null and Clear would then
        /// throw.
        /// </summary>
        public AILink(int suggestedFrameCount)
        {
            this._InputFrames = new List<ControlState>(suggestedFrameCount);
            this._StartPlatformID = 0;
            this._EndPlatformID = 0;
            this._InputFrames.Clear();
            this._StartPosition = Vector2.Zero;
            this._StartVelocity = Vector2.Zero;
        }

        /// <summary>
        /// Returns to the constructor's values but keeps the same list instance and its capacity,
        /// so frames can be refilled without reallocating.
        /// </summary>
        public void Clear()
        {
            this._StartPlatformID = 0;
            this._EndPlatformID = 0;
            this._InputFrames.Clear();
            this._StartPosition = Vector2.Zero;
            this._StartVelocity = Vector2.Zero;
        }
    }

    class AILinkReader : ContentTypeReader<AILink>
    {
        /// <summary>
        /// The existingInstance argument is not used, so a new link is always built.
        /// </summary>
        protected override AILink Read(ContentReader input, AILink existingInstance)
        {
            // The list is null here until it is assigned below.
            AILink link = new AILink();

            link.StartPlatformID = input.ReadUInt32();
            link.EndPlatformID = input.ReadUInt32();

            // Each element is read through ControlStateReader.
            List<ControlState> objectList = input.ReadObject<List<ControlState>>();

            // The frames are copied into a list sized exactly to the count read, so 30 frames give
            // a capacity of 30. Add works on the returned property value because List is a
            // reference type, even though AILink is a struct.
            link.InputFrames = new List<ControlState>(objectList.Count);
            foreach (ControlState cs in objectList)
            {
                link.InputFrames.Add(cs);
            }

            link.StartPosition = input.ReadObject<Vector2>();
            link.StartVelocity = input.ReadObject<Vector2>();

            return link;
        }
    }
}
