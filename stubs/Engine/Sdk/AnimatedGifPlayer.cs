// Stand-in for the OldMoatGames "Animated GIF Player" asset. The game only holds one in a serialized field
// (LoadingPanel.gifPlayer) and calls nothing on it.
namespace OldMoatGames
{
    public class AnimatedGifPlayer : UnityEngine.MonoBehaviour
    {
    }
}
