/*
 * Drives the analysis from the start window. GO asks for a data file and then a results file.
 * RunMcmc then turns the data into Module1 arrays, runs the sampler with fixed seeds and start
 * values, writes the chains and opens a results window. The results StreamWriter is held here and
 * handed to that window, which appends to it; it is closed when a new run starts or when this form
 * closes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Mcmc;


namespace me_anal_mcmc
{
    public partial class Form1 : Form
    {
        private System.Windows.Forms.Button buttonGO;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Null until the first run; RunMcmc and FormClosing check it before closing.
        /// </summary>
        StreamWriter fout;
        DrawResults cf;
        /// <summary>
        /// Plot geometry read by xpos and ypos.
        /// </summary>
        int pw, ph, x0, x1, y0, y1, r;

        public Form1()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonGO = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonGO
            // 
            this.buttonGO.Location = new System.Drawing.Point(62, 82);
            this.buttonGO.Name = "buttonGO";
            this.buttonGO.Size = new System.Drawing.Size(75, 23);
            this.buttonGO.TabIndex = 0;
            this.buttonGO.Text = "GO";
            this.buttonGO.UseVisualStyleBackColor = true;
            this.buttonGO.Click += new System.EventHandler(this.buttonGO_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(213, 82);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(46, 121);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 50);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 210);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonGO);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Returns the pos-th non-empty field of str, counting from zero, or an empty string when
        /// there are fewer fields. Splitting leaves empty entries between adjacent delimiters, and
        /// these are skipped while counting. Example: "1.5, 20" splits into "1.5", "" and "20"; for
        /// pos 1 the loop stops at i = 3 with cnt = 1 and returns splstr[2], "20".
        /// </summary>
        private string SeekStr(string str, int pos)
        {
            char[] delimiters = new char[] { ' ', '\t', ',', '　', '/' };
            string[] splstr;
            splstr = str.Split(delimiters);
            int i, cnt,n;
            string tmpstr = "";

             n=splstr.Length;
            cnt = -1;
            i = 0;
            // Split returns at least one entry, so the first pass of the do loop is always in
            // range.
            do
            {
                if (splstr[i].Length > 0) cnt++;
                i += 1;
            } while (cnt!=pos  && i < n);

            if (cnt == pos) tmpstr = splstr[i-1];

            return tmpstr;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a run opens fout, so the saved message appears only after one.
            if (fout != null)
            {
                fout.Close();
              MessageBox.Show(this.saveFileDialog1.FileName + " was saved.");
            }

        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close(); 
        }

        private void buttonGO_Click(object sender, EventArgs e)
        {
            this.openFileDialog1.Filter = "Text (*.txt)|*.txt|All files (*.*)|*.*";
            this.saveFileDialog1.Title = "File name ?";

            // Both dialogs must be confirmed; cancelling the first skips the second.
            if (this.openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel
                && this.saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                RunMcmc(this.openFileDialog1.FileName, this.saveFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Reads x and y from the first two fields of each line of dataName, runs the MCMC on
        /// them, writes the chains to resultName and opens DrawResults. A line without two numbers
        /// is skipped; with no point left nothing runs, as Init reads xData[0].
        /// </summary>
        unsafe public void RunMcmc(string dataName, string resultName)
        {
            System.Collections.Generic.List<double> xs = new System.Collections.Generic.List<double>();
            System.Collections.Generic.List<double> ys = new System.Collections.Generic.List<double>();
            double x, y;
            int i;

            foreach (string line in File.ReadAllLines(dataName))
            {
                // An empty string from SeekStr fails TryParse, so short lines are dropped along
                // with headers and text.
                if (double.TryParse(SeekStr(line, 0), out x) && double.TryParse(SeekStr(line, 1), out y))
                {
                    xs.Add(x); ys.Add(y);
                }
            }
            if (xs.Count == 0)
            {
                MessageBox.Show(dataName + " has no x, y data.");
                return;
            }

            // The earlier results window goes with the results file it writes to.
            if (cf != null) cf.Close();
            if (fout != null) fout.Close();
            fout = new StreamWriter(resultName);

            // The data are copied into Module1 buffers, which both the sampler and the ME function
            // plot read; max_x scales the x axis of that plot.
            Module1.SampleCount = xs.Count;
            Module1.xData = (double*)Module1.Allocate((uint)(Module1.SampleCount * sizeof(double)));
            Module1.yData = (double*)Module1.Allocate((uint)(Module1.SampleCount * sizeof(double)));
            Module1.max_x = xs[0];
            for (i = 0; i < Module1.SampleCount; i++)
            {
                Module1.xData[i] = xs[i];
                Module1.yData[i] = ys[i];
                if (Module1.max_x < xs[i]) Module1.max_x = xs[i];
            }

            // Marsaglia's seeds for KISS, so every run of the same data gives the same chains.
            MyRNKISS.KissRandomState* rng
                = (MyRNKISS.KissRandomState*)Module1.Allocate((uint)sizeof(MyRNKISS.KissRandomState));
            rng->z = 362436069; rng->w = 521288629; rng->jsr = 123456789; rng->jcong = 380116160;

            McmcSampler mcmc = new McmcSampler();
            mcmc.rng = rng;
            // Start values and proposal spreads, in the order a, b, c, sigma: a = 1 with spread
            // 0.1, b = 1 with 0.05, c = 0 with 1, and sigma = 1 with 0.05. The start c = 0 is
            // below every x only when all x are positive, which log(x − c) needs.
            mcmc.Init(Module1.SampleCount, Module1.xData, Module1.yData, 1, 0.1, 1, 0.05, 0, 1, 1, 0.05);
            mcmc.RunChain();

            // Result file layout: the data name, NSimu, the four acceptance counts, then one line
            // of i,a,b,c,sigma per chain entry.
            fout.WriteLine(dataName);
            fout.WriteLine("NSimu = " + mcmc.NSimu.ToString());
            fout.WriteLine("accpt_a = " + mcmc.accpt_a.ToString() + "   accpt_b = " + mcmc.accpt_b.ToString()
                + "   accpt_c = " + mcmc.accpt_c.ToString() + "   accpt_sgm = " + mcmc.accpt_sgm.ToString());
            for (i = 0; i < mcmc.NSimu; i++)
            {
                fout.WriteLine(i.ToString() + "," + mcmc.aChain[i].ToString() + "," + mcmc.bChain[i].ToString()
                    + "," + mcmc.cChain[i].ToString() + "," + mcmc.sigmaChain[i].ToString());
            }

            cf = new DrawResults();
            cf.mcmc = mcmc;
            // The results window appends its MAP line to this same writer.
            cf.fout = fout;
            cf.Show();
        }

        int xpos(double v)
        {
            return (int)((x1 - x0) * (v) + x0);
        }

        int ypos(double v)
        {
            return (int)(y0 - (y0 - y1) * (v));

        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // FormClosing sees no writer until a run opens one.
            fout = null;
        }


    }
}
