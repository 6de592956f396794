// Stand-in for the game engine's sound: clips with a length, sources that play them for that long
// in scaled time (nothing is heard), and the listener's pause. Written from what the scripts of src/
// call. Not the engine's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A clip as the host makes it: its name and length in seconds.</summary>
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		/// <summary>While true, no source moves on.</summary>
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		bool playing;
		float left;
		List<float> shots = new List<float>();

		static AudioSource() { Engine.FrameStep += Tick; }

		/// <summary>True while the clip plays (its length has not passed, or it loops) or a one-shot still sounds.</summary>
		public bool isPlaying => playing && (loop || left > 0) || shots.Count > 0;

		public void Play()
		{
			if (!clip || !isActiveAndEnabled) return;
			playing = true;
			left = clip.length;
		}
		public void PlayOneShot(AudioClip shot, float volumeScale = 1)
		{
			if (shot && isActiveAndEnabled && shot.length > 0) shots.Add(shot.length);
		}
		public void Stop() { playing = false; shots.Clear(); }

		internal override void Cloned() { shots = new List<float>(shots); }

		static void Tick()
		{
			if (AudioListener.pause) return;
			float dt = Time.deltaTime;
			foreach (GameObject go in Engine.Objects.ToList())
				foreach (AudioSource s in go.Live.OfType<AudioSource>())
				{
					if (!s.isActiveAndEnabled) { s.Stop(); continue; }
					s.left -= dt;
					if (s.playing && !s.loop && s.left <= 0) s.playing = false;
					for (int i = s.shots.Count - 1; i >= 0; i--) if ((s.shots[i] -= dt) <= 0) s.shots.RemoveAt(i);
				}
		}
	}
}
