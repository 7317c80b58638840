namespace KTV
{
    public static class KMiscUtil
    {
        /// <summary>
        /// Adds dt to the running wait t and returns true once it reaches interval, then starts
        /// the wait again (keeping the overshoot), so the work runs once per interval.
        /// </summary>
        public static bool NeedUpdate(float interval, float dt, ref float t)
        {
            t += dt;
            if (t < interval)
            {
                return false;
            }
            t -= interval;
            if (t >= interval)
            {
                t = 0f;
            }
            return true;
        }
    }
}
