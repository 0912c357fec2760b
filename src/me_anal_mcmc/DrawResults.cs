/*
 * Shows the finished chains in a maximized window. On load, the plot area fills the space to the
 * right of the buttons. Each parameter button draws a 50-bin histogram of one chain into the same
 * bitmap and records its MAP in Module1. Once the a, b and c histograms have each been drawn, the
 * ME function button plots the data points with the Module1.MEFunction curve at those MAP values
 * and appends them to the results writer shared with Form1. Every plot starts from DrawAxes, which
 * clears the bitmap and sets the axis corners that the coordinate helpers use.
 */
using System;
using System.Windows.Forms;

namespace me_anal_mcmc
{
    public partial class DrawResults : Form
    {
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonMEFunc;
        private System.Windows.Forms.Button buttonA;
        private System.Windows.Forms.Button buttonB;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonC;
        private System.Windows.Forms.Button buttonSgm;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Size in pixels of the plot bitmap, set by DispWalking.
        /// </summary>
        private int pw, ph;

        /// <summary>
        /// Set by Form1 before Show; both are read only from button handlers.
        /// </summary>
        public Mcmc.McmcSampler mcmc;
        public System.IO.StreamWriter fout;
        /// <summary>
        /// Pixel corners of the plot area, set by each DrawAxes call: (x0, y0) is bottom left and
        /// (x1, y1) is top right.
        /// </summary>
        private int x0, y0, x1, y1;

        private DispMessage cf;

        /// <summary>
        /// Pixels per parameter unit and per count for the current histogram, set by DrawPosterior
        /// and read by xpos2 and ypos2.
        /// </summary>
        private double gw, gh;

        public DrawResults()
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
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonMEFunc = new System.Windows.Forms.Button();
            this.buttonA = new System.Windows.Forms.Button();
            this.buttonB = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonC = new System.Windows.Forms.Button();
            this.buttonSgm = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(1, 0);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonMEFunc
            // 
            this.buttonMEFunc.Location = new System.Drawing.Point(1, 170);
            this.buttonMEFunc.Name = "buttonMEFunc";
            this.buttonMEFunc.Size = new System.Drawing.Size(75, 23);
            this.buttonMEFunc.TabIndex = 2;
            this.buttonMEFunc.Text = "ME funciton";
            this.buttonMEFunc.UseVisualStyleBackColor = true;
            this.buttonMEFunc.Click += new System.EventHandler(this.buttonMEFunc_Click);
            // 
            // buttonA
            // 
            this.buttonA.Location = new System.Drawing.Point(1, 54);
            this.buttonA.Name = "buttonA";
            this.buttonA.Size = new System.Drawing.Size(75, 23);
            this.buttonA.TabIndex = 3;
            this.buttonA.Text = "a";
            this.buttonA.UseVisualStyleBackColor = true;
            this.buttonA.Click += new System.EventHandler(this.buttonA_Click);
            // 
            // buttonB
            // 
            this.buttonB.Location = new System.Drawing.Point(1, 83);
            this.buttonB.Name = "buttonB";
            this.buttonB.Size = new System.Drawing.Size(75, 23);
            this.buttonB.TabIndex = 4;
            this.buttonB.Text = "b";
            this.buttonB.UseVisualStyleBackColor = true;
            this.buttonB.Click += new System.EventHandler(this.buttonB_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(1, 235);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 7;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(171, 98);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 50);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // buttonC
            // 
            this.buttonC.Location = new System.Drawing.Point(1, 112);
            this.buttonC.Name = "buttonC";
            this.buttonC.Size = new System.Drawing.Size(75, 23);
            this.buttonC.TabIndex = 5;
            this.buttonC.Text = "c";
            this.buttonC.UseVisualStyleBackColor = true;
            this.buttonC.Click += new System.EventHandler(this.buttonC_Click);
            // 
            // buttonSgm
            // 
            this.buttonSgm.Location = new System.Drawing.Point(1, 141);
            this.buttonSgm.Name = "buttonSgm";
            this.buttonSgm.Size = new System.Drawing.Size(75, 23);
            this.buttonSgm.TabIndex = 6;
            this.buttonSgm.Text = "Sigma";
            this.buttonSgm.UseVisualStyleBackColor = true;
            this.buttonSgm.Click += new System.EventHandler(this.buttonSgm_Click);
            // 
            // DrawResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 402);
            this.Controls.Add(this.buttonSgm);
            this.Controls.Add(this.buttonC);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonB);
            this.Controls.Add(this.buttonA);
            this.Controls.Add(this.buttonMEFunc);
            this.Controls.Add(this.buttonSave);
            this.Name = "DrawResults";
            this.Text = "DrawResults";
            this.Load += new System.EventHandler(this.DrawResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close(); 
        }

        int xpos(double x)
        {
            // Maps 0..1 across the full bitmap width.
            return (int) (pw*(x));
        }

        int ypos(double y)
        {
            // Maps 0 to 90% of the height and 1 to 10%, so larger values sit higher.
            return (int)(ph * 0.9 - ph * y * 0.8);

        }

        void DispWalking()
        {
            // The form is maximized and updated first, so that ClientSize below is the maximized
            // size.
            this.WindowState = FormWindowState.Maximized;
            this.Update();

            // Plot width is the client width less the button column and a 3-pixel gap; placing the
            // box at ClientSize.Width − pw puts it just right of the buttons.
            pw = ClientSize.Width - 3 - buttonClose.Width;
            ph = ClientSize.Height;


            pictureBox1.Left = ClientSize.Width - pw;
            pictureBox1.Top = 0;
            pictureBox1.Width = pw;
            pictureBox1.Height = ph;
            pictureBox1.Image = new System.Drawing.Bitmap(pw, ph);

            System.Drawing.Graphics g
                = System.Drawing.Graphics.FromImage(pictureBox1.Image);

            System.Drawing.Brush brush
                = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            g.FillRectangle(brush, 0, 0, pw, ph);
            Application.DoEvents();

            // Resetting the flags and disabling ME function means the a, b and c histograms must
            // be drawn again in this window before the curve can be plotted.
            Module1.aShown = 0;
            Module1.bShown = 0;
            Module1.cShown = 0; Module1.sigmaShown = 0;


            buttonMEFunc.Enabled = false;


        }

        private void DrawResults_Load(object sender, EventArgs e)
        {
            DispWalking();

        }

        int xpos1(double v)
        {
            // Maps 0..1 onto x0..x1; with pw = 1000, x0 = 50 and x1 = 950, so 0.5 lands at 500.
            return (int)((x1 - x0) * v + x0);
        }

        int ypos1(double v)
        {
            // Maps 0 to the bottom axis y0 and 1 to the top y1; values above 1, such as 1.1, land
            // above the plot, where the titles are drawn.
            return (int)(y0 - (y0 - y1) * v);
        }
        /// <summary>
        /// Clears the plot to white and draws the axes with pen; the ME function and the
        /// posterior plots draw on what it returns and dispose of it.
        /// </summary>
        System.Drawing.Graphics DrawAxes(System.Drawing.Pen pen)
        {
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(pictureBox1.Image);
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            g.FillRectangle(brush, 0, 0, pw, ph);
            brush.Dispose();

            // The plot area spans 5%–95% of the width and 10%–85% of the height.
            x0 = (int)(pw * 0.05); x1 = (int)(pw * 0.95);
            y0 = (int)(ph * 0.85); y1 = (int)(ph * 0.1);

            g.DrawLine(pen, xpos1(0), ypos1(0), xpos1(1), ypos1(0));
            g.DrawLine(pen, xpos1(0), ypos1(0), xpos1(0), ypos1(1));
            return g;
        }

        unsafe private void buttonMEFunc_Click(object sender, EventArgs e)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
            // DrawAxes clears any histogram, so the points and curve start on a blank plot.
            System.Drawing.Graphics g = DrawAxes(pen);
            int i;
            double mpt = 0; int n;
            // mpt is the largest Module1.yData value, never below 0, and it scales point heights
            // into 0..1.
            for (i = 0; i < Module1.SampleCount; i++)
            {
                if (mpt < Module1.yData[i]) mpt = Module1.yData[i];
            }
            // Circle radius is 1% of the plot height in pixels: with ph = 800, y0 = 680 and y1 =
            // 80, so n = 680 − 674 = 6.
            n = ypos1(0) - ypos1(0.01);
            System.Drawing.Pen pen1 = new System.Drawing.Pen(System.Drawing.Color.Blue, 2);
            for (i = 0; i < Module1.SampleCount; i++)
            {
                // x is scaled by the largest x and y by mpt, so every point falls inside the axes;
                // the bounding box is offset by n to centre each circle on its point.
                g.DrawEllipse(
                        pen1,
                        xpos1((Module1.xData[i]) / Module1.max_x) - n,
                        ypos1((Module1.yData[i]) / mpt) - n,
                        n * 2, n * 2);


            }

            Application.DoEvents();

            this.pictureBox1.Image = this.pictureBox1.Image;

           

            // The curve is drawn as 10-unit segments over x from 100 to 2000 using the MAP a, b
            // and c, on the same scales as the points.
            for (i = 100; i < 2000; i += 10)
            {
                g.DrawLine(pen,
                  xpos1(i / Module1.max_x), ypos1((Module1.MEFunction(i, Module1.MAP_a, Module1.MAP_b, Module1.MAP_c)) / mpt),
                  xpos1((i + 10) / Module1.max_x), ypos1((Module1.MEFunction(i + 10, Module1.MAP_a, Module1.MAP_b, Module1.MAP_c)) / mpt)
                );
            }

            System.Drawing.Brush textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", (int)(ph * 0.03), System.Drawing.GraphicsUnit.Pixel);
            string str = "a = " + Module1.MAP_a.ToString("F3") + "   b = " + Module1.MAP_b.ToString("F3") + "   c = " + Module1.MAP_c.ToString("F3");
            g.DrawString(str, fnt, textBrush, xpos1(0.1), ypos1(1.1));
            fnt.Dispose(); textBrush.Dispose(); pen1.Dispose(); pen.Dispose(); g.Dispose();
            // The MAP line is appended after the chains Form1 wrote; fout stays open until Form1
            // closes it.
            fout.WriteLine();
            fout.WriteLine("MAP_a = " + Module1.MAP_a.ToString("F3") + "   MAP_b = " + Module1.MAP_b.ToString("F3") + "   MAP_c = " + Module1.MAP_c.ToString("F3"));



        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            this.saveFileDialog1.Filter = "Bitmap (*.bmp)|*.bmp";
            this.saveFileDialog1.Title = "File name ?";

            // Only a confirmed file name saves; the bitmap is written whole, including the title
            // text.
            if (this.saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                this.pictureBox1.Image.Save(this.saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                MessageBox.Show(this.saveFileDialog1.FileName + " was saved.");
            }

        }
        int xpos2(double x){
            return (int)(gw * x + x0);
        }

        int ypos2(double y){
            return (int)(y0 - gh * y);
        }

        /// <summary>
        /// Draws the histogram of the NSimu values of chain in 50 bins from its smallest to its
        /// largest value, labels it with name, its MAP and its range, and returns the MAP, the
        /// centre of the highest bin. ME function is enabled once the a, b and c plots are done.
        /// </summary>
        unsafe private double DrawPosterior(double* chain, string name)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
            System.Drawing.Graphics g = DrawAxes(pen);

            int i, k, nb = 50, kmax = 0;
            int[] cnt = new int[nb];
            double mn = chain[0], mx = chain[0], bw, map;
            // mn and mx start from chain[0], so the scan begins at 1.
            for (i = 1; i < mcmc.NSimu; i++)
            {
                if (mn > chain[i]) mn = chain[i];
                if (mx < chain[i]) mx = chain[i];
            }
            // A chain that never moved still gets a bin width.
            bw = (mx > mn ? mx - mn : 1.0) / nb;
            for (i = 0; i < mcmc.NSimu; i++)
            {
                // The bin index is the offset from mn over the bin width; the maximum gives
                // exactly nb and is moved into the last bin. Example: mn = 0.5, mx = 1.5 and bw =
                // 0.02, so a value of 1.5 gives k = 50, which is counted in bin 49.
                k = (int)((chain[i] - mn) / bw);
                if (k >= nb) k = nb - 1;
                cnt[k]++;
            }
            // Strict < keeps the lowest bin among equally tall ones.
            for (k = 1; k < nb; k++)
            {
                if (cnt[kmax] < cnt[k]) kmax = k;
            }
            // With the example above and kmax = 10, map = 0.5 + 10.5 × 0.02 = 0.71.
            map = mn + (kmax + 0.5) * bw;

            // gw spreads the range mn..mx over the axis width, and gh makes the tallest bin reach
            // y1; xpos2 takes offsets from mn, not raw chain values.
            gw = (x1 - x0) / (bw * nb);
            gh = (double)(y0 - y1) / cnt[kmax];
            System.Drawing.Brush barBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
            for (k = 0; k < nb; k++)
            {
                g.FillRectangle(barBrush, xpos2(k * bw), ypos2(cnt[k]),
                    xpos2((k + 1) * bw) - xpos2(k * bw), ypos2(0) - ypos2(cnt[k]));
            }

            System.Drawing.Brush textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", (int)(ph * 0.03), System.Drawing.GraphicsUnit.Pixel);
            string str = name + "   MAP = " + map.ToString("F3") + "   range = " + mn.ToString("F3") + " - " + mx.ToString("F3");
            g.DrawString(str, fnt, textBrush, xpos1(0.1), ypos1(1.1));
            fnt.Dispose(); textBrush.Dispose(); barBrush.Dispose(); pen.Dispose(); g.Dispose();

            this.pictureBox1.Image = this.pictureBox1.Image;
            // Sigma is not part of the test, because the ME function uses only a, b and c.
            buttonMEFunc.Enabled = (Module1.aShown == 1 && Module1.bShown == 1 && Module1.cShown == 1);
            return map;
        }

        unsafe private void buttonA_Click(object sender, EventArgs e)
        {
            // The flag is set before drawing, so the enable test inside DrawPosterior already
            // counts this chain.
            Module1.aShown = 1;
            Module1.MAP_a = DrawPosterior(mcmc.aChain, "a");
        }

        unsafe private void buttonB_Click(object sender, EventArgs e)
        {
            Module1.bShown = 1;
            Module1.MAP_b = DrawPosterior(mcmc.bChain, "b");
        }

        unsafe private void buttonC_Click(object sender, EventArgs e)
        {
            Module1.cShown = 1;
            Module1.MAP_c = DrawPosterior(mcmc.cChain, "c");
        }

        unsafe private void buttonSgm_Click(object sender, EventArgs e)
        {
            Module1.sigmaShown = 1;
            // The sigma MAP is shown on the plot but not stored in Module1.
            DrawPosterior(mcmc.sigmaChain, "Sigma");
        }
    }
}
