namespace Security
{
    // Screen ids for GameManager.SwitchTo.
    public static class SceneList
    {
        public const int TitleScene = 1;
        public const int GamePlayScene = 3;
    }
}
