// Stand-in for the Unity engine: inspector and editor attributes (markers only), and namespaces src only imports.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// No usage restriction: src puts it on a property.
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// Marked code was left out of the old Flash export.
    public sealed class NotConvertedAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// Only imported by src (SceneLoader.cs); scenes are loaded through Application.LoadLevel.
    internal static class SceneManagementPlaceholder { }
}

namespace UnityEngine.Assertions.Comparers
{
    /// Only imported by src (RoadBlockIcon.cs).
    internal static class ComparersPlaceholder { }
}
