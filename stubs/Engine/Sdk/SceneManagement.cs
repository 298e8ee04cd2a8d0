// Stand-in for the engine's UnityEngine.SceneManagement. The game's scripts only import the namespace
// (GameOptionsScreen, LanguageScreen, LoginScreen); the game has one scene, built by the Player.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
