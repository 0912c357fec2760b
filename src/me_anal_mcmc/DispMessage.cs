using System;
using System.Windows.Forms;

namespace me_anal_mcmc
{
    /// <summary>
    /// A small window with one label that shows how far a run has got.
    /// </summary>
    public partial class DispMessage : Form
    {
        private System.Windows.Forms.Label label1;

        public DispMessage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            // 
            // DispMessage
            // 
            this.ClientSize = new System.Drawing.Size(300, 60);
            this.Controls.Add(this.label1);
            this.Name = "DispMessage";
            this.Text = "DispMessage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Refresh repaints the label at once, so the text shows while the caller's loop runs.
        /// </summary>
        public void ShowMessage(string str)
        {
            label1.Text = str;
            label1.Refresh();
        }
    }
}
