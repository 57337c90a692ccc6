/*
 * Wraps one XACT audio engine, wave bank and sound bank behind a single shared instance, playing
 * cues by name and positional sounds through a fixed pool of 50 emitters. initialize must run
 * before anything else, and update does nothing until then or after clean_up. Each frame, update
 * advances the engine, updates every live sound instance, then applies removals queued through
 * disposeSoundInstance. Emitters move from the inactive list to the active list when a 3D sound
 * starts, and back again through deactivateEmitter.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using e_sound_type = meta.game.SoundManager.e_sound_type;

namespace engine.audio
{
    public sealed class c_sound_manager
    {
        private const int BASE_SOUND_COUNT = 50;    // Starting capacity of the lists and number of emitters

        private AudioEngine audio_engine;
        private WaveBank wavebank;
        private SoundBank soundbank;
        private ArrayList _sound_instances;                 // Sounds currently being played
        private ArrayList _sound_instance_disposal_list;    // Sounds to be removed on the next update
        private ArrayList _active_emitters;
        private ArrayList _inactive_emitters;

        /// <summary>
        /// The private constructor and this static field keep the manager a single shared instance,
        /// created when the type is first used.
        /// </summary>
        public static readonly c_sound_manager instance = new c_sound_manager();

        private c_sound_manager()
        {
        }

        public void initialize(string audioEngine, string waveBank, string soundBank)
        {
            audio_engine = new AudioEngine(audioEngine);
            wavebank = new WaveBank(audio_engine, waveBank);
            soundbank = new SoundBank(audio_engine, soundBank);

            _sound_instances = new ArrayList(BASE_SOUND_COUNT);
            _sound_instance_disposal_list = new ArrayList(BASE_SOUND_COUNT);
            _active_emitters = new ArrayList(BASE_SOUND_COUNT);
            _inactive_emitters = new ArrayList(BASE_SOUND_COUNT);

            // Create the pool of emitters up front
            for (int i = 0; i < BASE_SOUND_COUNT; i++)
            {
                _inactive_emitters.Add(new AudioEmitter());
            }
        }

        public void update()
        {
            if (audio_engine != null)
            {
                audio_engine.Update();

                foreach (c_sound_instance sound in _sound_instances)
                {
                    sound.update();
                }

                // Removals are applied only after the foreach finishes, because changing an
                // ArrayList while enumerating it makes the enumerator throw.
                clearDisposedSoundInstances();
            }
        }

        public void clean_up()
        {
            // The banks were created from the engine, so they are disposed first; nulling the
            // engine then makes later update calls return at once.
            soundbank.Dispose();
            wavebank.Dispose();
            audio_engine.Dispose();
            audio_engine = null;
        }

        public void play(string name)
        {
            soundbank.PlayCue(name);
        }

        public void play3DSound(Vector3 pos, e_sound_type sound_type)
        {
            // When all 50 emitters are in use, the request is dropped and the pool does not grow.
            if (isInactiveEmitterAvailable())
            {
                Cue cue = getCue(sound_type);
                if (cue != null)
                {
                    c_sound_instance sound = new c_sound_instance();
                    sound.initialize(getInactiveEmitter(), cue, pos);
                    _sound_instances.Add(sound);
                    sound.play();
                }
            }
        }

        public void stop(Cue cue)
        {
            cue.Stop(AudioStopOptions.AsAuthored);
        }

        public void silence()
        {
            foreach (c_sound_instance sound in _sound_instances)
            {
                sound.stop();
            }
        }

        private bool isInactiveEmitterAvailable()
        {
            return _inactive_emitters.Count > 0;
        }

        // Takes the last inactive emitter and marks it as active
        private AudioEmitter getInactiveEmitter()
        {
            // Taking from the end avoids shifting the rest of the list; with two free emitters,
            // index 1 is taken and one remains.
            AudioEmitter emitter = (AudioEmitter)_inactive_emitters[_inactive_emitters.Count - 1];
            _inactive_emitters.RemoveAt(_inactive_emitters.Count - 1);
            _active_emitters.Add(emitter);
            return emitter;
        }

        public Cue getCue(string cue_name)
        {
            return soundbank.GetCue(cue_name);
        }

        public Cue getCue(e_sound_type sound_type)
        {
            return null;
        }

        private void clearDisposedSoundInstances()
        {
            int index;
            foreach (c_sound_instance sound in _sound_instance_disposal_list)
            {
                // A sound queued twice is removed once, because the second IndexOf returns -1 and
                // is skipped.
                index = _sound_instances.IndexOf(sound);
                if (index >= 0)
                {
                    _sound_instances.RemoveAt(index);
                }
            }

            _sound_instance_disposal_list.Clear();
        }

        public void deactivateEmitter(AudioEmitter emitter)
        {
            _active_emitters.Remove(emitter);
            _inactive_emitters.Add(emitter);
        }

        public void disposeSoundInstance(c_sound_instance si)
        {
            // This only queues the sound, which stays in the live list until the end of the next
            // update call, or of the current one if called during it.
            _sound_instance_disposal_list.Add(si);
        }
    }
}
