namespace TorreNo
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnAkis = new System.Windows.Forms.Button();
            this.btnArksigner = new System.Windows.Forms.Button();
            this.btnJava = new System.Windows.Forms.Button();
            this.btnAnydesk = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.btnSafeNet = new System.Windows.Forms.Button();
            this.allAppsUpdate = new System.Windows.Forms.Button();
            this.btnNotebook = new System.Windows.Forms.Button();
            this.pbDownloadBar = new System.Windows.Forms.ProgressBar();
            this.lblDownloadBar = new System.Windows.Forms.Label();
            this.lblDownloadBarInfo = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Silver;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(-22, 439);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(517, 90);
            this.panel1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new System.Drawing.Point(196, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(161, 72);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // btnAkis
            // 
            this.btnAkis.Location = new System.Drawing.Point(50, 10);
            this.btnAkis.Name = "btnAkis";
            this.btnAkis.Size = new System.Drawing.Size(150, 50);
            this.btnAkis.TabIndex = 1;
            this.btnAkis.Text = "Akis Kontrol Et";
            this.btnAkis.UseVisualStyleBackColor = true;
            this.btnAkis.Click += new System.EventHandler(this.btnAkis_Click);
            // 
            // btnArksigner
            // 
            this.btnArksigner.Location = new System.Drawing.Point(50, 100);
            this.btnArksigner.Name = "btnArksigner";
            this.btnArksigner.Size = new System.Drawing.Size(150, 50);
            this.btnArksigner.TabIndex = 1;
            this.btnArksigner.Text = "Arksigner Kontrol Et";
            this.btnArksigner.UseVisualStyleBackColor = true;
            this.btnArksigner.Click += new System.EventHandler(this.btnArksigner_Click);
            // 
            // btnJava
            // 
            this.btnJava.Location = new System.Drawing.Point(300, 10);
            this.btnJava.Name = "btnJava";
            this.btnJava.Size = new System.Drawing.Size(150, 50);
            this.btnJava.TabIndex = 1;
            this.btnJava.Text = "Java Kontrol Et";
            this.btnJava.UseVisualStyleBackColor = true;
            this.btnJava.Click += new System.EventHandler(this.btnJava_Click);
            // 
            // btnAnydesk
            // 
            this.btnAnydesk.Location = new System.Drawing.Point(50, 300);
            this.btnAnydesk.Name = "btnAnydesk";
            this.btnAnydesk.Size = new System.Drawing.Size(150, 50);
            this.btnAnydesk.TabIndex = 1;
            this.btnAnydesk.Text = "AnyDesk İndir";
            this.btnAnydesk.UseVisualStyleBackColor = true;
            this.btnAnydesk.Click += new System.EventHandler(this.btnAnydesk_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(186, 421);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(131, 15);
            this.linkLabel1.TabIndex = 3;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "www.vendor.example";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // btnSafeNet
            // 
            this.btnSafeNet.Location = new System.Drawing.Point(300, 100);
            this.btnSafeNet.Name = "btnSafeNet";
            this.btnSafeNet.Size = new System.Drawing.Size(150, 50);
            this.btnSafeNet.TabIndex = 1;
            this.btnSafeNet.Text = "EGüven - SafeNet";
            this.btnSafeNet.UseVisualStyleBackColor = true;
            this.btnSafeNet.Click += new System.EventHandler(this.btnSafeNet_Click);
            // 
            // allAppsUpdate
            // 
            this.allAppsUpdate.Location = new System.Drawing.Point(131, 205);
            this.allAppsUpdate.Name = "allAppsUpdate";
            this.allAppsUpdate.Size = new System.Drawing.Size(259, 50);
            this.allAppsUpdate.TabIndex = 4;
            this.allAppsUpdate.Text = "Yüklü Uygulamaları Güncelle";
            this.allAppsUpdate.UseVisualStyleBackColor = true;
            this.allAppsUpdate.Click += new System.EventHandler(this.allAppsUpdate_Click);
            // 
            // btnNotebook
            // 
            this.btnNotebook.Location = new System.Drawing.Point(300, 300);
            this.btnNotebook.Name = "btnNotebook";
            this.btnNotebook.Size = new System.Drawing.Size(150, 50);
            this.btnNotebook.TabIndex = 1;
            this.btnNotebook.Text = "Defter Görüntüleyici";
            this.btnNotebook.UseVisualStyleBackColor = true;
            this.btnNotebook.Click += new System.EventHandler(this.btnNotebook_Click);
            // 
            // pbDownloadBar
            // 
            this.pbDownloadBar.Location = new System.Drawing.Point(50, 375);
            this.pbDownloadBar.Name = "pbDownloadBar";
            this.pbDownloadBar.Size = new System.Drawing.Size(400, 16);
            this.pbDownloadBar.TabIndex = 6;
            this.pbDownloadBar.Visible = false;
            // 
            // lblDownloadBar
            // 
            this.lblDownloadBar.AutoSize = true;
            this.lblDownloadBar.Location = new System.Drawing.Point(50, 355);
            this.lblDownloadBar.Name = "lblDownloadBar";
            this.lblDownloadBar.Size = new System.Drawing.Size(132, 15);
            this.lblDownloadBar.TabIndex = 5;
            this.lblDownloadBar.Text = "İndirilen Uygulama : %0";
            this.lblDownloadBar.Visible = false;
            // 
            // lblDownloadBarInfo
            // 
            this.lblDownloadBarInfo.AutoSize = true;
            this.lblDownloadBarInfo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblDownloadBarInfo.ForeColor = System.Drawing.Color.Red;
            this.lblDownloadBarInfo.Location = new System.Drawing.Point(50, 396);
            this.lblDownloadBarInfo.Name = "lblDownloadBarInfo";
            this.lblDownloadBarInfo.Size = new System.Drawing.Size(224, 13);
            this.lblDownloadBarInfo.TabIndex = 7;
            this.lblDownloadBarInfo.Text = "⚠ İnternet bağlantınız yavaş görünüyor...";
            this.lblDownloadBarInfo.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(496, 522);
            this.Controls.Add(this.lblDownloadBarInfo);
            this.Controls.Add(this.lblDownloadBar);
            this.Controls.Add(this.pbDownloadBar);
            this.Controls.Add(this.allAppsUpdate);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.btnSafeNet);
            this.Controls.Add(this.btnNotebook);
            this.Controls.Add(this.btnAnydesk);
            this.Controls.Add(this.btnJava);
            this.Controls.Add(this.btnArksigner);
            this.Controls.Add(this.btnAkis);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "TORVIMEX ASISTAN";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnAkis;
        private System.Windows.Forms.Button btnArksigner;
        private System.Windows.Forms.Button btnJava;
        private System.Windows.Forms.Button btnAnydesk;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Button btnSafeNet;
        private System.Windows.Forms.Button allAppsUpdate;
        private System.Windows.Forms.Button btnNotebook;

        // İndirme progress kontrolleri
        private System.Windows.Forms.ProgressBar pbDownloadBar;
        private System.Windows.Forms.Label lblDownloadBar;

        private System.Windows.Forms.Label lblDownloadBarInfo;
    }
}
