using UnityEngine;

namespace UserInterface.System
{
	public class ResolutionDetector : MonoBehaviour
	{
		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Statics

		private static ResolutionDetector _instance = null;

    #endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Definition

    public delegate void ResolutionUpdate( IntVector2 newRes, bool isPortrait );

		// Events
		private event ResolutionUpdate _ResolutionChanged;

		/// <summary>
		/// Public event that the singleton passes over.
		/// </summary>
		public static event ResolutionUpdate ResolutionChanged {
			add { Instance._ResolutionChanged += value; }
			remove
			{ 
				if ( _instance == null )
				{
					return;
				}
				
				Instance._ResolutionChanged -= value; 
			}
		}

		#endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Instance

		/// <summary>
		/// Will tell us whether our detector has been initialized yet.
		/// </summary>
		public static bool IsInitialized
		{
			get
			{
				return _instance != null;
			}
		}

		/// <summary>
		/// Singleton's instance variable. This variable can be used to access the singleton.
		/// </summary>
		public static ResolutionDetector Instance
		{
			get
			{
				if ( _instance != null )
				{
					return _instance;
				}

				GameObject obj = new GameObject( "ResolutionDetector" );
				DontDestroyOnLoad( obj );

				_instance = obj.AddComponent<ResolutionDetector>();
				_instance.Init();
				return _instance;
			}
    }

    #endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Statics

    /// <summary>
    /// Checks to see if our screen is in portrait mode.
    /// </summary>
    /// <returns></returns>
    public static bool IsPortrait()
		{
			IntVector2 currentResolution = Instance.CurrentResolution;

			return currentResolution.x < currentResolution.y;
		}

    #endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Variables

    /// <summary>
    /// Keeps track of our current resolution.
    /// </summary>
		public IntVector2 CurrentResolution { get; private set; }

    #endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Methods

    /// <summary>
    /// Sets up this component so that it can properly track the resolution.
    /// </summary>
		private void Init()
		{
      CurrentResolution = new IntVector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Checks to see if the resolution has changed, then notifies others if it has.
    /// </summary>
		private void Update()
		{
			// First check if we need to go any further.
			if ( Screen.width == CurrentResolution.x && Screen.height == CurrentResolution.y )
			{
				return;
			}

      // Otherwise update the resolution
      CurrentResolution = new IntVector2(Screen.width, Screen.height);

      // Check to see if any other entities need notification.
			if ( _ResolutionChanged != null )
			{
				_ResolutionChanged( CurrentResolution, CurrentResolution.x < CurrentResolution.y );
			}
		}

    #endregion
  }
}
