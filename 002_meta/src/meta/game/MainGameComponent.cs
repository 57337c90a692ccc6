using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace meta.game
{
    /// <summary>
    /// The match.
    /// </summary>
    public class MainGameComponent : Component
    {
        public static Texture2D start_banner;
        public static Texture2D angels_win_banner;
        public static Texture2D devils_win_banner;
        public static Texture2D player_1_wins_banner;
        public static Texture2D player_2_wins_banner;
        public static Texture2D player_3_wins_banner;
        public static Texture2D player_4_wins_banner;
        public static Texture2D[] score_banners;
        public static Texture2D sudden_death_banner;
        public static Texture2D[] player_scrolls;
        public static Texture2D pause_resume;
        public static Texture2D pause_controls;
        public static Texture2D pause_quit;
        public static Texture2D texture_god_background;
        public static Texture2D texture_satan_background;
        public static Texture2D[] texture_god_frames;
        public static Texture2D[] texture_satan_frames;
        public static Texture2D texture_god;
        public static Texture2D texture_satan;
        public static Texture2D texture_angel;
        public static Texture2D texture_devil;
        public static Texture2D texture_ball;
        public static Texture2D texture_angryglow;
        public static Texture2D texture_cloud;
        public static Texture2D texture_lost_controller;
        public static List<Texture2D> score_numbers;

        bool _paused;

        public MainGameComponent()
            : base(e_component_type.MAIN_GAME)
        {
        }

        public bool IsPaused { get { return _paused; } }

        public override void initialize()
        {
        }

        public override void load(e_component_type last)
        {
            base.load(last);
        }

        public override void unload()
        {
            base.unload();
        }

        public override void update(GameTime game_time)
        {
        }

        public override void draw(SpriteBatch sprite_batch)
        {
        }

        public override bool IsTransitionComplete()
        {
            return true;
        }

        public bool pausable()
        {
            return true;
        }

        public void pauseGame(bool pause)
        {
            _paused = pause;
        }

        public void spawn_ball(int index)
        {
        }

        public void spawn_cloud_puff(Vector2 position)
        {
        }

        public void onPlayerDeath(Vector2 position)
        {
        }

        public void GamerJoined(Object sender, GamerJoinedEventArgs e)
        {
        }

        public void GamerLeft(Object sender, GamerLeftEventArgs e)
        {
        }

        public void HostChanged(Object sender, HostChangedEventArgs e)
        {
        }

        public void SessionEnded(Object sender, NetworkSessionEndedEventArgs e)
        {
        }
    }
}
