using System;

/// <summary>
/// The world's random numbers: one generator seeded by SetRandomSeed, so a seed repeats a world.
/// </summary>
public static class GMathUtl
{
    static System.Random s_cRandom = new System.Random();

    public static void SetRandomSeed(int seed)
    {
        s_cRandom = new System.Random(seed);
    }

    /// <summary>An int in [a, b); a when b is not above a.</summary>
    public static int Random(int a, int b)
    {
        if (b <= a)
        {
            return a;
        }
        return s_cRandom.Next(a, b);
    }

    /// <summary>A float in [a, b].</summary>
    public static float Random(float a, float b)
    {
        return a + (float)s_cRandom.NextDouble() * (b - a);
    }

    /// <summary>A normally distributed number with mean a and standard deviation b.</summary>
    public static float GetNumberInNormalDistribution(float a, float b)
    {
        // Box-Muller transform.
        double u1 = 1.0 - s_cRandom.NextDouble();
        double u2 = s_cRandom.NextDouble();
        double n = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
        return (float)(a + b * n);
    }
}
