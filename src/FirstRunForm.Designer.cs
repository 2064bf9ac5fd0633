using System;
namespace SqlMyTunesiTunes
{
	partial class FirstRunForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirstRunForm));
			this.continueButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.registerLabel1 = new System.Windows.Forms.Label();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.keyBox = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.registerLabel2 = new System.Windows.Forms.Label();
			this.buyButton = new System.Windows.Forms.Button();
			this.logoBox = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoBox)).BeginInit();
			this.SuspendLayout();
			// 
			// continueButton
			// 
			this.continueButton.Enabled = false;
			this.continueButton.Location = new System.Drawing.Point(118, 184);
			this.continueButton.Name = "continueButton";
			this.continueButton.Size = new System.Drawing.Size(76, 26);
			this.continueButton.TabIndex = 4;
			this.continueButton.Text = "Continue";
			this.continueButton.UseVisualStyleBackColor = true;
			this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(75, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(218, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "SqlMyTunes for iTunes © Melsatix Sellenex 2010";
			// 
			// registerLabel1
			// 
			this.registerLabel1.AutoSize = true;
			this.registerLabel1.Location = new System.Drawing.Point(75, 35);
			this.registerLabel1.Name = "registerLabel1";
			this.registerLabel1.Size = new System.Drawing.Size(201, 13);
			this.registerLabel1.TabIndex = 1;
			this.registerLabel1.Text = "Please consider registering this software";
			// 
			// nameBox
			// 
			this.nameBox.Location = new System.Drawing.Point(57, 22);
			this.nameBox.Name = "nameBox";
			this.nameBox.Size = new System.Drawing.Size(161, 21);
			this.nameBox.TabIndex = 1;
			this.nameBox.TextChanged += new System.EventHandler(this.nameBox_TextChanged);
			// 
			// keyBox
			// 
			this.keyBox.Location = new System.Drawing.Point(57, 48);
			this.keyBox.Name = "keyBox";
			this.keyBox.Size = new System.Drawing.Size(210, 21);
			this.keyBox.TabIndex = 3;
			this.keyBox.TextChanged += new System.EventHandler(this.keyBox_TextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.keyBox);
			this.groupBox1.Controls.Add(this.nameBox);
			this.groupBox1.Location = new System.Drawing.Point(12, 84);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(288, 85);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "License";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(26, 51);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(25, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Key";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 25);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(34, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Name";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(31, 292);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(250, 13);
			this.label6.TabIndex = 7;
			this.label6.Text = "Registering SqlMyTunes for iTunes costs $5 (USD).";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(46, 338);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(233, 13);
			this.label8.TabIndex = 9;
			this.label8.Text = "On registering, you will shortly receive an email";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(84, 353);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(140, 13);
			this.label9.TabIndex = 10;
			this.label9.Text = "containing your license key.";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(98, 368);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(114, 13);
			this.label10.TabIndex = 11;
			this.label10.Text = "Please allow 24 hours.";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(59, 307);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(202, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "Registering removes this nag screen and";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(76, 322);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(169, 13);
			this.label11.TabIndex = 13;
			this.label11.Text = "entitles you to a year of updates.";
			// 
			// registerLabel2
			// 
			this.registerLabel2.AutoSize = true;
			this.registerLabel2.Location = new System.Drawing.Point(75, 50);
			this.registerLabel2.Name = "registerLabel2";
			this.registerLabel2.Size = new System.Drawing.Size(151, 13);
			this.registerLabel2.TabIndex = 14;
			this.registerLabel2.Text = "after your 30-day trial period.";
			// 
			// buyButton
			// 
			this.buyButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buyButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.buyButton.FlatAppearance.BorderSize = 0;
			this.buyButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
			this.buyButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
			this.buyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buyButton.Image = global::SqlMyTunesiTunes.Properties.Resources.btn_buynowCC_LG;
			this.buyButton.Location = new System.Drawing.Point(72, 223);
			this.buyButton.Name = "buyButton";
			this.buyButton.Size = new System.Drawing.Size(166, 54);
			this.buyButton.TabIndex = 6;
			this.buyButton.UseVisualStyleBackColor = true;
			this.buyButton.Click += new System.EventHandler(this.buyButton_Click);
			// 
			// logoBox
			// 
			this.logoBox.Image = ((System.Drawing.Image)(resources.GetObject("logoBox.Image")));
			this.logoBox.Location = new System.Drawing.Point(15, 13);
			this.logoBox.Name = "logoBox";
			this.logoBox.Size = new System.Drawing.Size(51, 50);
			this.logoBox.TabIndex = 4;
			this.logoBox.TabStop = false;
			// 
			// FirstRunForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(312, 396);
			this.Controls.Add(this.registerLabel2);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.buyButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.registerLabel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.logoBox);
			this.Controls.Add(this.continueButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FirstRunForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "SqlMyTunes for iTunes";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FirstRunForm_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button continueButton;
		private System.Windows.Forms.PictureBox logoBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label registerLabel1;
		private System.Windows.Forms.TextBox nameBox;
		private System.Windows.Forms.TextBox keyBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buyButton;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label registerLabel2;
	}
}
