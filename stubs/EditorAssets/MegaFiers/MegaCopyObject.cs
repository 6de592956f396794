// Stand-in for the mesh-deformation editor asset's object copier, written from its callers in
// src/ (BallManager). Not the asset's code.
using UnityEngine;

public static class MegaCopyObject
{
	/// <summary>A deep copy of the object with its whole hierarchy, inner references pointing into the copy.</summary>
	public static GameObject DeepCopy(GameObject subject) => Object.Instantiate(subject);
}
