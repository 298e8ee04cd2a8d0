/*
 * Fades an AudioSource to silence on a coroutine run by the given MonoBehaviour, then stops it and
 * restores its original volume.
 */
using UnityEngine;
using System.Collections;

namespace UnityEngine
{
    public static class AudioSourceExtensions
    {
        public static void FadeOut(this AudioSource a, MonoBehaviour mbParent, float duration)
        {
            mbParent.StartCoroutine(FadeOutCore(a, duration));
        }

        static IEnumerator FadeOutCore(AudioSource a, float duration)
        {
            float startVolume = a.volume;

            while (a.volume > 0)
            {
                // Linear step: from volume 0.8 over 2 seconds it drops 0.4 per second.
                a.volume -= startVolume * Time.deltaTime / duration;

                yield return new WaitForEndOfFrame();
            }

            a.Stop();
            a.volume = startVolume;
        }
    }
}
