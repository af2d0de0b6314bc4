using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface.System
{
  public abstract class UiState : IState
  {
    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Variables

    private Dictionary<string, Object> _stateResources;

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Abstracts

    /// <summary>
    /// Scene to load when this state is switched to.
    /// </summary>
    public abstract string SceneToLoad { get; }

    /// <summary>
    /// Code to make our resource string for spawning a UI.
    /// </summary>
    protected abstract string UiToLoad { get; }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    /// <summary>
    /// Returns a list of resources that are needed for this current state.
    /// </summary>
    /// <returns></returns>
    protected virtual string[] GetPreloadResources()
    {
      return new string[0];
    }

    /// <summary>
    /// Returns a list of resources that need to be preloaded in the background,
    /// after the initial load is finished.
    /// </summary>
    /// <returns></returns>
    protected virtual string[] GetAsyncPreloadResources()
    {
      return new string[0];
    }

    //~~~~~~~~~~~~~~~~~~~~
    #region State Switching

    /// <summary>
    /// Will start the logic of this state.
    /// </summary>
    public virtual void BeginState()
    {
      SpawnUi(UiToLoad);
      PreloadResources();
    }

    /// <summary>
    /// Will end all the logic of this state.
    /// </summary>
    public virtual void EndState()
    {
      DestroyUi();
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Resources

    /// <summary>
    /// Allows the state to preload some resources and store them locally.
    /// This speeds up the load time for some things in later processes.
    /// </summary>
    private void PreloadResources()
    {
      string[] resources = GetPreloadResources();

      _stateResources = new Dictionary<string, Object>();
      for (int ind = 0; ind < resources.Length; ind++)
      {
        string resourceName = resources[ind];

        _stateResources.Add(resourceName, Resources.Load(resourceName));
      }

      // Async Preloading
      UiControl controller = GetControl<UiControl>();

      if (controller == null)
      {
        return;
      }

      string[] asyncResources = GetAsyncPreloadResources();
      for (int ind = 0; ind < asyncResources.Length; ind++)
      {
        string resource = asyncResources[ind];

        Object loadResource = Resources.Load(resource);
        _stateResources.Add(resource, loadResource);
      }
    }

    /// <summary>
    /// Allows us to preload a resource in the background
    /// over multiple frames during a load state.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="request"></param>
    /// <returns></returns>
    private IEnumerator AsyncResourceRequest(string name, ResourceRequest request)
    {
      while (!request.isDone && _stateResources != null)
      {
        yield return null;
      }

      if (_stateResources == null)
      {
        yield break;
      }

      if (_stateResources.ContainsKey(name))
      {
        _stateResources[name] = request.asset;
      }
      else
      {
        _stateResources.Add(name, request.asset);
      }
    }

    public Object GetResource(string resource)
    {
      if (_stateResources == null)
      {
        return null;
      }

      if (!_stateResources.ContainsKey(resource))
      {
        return null;
      }

      return _stateResources[resource];
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region UI

    public virtual void Escape()
    {
    }

    #endregion
    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Parse

    protected GameObject SpawnedUi { get; private set; }

    public T GetControl<T>() where T : UiControl
    {
      return (SpawnedUi == null) ? null : SpawnedUi.GetComponent<T>();
    }

    /// <summary>
    /// Puts our UI on the canvas.
    /// </summary>
    /// <param name="resourceName">Resource name to spawn.</param>
    private void SpawnUi(string resourceName)
    {
      // Get rid of ui if there is anything left over.
      DestroyUi();

      SpawnedUi = MainCanvas.AddGameObject(resourceName, UiDepth.Panel);
    }

    /// <summary>
    /// Destroys our spawned UI.
    /// </summary>
    private void DestroyUi()
    {
      if (SpawnedUi != null)
      {
        GameObject.Destroy(SpawnedUi);
      }
    }

    #endregion
  }
}
