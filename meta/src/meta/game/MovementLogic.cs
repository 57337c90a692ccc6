using engine.audio;
using engine.input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace meta.game
{
    /// <summary>
    /// Per-player movement brain: each Update rebuilds heuristic weights, picks a platform route
    /// through the nav graph, walks to the start of each link and replays that link's recorded
    /// controller frames.
    /// </summary>
    internal class MovementLogic : AILogic
    {
        #region State Enum

        enum FindBallState
        {
            HasBall,
            NeedsBall,
            TraversingPathToBall,
            TravelingOnBallPlatform,
            INVALID,
        };

        enum TraversingPathToBallState
        {
            SearchingForStartPosition,
            ApplyingInput,
            FreakOut,
            FindBall,
            INVALID
        }

        private delegate void StateSetupFunction();

        #endregion

        #region Members

        // Heuristic Related Members
        float[] _FindBallHeuristicWeights = new float[(int)NodeAttribute.NUM_VALUES];      // Used when finding a new ball
        float[] _ChasePlayerHeuristicWeights = new float[(int)NodeAttribute.NUM_VALUES];   // Used when chasing down the player
        private FindBallState _State;
        private TraversingPathToBallState _TraversingState = TraversingPathToBallState.INVALID;
        /// <summary>
        /// Sized to BALL_COUNT at construction, so changing that parameter later leaves this length
        /// stale; IsBallBearingPlatform scans exactly this many ball slots.
        /// </summary>
        private int[] _BallIndexArray;  // Array of all the ball indeces (cache this so we don't need to find them all the time)
        private float[] _BallDistanceArray; // Array of all the distancyes between the balls
        private bool _PathFound;
        private List<AINodeConnection> _CurrentPath;  // If no path found, then it is empty
        private int _CurrentPathNode = -1;    // Represents the node currently being traversed
        private int _CurrentPathLinkIndex = -1;      // Represents the link that is currently in progress
        private int _CurrentInputFrame = -1;             // Represents how many frames into the current input sequence we are
        private Ball _GoalBall; // The current ball we are targeting
        private Vector2 _PreviousPosition;
        private int _TimeSincePositionChanged;
        private float _MovementSpeed;

        #endregion

        #region Setup Functions

        // Constructor
        public MovementLogic()
        {
            // Both ball arrays use BALL_COUNT as read at construction time, not at each update.
            _BallIndexArray = new int[(int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT)];
            _BallDistanceArray = new float[(int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT)];
            _CurrentPath = new List<AINodeConnection>(20);
            SetHeuristicWeights();
            // Reset sets _State to INVALID, so the two lines below must follow it or the initial
            // state would be lost.
            Reset();

            // Set up initial state
            _State = FindBallState.TraversingPathToBall;
            _TraversingState = TraversingPathToBallState.INVALID;
        }

        /// <summary>
        /// Fills the two weight tables indexed by NodeAttribute. Each player slot i takes three
        /// entries spaced NUM_BALL_COMBINE_ATTRIBS apart: plain dude, dude carrying a ball, and
        /// dude carrying a deadly ball.
        /// </summary>
        private void SetHeuristicWeights()
        {
            // Balls
            _FindBallHeuristicWeights[(int)NodeAttribute.BALL] =
                GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_BALL);

            _ChasePlayerHeuristicWeights[(int)NodeAttribute.BALL] =
                GameParams.instance.get(GameParams.ParameterRef.AI_CHASE_PLAYER_WEIGHT_BALL);

            NodeAttribute attrib = NodeAttribute.DUDE1;
            // Four player slots; the layout assumes DUDE1 + i, then + NUM_BALL_COMBINE_ATTRIBS and
            // + 2 * NUM_BALL_COMBINE_ATTRIBS, all stay inside NUM_VALUES.
            for (int i = 0; i < 4; i++)
            {
                // Dudes
                _FindBallHeuristicWeights[(int)(attrib + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE);

                // Dudes + Ball
                _FindBallHeuristicWeights[(int)(attrib + (int)NodeAttribute.NUM_BALL_COMBINE_ATTRIBS + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL);

                // Dudes + Deadly Ball
                _FindBallHeuristicWeights[(int)(attrib + 2 * (int)NodeAttribute.NUM_BALL_COMBINE_ATTRIBS + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL);

                // Dudes
                _ChasePlayerHeuristicWeights[(int)(attrib + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE);

                // Dudes + Ball
                _ChasePlayerHeuristicWeights[(int)(attrib + (int)NodeAttribute.NUM_BALL_COMBINE_ATTRIBS + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE_BALL);

                // Dudes + Deadly Ball
                _ChasePlayerHeuristicWeights[(int)(attrib + 2 * (int)NodeAttribute.NUM_BALL_COMBINE_ATTRIBS + i)] =
                    GameParams.instance.get(GameParams.ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE_DEADLY_BALL);
            }
        }

        /// <summary>
        /// Difficulty only changes _MovementSpeed here. An unlisted difficulty keeps whatever speed
        /// was set before, which is 0 if none was ever set, and a speed of 0 means
        /// MoveTowardsLocation never moves the stick.
        /// </summary>
        public override void SetDifficulty(AIDifficulty difficulty)
        {
            base.SetDifficulty(difficulty);
            switch (difficulty)
            {
                default:
                    break;

                case AIDifficulty.Easy:
                    _MovementSpeed = GameParams.instance.get(GameParams.ParameterRef.AI_MOVE_SPEED_EASY);
                    break;

                case AIDifficulty.Medium:
                    _MovementSpeed = GameParams.instance.get(GameParams.ParameterRef.AI_MOVE_SPEED_MEDIUM);
                    break;

                case AIDifficulty.Hard:
                    _MovementSpeed = GameParams.instance.get(GameParams.ParameterRef.AI_MOVE_SPEED_HARD);
                    break;

                case AIDifficulty.OMG:
                    _MovementSpeed = GameParams.instance.get(GameParams.ParameterRef.AI_MOVE_SPEED_OMG);
                    break;
            }
        }

        /// <summary>
        /// Clears all path progress. Indices go back to -1, so GetCurrentPathLink must not be
        /// called until a new path link has been started.
        /// </summary>
        private void Reset()
        {
            _State = FindBallState.INVALID;
            _TraversingState = TraversingPathToBallState.INVALID;
            _PathFound = false;
            _CurrentPath.Clear();
            _CurrentPathNode = -1;
            _CurrentPathLinkIndex = -1;
            _CurrentInputFrame = -1;
            _GoalBall = null;
        }

        #endregion

        #region Debug Functions

        string GetStateString(FindBallState state)
        {
            switch (state)
            {
                case FindBallState.INVALID:
                    return "INVALID";
                case FindBallState.HasBall:
                    return "HAS BALL";
                case FindBallState.NeedsBall:
                    return "NEEDS BALL";
                case FindBallState.TravelingOnBallPlatform:
                    return "ON BALL PLATFORM";
                case FindBallState.TraversingPathToBall:
                    return "ON PATH TO BALL";
                default:
                    break;
            }
            return "";
        }

        
        #endregion

        #region State Handling

        /// <summary>
        /// The setup function runs before _State changes, so setup code still sees the old state.
        /// </summary>
        private void SetState(FindBallState newState, StateSetupFunction setupFunction)
        {
            // First setup the steats
            setupFunction();

            _State = newState;
        }

        #region Has Ball State

        private void SetupHasBallState()
        {
        }

        #endregion

        #region Needs Ball State

        private void SetupNeedsBallState()
        {
            _PathFound = false;
            _CurrentPath.Clear();
        }

        #endregion

        #region Traversing PathToBall State

        private void SetupTraversingPathToBallState()
        {
            StartFirstPathLink();
            _TraversingState = TraversingPathToBallState.SearchingForStartPosition;
            _PreviousPosition = Vector2.Zero;
            _TimeSincePositionChanged = 0;
        }

        #endregion

        #region Ball Platform State

        private void SetupTravelingOnBallPlatformState()
        {

        }

        #endregion

        /// <summary>
        /// Picks a random node that has at least one connection and appends its first connection to
        /// the current path. If no node has any connection, this loop never ends.
        /// </summary>
        private void StartRandomFreakOut()
        {
            AINavManager nav = BaseGameComponent.instance.selected_stage.NavMeshManager;
            int node = BaseGameComponent.rand.Next(nav.Nodes.Count);

            // Loop until we get a node with connections
            while (nav.Nodes[node].Connections.Count == 0)
            {
                node = BaseGameComponent.rand.Next(nav.Nodes.Count);
            }

            _CurrentPath.Add(nav.Nodes[node].Connections[0]);

            // Set up the new path link to use
            _CurrentPathNode = BaseGameComponent.rand.Next(_CurrentPath.Count);
            // Node and link are drawn from the whole path, which now includes the appended
            // connection, so the jump replayed may start on any platform in the path.
            _CurrentPathLinkIndex = BaseGameComponent.rand.Next(_CurrentPath[_CurrentPathNode].Inputs.Count);
            StartInputSequence();
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// The order below matters: weights are refreshed first, then the stranded-platform check
        /// runs, then one step of the traversal state machine, which writes controlState for this
        /// frame.
        /// </summary>
        public override void Update(BaseGameComponent game, GameTime gameTime, ref AI.ControlState controlState)
        {
            // ===========================================  Temporary Actions  =================================================

            // TEMPORARY - Test out a new framework for difficulty
            SetDifficulty(_Difficulty);

            // Update heuristic weights
            SetHeuristicWeights();

            // ===========================================  Setup Info  =================================================

            Dude dude = (Dude)game.game_objects[(int)_Player];
            AINavManager navManager = game.selected_stage.NavMeshManager;

            // Return early if we do not have a nav mesh to traverse with
            if (navManager == null || navManager.Nodes == null)
            {
                return;
            }

            // ===========================================  Update  =================================================

            // Calculate new paths if we need to
            float[] heuristicValues = dude.has_ball ? _ChasePlayerHeuristicWeights : _FindBallHeuristicWeights;

            // If we land off a platform with no platforms to jump to, calculate a new path on the next frame
            if (_TraversingState != TraversingPathToBallState.ApplyingInput && 
                navManager.Nodes[(int)dude.CurrentPlatformID].Connections.Count == 0)
            {
                StartRandomFreakOut();
            }

            switch (_TraversingState)
            {
                default:
                    break;

                // --------------------------------------  TraversePathToBall States  --------------------------------------

                case TraversingPathToBallState.INVALID:
                    // Search for a new path and apply the first link in it if we found a path
                    dude.FindPlatformUnderneathObject(game.selected_stage.Platforms);
                    // The result lands in _CurrentPath through ref. The search returns true even
                    // when it finds nothing, so the Count check next is what actually tells
                    // whether a path exists.
                    bool wasPathFound = navManager.FindPathHeuristic(
                        ref _CurrentPath,
                        heuristicValues,
                        (int)GameParams.instance.get(GameParams.ParameterRef.AI_SEARCH_DEPTH),
                        (int)dude.CurrentPlatformID,
                        _Player);

                    // Any failure with the ball present on this platform switches to walking to
                    // the ball. Otherwise the state stays INVALID and a fresh search runs on the
                    // next frame.
                    if (wasPathFound && _CurrentPath.Count != 0)
                    {
                        StartFirstPathLink();
                    }
                    else
                    {
                        // Switch to go traversal mode if we are standing on the bal lplatform but don't have the ball yet
                        if (!dude.has_ball && IsBallBearingPlatform(dude.CurrentPlatformID))
                        {
                            _TraversingState = TraversingPathToBallState.FindBall;
                        }
                    }
                    break;

                case TraversingPathToBallState.SearchingForStartPosition:

                    // If we are on a platform, make sure this is still what we want to do
                    if (dude.isOnPlatform)
                    {
                        // If something got screwed up, we are on a platform that we shouldnt be on (and its not the start platform)
                        if (dude.CurrentPlatformID != GetCurrentPathLink().StartPlatformID)
                        {
                            _TraversingState = TraversingPathToBallState.INVALID;
                            return;
                        }

                        // If we are on the ball bearing platform now, then update to search for the ball to go get
                        if (!dude.has_ball && IsBallBearingPlatform(dude.CurrentPlatformID))
                        {
                            _TraversingState = TraversingPathToBallState.FindBall;
                            return;
                        }
                    }


                    // Start another path in case we are stuck or something
                    if (Vector2.Distance(dude.m_vPos, _PreviousPosition) > GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_STUCK_THRESHOLD))
                    {
                        _TimeSincePositionChanged = 0;
                    }
                    else
                    {
                        _TimeSincePositionChanged += gameTime.ElapsedGameTime.Milliseconds;

                        // If we have tried some things and still not working, then go freak out
                        if (_TimeSincePositionChanged > GameParams.instance.get(GameParams.ParameterRef.AI_TIME_TO_ULTIMATE_PANIC))
                        {
                            StartFreakOut();
                            return;
                        }
                        else if (_TimeSincePositionChanged > GameParams.instance.get(GameParams.ParameterRef.AI_TIME_TO_PANIC))
                        {
                            // Once past AI_TIME_TO_PANIC this picks a different link on every
                            // still frame until the dude moves.
                            ChangePathLink();
                        }
                    }

                    // Start moving towards the path links start position
                    // Check if we got there (within a certain threshold)
                    if (MoveTowardsLocation(dude.m_vPos.X, GetCurrentPathLink().StartPosition.X, 2.0f, ref controlState) && dude.isOnPlatform)
                    {
                        // If we hit the stating point, then setup our velocity to be what it needs to be
                        dude.m_vVel.X = GetCurrentPathLink().StartVelocity.X;
                        
                        StartInputSequence();
                    }

                    _PreviousPosition = dude.m_vPos;
                    break;

                case TraversingPathToBallState.ApplyingInput:
                    {
                        AI.AILink link = GetCurrentPathLink();
                        int numInputFrames = link.InputFrames.Count;

                        // Safety check for when we jump really high
                        if (_CurrentInputFrame > numInputFrames)
                        {
                            throw new Exception("");
                        }

                        // Start applying the next input if we are not at the end yet
                        if (_CurrentInputFrame != numInputFrames)
                        {
                            controlState.AButton = GetCurrentPathLink().InputFrames[_CurrentInputFrame].AButton;
                            controlState.LeftStickX = GetCurrentPathLink().InputFrames[_CurrentInputFrame].LeftStickX;
                            controlState.LeftStickY = GetCurrentPathLink().InputFrames[_CurrentInputFrame].LeftStickY;
                            _CurrentInputFrame++;
                        }

                        // If we have finished our input, go to invalid state to find a new path
                        if (_CurrentInputFrame == numInputFrames)
                        {
                            _TraversingState = TraversingPathToBallState.INVALID;
                            return;
                        }
                    }

                    break;

                // --------------------------------------  FindBall States  --------------------------------------

                case TraversingPathToBallState.FindBall:
                    // If we got the ball or the ball we need was taken something else happened, or we are not on the ball platform, change states back to invalid to check all this
                    if (dude.has_ball ||    
                        !IsGoalBallValid() ||
                        dude.CurrentPlatformID != _GoalBall.FindPlatformUnderneathObject(game.selected_stage.Platforms))
                    {
                        _TraversingState = TraversingPathToBallState.INVALID;
                    }
                    else
                    {
                        // Compares horizontal centres with a wider 20-unit tolerance, so getting
                        // close counts as reaching the ball.
                        MoveTowardsLocation(
                            dude.m_vPos.X + dude._width / 2.0f,
                            _GoalBall.m_vPos.X + _GoalBall._width / 2.0f,
                            20.0f,
                            ref controlState);
                    }

                    break;

                // --------------------------------------  TraverseRandomPath States  --------------------------------------

                case TraversingPathToBallState.FreakOut:

                    break;
            }
        }

        private AI.AILink GetCurrentPathLink()
        {
            return _CurrentPath[_CurrentPathNode].Inputs[_CurrentPathLinkIndex];
        }

        /// <summary>
        /// Moves to a different link on the same path node by adding 1..numLinks-1 and wrapping.
        /// For example, with 3 links, starting at index 2 and adding 2 gives 1. With a single link,
        /// rand.Next(0) returns 0 and the index stays the same.
        /// </summary>
        private void ChangePathLink()
        {
            int numLinks = _CurrentPath[_CurrentPathNode].Inputs.Count;

            // Assuming we have more than 1 to swap between, get a different link to follow the wrap behind to 0 if need be
            int swapPath = BaseGameComponent.rand.Next(numLinks - 1) + 1;
            _CurrentPathLinkIndex = (_CurrentPathLinkIndex + swapPath) % numLinks;
        }

        /// <summary>
        /// Starts replaying a random link of the current path right away, without first walking to
        /// its start, which can shake the dude loose. This needs a non-empty path.
        /// </summary>
        private void StartFreakOut()
        {
            // Set up the new path link to use
            _CurrentPathNode = BaseGameComponent.rand.Next(_CurrentPath.Count);
            _CurrentPathLinkIndex = BaseGameComponent.rand.Next(_CurrentPath[_CurrentPathNode].Inputs.Count);
            StartInputSequence();
        }


        // Returns true when we have arrived
        private bool MoveTowardsLocation(float current, float goal, float threshold, ref AI.ControlState controlState)
        {
            // The threshold is exclusive, and the stick is left untouched on arrival.
            if (Math.Abs(current - goal) < threshold)
            {
                return true;
            }
            else
            {
                // Set up your inputs in respect to the goal (A* gives us good enough arrival positions to not have to worry about
                // overshooting here
                if (goal > current)
                {
                    controlState.LeftStickX = 1.0f * _MovementSpeed;
                }
                else if (goal < current)
                {
                    controlState.LeftStickX = -1.0f * _MovementSpeed;
                }

                return false;
            }
        }

        /// <summary>
        /// Starts the index at -1 so that StartNextPathLink moves it to node 0.
        /// </summary>
        private void StartFirstPathLink()
        {
            _CurrentPathNode = -1;
            StartNextPathLink();
        }

        private void StartNextPathLink()
        {
            _CurrentPathNode++;
            List<AI.AILink> links = _CurrentPath[_CurrentPathNode].Inputs;
            // Each path connection can hold several recorded links; one of them is picked at
            // random.
            _CurrentPathLinkIndex = BaseGameComponent.rand.Next(links.Count);

            _TraversingState = TraversingPathToBallState.SearchingForStartPosition;
        }

        private void StartInputSequence()
        {
            _CurrentInputFrame = 0;
            _TraversingState = TraversingPathToBallState.ApplyingInput;
        }

        #endregion

        #region DebugDraw

        public override void DebugDraw(BaseGameComponent game, SpriteBatch spriteBatch, Camera camera)
        {
            if (_State == FindBallState.TraversingPathToBall &&
                _TraversingState != TraversingPathToBallState.INVALID &&
                (int)GameParams.instance.get(GameParams.ParameterRef.AI_DEBUG_DRAW) == (int)AIDebugDraw.Enum.All)
            {
                for (int i = 0; i < _CurrentPath.Count; i++)
                {
                    Platform plat = game.selected_stage.Platforms[(int)_CurrentPath[i].Inputs[0].StartPlatformID];

                    // Platforms get brighter along the path: i / Count scaled to 255. With 4 nodes
                    // the values are 0, 63, 127 and 191.
                    byte intensity = (byte)(((float)i / _CurrentPath.Count) * 255);
                    Color col = Color.White;
                    col.R = intensity;
                    col.B = intensity;
                    col.G = intensity;

                    spriteBatch.Draw(
                        BaseGameComponent.pixel,
                        camera.calculate_draw_rectangle(plat.x, plat.y, plat.width, plat.height),
                        col);
                }
            }
        }

        #endregion

        #region Ball Helper Functions

        /// <summary>
        /// Writes each ball it checks into _GoalBall as a side effect. On true, _GoalBall is the
        /// matching ball that FindBall then chases; on false it is left as the last ball checked.
        /// </summary>
        private bool IsBallBearingPlatform(uint platformID)
        {
            for (int i = 0; i < _BallIndexArray.Length; i++)
            {
                _GoalBall = (Ball)BaseGameComponent.instance.game_objects[(int)e_object_type.BALL_START + i];
                if (IsGoalBallValid() == true && platformID == _GoalBall.FindPlatformUnderneathObject(BaseGameComponent.instance.selected_stage.Platforms))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsGoalBallValid()
        {
            // Only an active, uncarried, non-deadly ball that is not respawning counts as a
            // target. The same rule filters balls in SetNodeInfluences.
            return (_GoalBall != null && _GoalBall.active && _GoalBall.carrier == null && !_GoalBall.deadly && !_GoalBall.respawning);
        }

        #endregion
    }
}
