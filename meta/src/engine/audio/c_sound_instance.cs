/*
 * Ties one cue to an emitter placed at a given position, and hands both back to c_sound_manager
 * once the cue stops. initialize must come before update, play or stop, since each of them uses
 * the cue.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;


namespace engine.audio
{
    public class c_sound_instance
    {
        AudioEmitter _emitter_ref;
        Cue          _cue_ref;

        public c_sound_instance()
        {
        }

        public void initialize(AudioEmitter emitter, Cue cue,Vector3 pos)
        {
            _emitter_ref = emitter;
            _cue_ref   = cue;

            _emitter_ref.Position = pos;
        }

        public void update() {
            if (_cue_ref.IsStopped)
            {
                clean_up();
            }
        }

        public void clean_up()
        {
            _cue_ref.Dispose();
            // From here on the cue field is null, so the instance must not be updated, played or
            // stopped again.
            _cue_ref = null;
            
            c_sound_manager.instance.deactivateEmitter(_emitter_ref);
            c_sound_manager.instance.disposeSoundInstance(this);
        }

        public void play()
        {
            _cue_ref.Play();
        }

        public void stop()
        {
            _cue_ref.Stop(AudioStopOptions.Immediate);
        }
    }
}
