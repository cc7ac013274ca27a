/*
 * Loads prefabs from Unity's Resources folders by path and caches them, clearing that cache on
 * each scene load. One instance is created lazily the first time current is read and kept across
 * scenes with DontDestroyOnLoad. That instance subscribes to sceneLoaded, which drops the cache
 * and asks Unity to unload unused assets. LoadPuzzle turns a puzzle number into a path and goes
 * through the same cache.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ResourceManager : MonoBehaviour {

	/// <summary>
	/// Backing field for current; Unity's == treats a destroyed instance as null, so current then
	/// builds a fresh one.
	/// </summary>
	private static ResourceManager _current; 
	
	/// <summary>
	/// Path-to-prefab cache; it is created in init and replaced by UnloadAssets.
	/// </summary>
	Dictionary<string, GameObject> gameObjectResources;

    public static ResourceManager current
    {	
		get
        {
            if (_current == null)
            {   
				var gameObject = new GameObject();
				gameObject.name = "ResourceManager";
				DontDestroyOnLoad(gameObject);
				_current = gameObject.AddComponent<ResourceManager>();
				// init must run before any load call, because it creates the dictionary and the
				// sceneLoaded subscription.
				_current.init();
			}
			return _current;
		}
	}

	private void init () {
        gameObjectResources = new Dictionary<string, GameObject>();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

	/// <summary>
	/// The first request for a path calls Resources.Load and stores the result, even when no asset
	/// exists there and the result is null. Later calls return the cached entry until the cache is
	/// reset.
	/// </summary>
	public GameObject LoadGameObject( string path){
        if (!gameObjectResources.ContainsKey(path))
        {
            gameObjectResources[path] = (GameObject) Resources.Load(path);
        }
		return gameObjectResources[path];
	}

	/// <summary>
	/// Indices 0 to 16 map to fixed puzzle names under Puzzles/; any other index leaves the name
	/// empty and requests the path "Puzzles/".
	/// </summary>
	public GameObject LoadPuzzle(int index)
    {
        string puzzleName = string.Empty;

        switch (index)
        {
            case 0: puzzleName = "Ship"; break;
            case 1: puzzleName = "Skull"; break;
            case 2: puzzleName = "Chest"; break;
            case 3: puzzleName = "Dagger"; break;
            case 4: puzzleName = "Sword"; break;
            case 5: puzzleName = "Crate"; break;
            case 6: puzzleName = "Fire"; break;
            case 7: puzzleName = "Inferno"; break;
            case 8: puzzleName = "Switch"; break;
            case 9: puzzleName = "GemPuzzle"; break;
            case 10: puzzleName = "MysteryPuzzle"; break;
            case 11: puzzleName = "SwitchSmall"; break;
            case 12: puzzleName = "SkullReplace"; break;
            case 13: puzzleName = "Ghost"; break;
            case 14: puzzleName = "Bat"; break;
            case 15: puzzleName = "MysteryPuzzle2"; break;
            case 16: puzzleName = "MysteryPuzzle3"; break;
        }
        return LoadGameObject("Puzzles/" + puzzleName);
    }
	
	/// <summary>
	/// Drops the cached references first, so Resources.UnloadUnusedAssets can release assets that
	/// only this cache held; that unload runs asynchronously.
	/// </summary>
	public void UnloadAssets () {
	   	if(gameObjectResources != null)
			gameObjectResources = new Dictionary<string, GameObject>();
		Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Subscribed in init, so every scene load empties the cache.
    /// </summary>
    private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        UnloadAssets();
    }
}
