/*
 * Creates an FBWrapper on the first read of Service and returns that single instance from then on,
 * so all callers share one ISocialNetwork.
 */
using SocialModule.Network;

namespace SocialModule {
    // Simple service locator
	public static class SocialNetwork 
    {
        static ISocialNetwork _service;
	    public static ISocialNetwork Service
	    {
	        get 
            {
	            if (_service == null)
	            { 
	                _service = new FBWrapper();
	            }

	            return _service;
	        }
	    }

	}
}
