/*
 * Plays game audio through one audio engine: pooled sound effects, a single music track and a
 * timed music volume ramp. The static initialize must run first. It opens the engine, the banks
 * and the music category, and fills a fixed pool of slots whose handles equal their index.
 * playSound takes the first idle slot, fetches a cue by name and starts it. update runs each
 * frame: it repositions 3D sounds, fires callbacks of cues that stopped by themselves, advances
 * the ramp and then updates the engine.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace meta.game {
	public class SoundManager {
		/// <summary>
		/// All audio objects are static and are created by initialize, so any playback or update
		/// call made before initialize throws on a null engine, bank or slot.
		/// </summary>
		private static AudioEngine _audio_engine;
		private static WaveBank _sound_wave_bank;
		private static SoundBank _sfx_sound_bank;
		private static SoundBank _music_sound_bank;
		/// <summary>
		/// Volume set on this category applies to every cue in the Music category, not only the
		/// track held in _music_instance.
		/// </summary>
		private static AudioCategory _music_category;
		/// <summary>
		/// Only one music cue is held at a time, and playMusic stops it before replacing it.
		/// </summary>
		private static Cue _music_instance;
		/// <summary>
		/// Each sound captures the listener held at the moment it starts, so registering a
		/// different listener object leaves sounds already playing with the old one.
		/// </summary>
		private static AudioListener _audio_listener;
		
		public static readonly SoundManager instance = new SoundManager();
		/// <summary>
		/// The slot array below is sized from this value during type initialization, so assigning
		/// it later does not change the number of slots.
		/// </summary>
		public static int MAX_SOUND_COUNT = 16;
		/// <summary>
		/// After initialize, slot i holds the SoundInstance created with handle i, which lets
		/// stopSound index the array directly by handle.
		/// </summary>
		private static SoundInstance[] _sound_instances = new SoundInstance[MAX_SOUND_COUNT];
		
		/// <summary>
		/// Lets playMusic ignore a request for the track already playing. The value stays set after
		/// the track ends or is stopped.
		/// </summary>
		private e_music_type _current_music_type = e_music_type.NONE;
		
		private SoundManager() {
		}
		
		public enum e_music_type {
			MENU_THEME,
			HEAVEN_THEME,
			EARTH_THEME,
			HELL_THEME,
			TRANSITION_UP,
			TRANSITION_DOWN,
			ENDGAME_TRANSITION_UP,
			ENDGAME_TRANSITION_DOWN,
			NONE
		};
		
		public enum e_sound_type {
			SPLASH_SCREEN_SOUND,
			TRANSITION_SWELL,
			DEVIL_GROW,
			DEVIL_SODEADLY_HUM,
			DEVIL_WIN,
			DEVIL_SMALL_JUMP,
			DEVIL_SMALL_THROW,
			DEVIL_SMALL_HIT,
			DEVIL_SMALL_DEATH,
			DEVIL_SMALL_CATCH,
			DEVIL_SMALL_LAND,
			DEVIL_SMALL_TAUNT,
			DEVIL_MEDIUM_JUMP,
			DEVIL_MEDIUM_THROW,
			DEVIL_MEDIUM_HIT,
			DEVIL_MEDIUM_DEATH,
			DEVIL_MEDIUM_CATCH,
			DEVIL_MEDIUM_LAND,
			DEVIL_MEDIUM_TAUNT,
			DEVIL_LARGE_JUMP,
			DEVIL_LARGE_THROW,
			DEVIL_LARGE_HIT,
			DEVIL_LARGE_DEATH,
			DEVIL_LARGE_CATCH,
			DEVIL_LARGE_LAND,
			DEVIL_LARGE_TAUNT,
			DEVIL_EXTRA_LARGE_JUMP,
			DEVIL_EXTRA_LARGE_THROW,
			DEVIL_EXTRA_LARGE_HIT,
			DEVIL_EXTRA_LARGE_DEATH,
			DEVIL_EXTRA_LARGE_CATCH,
			DEVIL_EXTRA_LARGE_LAND,
			DEVIL_EXTRA_LARGE_TAUNT,
			ANGEL_GROW,
			ANGEL_SODEADLY_HUM,
			ANGEL_WIN,
			ANGEL_SMALL_JUMP,
			ANGEL_SMALL_THROW,
			ANGEL_SMALL_HIT,
			ANGEL_SMALL_DEATH,
			ANGEL_SMALL_CATCH,
			ANGEL_SMALL_LAND,
			ANGEL_SMALL_TAUNT,
			ANGEL_MEDIUM_JUMP,
			ANGEL_MEDIUM_THROW,
			ANGEL_MEDIUM_HIT,
			ANGEL_MEDIUM_DEATH,
			ANGEL_MEDIUM_CATCH,
			ANGEL_MEDIUM_LAND,
			ANGEL_MEDIUM_TAUNT,
			ANGEL_LARGE_JUMP,
			ANGEL_LARGE_THROW,
			ANGEL_LARGE_HIT,
			ANGEL_LARGE_DEATH,
			ANGEL_LARGE_CATCH,
			ANGEL_LARGE_LAND,
			ANGEL_LARGE_TAUNT,
			ANGEL_EXTRA_LARGE_JUMP,
			ANGEL_EXTRA_LARGE_THROW,
			ANGEL_EXTRA_LARGE_HIT,
			ANGEL_EXTRA_LARGE_DEATH,
			ANGEL_EXTRA_LARGE_CATCH,
			ANGEL_EXTRA_LARGE_LAND,
			ANGEL_EXTRA_LARGE_TAUNT,
			END_GAME_ANGEL_TAUNT,
			END_GAME_DEVIL_TAUNT,
			END_GAME_GOD_HIT,
			END_GAME_SATAN_HIT,
			BALL_BOUNCE,
			MENU_BACK,
			MENU_SELECT,
			MENU_MAIN_CHANGE,
			MENU_CHANGE_COLOR_P1,
			MENU_CHANGE_COLOR_P2,
			MENU_CHANGE_COLOR_P3,
			MENU_CHANGE_COLOR_P4,
			MENU_CHANGE_TEAM_P1,
			MENU_CHANGE_TEAM_P2,
			MENU_CHANGE_TEAM_P3,
			MENU_CHANGE_TEAM_P4,
			MENU_CHANGE_LEVEL_P1,
			MENU_CHANGE_LEVEL_P2,
			MENU_CHANGE_LEVEL_P3,
			MENU_CHANGE_LEVEL_P4,
			MENU_FLAP_FAST,
			MENU_FLAP_LOOP
		};
		
		
		public static void initialize(string audio_settings_file, 
		                              string sound_wave_bank, 
		                              string sfx_sound_bank, 
		                              string music_sound_bank) {
			_audio_engine = new AudioEngine(audio_settings_file);
			_sound_wave_bank = new WaveBank(_audio_engine, sound_wave_bank);
			_sfx_sound_bank = new SoundBank(_audio_engine, sfx_sound_bank);
			_music_sound_bank = new SoundBank(_audio_engine, music_sound_bank);
			_music_category = _audio_engine.GetCategory("Music");
			
			// A new slot has no cue, so active is false and every slot starts out free.
			for (int i = 0; i < _sound_instances.Length; i++)
				_sound_instances[i] = new SoundInstance(i);
		}
		
		/// <summary>
		/// Ramp state: the timer counts down in milliseconds from _rampDuration, and a value of
		/// zero or below means no ramp is running.
		/// </summary>
		private float _startVolume;
		private float _endVolume;
		private int _volumeRampTimer;
		private int _rampDuration;
		
		public void update(GameTime game_time) {
			// Slots are checked in order each frame. A cue that stopped by itself but still holds
			// a callback gets it fired here, on the first update after it stops.
			foreach (SoundInstance sound_instance in _sound_instances) {
				if (sound_instance.active) {
					sound_instance.update();
				}
				else if (sound_instance.stopping)
					sound_instance.stopPlaying();
				
			}
			// ElapsedGameTime.Milliseconds is the milliseconds component of the frame time, used
			// as this frame's ramp step.
			updateMusicVolumeRamp(game_time.ElapsedGameTime.Milliseconds);
			// The engine update runs last, after this frame's 3D positions and music volume have
			// been set.
			_audio_engine.Update();
		}
		
		public void registerAudioListener(AudioListener audio_listener) { 
			_audio_listener = audio_listener;
		}
		
		/// <summary>
		/// Returns the slot handle. When all slots are busy, nothing plays and -1 is returned. A
		/// sound type with no cue mapping throws instead of failing quietly.
		/// </summary>
		public int playSound(e_sound_type sound, AudioEmitter audio_emitter, SoundInstanceFinished sif) {
			// Takes the lowest-index slot that is neither prepared nor playing. When all slots are
			// busy, the request is dropped rather than cutting off another sound.
			SoundInstance sound_instance = availableSoundInstance();
			
			if (sound_instance != null) {
				// GetCue yields a separate cue on each call, so the same sound type can sound in
				// several slots at once.
				Cue sound_cue = cueFromSoundType(sound);
				
				if (sound_cue != null) {
					// The callback is stored with the cue. It fires once, either from stop or from
					// update after the cue ends.
					sound_instance.initialize(sound_cue, _audio_listener, audio_emitter, sif);
					sound_instance.play();
				
					return sound_instance.handle;
				} else {
					// cueFromSoundType has a case for every named member of e_sound_type and
					// returns null from its own code only for other values, such as an integer
					// cast outside the enum.
					throw new Exception("Bad cue!");
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Without an emitter the cue plays with no 3D placement, since play and update both skip
		/// Apply3D.
		/// </summary>
		public int playSound(e_sound_type sound, AudioEmitter audio_emitter = null) {
			SoundInstance sound_instance = availableSoundInstance();
			
			if (sound_instance != null) {
				Cue sound_cue = cueFromSoundType(sound);
				
				if (sound_cue != null) {
					sound_instance.initialize(sound_cue, _audio_listener, audio_emitter);
					sound_instance.play();
				
					return sound_instance.handle;
				} else {
					throw new Exception("Bad cue!");
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// handle must be a value returned by playSound: 0 to 15, or -1 when nothing played.
		/// </summary>
		public void stopSound(int handle) {
			// Handles name slots, not sounds: after a sound ends, its slot can go to a new sound,
			// and an old handle then stops that one. stop also fires the slot's callback.
			if (handle != -1)
				_sound_instances[handle].stop();
		}
		
		/// <summary>
		/// Example: with MENU_THEME playing, playMusic(MENU_THEME) returns at once, while
		/// playMusic(HEAVEN_THEME) cuts the menu track immediately and starts the heaven track. If
		/// the earlier track has already ended, even the same type starts again from the beginning.
		/// </summary>
		public void playMusic(e_music_type music_type) {
			if (_music_instance != null && _music_instance.IsPlaying) {
				if (music_type == _current_music_type)
					return;
				_music_instance.Stop(AudioStopOptions.Immediate);
			}
			_current_music_type = music_type;
			_music_instance = cueFromMusicType(music_type);
			// NONE has no cue: the current track is stopped and nothing plays.
			if (_music_instance != null)
				_music_instance.Play();
		}
		
		/// <summary>
		/// Calls made while no track is playing are dropped and are not applied when music starts
		/// later.
		/// </summary>
		public void setMusicVolume (float volume) {
			if (_music_instance != null && _music_instance.IsPlaying) {
				_music_category.SetVolume(volume);
			}
		}
		
		/// <summary>
		/// Only records the ramp; update applies it step by step. duration is in milliseconds, and
		/// zero or less leaves the timer at or below zero, so no step runs. A new call replaces any
		/// ramp in progress.
		/// </summary>
		public void rampMusicVolume (float startVolume, float endVolume, int duration) {
			_startVolume = startVolume;
			_endVolume = endVolume;
			_volumeRampTimer = duration;
			_rampDuration = duration;
		}
		
		public void updateMusicVolumeRamp (int frameTime) {
			// The guard also keeps _rampDuration above zero in the division, since the timer
			// starts equal to it.
			if (_volumeRampTimer > 0) {
				// The fraction runs from 0 toward 1. Example: ramping 1 to 0 over 1000 ms with 16
				// ms frames sets 1.0, then 0.984 with 984 ms left. When 8 ms remain it sets 0.008,
				// the timer drops below zero and no further step runs, so the last value applied
				// is close to endVolume but not equal to it.
				float volume = MathHelper.Lerp(_startVolume, _endVolume, 1f - ((float)_volumeRampTimer / _rampDuration));
				// Goes through setMusicVolume, so steps taken while no track plays are lost,
				// though the timer still counts down.
				setMusicVolume(volume);
				_volumeRampTimer -= frameTime;
			}
		}
		
		public void stopMusic() {
			if (_music_instance != null && _music_instance.IsPlaying) {
				// The current music type is kept, but playMusic checks IsPlaying first, so a later
				// request for the same type starts it again.
				_music_instance.Stop(AudioStopOptions.Immediate);
			}
		}
		
		/// <summary>
		/// Only slots that are prepared or playing are stopped, each firing its callback. Slots
		/// already stopped with a pending callback are left for update.
		/// </summary>
		public void stopAll() {
			stopMusic();
			foreach (SoundInstance sound_instance in _sound_instances) {
				if (sound_instance.active)
					sound_instance.stop();
			}
		}
		
		/// <summary>
		/// Linear scan from slot 0, so lower handles are reused first. Returns null when every slot
		/// is active.
		/// </summary>
		private SoundInstance availableSoundInstance() {
			foreach (SoundInstance sound_instance in _sound_instances) {
				if (!sound_instance.active) {
					return sound_instance;
				}
			}
			return null;
		}
		
		/// <summary>
		/// NONE, and any value outside the named members, falls through to null, which playMusic
		/// treats as silence.
		/// </summary>
		private Cue cueFromMusicType(e_music_type music_type) {
			switch (music_type) {
				case e_music_type.MENU_THEME:
					return _music_sound_bank.GetCue("MusicMenu");
				case e_music_type.HEAVEN_THEME:
					return _music_sound_bank.GetCue("MusicLevelHeaven");
				case e_music_type.HELL_THEME:
					return _music_sound_bank.GetCue("MusicLevelHell");
				case e_music_type.EARTH_THEME:
					return _music_sound_bank.GetCue("MusicLevelEarth");
				case e_music_type.TRANSITION_UP:
					return _music_sound_bank.GetCue("MusicTransitionLevelUp");
				case e_music_type.TRANSITION_DOWN:
					return _music_sound_bank.GetCue("MusicTransitionLevelDown");
				case e_music_type.ENDGAME_TRANSITION_UP:
					return _music_sound_bank.GetCue("Music_EndGameMusic_DevilsWin");
				case e_music_type.ENDGAME_TRANSITION_DOWN:
					return _music_sound_bank.GetCue("Music_EndGameMusic_AngelsWin");
			}
			return null;
		}
		
		/// <summary>
		/// Maps each sound type to a cue name in the effects bank.
		/// </summary>
		private Cue cueFromSoundType(e_sound_type sound_type) {
			switch (sound_type) {
				case e_sound_type.SPLASH_SCREEN_SOUND:
					return _sfx_sound_bank.GetCue("SplashScreen");
				case e_sound_type.TRANSITION_SWELL:
					return _sfx_sound_bank.GetCue("TransitionSwell");
				case e_sound_type.DEVIL_GROW:
					return _sfx_sound_bank.GetCue("DevilGrow");
				case e_sound_type.DEVIL_SODEADLY_HUM:
					return _sfx_sound_bank.GetCue("DevilSoDeadlyHum");
				case e_sound_type.DEVIL_WIN:
					return _sfx_sound_bank.GetCue("DevilWin");
				case e_sound_type.DEVIL_SMALL_JUMP:
					return _sfx_sound_bank.GetCue("DevilSmallJump");
				case e_sound_type.DEVIL_SMALL_THROW:
					return _sfx_sound_bank.GetCue("DevilSmallThrow");
				case e_sound_type.DEVIL_SMALL_HIT:
					return _sfx_sound_bank.GetCue("DevilSmallHit");
				case e_sound_type.DEVIL_SMALL_DEATH:
					return _sfx_sound_bank.GetCue("DevilSmallDeath");
				case e_sound_type.DEVIL_SMALL_CATCH:
					return _sfx_sound_bank.GetCue("DevilSmallCatch");
				case e_sound_type.DEVIL_SMALL_LAND:
					return _sfx_sound_bank.GetCue("DevilSmallLand");
				case e_sound_type.DEVIL_SMALL_TAUNT:
					return _sfx_sound_bank.GetCue("DevilSmallTaunt");
				case e_sound_type.DEVIL_MEDIUM_JUMP:
					return _sfx_sound_bank.GetCue("DevilMediumJump");
				case e_sound_type.DEVIL_MEDIUM_THROW:
					return _sfx_sound_bank.GetCue("DevilMediumThrow");
				case e_sound_type.DEVIL_MEDIUM_HIT:
					return _sfx_sound_bank.GetCue("DevilMediumHit");
				case e_sound_type.DEVIL_MEDIUM_DEATH:
					return _sfx_sound_bank.GetCue("DevilMediumDeath");
				case e_sound_type.DEVIL_MEDIUM_CATCH:
					return _sfx_sound_bank.GetCue("DevilMediumCatch");
				case e_sound_type.DEVIL_MEDIUM_LAND:
					return _sfx_sound_bank.GetCue("DevilMediumLand");
				case e_sound_type.DEVIL_MEDIUM_TAUNT:
					return _sfx_sound_bank.GetCue("DevilMediumTaunt");
				case e_sound_type.DEVIL_LARGE_JUMP:
					return _sfx_sound_bank.GetCue("DevilLargeJump");
				case e_sound_type.DEVIL_LARGE_THROW:
					return _sfx_sound_bank.GetCue("DevilLargeThrow");
				case e_sound_type.DEVIL_LARGE_HIT:
					return _sfx_sound_bank.GetCue("DevilLargeHit");
				case e_sound_type.DEVIL_LARGE_DEATH:
					return _sfx_sound_bank.GetCue("DevilLargeDeath");
				case e_sound_type.DEVIL_LARGE_CATCH:
					return _sfx_sound_bank.GetCue("DevilLargeCatch");
				case e_sound_type.DEVIL_LARGE_LAND:
					return _sfx_sound_bank.GetCue("DevilLargeLand");
				case e_sound_type.DEVIL_LARGE_TAUNT:
					return _sfx_sound_bank.GetCue("DevilLargeTaunt");
				case e_sound_type.DEVIL_EXTRA_LARGE_JUMP:
					return _sfx_sound_bank.GetCue("DevilExtraLargeJump");
				case e_sound_type.DEVIL_EXTRA_LARGE_THROW:
					return _sfx_sound_bank.GetCue("DevilExtraLargeThrow");
				case e_sound_type.DEVIL_EXTRA_LARGE_HIT:
					return _sfx_sound_bank.GetCue("DevilExtraLargeHit");
				case e_sound_type.DEVIL_EXTRA_LARGE_DEATH:
					return _sfx_sound_bank.GetCue("DevilExtraLargeDeath");
				case e_sound_type.DEVIL_EXTRA_LARGE_CATCH:
					return _sfx_sound_bank.GetCue("DevilExtraLargeCatch");
				case e_sound_type.DEVIL_EXTRA_LARGE_LAND:
					return _sfx_sound_bank.GetCue("DevilExtraLargeLand");
				case e_sound_type.DEVIL_EXTRA_LARGE_TAUNT:
					return _sfx_sound_bank.GetCue("DevilExtraLargeTaunt");
				case e_sound_type.ANGEL_GROW:
					return _sfx_sound_bank.GetCue("AngelGrow");
				case e_sound_type.ANGEL_SODEADLY_HUM:
					return _sfx_sound_bank.GetCue("AngelSoDeadlyHum");
				case e_sound_type.ANGEL_WIN:
					return _sfx_sound_bank.GetCue("AngelWin");
				case e_sound_type.ANGEL_SMALL_JUMP:
					return _sfx_sound_bank.GetCue("AngelSmallJump");
				case e_sound_type.ANGEL_SMALL_THROW:
					return _sfx_sound_bank.GetCue("AngelSmallThrow");
				case e_sound_type.ANGEL_SMALL_HIT:
					return _sfx_sound_bank.GetCue("AngelSmallHit");
				case e_sound_type.ANGEL_SMALL_DEATH:
					return _sfx_sound_bank.GetCue("AngelSmallDeath");
				case e_sound_type.ANGEL_SMALL_CATCH:
					return _sfx_sound_bank.GetCue("AngelSmallCatch");
				case e_sound_type.ANGEL_SMALL_LAND:
					return _sfx_sound_bank.GetCue("AngelSmallLand");
				case e_sound_type.ANGEL_SMALL_TAUNT:
					return _sfx_sound_bank.GetCue("AngelSmallTaunt");
				case e_sound_type.ANGEL_MEDIUM_JUMP:
					return _sfx_sound_bank.GetCue("AngelMediumJump");
				case e_sound_type.ANGEL_MEDIUM_THROW:
					return _sfx_sound_bank.GetCue("AngelMediumThrow");
				case e_sound_type.ANGEL_MEDIUM_HIT:
					return _sfx_sound_bank.GetCue("AngelMediumHit");
				case e_sound_type.ANGEL_MEDIUM_DEATH:
					return _sfx_sound_bank.GetCue("AngelMediumDeath");
				case e_sound_type.ANGEL_MEDIUM_CATCH:
					return _sfx_sound_bank.GetCue("AngelMediumCatch");
				case e_sound_type.ANGEL_MEDIUM_LAND:
					return _sfx_sound_bank.GetCue("AngelMediumLand");
				case e_sound_type.ANGEL_MEDIUM_TAUNT:
					return _sfx_sound_bank.GetCue("AngelMediumTaunt");
				case e_sound_type.ANGEL_LARGE_JUMP:
					return _sfx_sound_bank.GetCue("AngelLargeJump");
				case e_sound_type.ANGEL_LARGE_THROW:
					return _sfx_sound_bank.GetCue("AngelLargeThrow");
				case e_sound_type.ANGEL_LARGE_HIT:
					return _sfx_sound_bank.GetCue("AngelLargeHit");
				case e_sound_type.ANGEL_LARGE_DEATH:
					return _sfx_sound_bank.GetCue("AngelLargeDeath");
				case e_sound_type.ANGEL_LARGE_CATCH:
					return _sfx_sound_bank.GetCue("AngelLargeCatch");
				case e_sound_type.ANGEL_LARGE_LAND:
					return _sfx_sound_bank.GetCue("AngelLargeLand");
				case e_sound_type.ANGEL_LARGE_TAUNT:
					return _sfx_sound_bank.GetCue("AngelLargeTaunt");
				case e_sound_type.ANGEL_EXTRA_LARGE_JUMP:
					return _sfx_sound_bank.GetCue("AngelExtraLargeJump");
				case e_sound_type.ANGEL_EXTRA_LARGE_THROW:
					return _sfx_sound_bank.GetCue("AngelExtraLargeThrow");
				case e_sound_type.ANGEL_EXTRA_LARGE_HIT:
					return _sfx_sound_bank.GetCue("AngelExtraLargeHit");
				case e_sound_type.ANGEL_EXTRA_LARGE_DEATH:
					return _sfx_sound_bank.GetCue("AngelExtraLargeDeath");
				case e_sound_type.ANGEL_EXTRA_LARGE_CATCH:
					return _sfx_sound_bank.GetCue("AngelExtraLargeCatch");
				case e_sound_type.ANGEL_EXTRA_LARGE_LAND:
					return _sfx_sound_bank.GetCue("AngelExtraLargeLand");
				case e_sound_type.ANGEL_EXTRA_LARGE_TAUNT:
					return _sfx_sound_bank.GetCue("AngelExtraLargeTaunt");
				case e_sound_type.END_GAME_ANGEL_TAUNT:
					return _sfx_sound_bank.GetCue("EndGame_AngelTaunt");
				case e_sound_type.END_GAME_DEVIL_TAUNT:
					return _sfx_sound_bank.GetCue("EndGame_DevilTaunt");
				case e_sound_type.END_GAME_GOD_HIT:
					return _sfx_sound_bank.GetCue("EndGame_GodHit");
				case e_sound_type.END_GAME_SATAN_HIT:
					return _sfx_sound_bank.GetCue("EndGame_SatanHit");
				case e_sound_type.BALL_BOUNCE:
					return _sfx_sound_bank.GetCue("BallBounce");
				case e_sound_type.MENU_BACK:
					return _sfx_sound_bank.GetCue("Menu_Back");
				case e_sound_type.MENU_SELECT:
					return _sfx_sound_bank.GetCue("Menu_Select");
				case e_sound_type.MENU_MAIN_CHANGE:
					return _sfx_sound_bank.GetCue("Menu_MainChange");
				case e_sound_type.MENU_CHANGE_COLOR_P1:
					return _sfx_sound_bank.GetCue("Menu_ChangeColorP1");
				case e_sound_type.MENU_CHANGE_COLOR_P2:
					return _sfx_sound_bank.GetCue("Menu_ChangeColorP2");
				case e_sound_type.MENU_CHANGE_COLOR_P3:
					return _sfx_sound_bank.GetCue("Menu_ChangeColorP3");
				case e_sound_type.MENU_CHANGE_COLOR_P4:
					return _sfx_sound_bank.GetCue("Menu_ChangeColorP4");
				case e_sound_type.MENU_CHANGE_TEAM_P1:
					return _sfx_sound_bank.GetCue("Menu_ChangeTeamP1");
				case e_sound_type.MENU_CHANGE_TEAM_P2:
					return _sfx_sound_bank.GetCue("Menu_ChangeTeamP2");
				case e_sound_type.MENU_CHANGE_TEAM_P3:
					return _sfx_sound_bank.GetCue("Menu_ChangeTeamP3");
				case e_sound_type.MENU_CHANGE_TEAM_P4:
					return _sfx_sound_bank.GetCue("Menu_ChangeTeamP4");
				case e_sound_type.MENU_CHANGE_LEVEL_P1:
					return _sfx_sound_bank.GetCue("Menu_ChangeLevelP1");
				case e_sound_type.MENU_CHANGE_LEVEL_P2:
					return _sfx_sound_bank.GetCue("Menu_ChangeLevelP2");
				case e_sound_type.MENU_CHANGE_LEVEL_P3:
					return _sfx_sound_bank.GetCue("Menu_ChangeLevelP3");
				case e_sound_type.MENU_CHANGE_LEVEL_P4:
					return _sfx_sound_bank.GetCue("Menu_ChangeLevelP4");
				case e_sound_type.MENU_FLAP_FAST:
					return _sfx_sound_bank.GetCue("Menu_MainChange");
				case e_sound_type.MENU_FLAP_LOOP:
					return _sfx_sound_bank.GetCue("Menu_MainFlapLoop");
			}
			return null;
		}

	}
	
}
