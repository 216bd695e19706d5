/*
 * Loads a prefab from Resources when asked and passes the result to the caller's callback,
 * optionally instantiating it first. RequestGameObjectLoad packs its arguments into a
 * GameObjectLoadingRequest, loads synchronously through LoadingNonAsync and FinishLoadingObject,
 * and returns the request after _loading has been cleared. The manager is a persistent singleton:
 * ManageSingleton creates the host object, and Awake keeps the first instance and destroys later
 * copies.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class AsynchronousLoadingManager : MonoBehaviour {

	public static AsynchronousLoadingManager _instance;

	public static void ManageSingleton() {
		// AddComponent runs Awake on the new active object, and that Awake call is what sets
		// _instance.
		if (_instance == null)
		{
			GameObject go = new GameObject("_AsynchronousLoadingManager");
			go.AddComponent<AsynchronousLoadingManager>();
			GameObject.DontDestroyOnLoad(go);
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		else if (_instance != this)  {
			Destroy(gameObject);
		}
	}

	public GameObjectLoadingRequest RequestGameObjectLoad(string resourceName, bool instantiateOnCompletion = true, 
			Action<GameObject> callback = null, Func<Object, bool> instantiateCheck = null, bool ignoreLock = false)
	{
		GameObjectLoadingRequest request = new GameObjectLoadingRequest(resourceName, instantiateOnCompletion, callback, instantiateCheck, ignoreLock);
		LoadingNonAsync(request);
		return request;
	}

	public void StopGameObjectLoad(GameObjectLoadingRequest request) {
	}
	
	void LoadingNonAsync(GameObjectLoadingRequest request) {
		Object asset = Resources.Load(request._path);
		FinishLoadingObject(asset, request);
	}
	
	void FinishLoadingObject(Object asset, GameObjectLoadingRequest request)
	{
		if (asset != null) {
			if (request._instantiateOnCompletion) {
				GameObject go = null;
				// A rejecting instantiateCheck skips instantiation but still invokes the callback,
				// with go left null.
				if (request._instantiateCheck != null && request._instantiateCheck(asset) == false) {
					// nothing.
				}
				else
				{
					FC.Debug.Log("AsynchronousLoadingManager.Instantiate: " + request._path);
					go = Instantiate(asset) as GameObject;
				}

				if (request._callback != null) {
					request._callback(go);
				}
			} else {
				if (request._callback != null) {
					// The explicit cast throws if the loaded asset is not a GameObject.
					request._callback((GameObject)asset);
				}
			}
		} else {
			FC.Debug.LogError("AsynchronousLoadingManager: asset is null! " + request._path);
			// A failed load also calls back with null, so callbacks must accept null.
			if (request._callback != null) {
				request._callback(null);
			}
		}
		request._loading = false;
	}

}

public class GameObjectLoadingRequest {
	public string _path = string.Empty; 
	public UnityEngine.ResourceRequest _resourceRequest;
	public bool _loading = true;
	public bool _instantiateOnCompletion;
	public Action<GameObject> _callback;
	public Coroutine _coroutine;
	public Func<UnityEngine.Object, bool> _instantiateCheck;
	public bool _ignoreLock;

	/// <summary>
	/// _loading starts true and stays so until FinishLoadingObject clears it; ignoreLock is only
	/// stored here.
	/// </summary>
	public GameObjectLoadingRequest(string path, bool instantiateOnCompletion, Action<GameObject> callback = null, Func<Object, bool> instantiateCheck = null, bool ignoreLock = false) {
		_path = path;
		_resourceRequest = null;
		_callback = callback;
		_instantiateOnCompletion = instantiateOnCompletion;
		_instantiateCheck = instantiateCheck;
		_ignoreLock = ignoreLock;
	}
}
