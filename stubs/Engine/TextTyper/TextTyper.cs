// Stand-in for RedBlueGames' TextTyper (the uGUI Text version): TypeText types the text into its Text component one
// character per print delay over frames (a coroutine, so it stops when the object is deactivated), and PrintCompleted
// (wired in the scene) is raised when the whole text is shown or Skip is called.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RedBlueGames.Tools.TextTyper
{
    [RequireComponent(typeof(Text))]
    public sealed class TextTyper : MonoBehaviour
    {
        const float PrintDelaySetting = 0.02f;

        [SerializeField]
        UnityEvent printCompleted = new UnityEvent();

        string fullText;
        Coroutine typing;

        public UnityEvent PrintCompleted { get { return printCompleted; } }

        public void TypeText(string text, float printDelay = -1f)
        {
            Stop();
            fullText = text ?? "";
            typing = StartCoroutine(TypeTextCharByChar(printDelay > 0f ? printDelay : PrintDelaySetting));
        }

        /// <summary>Shows the whole text at once and raises PrintCompleted.</summary>
        public void Skip()
        {
            Stop();
            if (fullText != null) GetComponent<Text>().text = fullText;
            printCompleted.Invoke();
        }

        IEnumerator TypeTextCharByChar(float delay)
        {
            var label = GetComponent<Text>();
            float elapsed = 0f;
            for (int shown = 1; ; shown = Mathf.Min(fullText.Length, (int)(elapsed / delay) + 1))
            {
                label.text = fullText.Substring(0, Mathf.Min(shown, fullText.Length));
                if (shown >= fullText.Length) break;
                yield return null;
                elapsed += Time.deltaTime;
            }
            typing = null;
            printCompleted.Invoke();
        }

        void Stop()
        {
            if (typing != null) StopCoroutine(typing);
            typing = null;
        }
    }
}
