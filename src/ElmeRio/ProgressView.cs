using System;

namespace ElmeRio
{
    public class ProgressView : System.Windows.Forms.Form
    {
        /// <summary>
        /// A progress bar
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar;

        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the ProgressView class.
        /// </summary>
        public ProgressView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the progress of the progress bar.
        /// </summary>
        /// <param name="progress"></param>
        public void SetProgress(int progress)
        {
            progressBar.Value = progress;

            if (progress == progressBar.Maximum)
            {
                timer1.Start();
            }
        }

        /// <summary>
        /// Sets the maximum of the progress bar.
        /// </summary>
        /// <param name="maximum"></param>
        public void SetMaximum(int maximum)
        {
            progressBar.Maximum = maximum;
        }

        /// <summary>
        /// Sets the minimum of the progress bar.
        /// </summary>
        /// <param name="minimum"></param>
        public void SetMinimum(int minimum)
        {
            progressBar.Minimum = minimum;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(13, 12);
            this.progressBar.MarqueeAnimationSpeed = 1;
            this.progressBar.Maximum = 50;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(303, 23);
            this.progressBar.Step = 1;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Interval = 600;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ProgressView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 49);
            this.Controls.Add(this.progressBar);
            this.Name = "ProgressView";
            this.Text = "Reading Configuration Settings";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.ProgressView_Shown);
            this.VisibleChanged += new System.EventHandler(this.ProgressView_VisibleChanged);
            this.ResumeLayout(false);

        }

        #endregion
        private void timer1_Tick(object sender, EventArgs e)
        {
            Close();
        }

        private void ProgressView_Shown(object sender, EventArgs e)
        {

        }

        private void ProgressView_VisibleChanged(object sender, EventArgs e)
        {
        }
    }
}
