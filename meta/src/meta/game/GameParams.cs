/*
 * Holds the game's tunable numeric settings and a debug menu for changing them while the game
 * runs. The single shared instance is built with empty storage, and initialize must run before
 * get, since it fills both an array indexed by ParameterRef and a list in registration order with
 * the same Parameter objects. get reads a value through the array, while handle_input and Draw
 * walk the list, so a step made in the menu changes what later get calls return. toggle_debug_menu
 * shows or hides the menu and picks the controller whose d-pad then moves the selection and
 * adjusts the selected value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using engine.input;

namespace meta.game
{
  // The ParameterRef enum uniquely identifies a parameter that can be read or
  // modified.  Parameters are fields inside the GameParams class.
  public class GameParams
  {
    /// <summary>
    /// Each member's integer value is a slot index into _params, so register_parameter and get cast
    /// it to int; the member order here does not set the menu order, which follows the calls in
    /// initialize.
    /// </summary>
    public enum ParameterRef
    {
      AI_DEBUG_DRAW,
      AI_PATH_FIELD_INDEX,
      AI_SEARCH_DEPTH,
      RECORD_AI_PATHS,
      AI_LINK_EPSILON,
      AI_DUDE_STUCK_THRESHOLD,
      AI_PLAYER_0,  // True: player 0 is AI controlled
      AI_PLAYER_1,
      AI_PLAYER_2,
      AI_PLAYER_3,
      AI_BASE_NODE_COST,   // Default time between AI nodes
      AI_NODE_DISTANCE_WEIGHT,   // Weight path finding by the distance of nodes
      AI_FIND_BALL_WEIGHT_BALL,  // How far the AI is attracted to a ball
      AI_FIND_BALL_WEIGHT_DUDE,
      AI_FIND_BALL_WEIGHT_DUDE_BALL,
      AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL,
      AI_CHASE_PLAYER_WEIGHT_BALL,
      AI_CHASE_PLAYER_WEIGHT_DUDE,
      AI_CHASE_PLAYER_WEIGHT_DUDE_BALL,
      AI_CHASE_PLAYER_WEIGHT_DUDE_DEADLY_BALL,
      AI_BALL_INFLUENCE,
      AI_DUDE_INFLUENCE,
      AI_DUDE_BALL_INFLUENCE,
      AI_DUDE_DEADLY_BALL_INFLUENCE,
      AI_BALL_INFLUENCE_RADIUS,
      AI_DUDE_INFLUENCE_RADIUS,
      AI_DUDE_BALL_INFLUENCE_RADIUS,
      AI_DUDE_DEADLY_BALL_INFLUENCE_RADIUS,
      AI_THROW_SPEED_EASY,
      AI_THROW_ACCURACY_EASY,
      AI_THROW_RANGE_EASY,
      AI_CATCH_CHANCE_EASY,
      AI_MOVE_SPEED_EASY,
      AI_THROW_SPEED_MEDIUM,
      AI_THROW_ACCURACY_MEDIUM,
      AI_THROW_RANGE_MEDIUM,
      AI_CATCH_CHANCE_MEDIUM,
      AI_MOVE_SPEED_MEDIUM,
      AI_THROW_SPEED_HARD,
      AI_THROW_ACCURACY_HARD,
      AI_THROW_RANGE_HARD,
      AI_CATCH_CHANCE_HARD,
      AI_MOVE_SPEED_HARD,
      AI_THROW_SPEED_OMG,
      AI_THROW_ACCURACY_OMG,
      AI_THROW_RANGE_OMG,
      AI_CATCH_CHANCE_OMG,
      AI_MOVE_SPEED_OMG,
      AI_TIME_TO_PANIC,
      AI_TIME_TO_ULTIMATE_PANIC,
      MAX_MOVE_TIME,
      MAX_WAIT_TIME,
      JUMP_HOLD_TIME,
      GLIDE_HOLD_TIME,
      MIN_BASE_THROW_TIME,
      MAX_BASE_THROW_TIME,
      THROW_TIME_MODIFIER,
      CHANCE_TO_CATCH,
      AI_THROW_ANGLE,
      NEAR_ZOOM,
      FAR_ZOOM,
      ZOOM_SPEED,
      CAMERA_SPEED,
      HORIZONTAL_BOUNDARY,
      VERTICAL_BOUNDARY,
      CAMERA_MAX_WIDTH,
      CAMERA_MAX_HEIGHT,
      DUDE_GRAVITY,
      DEAD_DUDE_GRAVITY,
      BALL_GRAVITY,
      DUDE_ACCELERATION,
      DUDE_AIR_ACCELERATION,
      DUDE_GLIDE_ACCELERATION,
      DUDE_GLIDE_FACTOR,
      DUDE_GLIDE_X_FACTOR,
      DUDE_JUMP_ACCELERATION,
      DUDE_DRAG,
      DUDE_AIR_DRAG,
      DUDE_GLIDE_DRAG,
      DUDE_TERMINAL_VELOCITY,
      DUDE_TERMINAL_VELOCITY_Y,
      DUDE_BOUNCITUDE,
      DUDE_HIT_GRAVITY,
      DUDE_FLAP_SPEED,
      BALL_VERSION,
      BALL_DRAG,
      BALL_DENSITY,
      BALL_MIN_THROW_LENGTH,
      BALL_THROW_SPEED_MIN,
      BALL_THROW_SPEED_MAX,
      BALL_THROW_TIMER_WAIT,
      BALL_VERTICAL_BOUNCE,
      BALL_HORIZONTAL_BOUNCE,
      BALL_VERTICAL_ADJUST,
      BALL_BLASTITUDE,
      BALL_ATTRACTION,
      BALL_COLLIDE_CUTOFF,
      CLOUD_MIN_COUNT,
      CLOUD_MAX_COUNT,
      CLOUD_MIN_VEL,
      CLOUD_MAX_VEL,
      CLOUD_MIN_ACCEL,
      CLOUD_MAX_ACCEL,
      CLOUD_MIN_SCALE,
      CLOUD_MAX_SCALE,
      CLOUD_MIN_SCALE_DELTA,
      CLOUD_MAX_SCALE_DELTA,
      CLOUD_MIN_LIFETIME,
      CLOUD_MAX_LIFETIME,
      CATCH_WINDOW,
      CATCH_COOLDOWN,
      PICKUP_WINDOW,
      TAUNT_DELAY,
      GROW_TIME,
      SHRINK_TIME,
      DUDE_SMALL_SCALE,
      DUDE_MEDIUM_SCALE,
      DUDE_LARGE_SCALE,
      DUDE_EXTRA_LARGE_SCALE,
      DUDE_HIT_COOLDOWN,
      DUDE_MAX_POWER,
      DUDE_BALL_CARRY_X,
      DUDE_BALL_CARRY_Y,
      STAGE_TRANSITION_TIME,
      STAGE_TRANSITION_EXP_VALUE,
      STAGE_TRANSITION_MID_ZOOM,
      STAGE_TRANSITION_DOODAD_RAMP_IN_TIME,
      MENU_FLYER_ALPHA_RAMP_IN_TIME,   // How long it takes for flying doodad things to ramp up in alpha
      MENU_FLYER_ACCEL,                 // Accel and drag for flying things on the menu
      MENU_FLYER_DRAG,
      MENU_BUTTON_WAIT_TIME,  // Time after the level loads before you are allowed to press buttons
      START_BALL_COUNT,
      BALL_COUNT,
      SCORE_1_X,   // Position of on-screen score
      SCORE_1_Y,
      SCORE_2_X,
      SCORE_2_Y,
      SCORE_1,
      SCORE_2,
      ENDGAME_TRANSITION_UP_TIME,
      ENDGAME_BALL_THROW_TIME,
      ENDGAME_CLOUD_EXPLODE_TIME,
      ENDGAME_FADE_OUT_TIME,
      ENDGAME_ATTACKER_ACCEL,       // The arena/dude decelerates then re-accelerates during the endgame cinematic.
      ENDGAME_ATTACKER_ACCEL_OUT,   // These parameters control the accelerations involved.
      ENDGAME_BALL_ACCEL,
      ENDGAME_ATTACKER_ROTATION,
      ENDGAME_ATTACKER_SWOOPEND_X,  // If the attacking dude gets over that -- stop!  Stay at that portion and throw the ball.
      ENDGAME_ATTACKER_SWOOPEND_Y,
      CHARACTER_SELECT_ALPHA_PULSE_DELTA,  // How quickly the alpha of the dude name pulse
      CHARACTER_SELECT_INACTIVITY_TIME,     // How long before you get kicked back to the title (at 60fps)
      CHARACTER_SELECT_TRANSITION_ALPHA_DELTA,
      CHARACTER_SELECT_SCROLL_TRANSITION_TIME,
      TEST_X,                 // A "test" param for miscellaneous use
      TEST_Y,                 // ditto
      COLLISION_DEBUG,        // Boolean
      TRIAL_MODE_LEVEL,
      TRIAL_MODE_MIN_ROUND_TIME,
      TRANSITION_INPUT_BLOCK_TIME,  // How long after a menu transition to block input
      WIN_BANNER_SWOOP_OUT_TIME,        // How long does it take for the win banner to swoop out.
      SUDDEN_DEATH_TIMER,               // THIS PARAM DETERMINES TIME IN MILLISECONDS.
      SUDDEN_DEATH_TIMER_2P,            // Same but for the 2P mode.
      SUDDEN_DEATH_TIMER_DELAY,         // How many miliseconds after sudden death starts
      SUDDEN_DEATH_BANNER_SHOW_TIME,    // does the swell sound play before the SD banner is drawn
      SUDDEN_DEATH_BANNER_DRAW_TIME,    // How long the sudden death banner is drawn when it appears on the screen
      /// <summary>
      /// Not a parameter: it sizes the _params array, so it must stay last for every member above
      /// it to have a slot.
      /// </summary>
      PARAMETER_COUNT
    }

    /// <summary>
    /// Rows shown at once by Draw; the window slides over the list to keep the selection in view.
    /// </summary>
    static private readonly int NUM_VISIBLE_PARAMS = 15;
    /// <summary>
    /// Integer division gives 15 / 2 = 7, so away from the list ends the selected row is drawn with
    /// seven rows above it and seven below.
    /// </summary>
    static private readonly int PARAM_LIST_MIDPOINT = (NUM_VISIBLE_PARAMS / 2);

    /// <summary>
    /// A fixed 1280 by 720 size, a 16:9 shape, readable by other code as static fields.
    /// </summary>
    static public readonly int preferred_screen_width = 1280;
    static public readonly int preferred_screen_height = 720;

    /// <summary>
    /// Private so that the static instance is the only object; it allocates storage but registers
    /// nothing, leaving every array slot null until initialize runs.
    /// </summary>
    private GameParams()
    {
      _params = new Parameter[(int)ParameterRef.PARAMETER_COUNT];
      // 64 is only a starting capacity; initialize registers more than that, so the list grows as
      // it fills.
      _params_list = new List<Parameter>(64);
    }

    /// <summary>
    /// Registers each parameter with its default, its menu label and its step size. The call order
    /// here becomes the menu order. The overload is picked by the literal types: when both numbers
    /// are ints the int overload wins, while a float literal, most often the step, forces the float
    /// overload with any int widened. Calling this a second time would put a fresh object at the
    /// default into each registered slot but append a second copy of each to the menu list.
    /// </summary>
    public void initialize()
    {
      // Registered first, so it is menu row 0 and the row selected when the menu first opens.
      register_parameter(ParameterRef.AI_DEBUG_DRAW, 0, "AI Debug Drawing", 1);
      register_parameter(ParameterRef.AI_PATH_FIELD_INDEX, 0, "AI Index Showing Path", 1);
      // Both numbers are ints, so this becomes an IntParameter that steps by whole numbers, and
      // get returns it as 5.0f.
      register_parameter(ParameterRef.AI_SEARCH_DEPTH, 5, "AI Search Depth", 1);
      register_parameter(ParameterRef.RECORD_AI_PATHS, 0, "Record AI Paths", 1);
      register_parameter(ParameterRef.AI_LINK_EPSILON, 1f, "AI Link Epsilon",
                         0.05f);
      register_parameter(ParameterRef.AI_DUDE_STUCK_THRESHOLD, 0.1f, "AI Dude Stuck Threshold",
                         0.05f);
      register_parameter(ParameterRef.AI_PLAYER_0, 0, "Player 1 AI", 1);
      register_parameter(ParameterRef.AI_PLAYER_1, 0, "Player 2 AI", 1);
      register_parameter(ParameterRef.AI_PLAYER_2, 0, "Player 3 AI", 1);
      register_parameter(ParameterRef.AI_PLAYER_3, 0, "Player 4 AI", 1);
      // The value 100 is an int but the step 1f is not, so the float overload is chosen and 100 is
      // stored as 100.0f in a FloatParameter.
      register_parameter(ParameterRef.AI_BASE_NODE_COST, 100, "Link base node",
                         1f);
      register_parameter(ParameterRef.AI_NODE_DISTANCE_WEIGHT, 0.1f,
                         "Link node distance Weight", 0.1f);
      register_parameter(ParameterRef.AI_FIND_BALL_WEIGHT_BALL, -1f,
                         "FindBallWeight BALL",
                         0.1f);
      register_parameter(ParameterRef.AI_FIND_BALL_WEIGHT_DUDE, 0f,
                         "FindBallWeight DUDE",
                         0.1f);
      register_parameter(ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL, 1f,
                         "FindBallWeight DUDE BALL",
                         0.1f);
      register_parameter(ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL, 1.5f,
                         "FindBallWeight DUDE BALL DEADLY",
                         0.1f);
      register_parameter(ParameterRef.AI_CHASE_PLAYER_WEIGHT_BALL, 0f,
                         "ChaseWeight BALL",
                         0.1f);
      register_parameter(ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE, -1f,
                         "ChaseWeight DUDE",
                         0.1f);
      register_parameter(ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE_BALL, -1f,
                         "ChaseWeight DUDE BALL",
                         0.1f);
      register_parameter(ParameterRef.AI_CHASE_PLAYER_WEIGHT_DUDE_DEADLY_BALL, -1f,
                         "ChaseWeight DUDE BALL DEADLY",
                         0.1f);
      register_parameter(ParameterRef.AI_BALL_INFLUENCE, 1f,
                         "AI Ball Influence", 0.05f);
      register_parameter(ParameterRef.AI_DUDE_INFLUENCE, 1f,
                         "AI Dude Influence", 0.05f);
      register_parameter(ParameterRef.AI_DUDE_BALL_INFLUENCE, 1f,
                         "AI Dude Ball Influence", 0.05f);
      register_parameter(ParameterRef.AI_DUDE_DEADLY_BALL_INFLUENCE, 1f,
                         "AI Dude Deadly Ball Influence", 0.05f);
      // All-int arguments pick the int overload, so this radius changes by exactly 5 per menu
      // step.
      register_parameter(ParameterRef.AI_BALL_INFLUENCE_RADIUS, 1000,
                         "AI Ball Influence Radius", 5);
      register_parameter(ParameterRef.AI_DUDE_INFLUENCE_RADIUS, 1000,
                         "AI Dude Influence Radius", 5);
      register_parameter(ParameterRef.AI_DUDE_BALL_INFLUENCE_RADIUS, 1000,
                         "AI Dude Ball Influence Radius", 5);
      register_parameter(ParameterRef.AI_DUDE_DEADLY_BALL_INFLUENCE_RADIUS, 1000,
                         "AI Dude Deadly Ball Influence Radius", 5);
      register_parameter(ParameterRef.AI_THROW_SPEED_EASY, 0.6f,
                         "AI Throw Speed EASY", 0.1f);
      register_parameter(ParameterRef.AI_THROW_ACCURACY_EASY, 0.1f,
                         "AI Throw Acc EASY", 0.1f);
      register_parameter(ParameterRef.AI_THROW_RANGE_EASY, 1500,
                         "AI Throw Range EASY", 50);
      // A float default with an int step still picks the float overload, since 100 widens to float
      // but 0f cannot narrow to int.
      register_parameter(ParameterRef.AI_CATCH_CHANCE_EASY, 0f,
                         "AI Catch Chance EASY", 100);
      register_parameter(ParameterRef.AI_MOVE_SPEED_EASY, 0.7f,
                         "AI Move Speed EASY", 0.1f);
      register_parameter(ParameterRef.AI_THROW_SPEED_MEDIUM, 0.7f,
                         "AI Throw Speed MEDIUM", 0.1f);
      register_parameter(ParameterRef.AI_THROW_ACCURACY_MEDIUM, 0.3f,
                         "AI Throw Acc MEDIUM", 0.1f);
      register_parameter(ParameterRef.AI_THROW_RANGE_MEDIUM, 1000,
                         "AI Throw Range MEDIUM", 50);
      register_parameter(ParameterRef.AI_CATCH_CHANCE_MEDIUM, 100f,
                         "AI Catch Chance MEDIUM", 100);
      register_parameter(ParameterRef.AI_MOVE_SPEED_MEDIUM, 0.8f,
                         "AI Move Speed MEDIUM", 0.1f);
      register_parameter(ParameterRef.AI_THROW_SPEED_HARD, 0.8f,
                         "AI Throw Speed HARD", 0.1f);
      register_parameter(ParameterRef.AI_THROW_ACCURACY_HARD, 0.8f,
                         "AI Throw Acc HARD", 0.1f);
      register_parameter(ParameterRef.AI_THROW_RANGE_HARD, 1000,
                         "AI Throw Range HARD", 50);
      register_parameter(ParameterRef.AI_CATCH_CHANCE_HARD, 1000f,
                         "AI Catch Chance HARD", 100);
      register_parameter(ParameterRef.AI_MOVE_SPEED_HARD, 1f,
                         "AI Move Speed HARD", 0.1f);
      register_parameter(ParameterRef.AI_THROW_SPEED_OMG, 1f,
                         "AI Throw Speed OMG", 0.1f);
      register_parameter(ParameterRef.AI_THROW_ACCURACY_OMG, 1f,
                         "AI Throw Acc OMG", 0.1f);
      register_parameter(ParameterRef.AI_THROW_RANGE_OMG, 2000,
                         "AI Throw Range OMG", 50);
      register_parameter(ParameterRef.AI_CATCH_CHANCE_OMG, 3000f,
                         "AI Catch Chance OMG", 100);
      // Default 1 with step 0.1f resolves to the float overload, unlike the all-int throw range
      // rows.
      register_parameter(ParameterRef.AI_MOVE_SPEED_OMG, 1,
                         "AI Move Speed OMG", 0.1f);
      register_parameter(ParameterRef.AI_TIME_TO_PANIC, 250,
                        "AI Time To Panic", 50);
      register_parameter(ParameterRef.AI_TIME_TO_ULTIMATE_PANIC, 300,
                        "AI Time To Ultimate Panic", 50);
      register_parameter(ParameterRef.MAX_MOVE_TIME, 800, "max move time", 50);
      register_parameter(ParameterRef.MAX_WAIT_TIME, 600, "max wait time", 50);
      register_parameter(ParameterRef.JUMP_HOLD_TIME, 800, "max jump time", 50);
      register_parameter(ParameterRef.GLIDE_HOLD_TIME, 800, "glide hold time", 50);
      register_parameter(ParameterRef.MIN_BASE_THROW_TIME, 500, "min base throw time", 50);
      register_parameter(ParameterRef.MAX_BASE_THROW_TIME, 1000, "max base throw time", 50);
      register_parameter(ParameterRef.THROW_TIME_MODIFIER, 1500, "throw time modifier", 50);
      register_parameter(ParameterRef.CHANCE_TO_CATCH, 2000, "chance to catch", 5);
      register_parameter(ParameterRef.AI_THROW_ANGLE, 30, "AI Throw Angle", 5);
      register_parameter(ParameterRef.NEAR_ZOOM, 0.75f, "near zoom", 0.05f);
      register_parameter(ParameterRef.FAR_ZOOM, 3.121875f, "far zoom", 0.05f);
      register_parameter(ParameterRef.ZOOM_SPEED, 0.05f, "zoom speed", 0.01f);
      register_parameter(ParameterRef.CAMERA_SPEED, 0.1f, "camera speed", 0.05f);
      register_parameter(ParameterRef.HORIZONTAL_BOUNDARY, 746.7f, "cam horiz boundary", 25f);
      // Unlike the horizontal boundary this default is an int literal, but the 25f step still
      // makes it a FloatParameter.
      register_parameter(ParameterRef.VERTICAL_BOUNDARY, 420, "cam vert boundary", 25f);
      register_parameter(ParameterRef.CAMERA_MAX_WIDTH, 4096, "camera max width", 100);
      register_parameter(ParameterRef.CAMERA_MAX_HEIGHT, 2304, "camera max height", 100);
      register_parameter(ParameterRef.DUDE_GRAVITY, 33f, "dude gravity", 1f);
      register_parameter(ParameterRef.DEAD_DUDE_GRAVITY, 100f, "dead dude gravity", 1f);
      register_parameter(ParameterRef.BALL_GRAVITY, 60f, "ball gravity", 1f);
      register_parameter(ParameterRef.DUDE_ACCELERATION, 120f, "dude accel", 1f);
      register_parameter(ParameterRef.DUDE_AIR_ACCELERATION, 40f, "dude air accel", 1f);
      register_parameter(ParameterRef.DUDE_GLIDE_ACCELERATION, 40f, "dude glide accel", 1f);
      register_parameter(ParameterRef.DUDE_GLIDE_FACTOR, 0.95f, "dude glide Y factor", 0.05f);
      register_parameter(ParameterRef.DUDE_GLIDE_X_FACTOR, 1.6f, "dude glide X factor", 0.1f);
      register_parameter(ParameterRef.DUDE_JUMP_ACCELERATION, 800.0f,
                         "dude jump accel", 20f);
      register_parameter(ParameterRef.DUDE_DRAG, 0.7f, "dude drag", 0.01f);
      register_parameter(ParameterRef.DUDE_AIR_DRAG, 0.99f, "dude air drag", 0.01f);
      register_parameter(ParameterRef.DUDE_GLIDE_DRAG, 0.9f, "dude glide drag", 0.01f);
      register_parameter(ParameterRef.DUDE_TERMINAL_VELOCITY, 62.09f,
                         "dude term vel", 1f);
      register_parameter(ParameterRef.DUDE_TERMINAL_VELOCITY_Y, 150f,
                         "dude term vel y", 10f);
      register_parameter(ParameterRef.DUDE_BOUNCITUDE, 0.75f,
                        "dude bouncitude", 0.025f);
      register_parameter(ParameterRef.DUDE_HIT_GRAVITY, 33f,
                         "dude hit gravity", 1f);
      register_parameter(ParameterRef.DUDE_FLAP_SPEED, 0.3f,
                         "dude flap speed", 0.1f);
      register_parameter(ParameterRef.BALL_VERSION, 0f, "ball version", 1.01f);
      register_parameter(ParameterRef.BALL_DRAG, 0.7f, "ball drag", 0.05f);
      register_parameter(ParameterRef.BALL_DENSITY, 0.4f, "ball density", 0.1f);
      register_parameter(ParameterRef.BALL_MIN_THROW_LENGTH, 0.35f, "stick min distance", 0.05f);
      register_parameter(ParameterRef.BALL_THROW_SPEED_MIN, 200f, "ball throw speed min", 10f);
      register_parameter(ParameterRef.BALL_THROW_SPEED_MAX, 350f, "ball throw speed max", 10f);
      register_parameter(ParameterRef.BALL_THROW_TIMER_WAIT, 200f, "ball throw timer wait", 10f);
      register_parameter(ParameterRef.BALL_VERTICAL_BOUNCE, 0.7f, "ball vert bounce", 0.05f);
      register_parameter(ParameterRef.BALL_HORIZONTAL_BOUNCE, 0.9f, "ball horiz bounce", 0.05f);
      register_parameter(ParameterRef.BALL_VERTICAL_ADJUST, -0.2f, "ball vert adjust", 0.05f);
      register_parameter(ParameterRef.BALL_BLASTITUDE, 1.0f, "ball blastitude", 0.1f);
      register_parameter(ParameterRef.BALL_ATTRACTION, 2.5f, "ball attraction", 0.1f);
      register_parameter(ParameterRef.BALL_COLLIDE_CUTOFF, 75, "ball cutoff distance", 1);

      register_parameter(ParameterRef.CLOUD_MIN_COUNT, 6, "cloud min count", 1);
      register_parameter(ParameterRef.CLOUD_MAX_COUNT, 9, "cloud max count", 1);
      register_parameter(ParameterRef.CLOUD_MIN_VEL, 4f, "cloud min vel", 0.1f);
      register_parameter(ParameterRef.CLOUD_MAX_VEL, 8.1f, "cloud max vel", 0.1f);
      register_parameter(ParameterRef.CLOUD_MIN_ACCEL, 0.8f, "cloud min accel", 0.01f);
      register_parameter(ParameterRef.CLOUD_MAX_ACCEL, 0.95f, "cloud max accel", 0.01f);
      register_parameter(ParameterRef.CLOUD_MIN_SCALE, 0.4f, "cloud min scale", 0.1f);
      register_parameter(ParameterRef.CLOUD_MAX_SCALE, 0.8f, "cloud max scale", 0.1f);
      register_parameter(ParameterRef.CLOUD_MIN_SCALE_DELTA, 0.01f, "cloud min scale delta", 0.01f);
      register_parameter(ParameterRef.CLOUD_MAX_SCALE_DELTA, 0.03f, "cloud max scale delta", 0.01f);
      register_parameter(ParameterRef.CLOUD_MIN_LIFETIME, 300, "cloud min lifetime", 50);
      register_parameter(ParameterRef.CLOUD_MAX_LIFETIME, 700, "cloud max lifetime", 50);
      register_parameter(ParameterRef.CATCH_WINDOW, 400, "catch window(ms)", 50);
      register_parameter(ParameterRef.CATCH_COOLDOWN, 600, "catch cooldown(ms)", 50);
      register_parameter(ParameterRef.PICKUP_WINDOW, 250, "pickup window(ms)", 10);
      register_parameter(ParameterRef.TAUNT_DELAY, 250, "taunt delay(ms)", 50);
      register_parameter(ParameterRef.GROW_TIME, 400, "grow time", 50);
      register_parameter(ParameterRef.SHRINK_TIME, 400, "shrink time", 50);
      register_parameter(ParameterRef.DUDE_SMALL_SCALE, 0f, "dude small scale", 1f);
      register_parameter(ParameterRef.DUDE_MEDIUM_SCALE, 3f, "dude medium scale", 1f);
      register_parameter(ParameterRef.DUDE_LARGE_SCALE, 6f, "dude large scale", 1f);
      register_parameter(ParameterRef.DUDE_EXTRA_LARGE_SCALE, 9f, "dude extra large scale", 1f);
      register_parameter(ParameterRef.DUDE_HIT_COOLDOWN, 800, "dude hit cooldown(ms)", 50);
      register_parameter(ParameterRef.DUDE_MAX_POWER, 3, "dude max power", 1);
      register_parameter(ParameterRef.DUDE_BALL_CARRY_X, 0.52f, "dude ball carry x %", 0.01f);
      register_parameter(ParameterRef.DUDE_BALL_CARRY_Y, 0.7f, "dude ball carry y %", 0.05f);
      register_parameter(ParameterRef.STAGE_TRANSITION_TIME, 3400, "stage transition time", 50);
      register_parameter(ParameterRef.STAGE_TRANSITION_EXP_VALUE, 3.2f, "stage transition exponential value", 0.05f);
      register_parameter(ParameterRef.STAGE_TRANSITION_MID_ZOOM, 2.5f, "stage transition mid zoom", 0.05f);
      register_parameter(ParameterRef.STAGE_TRANSITION_DOODAD_RAMP_IN_TIME, 5000, "stage transition doodad alpha-in time", 50);
      register_parameter(ParameterRef.MENU_FLYER_ALPHA_RAMP_IN_TIME, 200, "menu alpha ramp-in time", 50);
      register_parameter(ParameterRef.MENU_FLYER_ACCEL, 0.7f, "menu accel", 0.01f);
      register_parameter(ParameterRef.MENU_FLYER_DRAG, 0.9f, "menu drag", 0.005f);
      register_parameter(ParameterRef.MENU_BUTTON_WAIT_TIME, 1000, "menu button wait time", 50);
      register_parameter(ParameterRef.START_BALL_COUNT, 3, "start ball count", 1);
      register_parameter(ParameterRef.BALL_COUNT, 5, "ball count", 1);
      register_parameter(ParameterRef.SCORE_1_X, 0, "score 1 x position", 10);
      register_parameter(ParameterRef.SCORE_1_Y, -28, "score 1 y position", 10);
      register_parameter(ParameterRef.SCORE_2_X, 0, "score 2 x position", 10);
      register_parameter(ParameterRef.SCORE_2_Y, -30, "score 2 y position", 10);
      register_parameter(ParameterRef.SCORE_1, 5, "score 1", 1);
      register_parameter(ParameterRef.SCORE_2, 20, "score 2", 1);
      register_parameter(ParameterRef.ENDGAME_TRANSITION_UP_TIME, 3800, "endgame transition time", 100);
      register_parameter(ParameterRef.ENDGAME_BALL_THROW_TIME, 600, "endgame ball throw time", 100);
      register_parameter(ParameterRef.ENDGAME_CLOUD_EXPLODE_TIME, 1000, "endgame cloud explode time", 100);
      register_parameter(ParameterRef.ENDGAME_FADE_OUT_TIME, 2000, "endgame fade out time", 50);
      register_parameter(ParameterRef.ENDGAME_ATTACKER_ACCEL, 0.1f, "endgame attacker accel", 0.1f);
      register_parameter(ParameterRef.ENDGAME_ATTACKER_ACCEL_OUT, 1.2f, "endgame attacker accel out", 0.1f);
      // An int default with a 0.5f step makes this a FloatParameter, so menu steps give 5.5, 6 and
      // so on.
      register_parameter(ParameterRef.ENDGAME_BALL_ACCEL, 5, "endgame ball accel", 0.5f);
      register_parameter(ParameterRef.ENDGAME_ATTACKER_ROTATION, 0.003f, "endgame attacker rotation", 0.001f);
      register_parameter(ParameterRef.ENDGAME_ATTACKER_SWOOPEND_X, 771, "endgame ball accel", 2);
      register_parameter(ParameterRef.ENDGAME_ATTACKER_SWOOPEND_Y, 351, "endgame attacker rotation", 2);
      register_parameter(ParameterRef.CHARACTER_SELECT_ALPHA_PULSE_DELTA, 5, "char menu alpha pulse rate", 1);
      // 20 * 60 = 1200; read at the 60fps noted on the enum member that is 20 seconds, and each
      // step of 10 moves it by a sixth of a second.
      register_parameter(ParameterRef.CHARACTER_SELECT_INACTIVITY_TIME, 20 * 60, "char menu inactivity timer", 10);
      register_parameter(ParameterRef.CHARACTER_SELECT_TRANSITION_ALPHA_DELTA, 15, "char menu transition delta", 1);
      register_parameter(ParameterRef.CHARACTER_SELECT_SCROLL_TRANSITION_TIME, 700, "char menu scroll transition in", 50);
	    register_parameter(ParameterRef.TEST_X, 0, "test x", 1);
	    register_parameter(ParameterRef.TEST_Y, -50, "test y", 1);
	    register_parameter(ParameterRef.COLLISION_DEBUG, 0f, "collision debug", 1f);
	    register_parameter(ParameterRef.TRIAL_MODE_LEVEL, 7, "trial mode level", 1);
	    // 2 * 60 * 1000 = 120000, adjusted in steps of 30000, so four steps down reach zero and a
	    // fifth goes negative.
	    register_parameter(ParameterRef.TRIAL_MODE_MIN_ROUND_TIME, 2 * 60 * 1000, "trial mode min round time", 30000);
      register_parameter(ParameterRef.TRANSITION_INPUT_BLOCK_TIME, 950, "transition input block time", 50);
      register_parameter(ParameterRef.WIN_BANNER_SWOOP_OUT_TIME, 450, "win banner swoop out time", 50);
      // 90 * 1000 = 90000 milliseconds per the enum note, or 90 seconds; each step of 5 * 1000
      // adds or removes five seconds.
      register_parameter(ParameterRef.SUDDEN_DEATH_TIMER, 90 * 1000, "sudden death timer", 5 * 1000);
      // 2 * 60 * 1000 = 120000 milliseconds, two minutes, for the two-player mode.
      register_parameter(ParameterRef.SUDDEN_DEATH_TIMER_2P, 2 * 60 * 1000, "sudden death timer 2P", 5 * 1000);
      register_parameter(ParameterRef.SUDDEN_DEATH_TIMER_DELAY, 3001, "sudden death swell sound delay", 50);
      register_parameter(ParameterRef.SUDDEN_DEATH_BANNER_SHOW_TIME, 1350, "sudden death banner show time", 50);
      register_parameter(ParameterRef.SUDDEN_DEATH_BANNER_DRAW_TIME, 1000 * 5, "sudden death banner draw time", 50);
    }

    /// <summary>
    /// Wraps a float default and step in a FloatParameter and stores that one object twice: in the
    /// array slot named by param_ref, where get finds it, and at the end of the menu list, so menu
    /// edits show up in later get calls. Registering the same param_ref again replaces the array
    /// slot but leaves the earlier object in the list.
    /// </summary>
    public void register_parameter(ParameterRef param_ref,
                                   float param, string param_name,
                                   float param_delta)
    {
      FloatParameter float_param = new FloatParameter(param_name, param,
                                                      param_delta);
      _params[(int)param_ref] = float_param;
      _params_list.Add(float_param);
    }

    /// <summary>
    /// Integer twin of the float overload; C# prefers it whenever the value and step are both int,
    /// and menu steps then move the value by whole multiples of param_delta.
    /// </summary>
    public void register_parameter(ParameterRef param_ref,
                                   int param, string param_name,
                                   int param_delta)
    {
      IntParameter int_param = new IntParameter(param_name, param, param_delta);
      _params[(int)param_ref] = int_param;
      _params_list.Add(int_param);
    }

    /// <summary>
    /// Returns any parameter as a float. The exact runtime type decides the cast: a FloatParameter
    /// returns its value, and anything else is cast to IntParameter and its int widened, so
    /// AI_SEARCH_DEPTH comes back as 5.0f and callers cast back for integer use. A slot never
    /// registered, including any read before initialize, holds null and p.GetType() throws a
    /// NullReferenceException; passing PARAMETER_COUNT indexes past the array end.
    /// </summary>
    public float get(ParameterRef param)
    {
      Parameter p = _params[(int)param];

      if (p.GetType() == typeof(FloatParameter))
      {
        return ((FloatParameter)_params[(int)param]).value;
      }
      else
      {
        // Any type other than FloatParameter is cast to IntParameter; the two register_parameter
        // overloads create nothing else.
        return ((IntParameter)_params[(int)param]).value;
      }
    }

    /// <summary>
    /// True while the menu is shown. Draw checks the same flag, but handle_input does not, so the
    /// caller decides whether input reaches it while the menu is hidden.
    /// </summary>
    public bool active
    {
      get
      {
        return _debug_menu_active;
      }
    }

    /// <summary>
    /// Each call flips visibility and records the caller's controller, whether opening or closing;
    /// _current_param is kept, so reopening returns to the last selected row.
    /// </summary>
    public void toggle_debug_menu(PlayerIndex instigator)
    {
      _debug_menu_active = !_debug_menu_active;
      _controller = instigator;
    }

    /// <summary>
    /// Time a direction has been held since the last step, in the units of frameTime; it is reset
    /// only when a step happens, not on release, so a later hold can repeat sooner.
    /// </summary>
    private float repeatTimer = 0;
    /// <summary>
    /// Hold time needed before a held direction repeats its step.
    /// </summary>
    private float repeatWaitTime = 0.1f;
    /// <summary>
    /// Moves the selection or changes the selected value at most once per call, checking up, down,
    /// right and left in that order. A press reported by UpPressed and its kin acts at once; a held
    /// d-pad direction acts only after repeatTimer reaches repeatWaitTime. With frameTime 0.05,
    /// once the timer is reset it reaches 0.1 again on the second held call, so holding a direction
    /// steps once every two calls.
    /// </summary>
    public void handle_input(float frameTime)
    {
      // Accumulates only while below the threshold and while some direction is held; once it
      // reaches repeatWaitTime it stays there until a step resets it.
      if (repeatTimer < repeatWaitTime)
        if (engine.input.c_input_manager.controller(_controller).State.DPad.Up == ButtonState.Pressed ||
            engine.input.c_input_manager.controller(_controller).State.DPad.Down == ButtonState.Pressed ||
            engine.input.c_input_manager.controller(_controller).State.DPad.Right == ButtonState.Pressed ||
            engine.input.c_input_manager.controller(_controller).State.DPad.Left == ButtonState.Pressed)
          repeatTimer += frameTime;

      // && binds tighter than ||, so this reads as UpPressed, or Up held with the timer expired.
      if (engine.input.c_input_manager.controller(_controller).UpPressed ||
          (engine.input.c_input_manager.controller(_controller).State.DPad.Up == ButtonState.Pressed) && (repeatTimer >= repeatWaitTime))
      {
        // Wraps around: from row 0, up gives -1 and adding the count lands on the last row.
        if (--_current_param < 0)
          _current_param += _params_list.Count;

        repeatTimer = 0;
      }
      else if (engine.input.c_input_manager.controller(_controller).DownPressed ||
        (engine.input.c_input_manager.controller(_controller).State.DPad.Down == ButtonState.Pressed) && (repeatTimer >= repeatWaitTime))
      {
        // From the last row, down reaches Count and subtracting the count returns to row 0.
        if (++_current_param >= _params_list.Count)
          _current_param -= _params_list.Count;

        // Restarting the timer makes a held direction wait a full repeatWaitTime before its next
        // step.
        repeatTimer = 0;
      }
      else if (engine.input.c_input_manager.controller(_controller).RightPressed ||
      (engine.input.c_input_manager.controller(_controller).State.DPad.Right == ButtonState.Pressed) && (repeatTimer >= repeatWaitTime))
      {
        // Dispatches to the subclass, adding its delta with no upper or lower bound, so a 0-or-1
        // value such as AI_PLAYER_0 can be stepped to 2 or, going down, to -1.
        _params_list[_current_param].Increment();
        repeatTimer = 0;
      }
      else if (engine.input.c_input_manager.controller(_controller).LeftPressed ||
      (engine.input.c_input_manager.controller(_controller).State.DPad.Left == ButtonState.Pressed) && (repeatTimer >= repeatWaitTime))
      {
        // Subtracts the delta the same way; for a FloatParameter repeated steps accumulate float
        // rounding, so stepping down and back up need not restore the exact default.
        _params_list[_current_param].Decrement();
        repeatTimer = 0;
      }
    }

    /// <summary>
    /// Draws a 15-row window of the list while the menu is active, each row as its name and value
    /// over a grey drop shadow, with the selected row in red. Its DrawString calls must run between
    /// the caller's SpriteBatch Begin and End.
    /// </summary>
    public void Draw(SpriteBatch sprite_batch, SpriteFont font)
    {
      if (_debug_menu_active)
      {
        // The start comes from three cases; with 100 parameters, a selection of 3 gives max(3 - 7,
        // 0) = 0 and shows rows 0 to 14; 50 gives 43, centring it in rows 43 to 57; 95 is at least
        // 100 - 7 = 93, so the start pins at 100 - 15 = 85 and the last row drawn is 99. The start
        // is non-negative only when the list holds at least NUM_VISIBLE_PARAMS entries.
        int start = (_current_param >= _params_list.Count - PARAM_LIST_MIDPOINT) ?
                                      _params_list.Count - NUM_VISIBLE_PARAMS :
                                      Math.Max(_current_param - PARAM_LIST_MIDPOINT, 0);
        // Exclusive end, so exactly NUM_VISIBLE_PARAMS rows are drawn.
        int end = start + NUM_VISIBLE_PARAMS;
        Vector2 pos = Vector2.Zero;
        // MAGIC NUMBERS
        pos.X = 400;
        // The first row is drawn at (400, 180), fixed regardless of preferred_screen_width and
        // preferred_screen_height.
        pos.Y = 180;
        // The drawing position starts at the top-left of the menu and moves down 20 pixels per
        // row; each row's grey shadow is one pixel down and right of it.
        for (int i = start; i < end; i++)
        {
          Vector2 shadow = pos + Vector2.One;
          // The shadow is drawn first so the coloured text at pos covers it and only its
          // lower-right edge shows.
          sprite_batch.DrawString(font, _params_list[i].ToString(), shadow, Color.Gray);
          sprite_batch.DrawString(font, _params_list[i].ToString(), pos, (_current_param == i) ? Color.Red : Color.Black);
          pos.Y += 20;
        }
      }
    }

    // The Parameter class holds a named value that can be adjusted
    // through the debug menu.
    private class Parameter
    {
      /// <summary>
      /// Label shown before the value in each menu row.
      /// </summary>
      public string name;

      public Parameter(string name)
      {
        this.name = name;
      }

      /// <summary>
      /// Yields an empty row label; both subclasses override it to print name and value.
      /// </summary>
      public override string ToString()
      { return "";  }

      /// <summary>
      /// No-op defaults; FloatParameter and IntParameter, the only kinds registered, give the steps
      /// meaning.
      /// </summary>
      public virtual void Increment()
      { }

      public virtual void Decrement()
      { }
    }

    /// <summary>
    /// Holds a float setting; get returns value directly, and the menu moves it by delta in either
    /// direction.
    /// </summary>
    private class FloatParameter : Parameter
    {
      public float value;
      public float delta;

      public FloatParameter(string name, float value, float delta)
          : base(name)
      {
        this.value = value;
        this.delta = delta;
      }

      /// <summary>
      /// Formats a row as name, colon and value, such as "near zoom: 0.75"; float formatting
      /// follows the current culture, so the decimal separator may differ.
      /// </summary>
      public override string ToString()
      { return this.name + ": " + this.value; }

      public override void Increment()
      { this.value += this.delta; }

      public override void Decrement()
      { this.value -= this.delta; }
    }

    /// <summary>
    /// Holds an integer setting; get widens value to float, and menu steps change it by whole
    /// multiples of delta.
    /// </summary>
    private class IntParameter : Parameter
    {
      public int value;
      public int delta;

      public IntParameter(string name, int value, int delta)
          : base(name)
      {
        this.value = value;
        this.delta = delta;
      }

      public override string ToString()
      { return this.name + ": " + this.value; }

      /// <summary>
      /// Integer addition in C#'s default unchecked context, so a value stepped past int.MaxValue
      /// would wrap to negative.
      /// </summary>
      public override void Increment()
      { this.value += this.delta; }

      public override void Decrement()
      { this.value -= this.delta; }
    }

    /// <summary>
    /// Indexed by (int)ParameterRef for get; a slot stays null until its parameter is registered.
    /// </summary>
    private Parameter[] _params;
    /// <summary>
    /// Kept in registration order, which is the order rows are drawn and navigated; it holds the
    /// same objects as _params.
    /// </summary>
    private List<Parameter> _params_list;  // Used for menu iteration

    /// <summary>
    /// Starts false, so the menu is hidden until the first toggle_debug_menu call.
    /// </summary>
    private bool _debug_menu_active;
    /// <summary>
    /// Index into _params_list, not a ParameterRef value; starts at 0 and is kept in range by the
    /// wrap-around in handle_input.
    /// </summary>
    private int _current_param;

    /// <summary>
    /// Defaults to PlayerIndex.One, the enum's zero value, until toggle_debug_menu records a
    /// caller.
    /// </summary>
    private PlayerIndex _controller;     // Who updates/draws this guy

    /// <summary>
    /// Created during type initialization with empty storage; code using it must call initialize
    /// once before get or Draw.
    /// </summary>
    static public readonly GameParams instance = new GameParams();
  }
}
