using UnityEngine;

namespace Items
{
    /// <summary>
    /// The twist a stinky cart's drive force gets: it swings from side to side as progress grows.
    /// </summary>
    public static class StinkEffect
    {
        private const float MaxAngle = 45f;

        public static Quaternion GetRotation(float progress)
        {
            return Quaternion.Euler(0, 0, MaxAngle * Mathf.Sin(progress));
        }
    }
}
