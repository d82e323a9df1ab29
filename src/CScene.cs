using UnityEngine;

/// <summary>
/// Base for scene controllers; registers itself with CGame in Start so the game updates it.
/// </summary>
public class CScene : MonoBehaviour
{
	// Awake is called when the script instance is being loaded
	protected virtual void Awake()
	{
	}

	// Use this for initialization
	protected virtual void Start ()
	{
		// Without a CGame the scene never gets APIInit or APIUpdate.
		if(CGame.Inst != null)
			CGame.Inst.SetScene(this);
	}

	public virtual void APIInit()
	{
	}

	public virtual void APIUpdate()
	{
	}
}
