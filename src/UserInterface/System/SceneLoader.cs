/*
 * Loads a scene asynchronously from a temporary object that survives the scene switch. ChangeScene
 * creates the persistent "Scene Loader" object, whose coroutine waits for the load, runs the
 * optional callback, then destroys its own object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UserInterface.System
{
	public class SceneLoader : MonoBehaviour
	{
		public static void ChangeScene(string toScene, Action callback)
		{
			GameObject obj = new GameObject();
			// Without this, the scene change would destroy the loader before its coroutine could
			// finish and call back.
			DontDestroyOnLoad(obj);

			obj.name = "Scene Loader";
			SceneLoader loader = obj.AddComponent<SceneLoader>();
			loader.StartLoadCoroutine(toScene, callback);
		}

		public void StartLoadCoroutine(string toScene, Action callback)
		{
			StartCoroutine( SceneLoad( toScene, callback ) );
		}


		private IEnumerator SceneLoad(string toScene, Action callback = null)
		{
			// Do all of our async loading here.
			AsyncOperation async = Application.LoadLevelAsync(toScene);
			yield return async;

			if (callback != null)
			{
				callback();
			}

			Destroy(gameObject);
		}
	}
}
