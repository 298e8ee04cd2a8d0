// Stand-in for the MoreMountains "Nice Vibrations" asset: no motor here, so a vibration is printed.
namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void AndroidVibrate(long[] pattern, int repeat)
        {
            UnityEngine.Debug.Log("Vibrate: pattern " + string.Join(",", pattern) + ", repeat " + repeat);
        }
    }
}
