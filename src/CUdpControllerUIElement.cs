/*
 * Shows the connected object when the state is true and the disconnected object otherwise.
 */
using UnityEngine;

public class CUdpControllerUIElement : CGUIObject 
{
	[SerializeField] GameObject _connectedObj = null;
	[SerializeField] GameObject _disconnectedObj = null;

	public void SetState(bool aState)
	{
		_connectedObj.SetActive(aState);
		_disconnectedObj.SetActive(!aState);
	}
}
