using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using UnityEngine;

/// <summary>
/// The Reachability class checks for internet connectivity by pinging an internet address, and sets a flag in accordance with the result.
/// </summary>
public class Reachability : MonoBehaviour
{
	// CONSTANTS
	private const float	_FORCE_OFFLINE_INTERVAL = 900f; // 900 seconds = 15 minutes
	private const float _TIME_OUT = 2f; // 2 seconds wait for ping
	private const float _PING_INTERVAL = 2.5f; // 2.5 seconds ping server test interval

	// SINGLETON
	private static Reachability _instance;

	// INITIALIZERS
	[SerializeField] private bool _debugMode;
	[SerializeField] private bool _offlineMode;
	[SerializeField] private string _serverHostName = "google.com";
	[SerializeField] private string _facebookHostName = "integrated-plugin-canvas-rsrc.fbsbx.com";
	private static bool _initialServerCheck = true;
	private static bool _pingInProgress = false;
	private static DateTime _offlineModeStart = DateTime.MinValue;
	private static bool _isServerReachable;

	private static int _successChecks;
	private static int _failChecks;

	public static int totalChecks;

	private static float _totalTime;

	// PUBLIC
	public static bool IsServerReachable
	{
		get { return IsOfflineMode() ? false : _isServerReachable; }
		private set { _isServerReachable = value; }
	}

	public static int SuccessChecks
	{
		get { return _successChecks; }
		private set { totalChecks++; _successChecks = value; }
	}

	public static int FailChecks
	{
		get { return _failChecks; }
		private set { totalChecks++; _failChecks = value; }
	}

	public static float TotalTime
	{
		get { return _totalTime; }
		set { _totalTime = value; }
	}

	public static float AverageTime { get { return TotalTime/totalChecks; } }

	public static string FacebookHostName
	{
		get { return _instance._facebookHostName; }
	}

	public static bool ForcedOfflineMode
	{
		get{ return _instance._offlineMode; }
		private set { _instance._offlineMode = value; }
	}

	// PRIVATE
	private string _serverIpAddress;	// The IP address to which to ping
	private float _startTime;			// For measuring the time it takes to connect to the IP address.
	private Ping _ping;					// Class to ping an IP address

	// Resolving requests per second
	private static int _frameLocks;

	private void Awake ()
	{
		_instance = this;
	}

	private void Start ()
	{
		StartCoroutine ("StartPing");
	}

	private IEnumerator StartPing()
	{
		while (true)
		{
			switch(Application.internetReachability)
			{
				case NetworkReachability.ReachableViaCarrierDataNetwork:
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					if (!_initialServerCheck && !_pingInProgress)
					{
						StartCoroutine ("PingServer");
					}
					// Non-Coroutine Version
					else if (_initialServerCheck && !_pingInProgress)
					{
						InitialPing();
					}
				break;
				case NetworkReachability.NotReachable:
					_initialServerCheck = false;
					IsServerReachable = false;
					FailChecks++;
					if (_debugMode || Log.Validate(Log.Type.Server, Log.Verbosity.Warning)) 
						Debug.LogWarning("Reachability : Server Not Reachable");
				break;
			}
			yield return new WaitForSeconds (_PING_INTERVAL);
		}
	}

	private IEnumerator PingServer()
	{
		_startTime = Time.realtimeSinceStartup;

		try
		{
			// Retrieve host IP
			if(string.IsNullOrEmpty(_serverIpAddress))
				_serverIpAddress = Dns.GetHostEntry (_serverHostName).AddressList [0].ToString ();
			_ping = new Ping(_serverIpAddress);

			_pingInProgress = true;
		}
		catch (SocketException exception)
		{
			if (_debugMode || Log.Validate(Log.Type.Server, Log.Verbosity.Error)) 
				Debug.LogWarning ("Reachability : Exception: " + exception);
			FrameDelocker();
		}
		catch (Exception exception)
		{
			if (_debugMode || Log.Validate(Log.Type.Server, Log.Verbosity.Error)) 
				Debug.LogWarning ("Reachability : Exception: " + exception);
			IsServerReachable = false;
			_pingInProgress = false;
			FailChecks++;
		}
		if (_pingInProgress)
		{
			// Wait until time out or ping is done
			while (!_ping.isDone && Time.realtimeSinceStartup - _startTime < _TIME_OUT)
			{
				yield return null;
			}

			if(_ping.isDone)
			{
				IsServerReachable = true;
				SuccessChecks++;
			}
			else
			{
				IsServerReachable = false;
				FailChecks++;
			}
			_pingInProgress = false;

			TotalTime += Time.realtimeSinceStartup - _startTime;

			if (_debugMode)
				Debug.Log (string.Format ("Reachability : {0} - [Time : {1}] - [Average : {2}]",
				(_ping.isDone ? "Server Is Reachable" : "Server Not Reachable"), (Time.realtimeSinceStartup - _startTime), AverageTime));
		}
	}

	private void InitialPing()
	{
		_initialServerCheck = false;
		float waited = 0f;  // Used to leave if host cannot be found

		try
		{
			// Retrieve host IP
			_serverIpAddress = Dns.GetHostEntry (_serverHostName).AddressList [0].ToString ();
			_ping = new Ping(_serverIpAddress);

			_pingInProgress = true;
		}
		catch (SocketException exception)
		{
			if (_debugMode || Log.Validate(Log.Type.Server, Log.Verbosity.Error)) 
				Debug.LogWarning ("Reachability : Exception: " + exception);
			FrameDelocker();
		}
		catch (Exception exception)
		{
			if (_debugMode || Log.Validate(Log.Type.Server, Log.Verbosity.Error)) 
				Debug.LogWarning ("Reachability : Exception: " + exception);
			IsServerReachable = false;
			_pingInProgress = false;
			FailChecks++;
		}
		if (_pingInProgress)
		{
			// Blocking wait, no coroutine
			while (!_ping.isDone && waited < _TIME_OUT)
			{
				waited += 0.1f;
				System.Threading.Thread.Sleep(100);
			}

			if(_ping.isDone)
			{
				IsServerReachable = true;
				SuccessChecks++;
			}
			else
			{
				IsServerReachable = false;
				FailChecks++;
			}
			_pingInProgress = false;

			TotalTime += Time.realtimeSinceStartup - _startTime;

			if (_debugMode)
				Debug.Log (string.Format ("Reachability : {0} - [Time : {1}] - [Average : {2}]",
				(_ping.isDone ? "Server Is Reachable" : "Server Not Reachable"), (Time.realtimeSinceStartup - _startTime), AverageTime));
		}
	}

	private static void FrameDelocker()
	{
		_frameLocks++;
		if (_frameLocks >= 2)
		{
			TempOfflineMode();
			_frameLocks = 0;
		}
	}

	/// <summary>
	/// Check if we're in offline mode time. Offline mode is set when requests per second exceed or user forcibly places the game in offline mode for debugging.
	/// Offline mode is temporary and will read as true. If this is false, game will check for connection to the server.
	/// </summary>
	/// <returns><c>true</c>, if we're in offline mode, <c>false</c> if connectivity should run the rest of this bool.</returns>
	private static bool IsOfflineMode()
	{
		if (ForcedOfflineMode)
		{
			if(_instance._debugMode || Log.Validate (Log.Type.Server, Log.Verbosity.Warning))
				Debug.LogWarning ("Reachability : IsOfflineMode()");
			TimeSpan interval = TimeSpan.FromSeconds (_FORCE_OFFLINE_INTERVAL);
			if (_offlineModeStart == DateTime.MinValue)
				return true;
			if (DateTime.UtcNow - _offlineModeStart > interval)
			{
				ForcedOfflineMode = false;
				_offlineModeStart = DateTime.MinValue;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Places the game in offline mode temporarily, starting now.
	/// </summary>
	public static void TempOfflineMode()
	{
		if(_instance._debugMode || Log.Validate (Log.Type.Server, Log.Verbosity.Warning))
			Debug.LogWarning ("Reachability : ForceOfflineMode()");
		_offlineModeStart = DateTime.UtcNow;
		ForcedOfflineMode = true;
	}
		
	public static void ShowOfflinePopup()
	{
		UserInterface.System.PopupMachine.Spawn (
			new GenericTextPopup(
				I2.Loc.ScriptLocalization.Get ("OFFLINE_Title"),
				I2.Loc.ScriptLocalization.Get ("OFFLINE_Body"),
				I2.Loc.ScriptLocalization.Get ("OFFLINE_Okay"),
				null));
	}
}
