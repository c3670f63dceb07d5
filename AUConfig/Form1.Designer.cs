namespace AUConfig
{
    partial class Form1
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
            this.label1 = new System.Windows.Forms.Label();
            this.msSvrBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dbSvrBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.dbNameBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.myDomainBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.userNameBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.passWordBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.resNumberBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.resNameBox = new System.Windows.Forms.TextBox();
            this.installButton = new System.Windows.Forms.Button();
            this.statusBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Management Server:";
            //
            // msSvrBox
            //
            this.msSvrBox.Location = new System.Drawing.Point(170, 12);
            this.msSvrBox.Name = "msSvrBox";
            this.msSvrBox.Size = new System.Drawing.Size(250, 20);
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 43);
            this.label2.Name = "label2";
            this.label2.Text = "Database Server:";
            //
            // dbSvrBox
            //
            this.dbSvrBox.Location = new System.Drawing.Point(170, 40);
            this.dbSvrBox.Name = "dbSvrBox";
            this.dbSvrBox.Size = new System.Drawing.Size(250, 20);
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 71);
            this.label3.Name = "label3";
            this.label3.Text = "Database Name:";
            //
            // dbNameBox
            //
            this.dbNameBox.Location = new System.Drawing.Point(170, 68);
            this.dbNameBox.Name = "dbNameBox";
            this.dbNameBox.Size = new System.Drawing.Size(250, 20);
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 99);
            this.label4.Name = "label4";
            this.label4.Text = "App Pool Domain:";
            //
            // myDomainBox
            //
            this.myDomainBox.Location = new System.Drawing.Point(170, 96);
            this.myDomainBox.Name = "myDomainBox";
            this.myDomainBox.Size = new System.Drawing.Size(250, 20);
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 127);
            this.label5.Name = "label5";
            this.label5.Text = "App Pool User:";
            //
            // userNameBox
            //
            this.userNameBox.Location = new System.Drawing.Point(170, 124);
            this.userNameBox.Name = "userNameBox";
            this.userNameBox.Size = new System.Drawing.Size(250, 20);
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 155);
            this.label6.Name = "label6";
            this.label6.Text = "App Pool Password:";
            //
            // passWordBox
            //
            this.passWordBox.Location = new System.Drawing.Point(170, 152);
            this.passWordBox.Name = "passWordBox";
            this.passWordBox.Size = new System.Drawing.Size(250, 20);
            this.passWordBox.UseSystemPasswordChar = true;
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 183);
            this.label7.Name = "label7";
            this.label7.Text = "Resolution State Number:";
            //
            // resNumberBox
            //
            this.resNumberBox.Location = new System.Drawing.Point(170, 180);
            this.resNumberBox.Name = "resNumberBox";
            this.resNumberBox.Size = new System.Drawing.Size(250, 20);
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 211);
            this.label8.Name = "label8";
            this.label8.Text = "Resolution State Name:";
            //
            // resNameBox
            //
            this.resNameBox.Location = new System.Drawing.Point(170, 208);
            this.resNameBox.Name = "resNameBox";
            this.resNameBox.Size = new System.Drawing.Size(250, 20);
            //
            // installButton
            //
            this.installButton.Location = new System.Drawing.Point(170, 236);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(100, 25);
            this.installButton.Text = "Install";
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            //
            // statusBox
            //
            this.statusBox.Location = new System.Drawing.Point(12, 271);
            this.statusBox.Multiline = true;
            this.statusBox.Name = "statusBox";
            this.statusBox.ReadOnly = true;
            this.statusBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.statusBox.Size = new System.Drawing.Size(408, 150);
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(432, 433);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.msSvrBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dbSvrBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dbNameBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.myDomainBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.userNameBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.passWordBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.resNumberBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.resNameBox);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.statusBox);
            this.Name = "Form1";
            this.Text = "SCOM Alert Update Connector Pro Setup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox msSvrBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox dbSvrBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox dbNameBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox myDomainBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox userNameBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox passWordBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox resNumberBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox resNameBox;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.TextBox statusBox;
    }
}
