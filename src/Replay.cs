/*
 * Serializable record of one replay: its kind, importance, captured frames and owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Replay
{
	public enum Type
	{
		KILL = 0,
	}

	public Replay.Type type;

	public float importance;

	public Texture2D[] sequence;

	public Queue<RenderTexture> queue;

	public int owner = -1;
}
