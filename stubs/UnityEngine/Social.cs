// Stand-in for Unity's UnityEngine.Social and SocialPlatforms.ILocalUser (not Unity's code): a local user
// with a fixed local id.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public string id
            {
                get { return "local-player"; }
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
