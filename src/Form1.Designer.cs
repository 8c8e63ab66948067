namespace Launcher_Update_L2
{
    partial class Form1
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBoxNews = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelVelocity = new System.Windows.Forms.Label();
            this.buttonSite = new System.Windows.Forms.Button();
            this.buttonForum = new System.Windows.Forms.Button();
            this.buttonFullCheck = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // textBoxNews
            // 
            this.textBoxNews.Location = new System.Drawing.Point(12, 12);
            this.textBoxNews.Multiline = true;
            this.textBoxNews.Name = "textBoxNews";
            this.textBoxNews.ReadOnly = true;
            this.textBoxNews.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxNews.Size = new System.Drawing.Size(600, 260);
            this.textBoxNews.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 284);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(600, 20);
            this.progressBar1.TabIndex = 1;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 312);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(480, 20);
            this.labelStatus.TabIndex = 2;
            // 
            // labelVelocity
            // 
            this.labelVelocity.Location = new System.Drawing.Point(492, 312);
            this.labelVelocity.Name = "labelVelocity";
            this.labelVelocity.Size = new System.Drawing.Size(120, 20);
            this.labelVelocity.TabIndex = 3;
            this.labelVelocity.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonSite
            // 
            this.buttonSite.Location = new System.Drawing.Point(12, 340);
            this.buttonSite.Name = "buttonSite";
            this.buttonSite.Size = new System.Drawing.Size(120, 28);
            this.buttonSite.TabIndex = 4;
            this.buttonSite.Text = "Site";
            this.buttonSite.Click += new System.EventHandler(this.buttonSite_Click);
            // 
            // buttonForum
            // 
            this.buttonForum.Location = new System.Drawing.Point(138, 340);
            this.buttonForum.Name = "buttonForum";
            this.buttonForum.Size = new System.Drawing.Size(120, 28);
            this.buttonForum.TabIndex = 5;
            this.buttonForum.Text = "Fórum";
            this.buttonForum.Click += new System.EventHandler(this.buttonForum_Click);
            // 
            // buttonFullCheck
            // 
            this.buttonFullCheck.Enabled = false;
            this.buttonFullCheck.Location = new System.Drawing.Point(452, 340);
            this.buttonFullCheck.Name = "buttonFullCheck";
            this.buttonFullCheck.Size = new System.Drawing.Size(160, 28);
            this.buttonFullCheck.TabIndex = 6;
            this.buttonFullCheck.Text = "Verificar todos";
            this.buttonFullCheck.Click += new System.EventHandler(this.buttonFullCheck_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(624, 380);
            this.Controls.Add(this.textBoxNews);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelVelocity);
            this.Controls.Add(this.buttonSite);
            this.Controls.Add(this.buttonForum);
            this.Controls.Add(this.buttonFullCheck);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Launcher L2";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxNews;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelVelocity;
        private System.Windows.Forms.Button buttonSite;
        private System.Windows.Forms.Button buttonForum;
        private System.Windows.Forms.Button buttonFullCheck;
        private System.Windows.Forms.Timer timer1;
    }
}
