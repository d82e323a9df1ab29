/*
 * Makes a special item wrap around the camera view instead of dying at the arena edge. After each
 * move, crossing a camera border teleports it to the opposite border, with a pooled portal effect
 * at both the exit and the entry point. At most one wrap happens per frame, and vertical crossings
 * are checked before horizontal ones.
 */
using UnityEngine;

public class CWrappingItem : CSpecialItem
{
	protected override void BasicTranslate()
	{
		base.BasicTranslate();

		// Portals turn 0 for vertical wraps and 90 for horizontal ones; each pair is played before
		// and after the position change.
		if(GetPosY() < CGameManager.Inst.GetCameraBorderBot())
		{
			CEnemyRespawnPortal tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(0);

			SetPosY(CGameManager.Inst.GetCameraBorderTop());

			tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(0);

			// Without this, the next CheckCollisions would sweep a box across the whole view
			// between the old and the new position.
			_skipFrameCheck = true;
		}
		else if (GetPosY() > CGameManager.Inst.GetCameraBorderTop())
		{
			CEnemyRespawnPortal tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(0);

			SetPosY(CGameManager.Inst.GetCameraBorderBot());

			tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(0);

			_skipFrameCheck = true;
		}
		else if(GetPosX() < CGameManager.Inst.GetCameraBorderLeft())
		{
			CEnemyRespawnPortal tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(90);

			SetPosX(CGameManager.Inst.GetCameraBorderRight());

			tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(90);

			_skipFrameCheck = true;
		}
		else if (GetPosX() > CGameManager.Inst.GetCameraBorderRight())
		{
			CEnemyRespawnPortal tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(90);

			SetPosX(CGameManager.Inst.GetCameraBorderLeft());

			tPortal = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();
			tPortal.Play(GetCenter());
			tPortal.Rotate(90);

			_skipFrameCheck = true;
		}
	}

	/// <summary>
	/// Wrapping replaces the arena bounds kill, so this item never dies from leaving the arena.
	/// </summary>
	protected override bool IsOutOfBounds()
	{
		return false;
	}
}
