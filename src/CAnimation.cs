/*
 * Serializable record of one animation step: target object, Action kind, wait flag, movement,
 * speed and time, with inspector defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class CAnimation
{
	public enum Action
	{
		WAIT,
		MOVE,
		JUMP,
		OTHER,
	}

	public	GameObject	_target;
	public	Action		_action = Action.MOVE;
	public	bool		_wait = true;
	public	Vector3		_movement = Vector3.zero;
	public	float		_speed = 10f;
	public	float		_time = 1f;
}
