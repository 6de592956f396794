// Stand-in for the 2D sprite editor asset's sprite component, written from its callers in src/
// (GameManager, Tutorial). Sprites are not drawn; the component keeps the sprite chosen and its
// scale. Not the asset's code.
using System;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	/// <summary>The names of the sprites of the sprite's collection; a sprite id is an index into it.</summary>
	public string[] spriteNames = new string[0];
	public int spriteId;
	public Vector3 scale = Vector3.one;

	/// <summary>The id of the sprite with that name, -1 when the collection has none.</summary>
	public int GetSpriteIdByName(string name) => Array.IndexOf(spriteNames, name);
}
