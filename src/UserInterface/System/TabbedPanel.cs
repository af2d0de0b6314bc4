using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.System
{
  public class TabbedPanel : MonoBehaviour
  {
    [Serializable]
    private struct TabData
    {
      public Button tab;
      public GameObject panel;
    }

    [SerializeField] private TabData[] _tabs;

    private int _activeTab = -1;

    private void Start()
    {
      for (int ind = 0; ind < _tabs.Length; ind++)
      {
        TabData activeData = _tabs[ind];
        activeData.panel.SetActive(false);
      }
    }

    public int ActiveTab
    {
      get { return _activeTab; }
    }

    /// <summary>
    /// The main entry function for controlling tabs. Simple set the index and that one will turn on. 
    /// If that tab is already one, we'll turn it off.
    /// </summary>
    /// <param name="newTab"></param>
    public void ChangeTab(int newTab = -1)
    {
      if (_tabs == null)
      {
        return;
      }

      if (newTab == _activeTab)
      {
        DeactivateTab(newTab);
        return;
      }

      if (_activeTab >= 0 && _activeTab < _tabs.Length)
      {
        DeactivateTab(_activeTab);
      }

      ActivateTab(newTab);
    }

    private void ActivateTab(int tab)
    {
      if (_tabs == null || tab < 0 || tab >= _tabs.Length)
      {
        return;
      }

      TabData activeData = _tabs[tab];
      activeData.panel.SetActive(true);

      _activeTab = tab;
    }

    private void DeactivateTab(int tab)
    {
      if (_tabs == null || tab < 0 || tab >= _tabs.Length)
      {
        return;
      }

      TabData activeData = _tabs[tab];
      activeData.panel.SetActive(false);

      _activeTab = -1;
    }
  }
}
