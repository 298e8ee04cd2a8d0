// Stand-in for the Spine runtime (spine-unity): a skeleton animation keeps its animation name, loop flag and
// skeleton colour alpha; nothing is drawn.
using System;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public float A { get; set; } = 1f;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;

        // Made in Awake, as the runtime does, so each instance has its own.
        [NonSerialized] public Skeleton skeleton;

        public string AnimationName { get; set; }

        void Awake()
        {
            skeleton = new Skeleton();
        }
    }
}
