namespace TorreNo
{
    partial class Form2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));

            this.lblDosya = new System.Windows.Forms.Label();
            this.btnFile = new System.Windows.Forms.Button();
            this.btnPDF = new System.Windows.Forms.Button();
            this.webView21 = new Microsoft.Web.WebView2.WinForms.WebView2();

            ((System.ComponentModel.ISupportInitialize)(this.webView21)).BeginInit();
            this.SuspendLayout();

            // 
            // lblDosya
            // 
            this.lblDosya.AutoSize = true;
            this.lblDosya.Location = new System.Drawing.Point(23, 21);
            this.lblDosya.Name = "lblDosya";
            this.lblDosya.Size = new System.Drawing.Size(78, 15);
            this.lblDosya.TabIndex = 0;
            this.lblDosya.Text = "Defter Seçiniz";

            // 
            // btnFile
            // 
            this.btnFile.Location = new System.Drawing.Point(133, 16);
            this.btnFile.Name = "btnFile";
            this.btnFile.Size = new System.Drawing.Size(188, 23);
            this.btnFile.TabIndex = 1;
            this.btnFile.Text = "Dosya Seç (XML)";
            this.btnFile.UseVisualStyleBackColor = true;
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);

            // 
            // btnPDF
            // 
            this.btnPDF.Location = new System.Drawing.Point(362, 16);
            this.btnPDF.Name = "btnPDF";
            this.btnPDF.Size = new System.Drawing.Size(75, 23);
            this.btnPDF.TabIndex = 2;
            this.btnPDF.Text = "PDF Kaydet";
            this.btnPDF.UseVisualStyleBackColor = true;
            this.btnPDF.Click += new System.EventHandler(this.btnPDF_Click);

            // 
            // webView21
            // 
            this.webView21.AllowExternalDrop = true;
            this.webView21.CreationProperties = null;
            this.webView21.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView21.Location = new System.Drawing.Point(12, 51);
            this.webView21.Name = "webView21";
            this.webView21.Size = new System.Drawing.Size(1013, 627);
            this.webView21.TabIndex = 3;
            this.webView21.ZoomFactor = 1D;

            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1037, 680);
            this.Controls.Add(this.webView21);
            this.Controls.Add(this.btnPDF);
            this.Controls.Add(this.btnFile);
            this.Controls.Add(this.lblDosya);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "Form2";
            this.Text = "LORVITOR YAZILIM ASİSTAN";
            this.Load += new System.EventHandler(this.Form2_Load);

            ((System.ComponentModel.ISupportInitialize)(this.webView21)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblDosya;
        private System.Windows.Forms.Button btnFile;
        private System.Windows.Forms.Button btnPDF;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView21;
    }
}
