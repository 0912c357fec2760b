/*
 * Drives Form1 and DrawResults end to end through the static state in Module1 that the forms
 * share. Go writes a data file and calls RunMcmc in place of the two dialogs, then returns the
 * newest DrawResults window. Each DrawResults keeps its results writer open, so a test closes fout
 * before it reads that file back and closes the window at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace me_anal_mcmc.Tests
{
    public unsafe class FormsTests
    {
        // What GO does once its two dialogs are answered.
        static DrawResults Go(string data, string results, params string[] lines)
        {
            File.WriteAllLines(data, lines);
            new Form1().RunMcmc(data, results);
            // Last takes the newest window, because windows from earlier runs may still be open.
            return Application.OpenForms.OfType<DrawResults>().Last();
        }

        static void InChain(double v, double* chain, int n)
        {
            // n must be at least 1, since chain[0] sets both bounds.
            double mn = chain[0], mx = chain[0];
            for (int i = 1; i < n; i++) { mn = Math.Min(mn, chain[i]); mx = Math.Max(mx, chain[i]); }
            Assert.InRange(v, mn, mx);
        }

        [Fact]
        public void GoReadsPointsWritesResultsAndOpensDrawResults()
        {
            string data = Path.GetTempFileName(), results = Path.GetTempFileName();
            // Only the comma, tab and space lines hold two numbers, so the header, the blank line
            // and the lone 7 are left out and three points remain.
            DrawResults cf = Go(data, results, "x y", "100,20", "", "7", "300\t40", "250 30");

            Assert.Equal(3, Module1.SampleCount);
            Assert.Equal(new double[] { 100, 300, 250 }, new[] { Module1.xData[0], Module1.xData[1], Module1.xData[2] });
            Assert.Equal(new double[] { 20, 40, 30 }, new[] { Module1.yData[0], Module1.yData[1], Module1.yData[2] });
            Assert.Equal(300, Module1.max_x);

            Mcmc.McmcSampler mcmc = cf.mcmc;
            // The writer must be closed before the file can be read back whole.
            cf.fout.Close();
            string[] lines = File.ReadAllLines(results);
            Assert.Equal(data, lines[0]);
            Assert.Equal("NSimu = 10000", lines[1]);
            Assert.Equal("accpt_a = " + mcmc.accpt_a + "   accpt_b = " + mcmc.accpt_b
                + "   accpt_c = " + mcmc.accpt_c + "   accpt_sgm = " + mcmc.accpt_sgm, lines[2]);
            Assert.Equal(3 + mcmc.NSimu, lines.Length);
            // Row 0 holds the index, then the start values of a, b, c and Sigma.
            Assert.Equal("0,1,1,0,1", lines[3]);
            int last = mcmc.NSimu - 1;
            Assert.Equal(last + "," + mcmc.aChain[last] + "," + mcmc.bChain[last] + "," + mcmc.cChain[last]
                + "," + mcmc.sigmaChain[last], lines[lines.Length - 1]);
            cf.Close();

            // GO again from the same Form1 closes the first results file; no window may still write to it.
            Form1 form = new Form1();
            form.RunMcmc(data, results);
            form.RunMcmc(data, Path.GetTempFileName());
            // ToList copies the windows first, because closing one changes OpenForms.
            foreach (DrawResults open in Application.OpenForms.OfType<DrawResults>().ToList())
            {
                // Pressing the buttons in every open window, older ones included, makes any window
                // still writing to a closed file fail the test.
                foreach (string name in new[] { "buttonA", "buttonB", "buttonC", "buttonMEFunc" })
                    ((Button)open.Controls[name]).PerformClick();
                open.fout.Close();
                open.Close();
            }
        }

        [Fact]
        public void PosteriorButtonsSetMapAndEnableMEFunction()
        {
            string results = Path.GetTempFileName();
            DrawResults cf = Go(Path.GetTempFileName(), results, "100 21", "400 35", "900 58", "1500 74", "2000 90");
            Func<string, Button> button = name => (Button)cf.Controls[name];

            button("buttonA").PerformClick();
            button("buttonB").PerformClick();
            // The ME function button stays off until a, b and c all have a MAP value.
            Assert.False(button("buttonMEFunc").Enabled);
            button("buttonC").PerformClick();
            Assert.True(button("buttonMEFunc").Enabled);
            InChain(Module1.MAP_a, cf.mcmc.aChain, cf.mcmc.NSimu);
            InChain(Module1.MAP_b, cf.mcmc.bChain, cf.mcmc.NSimu);
            InChain(Module1.MAP_c, cf.mcmc.cChain, cf.mcmc.NSimu);
            double[] map = { Module1.MAP_a, Module1.MAP_b, Module1.MAP_c };
            button("buttonSgm").PerformClick();
            // The Sigma plot sets no MAP value, so a, b and c are unchanged.
            Assert.Equal(map, new[] { Module1.MAP_a, Module1.MAP_b, Module1.MAP_c });

            button("buttonMEFunc").PerformClick();
            System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)((PictureBox)cf.Controls["pictureBox1"]).Image;
            bool drawn = false;
            // Every second pixel is checked, and one that is not white counts as a drawn curve.
            for (int x = 0; x < bmp.Width && !drawn; x += 2)
                for (int y = 0; y < bmp.Height && !drawn; y += 2)
                    drawn = bmp.GetPixel(x, y).ToArgb() != System.Drawing.Color.White.ToArgb();
            cf.fout.Close();
            // The ME function step appends the three MAP values, rounded to three decimals, as the
            // last line.
            Assert.Equal("MAP_a = " + map[0].ToString("F3") + "   MAP_b = " + map[1].ToString("F3")
                + "   MAP_c = " + map[2].ToString("F3"), File.ReadAllLines(results).Last());
            Assert.True(drawn);
            cf.Close();
        }
    }
}
