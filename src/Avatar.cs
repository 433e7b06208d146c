/*
 * Pairs a texture with a player id string in one value type.
 */
using UnityEngine;

public struct Avatar {
	public Texture2D texture;
	public string playerId;
}
