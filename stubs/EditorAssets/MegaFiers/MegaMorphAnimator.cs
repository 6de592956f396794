// Stand-in for the mesh-deformation editor asset's morph animator, written from its callers in
// src/ (FaceControl, TrampolineDebug). It keeps the clip time only; no mesh is morphed. Not the
// asset's code.
using System.Collections.Generic;
using UnityEngine;

public class MegaMorphAnimClip
{
	public string name;
	public float start, end;

	public MegaMorphAnimClip() { }
	public MegaMorphAnimClip(string name, float start, float end) { this.name = name; this.start = start; this.end = end; }
}

public class MegaMorphAnimator : MonoBehaviour
{
	public List<MegaMorphAnimClip> clips = new List<MegaMorphAnimClip>();

	int current = -1;
	float time;

	/// <summary>Plays the clip from its start; its time then runs with Time.deltaTime and holds at its end.</summary>
	public void PlayClip(int i)
	{
		current = i;
		time = clips[i].start;
	}

	/// <summary>The current clip time (seconds, from the clip's start), 0 before any clip plays.</summary>
	public float GetTime() => time;

	void Update()
	{
		if (current >= 0) time = Mathf.Min(time + Time.deltaTime, clips[current].end);
	}
}
