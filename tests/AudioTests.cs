/*
 * Plays every named sound and music track through the game's sound manager inside a real game, and
 * checks each cue by reaching into the manager's private fields; a second test drives the engine's
 * own manager by cue name and runs its update, silence and clean-up calls in order.
 */
using System;
using System.Reflection;
using engine.audio;
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace tests
{
    public class AudioTests
    {
        static Cue cue_of(int handle)
        {
            // A handle indexes the manager's private static slot array, and the Cue sits in that
            // slot's private _cue field, so this breaks if either field is renamed.
            object[] slots = (object[])typeof(SoundManager).GetField("_sound_instances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return SteppedGame.Field<Cue>(slots[handle], "_cue");
        }

        static Cue music_cue()
        {
            return (Cue)typeof(SoundManager).GetField("_music_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void EverySoundAndTrackTheGameNamesPlays()
        {
            GameHarness.Run(game =>
            {
                SoundManager.instance.stopAll();    // the loading screen's sound
                foreach (SoundManager.e_sound_type sound in Enum.GetValues(typeof(SoundManager.e_sound_type)))
                {
                    int handle = SoundManager.instance.playSound(sound);
                    // The sound's name is the failure message, so a failing run names the sound
                    // that did not play.
                    Assert.True(cue_of(handle).IsPlaying, sound.ToString());
                    SoundManager.instance.stopSound(handle);
                }
                SoundManager.instance.registerAudioListener(new AudioListener());
                // The emitter overload is tried once a listener is registered; this cue is left
                // playing so the final stopAll can be checked against it.
                int hum = SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SODEADLY_HUM, new AudioEmitter());
                Assert.True(cue_of(hum).IsPlaying);

                foreach (SoundManager.e_music_type music in Enum.GetValues(typeof(SoundManager.e_music_type)))
                {
                    if (music == SoundManager.e_music_type.NONE) continue;
                    SoundManager.instance.playMusic(music);
                    Assert.True(music_cue().IsPlaying, music.ToString());
                    SoundManager.instance.setMusicVolume(0.5f);
                }
                // The last track's cue is kept so it can still be checked after NONE is requested.
                Cue track = music_cue();
                SoundManager.instance.playMusic(SoundManager.e_music_type.NONE);    // no track: the last one stops
                Assert.False(track.IsPlaying);
                SoundManager.instance.stopAll();
                Assert.False(cue_of(hum).IsPlaying);
            });
        }

        [Fact]
        public void EngineSoundManagerPlaysCuesByName()
        {
            GameHarness.OnGameThread(() =>
            {
                c_sound_manager sounds = c_sound_manager.instance;
                sounds.initialize("Content\\Sound\\flyball.xgs", "Content\\Sound\\Wave Bank.xwb", "Content\\Sound\\SFX Bank.xsb");
                Cue cue = sounds.getCue("BallBounce");
                cue.Play();
                Assert.True(cue.IsPlaying);
                sounds.stop(cue);
                sounds.play("Menu_Select");
                // sound types have no cue in the engine's manager, so nothing plays
                Assert.Null(sounds.getCue(SoundManager.e_sound_type.BALL_BOUNCE));
                sounds.play3DSound(Vector3.Zero, SoundManager.e_sound_type.BALL_BOUNCE);
                sounds.update();
                sounds.silence();
                sounds.clean_up();
                // A second update after clean_up checks that the manager can still be updated once
                // its banks are released.
                sounds.update();
            });
        }
    }
}
