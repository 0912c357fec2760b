using System;
using System.Runtime.InteropServices;

namespace me_anal_mcmc
{
    /// <summary>
    /// What the forms and McmcSampler share: the data points, the MAP values of a, b and c, the
    /// flags of the a, b, c and Sigma plots, unmanaged memory, KISS random numbers and the ME
    /// function.
    /// </summary>
    public static class Module1
    {
        public static int SampleCount;
        public static unsafe double* xData, yData;
        public static double max_x;
        public static double MAP_a, MAP_b, MAP_c;
        public static int aShown, bShown, cShown, sigmaShown;

        /// <summary>
        /// The memory is never freed, so it lives while the program runs.
        /// </summary>
        unsafe public static void* Allocate(uint bytes)
        {
            return Marshal.AllocHGlobal((int)bytes).ToPointer();
        }

        /// <summary>
        /// Makes one step of the KISS generator in *rng and returns a uniform double strictly
        /// between 0 and 1.
        /// </summary>
        unsafe public static double UniformRandom(MyRNKISS.KissRandomState* rng)
        {
            uint kiss;
            rng->z = 36969 * (rng->z & 65535) + (rng->z >> 16);
            rng->w = 18000 * (rng->w & 65535) + (rng->w >> 16);
            rng->jsr ^= rng->jsr << 17;
            rng->jsr ^= rng->jsr >> 13;
            rng->jsr ^= rng->jsr << 5;
            rng->jcong = 69069 * rng->jcong + 1234567;
            kiss = (((rng->z << 16) + rng->w) ^ rng->jcong) + rng->jsr;
            // The half step keeps the result off both 0 and 1.
            return (kiss + 0.5) / 4294967296.0;
        }

        /// <summary>
        /// A normal draw with the given mean and sd, by the Box-Muller method from two UniformRandom
        /// draws.
        /// </summary>
        unsafe public static double NormalRandom(MyRNKISS.KissRandomState* rng, double mean, double sd)
        {
            return mean + sd * Math.Sqrt(-2.0 * Math.Log(UniformRandom(rng))) * Math.Cos(2.0 * Math.PI * UniformRandom(rng));
        }

        /// <summary>
        /// The ME function a·(x−c)^b.
        /// </summary>
        public static double MEFunction(double x, double a, double b, double c)
        {
            return a * Math.Pow(x - c, b);
        }
    }
}
