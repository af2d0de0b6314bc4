// Stand-in for the Facebook SDK 6 for Unity: the Facebook namespace's HttpMethod, IFacebook,
// IOSFacebook and FBComponentFactory (the SDK's platform plumbing, inert here).
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }

    public interface IFacebook { }

    public class IOSFacebook : MonoBehaviour, IFacebook { }

    /// <summary>Finds (or adds) the SDK's components on its one persistent GameObject.</summary>
    public static class FBComponentFactory
    {
        public enum IfNotExist { AddNew, ReturnNull }

        static GameObject sdkObject;

        public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
        {
            if (sdkObject == null)
            {
                sdkObject = new GameObject("UnityFacebookSDKPlugin");
                Object.DontDestroyOnLoad(sdkObject);
            }
            var component = sdkObject.GetComponent<T>();
            if (component == null && ifNotExist == IfNotExist.AddNew) component = sdkObject.AddComponent<T>();
            return component;
        }
    }
}
