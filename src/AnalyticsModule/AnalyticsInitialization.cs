/*
 * A Unity component that, on Start, keeps its GameObject across scene loads, registers the
 * analytics keys, and then wires up AnalyticsEventHandler so that fired events reach analytics.
 */
using GA.API;
using UnityEngine;

namespace AnalyticsModule
{
    public class AnalyticsInitialization : MonoBehaviour
    {
        // GA PARAMETERS
        private const string _GAME_KEY = "YOUR_GAME_KEY";
        private const string _SECRET_KEY = "YOUR_SECRET_KEY";

        private void Start()
        {
            DontDestroyOnLoad(gameObject);

            // INITIALISE GA
            Submit.SetupKeys(_GAME_KEY, _SECRET_KEY);

            //INITIALISE EVENT HANDLER
            AnalyticsEventHandler.Initialize();
        }
    }
}
