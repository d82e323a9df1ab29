/*
 * Wraps SceneManager loading by build index, plus a transition that first loads a configurable
 * intermediate scene and then the requested one. TransitionToScene creates a persistent host
 * object when none exists to run that coroutine; the async loaders record the requested index in
 * lastLoadedScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class CSceneTransitions : MonoBehaviour
{
    public static int lastLoadedScene { get; private set; }
    static CSceneTransitions _levelManager;
    private static int _transitionScene = 0;

    public static void SetTransitionScene(int aScene)
    {
        _transitionScene = aScene;
    }

    public static void Load(int aScene)
    {
        SceneManager.LoadScene(aScene);
    }

    public static void TransitionToScene(int aScene)
    {
        if (_levelManager == null) 
        {
            GameObject obj = new GameObject("LevelManager");
            _levelManager = obj.AddComponent<CSceneTransitions> ();
            DontDestroyOnLoad (obj);
        }

        _levelManager.StartCoroutine (_levelManager.InnerLoad (aScene));
    }

    IEnumerator InnerLoad(int aScene)
    {
        // The intermediate scene replaces the current one; waiting a frame lets it load before the
        // target loads asynchronously, then the host destroys itself so the next transition
        // creates a new host.
        SceneManager.LoadScene(_transitionScene);

        // Wait for level to load
        yield return null;

        SceneManager.LoadSceneAsync(aScene);
        Destroy(gameObject);
    }

    public static AsyncOperation LoadSceneAsync(int aScene)
    {
        lastLoadedScene = aScene; 
        return SceneManager.LoadSceneAsync(aScene, LoadSceneMode.Single);
    }

    public static AsyncOperation LoadSceneAdditiveAsync(int aScene)
    {
        lastLoadedScene = aScene;
        return SceneManager.LoadSceneAsync(aScene, LoadSceneMode.Additive);
    }

    public static void UnloadScene(int aScene)
    {
        SceneManager.UnloadScene(aScene);
    }

    public delegate AsyncOperation AsyncLoadFunction(int aScene);
}
