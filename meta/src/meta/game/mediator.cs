/*
 * Collects the shared enums, interfaces and delegates that the game's components use for players,
 * balls, teams, stages, menus, effects and camera tracking.
 */
namespace meta.game
{
    // Enums
    public enum NodeAttribute
    {
        /// <summary>
        /// The numeric layout matters: BALL is 0, DUDE1 to DUDE4 are 1 to 4, the carrying values
        /// are 5 to 8 and the deadly carrying values are 9 to 12, so NUM_VALUES is 13.
        /// </summary>
        BALL,
        DUDE1,
        DUDE2,
        DUDE3,
        DUDE4,
        DUDE1_BALL,
        DUDE_BALL2,
        DUDE_BALL3,
        DUDE_BALL4,
        DUDE1_DEADLY_BALL,
        DUDE_DEADLY_BALL2,
        DUDE_DEADLY_BALL3,
        DUDE_DEADLY_BALL4,
        /// <summary>
        /// NUM_VALUES is the count of entries above; only the group size below may follow it.
        /// </summary>
        NUM_VALUES,
        /// <summary>
        /// Distance between matching entries of adjacent groups, 5 - 1 = 4; adding it to a DUDE
        /// value gives that dude's carrying value, and adding it twice gives the deadly one, as in
        /// DUDE1 1, DUDE1_BALL 5, DUDE1_DEADLY_BALL 9.
        /// </summary>
        NUM_BALL_COMBINE_ATTRIBS = DUDE1_BALL - DUDE1
    }

    public enum e_game_type
    {
        TEAM,
        FREE_FOR_ALL,
        INVALID
    };

    public enum e_team
    {
        ANGEL,
        DEVIL,
        NONE,
    }

    public enum e_winner
    {
        ANGELS,
        DEVILS,
        PLAYER0,
        PLAYER1,
        PLAYER2,
        PLAYER3
    }

    public enum e_end_type
    {
        GOD_ENDING,
        SATAN_ENDING
    }

    public enum e_stage_type
    {
        HEAVEN_STAGE,
        EARTH_STAGE,
        HELL_STAGE,
        /// <summary>
        /// NUM equals 3, the count of stages before it.
        /// </summary>
        NUM,
    }

    public enum e_model
    {
        ONE,
        TWO
    }

    internal enum e_side
    {
        LEFT,
        RIGHT
    }

    public enum e_object_type
    {
        /// <summary>
        /// Each DEAD_DUDE value is its DUDE value plus 4, and BALL_START is 8.
        /// </summary>
        DUDE0,
        DUDE1,
        DUDE2,
        DUDE3,
        DEAD_DUDE0,
        DEAD_DUDE1,
        DEAD_DUDE2,
        DEAD_DUDE3,
        BALL_START
    }

    public enum e_component_type
    {
        LOADING_SCREEN,
        START_MENU,
        LEVEL_SELECTION_MENU,
        CHARACTER_SELECTION_MENU,
        CONTROLS_MENU,
        MAIN_GAME,
        TRANSITION,
        BUY_SCREEN
    }

    public enum AIDifficulty
    {
        Easy,
        Medium,
        Hard,
        OMG,
    }

    public interface ICollisionObject { 
        CollisionBox collision_bounds();
        float collision_bounds_y_offset(); 
    }

    /// <summary>
    /// Implemented by objects the camera follows; Ball reports HIGH priority when deadly and
    /// returns its active flag from track_active.
    /// </summary>
    public interface ITrackedObject { 
        Microsoft.Xna.Framework.Vector2 position(); // world position
        Microsoft.Xna.Framework.Vector2 dimensions(); // width and height
        ContainCamera.e_track_priority priority(); // high, normal, low priority
        bool track_active();
    }

    internal enum e_anim_dir
    {
        FORWARD,
        BACKWARD
    }

    public delegate void SoundInstanceFinished();

    public enum e_end_state
    {
        TRANSITION_UP,
        BALL_THROW,
        EXPLODE,
        FADE_OUT
    }

    internal enum e_camera_type
    {
        CONTAIN,
        PATH
    }

    public enum e_presence_modes
    {
        AT_MENU,
        SETTING_UP_MATCH,
        PLAYING_WITH_FRIENDS,
        PAUSED,
        WON_GAME
    }

    public enum e_transition_type
    {
        UP,
        DOWN
    }

    internal enum e_frames
    {
        ALIVE,
        HIT,
        AURA,
        WIN,
        JUMP,
        FALL,
        FALL2,
        FALL3,
        CATCH,
        WHIFF
    }

    public enum EXOrientation
    {
        eLeft,
        eRight
    }
}

namespace engine.ui
{
    public delegate void MenuFunction(MenuFunctionParameter param);
}
