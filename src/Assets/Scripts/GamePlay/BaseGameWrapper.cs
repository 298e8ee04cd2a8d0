/*
 * Abstract contract for a chapter's logic: each answer or typed input reports the next screen
 * state through a callback, and StartChapter reports loading progress before its data is ready.
 */
using System;

namespace Assets.Scripts.GamePlay
{
    // What GamePlayScreen asks of a game's chapter logic.
    public abstract class BaseGameWrapper
    {
        public abstract void SendAnswer(Action<GamePlayScreenState> OnAnswerReceived);
        public abstract void SendAnswer(int answerId, Action<GamePlayScreenState> OnAnswerReceived);
        public abstract void SendInputString(string text, Action<GamePlayScreenState> OnAnswerReceived);
        public abstract void StartChapter(int chapterId, Action onDataLoaded, Action<string, int, int> onProgress);
        public abstract GamePlayScreenState GetInitialGamePlayScreenState();
    }
}
