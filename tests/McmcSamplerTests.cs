/*
 * Checks McmcSampler and the KISS draws in Module1 on fixed seeds and small data sets. Seeded and
 * Copy put the random state and the points in unmanaged memory, because Init and the draw
 * functions take pointers. Sampler joins them into a 3000-step run, so each test starts from the
 * same state.
 */
using System;
using Mcmc;
using MyRNKISS;
using Xunit;

// Mono's Windows Forms wants one thread, and RunChain shows a form.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace me_anal_mcmc.Tests
{
    public unsafe class McmcSamplerTests
    {
        static KissRandomState* Seeded()
        {
            KissRandomState* rng = (KissRandomState*)Module1.Allocate((uint)sizeof(KissRandomState));
            // These seeds keep z, w and jsr nonzero, as the generator needs, and make every run
            // repeat exactly.
            rng->z = 362436069; rng->w = 521288629; rng->jsr = 123456789; rng->jcong = 380116160;
            return rng;
        }

        static double* Copy(double[] v)
        {
            double* p = (double*)Module1.Allocate((uint)(v.Length * sizeof(double)));
            for (int i = 0; i < v.Length; i++) p[i] = v[i];
            return p;
        }

        // Joined as Form1.RunMcmc joins it, with a shorter run.
        static McmcSampler Sampler(double[] x, double[] y)
        {
            McmcSampler mcmc = new McmcSampler();
            mcmc.rng = Seeded();
            mcmc.NSimu = 3000;
            // After a run, aChain[0] is 1 and cChain[0] is 0, matching the first and fifth of the
            // eight numbers.
            mcmc.Init(x.Length, Copy(x), Copy(y), 1, 0.1, 1, 0.05, 0, 1, 1, 0.05);
            return mcmc;
        }

        [Fact]
        public void LogKernelAndMinX()
        {
            // Each y equals (x−1)², so a=1, b=2, c=1 fits every point exactly.
            McmcSampler mcmc = Sampler(new double[] { 3, 5, 2 }, new double[] { 4, 16, 1 });

            Assert.Equal(2, mcmc.min_x);
            // A perfect fit gives exactly 0, so log_kernel adds no constant term.
            Assert.Equal(0, mcmc.log_kernel(1, 2, 1, 1), 12);
            // a=2 misses each log y by log 2; sigma 0.5 doubles each residual.
            Assert.Equal(-0.5 * 3 * Math.Pow(Math.Log(2) / 0.5, 2), mcmc.log_kernel(2, 2, 1, 0.5), 12);
        }

        [Fact]
        public void RunChainKeepsParametersInRangeAndCountsOneRun()
        {
            double[] x = { 100, 300, 500, 800, 1200, 1600, 2000 };
            double[] y = new double[x.Length];
            // Points come from 2·(x−50)^0.5 with alternating ±2% noise; min_x is 100, so c must
            // stay below 100.
            for (int i = 0; i < x.Length; i++) y[i] = Module1.MEFunction(x[i], 2, 0.5, 50) * (i % 2 == 0 ? 1.02 : 0.98);
            McmcSampler mcmc = Sampler(x, y);

            mcmc.RunChain();
            Assert.Equal(1, mcmc.aChain[0]);
            Assert.Equal(0, mcmc.cChain[0]);
            for (int i = 0; i < mcmc.NSimu; i++)
            {
                Assert.True(mcmc.aChain[i] > 0 && mcmc.sigmaChain[i] > 0 && mcmc.cChain[i] < mcmc.min_x);
            }
            int[] counts = { mcmc.accpt_a, mcmc.accpt_b, mcmc.accpt_c, mcmc.accpt_sgm };
            // A count between 1 and NSimu−1 means some moves were accepted and some were rejected.
            Assert.All(counts, n => Assert.InRange(n, 1, mcmc.NSimu - 1));
            Assert.NotEqual(mcmc.aChain[0], mcmc.aChain[mcmc.NSimu - 1]);

            // The same seed again gives the same run, so the counts must not add up.
            mcmc.rng = Seeded();
            mcmc.RunChain();
            Assert.Equal(counts, new[] { mcmc.accpt_a, mcmc.accpt_b, mcmc.accpt_c, mcmc.accpt_sgm });
        }

        [Fact]
        public void UniformAndNormalDraws()
        {
            KissRandomState* rng = Seeded();
            int n = 100000;
            double u, sum = 0, sumG = 0, sumG2 = 0, g;
            for (int i = 0; i < n; i++)
            {
                u = Module1.UniformRandom(rng);
                // The half step in UniformRandom keeps every draw strictly inside (0, 1), which
                // the Log in NormalRandom needs.
                Assert.True(u > 0 && u < 1);
                sum += u;
                g = Module1.NormalRandom(rng, 3, 2);
                sumG += g; sumG2 += g * g;
            }
            // With 100000 draws, the uniform mean has a standard error near 0.0009, so ±0.005 is
            // about five of them.
            Assert.InRange(sum / n, 0.495, 0.505);
            Assert.InRange(sumG / n, 2.97, 3.03);
            // The sd is found as √(E[g²]−E[g]²); at this n its error is near 0.0045, well inside
            // ±0.03.
            Assert.InRange(Math.Sqrt(sumG2 / n - (sumG / n) * (sumG / n)), 1.97, 2.03);
        }
    }
}
