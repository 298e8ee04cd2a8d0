/*
 * TitleScene equals 1, the title screen; GamePlayScene equals 3, the chapter list.
 */
namespace Security
{
    // Screen ids for GameManager.SwitchTo.
    public static class SceneList
    {
        public const int TitleScene = (int)GameManager.SceneType.loadingFromSplash;
        public const int GamePlayScene = (int)GameManager.SceneType.mainmenu;
    }
}
