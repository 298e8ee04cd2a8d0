public static class GameState
{
    // The screen id for GameManager.SwitchTo that starts a chapter.
    public const int BUILD = 10;
}
