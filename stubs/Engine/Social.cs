// Stands in for the Unity engine: the UnityEngine.SocialPlatforms profile that src reads, the UnityEngine.UI namespace.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string userName { get; } string id { get; } }
}

namespace UnityEngine.UI
{
    // src only names the namespace (no UnityEngine.UI type is used).
    internal static partial class NamespaceAnchor { }
}
