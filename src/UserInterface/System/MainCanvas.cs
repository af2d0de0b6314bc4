using UnityEngine;

namespace UserInterface.System
{
	internal class MainCanvas
	{
		private const float _DEPTH_INCREMENT = -200f;

		/// <summary>
		/// Global instance of <see cref="MainCanvas"/>.
		/// </summary>
		/// <value>The instance.</value>
		private static MainCanvas _instance;

		/// <summary>
		/// Cached mainCanvas object
		/// </summary>
		private RectTransform _mainCanvas;

		/// <summary>
		/// The depth container that is cloned
		/// </summary>
		private GameObject _depthContainer;

		/// <summary>
		/// Ensures depths have been created
		/// </summary>
		private MainCanvas()
		{
			CreateDepthLevels();
		}

		/// <summary>
		/// Gets the global instance for <see cref="MainCanvas"/>.
		/// </summary>
		public static MainCanvas Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				_instance = new MainCanvas();
				return _instance;
			}
		}

		public RectTransform Main
		{
			get
			{
				if (_mainCanvas != null)
				{
					return _mainCanvas;
				}

				GameObject getRes = Resources.Load<GameObject>("MainUiCanvas");
				GameObject getSpawn = GameObject.Instantiate(getRes);

				if (getSpawn == null)
				{
					Debug.LogError("MAIN CANVAS UNABLE TO SPAWN");
					return _mainCanvas;
				}

				getSpawn.name = "UI";

				//Make sure UI is above the backgrounds
				getSpawn.transform.SetAsLastSibling();

				Canvas canvas = getSpawn.GetComponentInChildren<Canvas>();
				if (canvas == null)
				{
					Debug.LogError("No UI canvas found!");
					return null;
				}

				_mainCanvas = canvas.GetComponent<RectTransform>();
				return _mainCanvas;
			}
		}

		private GameObject DepthContainer
		{
			get
			{
				if (_depthContainer != null)
				{
					return _depthContainer;
				}

				_depthContainer = Resources.Load<GameObject>("DepthContainer");
				if (_depthContainer == null)
				{
					Debug.LogError("No depth container resource found!");
				}

				return _depthContainer;
			}
		}

		/// <summary>
		/// Gets or sets the depth levels.
		/// </summary>
		/// <value>The depth levels.</value>
		private Transform[] DepthLevels { get; set; }
		
		/// <summary>
		/// Sets up the depth levels
		/// </summary>
		private void CreateDepthLevels()
		{
			float changeBy = 0f;
			DepthLevels = new Transform[global::System.Enum.GetNames(typeof(UiDepth)).Length];
			for (int i = 0; i < DepthLevels.Length; ++i)
			{
				GameObject newDepth = AddGameObject(DepthContainer, Main, ((UiDepth)i).ToString());
		        if (newDepth != null)
		        {
                    DepthLevels[i] = newDepth.transform;
                    DepthLevels[i].localPosition += new Vector3(0f, 0f, changeBy);
                    changeBy += _DEPTH_INCREMENT;
                }
			}
		}

		/// <summary>
		/// Creates a new instance of the game object passed
		/// </summary>
		/// <param name="toAdd"> The gameobject</param>
		/// <param name="depth">New object depth</param>
		/// <returns></returns>
		public static GameObject AddGameObject(GameObject toAdd, UiDepth depth, string toName = null)
		{
			return AddGameObject(toAdd, Instance.DepthLevels[(int)depth], toName);
		}


		/// <summary>
		/// Creates a new instance of the gameobject passed and gets reference to
		/// the correct resource
		/// </summary>
		/// <typeparam name="T"> The object reference type</typeparam>
		/// <param name="toAdd"> The object to create</param>
		/// <param name="depth">New object depth</param>
		/// <returns></returns>
		public static T Add<T>(T toAdd, UiDepth depth, string toName = null) where T : MonoBehaviour
		{
			return Add<T>(toAdd, Instance.DepthLevels[(int)depth], toName);
		}

		/// <summary>
		/// Creates a new instance of the game object passed, attempts to load it from state if avaliable
		/// Otherwise, load from resources
		/// </summary>
		/// <param name="toAdd"> The gameobject as string</param>
		/// <param name="depth">New object depth</param>
		/// <returns></returns>
		public static GameObject AddGameObject(string toAdd, UiDepth depth, string toName = null)
		{
			GameObject useObj;

            // Check the resource cache of the current state
            if (StateMachine.State is UiState)
            {
                UiState getState = StateMachine.State as UiState;
                UnityEngine.Object checkResource = getState.GetResource(toAdd);
                if (checkResource is GameObject)
                {
                    useObj = checkResource as GameObject;
                }
                else
                {
                    useObj = Resources.Load<GameObject>(toAdd);
                }
            }
            else
            {
                useObj = Resources.Load<GameObject>(toAdd);
            }

			return AddGameObject(useObj, Instance.DepthLevels[(int)depth], toName);
		}

		/// <summary>
		/// Creates a new instance of the gameobject passed and gets reference to
		/// the correct component/UnityEngine.Object. Attempts to load it from state if avaliable
		/// Otherwise, load from resources
		/// </summary>
		/// <typeparam name="T">The UnityEngine.Object referece type</typeparam>
		/// <param name="toAdd"> The object to create as string</param>
		/// <param name="depth">New object depth</param>
		/// <returns>New instance of passed object</returns>
		public static T Add<T>(string toAdd, UiDepth depth, string toName = null) where T : MonoBehaviour
		{
			T useObj;

            // Check the resource cache of the current state
            if (StateMachine.State is UiState)
            {
                UiState getState = StateMachine.State as UiState;
                UnityEngine.Object checkResource = getState.GetResource(toAdd);
                if (checkResource is T)
                {
                    useObj = checkResource as T;
                }
                else
                {
                    useObj = Resources.Load<T>(toAdd);
                }
            }
            else
            {
                useObj = Resources.Load<T>(toAdd);
            }

			return Add<T>(useObj, Instance.DepthLevels[(int)depth], toName);
		}

		/// <summary>
		/// Adds the passed gameobject to the canvas object that is annotated
		/// with a set uiDepth
		/// </summary>
		/// <param name="toAdd">The gameobject to add to the ui</param>
		/// <param name="useParent">The parent to add the item to</param>
		/// <param name="toName">Optional name parameter</param>
		/// <param name="lastSibling">Whether to set the object as last sibling or first sibling</param>
		/// <returns>The game object spawned or null</returns>
		private static GameObject AddGameObject(GameObject toAdd, Transform useParent, 
			string toName = null, bool lastSibling = true)
		{
			if (useParent == null)
			{
				return null;
			}

			// Create the object
			GameObject newObject = MonoBehaviour.Instantiate(toAdd);
			if (newObject == null)
			{
				return null;
			}

			// Add to the depth
			RectTransform newTransform = newObject.GetComponent<RectTransform>();

			if (newTransform == null)
			{
				Debug.LogError("Spawned ui did not have a rect transform! Removing.");
				MonoBehaviour.Destroy(newObject);
				return null;
			}

			newTransform.SetParent(useParent, false);
			newTransform.position = useParent.position;
			if (lastSibling)
			{
				newTransform.SetAsLastSibling();
			}
			else
			{
				newTransform.SetAsFirstSibling();
			}

			if (toName != null)
			{
				newObject.name = toName;
			}

			return newObject;
		}

		/// <summary>
		/// Returns reference to new object
		/// </summary>
		/// <typeparam name="T">Component (UnityEngine.Object) reference or </typeparam>
		/// <param name="toAdd"></param>
		/// <param name="useParent"></param>
		/// <returns></returns>
		public static T Add<T>(T toAdd, Transform useParent, 
			string toName = null, bool lastSibling = true) where T : MonoBehaviour
		{
			GameObject newGO = AddGameObject(toAdd.gameObject, useParent.transform, toName, lastSibling);
			if (newGO == null)
			{
				return null;
			}

			// Check component
			T newComponent = newGO.GetComponent<T>();
			if (newComponent != null)
			{
				return newComponent;
			}
			
			Debug.LogError("Spawned ui did not have requested component! Removing.");
			Object.Destroy(newGO);
			return null;
		}

		/// <summary>
		/// Binds to try to cover the whole anchor without stretching
		/// </summary>
		/// <param name="panel"></param>
		private static void UnbindPanelAnchor(RectTransform panel)
		{
			// bundles the  panel to the bottom corner
			panel.localScale	= new Vector3(1.0f, 1.0f, 1.0f);
			panel.sizeDelta 	= new Vector2(0.0f, 0.0f);
			panel.anchorMin 	= new Vector2(0.0f, 0.0f);
			panel.anchorMax 	= new Vector2(1.0f, 1.0f);
			panel.anchoredPosition = new Vector2(0f, 0f);
		}
	}
}
