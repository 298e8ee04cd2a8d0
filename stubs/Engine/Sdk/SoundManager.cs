// Stand-in for the DigitalRuby "SoundManager" asset. The game's scripts only import its namespace (Loader).
namespace DigitalRuby.SoundManagerNamespace
{
    public class SoundManager : UnityEngine.MonoBehaviour
    {
    }
}
