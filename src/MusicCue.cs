/*
 * Wraps one looping music stream with a fade-out. Play restarts the stream at full level, and
 * Fadeout only switches an active cue to fading. Each Update then lowers fadeModifier through
 * Helpers.Transition and stops the stream once it reaches zero. Update sets the volume before
 * adjusting the fade, so the applied level lags one call behind.
 */
using SFML.Audio;

namespace bounty1
{
	class MusicCue
	{
		enum MusicState : int
		{
			dormant, active, fadeOut
		}
		
		//Music playing constants
		const float MUSICFADETIME = 2.0f;

		Music cue;
		
		string name;
		public string Name { get { return name; } }
		
		string filename;
		public string Filename { get { return filename; } }
		
		float fadeModifier;
		MusicState musicState;
		
		public MusicCue(string name, string filename)
		{
			this.name = name;
			this.filename = filename;
		}
		
		/// <summary>
		/// Returns false when the Music constructor throws, which leaves cue unset.
		/// </summary>
		public bool Initialize(string fullpath)
		{
			try
			{
				cue = new Music(fullpath);
				cue.Loop = true;
			}
			catch
			{
				return false;
			}
			return true;
		}
		
		public void Update(int elapsedTime, int volume)
		{
			//calculate volume
			cue.Volume = (volume * fadeModifier) * AudioManager.SystemVolumeModifier;
			
			if (musicState == MusicState.fadeOut)
			{
				if (fadeModifier > 0)
				{
					fadeModifier = Helpers.Transition(elapsedTime, fadeModifier, -MUSICFADETIME);
					if (fadeModifier <= 0)
					{
						cue.Stop();
					}
				}
			}
		}
		
		public void Kill()
		{
			if (cue.Status == SoundStatus.Playing)
			{
				cue.Stop();
			}
		}
		
		public void Fadeout()
		{
			if (musicState == MusicState.active)
			{
				musicState = MusicState.fadeOut;
			}
		}
		
		public void Play()
		{
			musicState = MusicState.active;
			fadeModifier = 1.0f;
			
			if (cue.Status == SoundStatus.Playing)
			{
				cue.Stop();
			}
			cue.Play();
		}
	}
}
