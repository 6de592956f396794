// Stand-in for the game engine's animation: the legacy Animation component with its clips and
// states (time only: no curves are sampled) and the Animator's current state. Written from what
// the scripts of src/ call. Not the engine's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	/// <summary>A clip as the host makes it: its name, length in seconds and wrap mode.</summary>
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	/// <summary>A clip's playing state inside one Animation.</summary>
	public class AnimationState
	{
		internal bool playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public WrapMode wrapMode;
		public float normalizedTime;

		public float length => clip.length;

		/// <summary>A playing state moves on by dt: a Loop wraps, anything else stops at its end.</summary>
		internal void Advance(float dt)
		{
			if (!playing) return;
			normalizedTime += length > 0 ? dt / length : 1;
			if (wrapMode == WrapMode.Loop) normalizedTime = Mathf.Repeat(normalizedTime, 1);
			else if (normalizedTime >= 1) { normalizedTime = 1; playing = false; }
		}

		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();

		static Animation() { Engine.FrameStep += Tick; }

		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
		public bool IsPlaying(string name) => this[name]?.playing ?? false;

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
		}

		/// <summary>Starts the state from its beginning and stops the others.</summary>
		public bool Play(string name)
		{
			AnimationState s = Find(name);
			if (s == null) return false;
			Stop();
			s.normalizedTime = 0;
			s.playing = true;
			return true;
		}

		/// <summary>Starts the state (from its beginning) unless it already plays, and stops the others.</summary>
		public void CrossFade(string name)
		{
			AnimationState s = Find(name);
			if (s == null) return;
			if (!s.playing) s.normalizedTime = 0;
			foreach (AnimationState o in states) o.playing = o == s;
		}

		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.normalizedTime = 0; }
		public void Stop() { foreach (AnimationState s in states) s.playing = false; }

		AnimationState Find(string name)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		internal override void Cloned() { states = states.Select(s => s.Copy()).ToList(); }

		static void Tick()
		{
			foreach (GameObject go in Engine.Objects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Animation a in go.Live.OfType<Animation>())
						if (a.enabled) foreach (AnimationState s in a.states) s.Advance(Time.deltaTime);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		/// <summary>True for the current state's name, alone or after its layer's name.</summary>
		public bool IsName(string name) => name == state || name == "Base Layer." + state;
	}

	/// <summary>The state machine's current state, as set by Play; nothing is sampled.</summary>
	public class Animator : Behaviour
	{
		string state = "";
		public void Play(string stateName) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
	}
}
