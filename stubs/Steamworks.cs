// Stand-in of Steamworks (a sign-in service): there is no Steam client here, so it never starts.
namespace Steamworks
{
    public class SteamManager : UnityEngine.MonoBehaviour
    {
        public static bool Initialized { get { return false; } }
    }
}
