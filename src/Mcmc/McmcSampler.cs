/*
 * Runs a Metropolis-within-Gibbs sampler for the model log y = log a + b·log(x − c) plus Gaussian
 * noise of spread sgm, over the x, y arrays it is given. Init must come after NSimu and rng are
 * set: it sizes the four chains from NSimu, stores each start value and proposal spread, and finds
 * the smallest x. RunChain then updates a, b, c and sigma in that order at every step. Each update
 * draws its proposal from the shared rng and scores it with log_kernel against the values already
 * updated earlier in the same step.
 */
using System;
using System.Windows.Forms;
using me_anal_mcmc;

namespace Mcmc{
    public class McmcSampler{
        /// <summary>
        /// Length of each chain; Init allocates from it, so it must be set before Init is called.
        /// </summary>
        public int NSimu;
        public int SampleCount;
        /// <summary>
        /// Each chain holds NSimu values: index 0 is the start value from Init, and RunChain fills
        /// 1 through NSimu − 1.
        /// </summary>
        public unsafe double *aChain, bChain, cChain, sigmaChain;
        public unsafe double *xData, yData;
        /// <summary>
        /// Smallest x, found by Init; a proposed c is only scored when it is below this, so x − c
        /// stays positive in log_kernel.
        /// </summary>
        public double min_x;
        public double aProposalSigma,bProposalSigma,cProposalSigma,sigmaProposalSigma;
        /// <summary>
        /// Accepted proposals per parameter, reset at the start of RunChain; dividing by NSimu − 1
        /// gives the acceptance rate.
        /// </summary>
        public int accpt_a, accpt_b, accpt_c,accpt_sgm;

        /// <summary>
        /// Random state shared by every proposal and acceptance draw, so the order of draws in
        /// RunChain fixes the chains.
        /// </summary>
        unsafe public MyRNKISS.KissRandomState* rng;
        /// <summary>
        /// Appended to each progress message.
        /// </summary>
        public string msg;

        public DispMessage progressDialog;

        public McmcSampler()
        {
            NSimu = 10000;
            accpt_a = 0;
            accpt_b = 0;
            accpt_c = 0;
            accpt_sgm = 0;

        }

        unsafe public void Init(int vN, double *vx, double *vy, double a0, double vaSgm, double b0, double vbSgm, double c0, double vcSgm, double sgm0, double vsgmSgm)
        {

            int i;
            SampleCount = vN;

            xData = vx; yData = vy;
            aChain = (double*) Module1.Allocate((uint)(NSimu * sizeof(double)));
            bChain = (double*) Module1.Allocate((uint)(NSimu * sizeof(double)));
            cChain = (double*) Module1.Allocate((uint)(NSimu * sizeof(double)));
            sigmaChain = (double*) Module1.Allocate((uint)(NSimu * sizeof(double)));
            aChain[0] = a0; aProposalSigma = vaSgm;
            bChain[0] = b0; bProposalSigma = vbSgm;
            cChain[0] = c0; cProposalSigma = vcSgm;
            sigmaChain[0] = sgm0; sigmaProposalSigma = vsgmSgm;
            min_x = xData[0];
            // Starts at 1 because min_x was seeded with xData[0]; SampleCount must be at least 1.
            for (i = 1; i < SampleCount; i++)
            {
                if (min_x > xData[i]) min_x = xData[i];
            }
        }

        /// <summary>
        /// Returns −½ times the sum of squared residuals of log y against log a + b·log(x − c),
        /// each divided by sgm: a log-likelihood up to a term in sgm alone, which the sigma update
        /// adds itself. Example: one point with x − c = e, y = 2e, a = 2, b = 1 and sgm = 1 gives
        /// residual 0 and result 0. Zero or negative y, a or x − c make the result non-finite.
        /// </summary>
        unsafe public double log_kernel(double a, double b, double c, double sgm)
        {
            int i;
            double ls = 0;
            double dt;

            for (i = 0; i < SampleCount; i++)
            {
                dt = (Math.Log(yData[i]) - (Math.Log(a) + Math.Log(xData[i]-c) * b)) / sgm ;
              ls =  dt * dt + ls;
            }
            return ls * (-0.5);
        }

        unsafe public void RunChain()
        {
            double prp;
            int i;
            double aa, bb, cc, ss;
            double aa1, bb1, cc1, ss1;
            double alpha,lss;

            progressDialog = new DispMessage();
            progressDialog.Show();
            progressDialog.ShowMessage("MCMC started.");
            Application.DoEvents();

            accpt_sgm = 0;
            accpt_c = 0;
            accpt_b = 0;
            accpt_a = 0;
            // Step i reads state i and writes state i + 1, so NSimu − 1 steps fill the chain.
            for (i = 0; i < NSimu - 1; i++)
            {
                // Integer division makes this true only for multiples of 1000: for i = 2500, 2500
                // / 1000 * 1000 is 2000. DoEvents keeps the progress window painted during the
                // long loop.
                if (i / 1000 * 1000 == i) { 
                    progressDialog.ShowMessage(i.ToString() + "/" + NSimu.ToString() + "..." + msg);
                    Application.DoEvents();
                }
                aa = aChain[i];
                bb = bChain[i];
                cc = cChain[i];
                ss = sigmaChain[i];

                    // Proposal for a, drawn from the current a and its proposal spread.
                    prp = Module1.NormalRandom(rng, aa, aProposalSigma);

                    // a must stay positive for Math.Log(a); a non-positive proposal is rejected
                    // without drawing the uniform number.
                    if (prp > 0)
                    {
                        // The proposal is accepted when Module1.UniformRandom(rng) falls below exp
                        // of the kernel difference. Any alpha ≥ 1 is accepted whenever that draw
                        // is below 1.
                        lss = log_kernel(prp, bb, cc, ss) - log_kernel(aa, bb, cc, ss);
                        alpha = Math.Exp(lss);
                        if (Module1.UniformRandom(rng) < alpha)
                        {
                            aa1 = prp;
                            accpt_a++;
                        }
                        else
                        {
                            aa1 = aa;
                        }
                    }
                    else
                    {
                        aa1 = aa;

                    }

                aChain[i + 1] = aa1;


                    prp = Module1.NormalRandom(rng, bb, bProposalSigma);

                    if (prp > 0)
                    {
                        // b is scored with the new a already in place, so each update conditions
                        // on the latest values of the earlier parameters.
                        lss = log_kernel(aa1, prp, cc, ss) - log_kernel(aa1, bb, cc, ss);
                        alpha = Math.Exp(lss);
                        if (Module1.UniformRandom(rng) < alpha)
                        {
                            bb1 = prp;
                            accpt_b++;
                        }
                        else
                        {
                            bb1 = bb;
                        }
                    }
                    else
                    {
                        bb1 = bb;

                    }

                bChain[i + 1] = bb1;

                prp = Module1.NormalRandom(rng,cc,cProposalSigma);

                // c must stay below every x so that log(x − c) is defined for each point.
                if (prp < min_x)
                {
                    lss = log_kernel(aa1, bb1, prp, ss) - log_kernel(aa1, bb1, cc, ss);
                    alpha = Math.Exp(lss);
                    if (Module1.UniformRandom(rng) < alpha)
                    {
                        cc1 = prp;
                        accpt_c++;
                    }
                    else
                    {
                        cc1 = cc;
                    }
                }
                else
                {
                    cc1 = cc;

                }


                cChain[i + 1] = cc1;

                prp = Module1.NormalRandom(rng, ss, sigmaProposalSigma);
                if (prp > 0)
                {
                    // alpha first holds −N·(log prp − log ss), the −N·log sgm term of the Gaussian
                    // likelihood that log_kernel leaves out. Example: N = 10, ss = 1 and prp = 1.1
                    // add about −0.95 to the kernel difference.
                    alpha = Math.Log(prp) * (-SampleCount) - Math.Log(ss) * (-SampleCount);
                    lss = log_kernel(aa1, bb1, cc1, prp) - log_kernel(aa1, bb1, cc1, ss) + alpha;
                    alpha = Math.Exp(lss);
                    if (Module1.UniformRandom(rng) < alpha)
                    {
                        ss1 = prp;
                        accpt_sgm++;
                    }
                    else
                    {
                        ss1 = ss;
                    }
                }
                else{
                    ss1 = ss;
                    
                }

                sigmaChain[i + 1] = ss1;
            }
            // The progress window is opened and closed by each run.
            progressDialog.Close();
        }


    }
}
