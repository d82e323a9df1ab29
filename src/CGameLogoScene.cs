/*
 * Logo scene that jumps to a configuration scene when the base class reports the configured
 * argument, skipping the normal logo flow.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class CGameLogoScene : CLogoScene
{
	[SerializeField]
	int _configScene = 0;
	
	[SerializeField]
	string _inputArgument = "input";
	
	public Object configSceneAsset = null;
	
	protected override void Awake()
	{
        base.Awake();

        if(HasArgument(_inputArgument))
        {
			CGlobalValues.loadConfigMode = true;
			SceneManager.LoadScene(_configScene);
		}
	}
	
	protected override void Start()
	{
		// Config mode skips base Start and only sets the loaded flag.
		if( CGlobalValues.loadConfigMode )
		{
			_loaded = true;
		}
		else
		{
			base.Start();
		}
	}
}
