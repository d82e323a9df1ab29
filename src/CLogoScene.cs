/*
 * Shows a chain of logo transitions while the main scene loads in the background with activation
 * held back. Update starts the load on its first frame and advances when the current transition
 * reports done or a non-mouse key is pressed. Advancing past the last logo lets the scene activate
 * and stops further updates.
 */
using UnityEngine;

public class CLogoScene : MonoBehaviour
{
    public Object mainSceneAsset;
    [SerializeField]
    int _mainScene;
    [SerializeField]
    CLogoTransition[] _transitions;

    protected bool _loaded;
    AsyncOperation _operation;

    int _currentLogo;
    string[] _arguments;

    protected virtual void Awake()
    {
        _arguments = System.Environment.GetCommandLineArgs();
        _loaded = false;
        // Time.timeScale is global and outlives scene loads, so it is reset here.
        Time.timeScale = 1;
    }

    protected virtual void Start()
    {
        _currentLogo = 0;

        for (int i = 0; i < _transitions.Length; i++)
        {
            _transitions[i].gameObject.SetActive(false);
        }

        _transitions[_currentLogo].StartTransition();
    }

    void Update()
    {
        if (_loaded)
            return;

        if (_operation == null)
        {
            _loaded = false;
            _operation = CSceneTransitions.LoadSceneAsync(_mainScene);
            // Holding activation keeps the logos on screen even after loading finishes; NextLogo
            // releases it.
            _operation.allowSceneActivation = false;
        }

        if (Input.anyKeyDown
        && !Input.GetMouseButtonDown(0)
        && !Input.GetMouseButtonDown(1)
        && !Input.GetMouseButtonDown(2))
            NextLogo();

        if (_transitions[_currentLogo].IsDone())
            NextLogo();
    }

    void NextLogo()
    {
        if (_currentLogo + 1 >= _transitions.Length)
        {
            _operation.allowSceneActivation = true;
            _loaded = true;
        }
        else
        {
            _transitions[_currentLogo].EndTransition();
            _currentLogo++;
            _transitions[_currentLogo].StartTransition();
        }
    }

    public string[] GetArguments()
    {
        return _arguments;
    }

    public bool HasArgument(string aArg)
    {
        for (int i = 0; i < _arguments.Length; i++)
        {
            // This is an exact string match, and index 0 of GetCommandLineArgs is the program
            // path.
            if (_arguments[i] == aArg) return true;
        }

        return false;
    }
}
