// Stand-in for the engine's UnityEngine.Networking. The game's scripts only import the namespace (ActionSet,
// SocialManager); their HTTP goes through the RestClient stand-in.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
