/*
 * Creates a GooglePlayBridge on the first read of Service and returns that same instance
 * afterwards, so all callers share one IGameService.
 */
namespace SocialModule {
    public static class GameService {
        static IGameService _service;
        public static IGameService Service {
            get {
                if(_service == null)
                {
                    _service = new GooglePlayBridge();
                }

                return _service;
            }
        }
    }
}
