/*
 * Moves a node-path platform up or down on request, choosing the next or previous node by whether
 * the path's first segment rises or falls.
 */
using UnityEngine;

public class CElevator : CNodeMovingPlatform2D 
{
	[SerializeField] private CTrigger2D _actionArea;
	private int _yDir = 1;

	public override void Awake()
	{
		base.Awake();
		// This is positive when the second node sits above the first, so GoUp then advances along
		// the path; any other value reverses both methods.
		_yDir = CMath.Sign(_firstNode.Next.GetPos().y - _firstNode.GetPos().y);
	}

	public void GoUp()
	{
		if(GetState() == ResponsiveState.RESPONSIVE)
		{
			if(_yDir == 1)
			{
				GoToNext();
			}
			else
			{
				GoToPrevious();
			}
		}
	}

	public void GoDown()
	{
		if(GetState() == ResponsiveState.RESPONSIVE)
		{
			if(_yDir == 1)
			{
				GoToPrevious();
			}
			else
			{
				GoToNext();
			}
		}
	}
}
