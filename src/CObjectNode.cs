using UnityEngine;

/// <summary>
/// Waypoint in a chain of nodes (portal loops, platform and camera rails). The scene links each node
/// to its next one; the previous one is the node whose next is this, found on first use so it is
/// ready whatever order the nodes wake in.
/// </summary>
public class CObjectNode : MonoBehaviour
{
	[SerializeField] CObjectNode _next;

	CObjectNode _previous;
	bool _previousFound;

	public CObjectNode Next { get { return _next; } }

	public CObjectNode Previous
	{
		get
		{
			if (!_previousFound)
			{
				CObjectNode[] lNodes = FindObjectsOfType<CObjectNode>();
				for (int i = 0; i < lNodes.Length; i++)
				{
					if (lNodes[i]._next == this)
					{
						_previous = lNodes[i];
						break;
					}
				}
				_previousFound = true;
			}
			return _previous;
		}
	}

	public Vector3 GetPos() { return transform.position; }
	public Quaternion GetRotation() { return transform.rotation; }
}
