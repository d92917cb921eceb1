/*
 * Foundation pile that stacks its cards on one point; its quad can show a frame texture.
 */
using UnityEngine;

public class pileSuit : Pile
{
	public pileSuit(Vector3 position, string name) : base(position, name)
	{
	}

	public pileSuit(Vector3 position, string name, string frame, int suit) : base(position, name)
	{
		if (frame != string.Empty)
			gameobject.GetComponent<Renderer>().material.mainTexture = Resources.Load("Textures/" + frame) as Texture2D;
	}
}
