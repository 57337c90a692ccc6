/*
 * Wraps one cue in a reusable sound slot, with optional 3D placement and a finish callback that
 * fires at most once. play and update apply the listener and emitter only when an emitter is set.
 * stop and stopPlaying invoke any pending callback and then clear it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;


namespace meta.game {
	class SoundInstance {
		private int _handle = 0;
		private Cue _cue;
		private AudioListener _listener;
		private AudioEmitter _emitter;
		private SoundInstanceFinished _soundFinished;

		public bool active {
			// A cue counts as busy only while it is prepared or playing. Once it is neither, the
			// manager's scan for a free slot can hand this slot out again.
			get { return _cue != null && (_cue.IsPrepared || _cue.IsPlaying); } 
		}
		public bool stopping {
			get{return _cue != null && _cue.IsStopped && _soundFinished != null;}
		}
		public int handle {
			get { return _handle; }
		}

		
		public SoundInstance(int handle) {
			_handle = handle;
		}
		
		public void initialize(Cue cue, AudioListener listener, AudioEmitter emitter, SoundInstanceFinished sif) {
			_soundFinished = sif;
			_cue = cue;
			_listener = listener;
			_emitter = emitter;
		}	
		
		public void initialize(Cue cue, AudioListener listener, AudioEmitter emitter) {
			_cue = cue;
			_listener = listener;
			_emitter = emitter;
		}
		
		public void play() {
			if (_emitter != null) {
				_cue.Apply3D(_listener, _emitter);
			}
			_cue.Play();
		}
		
		public void stop() {
			_cue.Stop(AudioStopOptions.AsAuthored);
			stopPlaying();
		}
		
		public void stopPlaying() {
			if (_soundFinished != null) {
				_soundFinished();
				_soundFinished = null;
			}
		}
		
		public void update() {
			if (_emitter != null) {
				_cue.Apply3D(_listener, _emitter);
			}
		}
	}
}
