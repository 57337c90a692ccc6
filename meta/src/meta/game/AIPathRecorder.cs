/*
 * Records, for each of the four player slots, the controller input used on jumps between
 * platforms, and keeps each finished jump as an AILink. Each Update runs a small state machine per
 * slot. An idle slot starts recording when its Dude leaves a platform, a recording slot appends
 * that frame's A button and left stick, and landing ends the jump. StartRecordingSession clears
 * earlier links and sets IsRecording, while EndRecordingSession only clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    /// <summary>
    /// This guy tracks the jump sequences that players 1-4 take while they play around with the level.
    /// </summary>
    public class AIPathRecorder
    {
        private List<AI.AILink> _Links = null;
        private string _CurrentStageName = null;
        /// <summary>
        /// One flag and one reusable scratch link per player slot, indexed 0 to 3 like
        /// game_objects.
        /// </summary>
        private bool[] _IsActivelyRecording = null;
        private AI.AILink[] _ActiveLinks = null;
        private bool _IsRecording = false;
        private AI.ControlState _ControlState;

        /// <summary>
        /// Constructor
        /// </summary>
        public AIPathRecorder()
        {
            _Links = new List<AI.AILink>(200);
            _IsActivelyRecording = new bool[4];
            _ActiveLinks = new AI.AILink[4];
            for (int i = 0; i < 4; i++)
            {
                _IsActivelyRecording[i] = false;
                // Preallocated capacity of 500 input frames; each scratch link is reused for every
                // jump rather than rebuilt.
                _ActiveLinks[i] = new AI.AILink(500);
            }
            _IsRecording = false;
            _ControlState = new AI.ControlState();
        }

        public bool IsRecording { get { return _IsRecording; } }

        /// <summary>
        /// Start a recording session in which we track players' state as the level progresses on a particular stage.
        /// </summary>
        /// <param name="stageName">The name of the stage that we are starting a recording session for.</param>
        public void StartRecordingSession(string stageName)
        {
            _CurrentStageName = stageName;
            _Links.Clear();
            _IsRecording = true;
        }

        /// <summary>
        /// Called once per frame to track player movements.
        /// </summary>
        /// <param name="game">The game component.</param>
        /// <param name="gameTime">gameTime</param>
        public void Update(BaseGameComponent game, GameTime gameTime)
        {
            Dude dude;
            int i = 0;
            for (; i < 4; i++)
            {
                // Slots 0 to 3 of game_objects are taken to be the players' Dudes; inactive ones
                // are skipped and keep their recording state.
                dude = (game.game_objects[i] as Dude);

                if (dude.active == true)
                {
                    
                    if (_IsActivelyRecording[i])
                    {
                        // The landing frame adds no input, so the stored frames run from the frame
                        // after take-off to the frame before landing.
                        if (dude.LandedOnPlatformThisFrame)
                        {
                            // Player finished jump
                            _IsActivelyRecording[i] = false;
                            _ActiveLinks[i].EndPlatformID = dude.CurrentPlatformID;
                            Console.WriteLine("Dude " + i + " landed on platform " + _ActiveLinks[i].EndPlatformID);
                            // Landing back on the start platform discards the jump, and only a
                            // move to a different platform is kept. For example, start 3 and end 5
                            // produces a link, but start 3 and end 3 does not.
                            if (_ActiveLinks[i].EndPlatformID != _ActiveLinks[i].StartPlatformID)
                            {
                                // Player completed platform
                                AI.AILink link = new AI.AILink(_ActiveLinks[i].InputFrames.Count);
                                link.StartPlatformID = _ActiveLinks[i].StartPlatformID;
                                link.EndPlatformID = _ActiveLinks[i].EndPlatformID;
                                for (int j = 0; j < _ActiveLinks[i].InputFrames.Count; j++)
                                {
                                    link.InputFrames.Add(_ActiveLinks[i].InputFrames[j]);
                                }
                                link.StartPosition = _ActiveLinks[i].StartPosition;
                                link.StartVelocity = _ActiveLinks[i].StartVelocity;
                                _Links.Add(link);
                            }
                            // Cleared in both cases so the next take-off starts with no frames.
                            _ActiveLinks[i].Clear();
                        }
                        else
                        {
                            // Keep recording
                            _ControlState.AButton = engine.input.c_input_manager.controller(i).State.Buttons.A;
                            _ControlState.LeftStickX = engine.input.c_input_manager.controller(i).State.ThumbSticks.Left.X;
                            _ControlState.LeftStickY = engine.input.c_input_manager.controller(i).State.ThumbSticks.Left.Y;
                            _ActiveLinks[i].InputFrames.Add(_ControlState);
                        }
                    }
                    else if (dude.LeftPlatformThisFrame)
                    {
                        // Player starts jump
                        _IsActivelyRecording[i] = true;
                        // Start position and velocity are taken on the take-off frame, before any
                        // input is recorded.
                        _ActiveLinks[i].StartPlatformID = dude.CurrentPlatformID;
                        _ActiveLinks[i].StartPosition = dude.m_vPos;
                        _ActiveLinks[i].StartVelocity = dude.m_vVel;
                        Console.WriteLine("Dude " + i + " left platform " + dude.CurrentPlatformID);
                    }   
                }
            }
        }

        /// <summary>
        /// Stop Recording
        /// </summary>
        public void EndRecordingSession()
        {
            _IsRecording = false;
        }
    }
}
