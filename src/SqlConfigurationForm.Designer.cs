namespace SqlMyTunesiTunes
{
    partial class SqlConfigurationForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlConfigurationForm));
            this.serverLabel = new System.Windows.Forms.Label();
            this.pwdLabel = new System.Windows.Forms.Label();
            this.uidLabel = new System.Windows.Forms.Label();
            this.serverBox = new System.Windows.Forms.TextBox();
            this.winAuthCheck = new System.Windows.Forms.CheckBox();
            this.dbLabel = new System.Windows.Forms.Label();
            this.pwdBox = new System.Windows.Forms.TextBox();
            this.uidBox = new System.Windows.Forms.TextBox();
            this.dbBox = new System.Windows.Forms.TextBox();
            this.sqlTypeCombo = new System.Windows.Forms.ComboBox();
            this.sqlTypeLabel = new System.Windows.Forms.Label();
            this.testButton = new System.Windows.Forms.Button();
            this.connText = new System.Windows.Forms.TextBox();
            this.connGroup = new System.Windows.Forms.GroupBox();
            this.connGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // serverLabel
            // 
            this.serverLabel.AutoSize = true;
            this.serverLabel.Location = new System.Drawing.Point(36, 58);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(39, 13);
            this.serverLabel.TabIndex = 2;
            this.serverLabel.Text = "Server";
            // 
            // pwdLabel
            // 
            this.pwdLabel.AutoSize = true;
            this.pwdLabel.Location = new System.Drawing.Point(217, 86);
            this.pwdLabel.Name = "pwdLabel";
            this.pwdLabel.Size = new System.Drawing.Size(53, 13);
            this.pwdLabel.TabIndex = 9;
            this.pwdLabel.Text = "Password";
            // 
            // uidLabel
            // 
            this.uidLabel.AutoSize = true;
            this.uidLabel.Location = new System.Drawing.Point(227, 58);
            this.uidLabel.Name = "uidLabel";
            this.uidLabel.Size = new System.Drawing.Size(43, 13);
            this.uidLabel.TabIndex = 7;
            this.uidLabel.Text = "User ID";
            // 
            // serverBox
            // 
            this.serverBox.Location = new System.Drawing.Point(80, 54);
            this.serverBox.Name = "serverBox";
            this.serverBox.Size = new System.Drawing.Size(117, 21);
            this.serverBox.TabIndex = 3;
            this.serverBox.TextChanged += new System.EventHandler(this.serverBox_TextChanged);
            // 
            // winAuthCheck
            // 
            this.winAuthCheck.AutoSize = true;
            this.winAuthCheck.Location = new System.Drawing.Point(241, 25);
            this.winAuthCheck.Name = "winAuthCheck";
            this.winAuthCheck.Size = new System.Drawing.Size(160, 17);
            this.winAuthCheck.TabIndex = 6;
            this.winAuthCheck.Text = "Use windows authentication";
            this.winAuthCheck.UseVisualStyleBackColor = true;
            this.winAuthCheck.CheckedChanged += new System.EventHandler(this.winAuthCheck_CheckedChanged);
            // 
            // dbLabel
            // 
            this.dbLabel.AutoSize = true;
            this.dbLabel.Location = new System.Drawing.Point(21, 86);
            this.dbLabel.Name = "dbLabel";
            this.dbLabel.Size = new System.Drawing.Size(53, 13);
            this.dbLabel.TabIndex = 4;
            this.dbLabel.Text = "Database";
            // 
            // pwdBox
            // 
            this.pwdBox.Location = new System.Drawing.Point(276, 82);
            this.pwdBox.Name = "pwdBox";
            this.pwdBox.PasswordChar = '*';
            this.pwdBox.Size = new System.Drawing.Size(117, 21);
            this.pwdBox.TabIndex = 10;
            this.pwdBox.TextChanged += new System.EventHandler(this.pwdBox_TextChanged);
            // 
            // uidBox
            // 
            this.uidBox.Location = new System.Drawing.Point(276, 54);
            this.uidBox.Name = "uidBox";
            this.uidBox.Size = new System.Drawing.Size(117, 21);
            this.uidBox.TabIndex = 8;
            this.uidBox.TextChanged += new System.EventHandler(this.uidBox_TextChanged);
            // 
            // dbBox
            // 
            this.dbBox.Location = new System.Drawing.Point(80, 82);
            this.dbBox.Name = "dbBox";
            this.dbBox.Size = new System.Drawing.Size(117, 21);
            this.dbBox.TabIndex = 5;
            this.dbBox.TextChanged += new System.EventHandler(this.dbBox_TextChanged);
            // 
            // sqlTypeCombo
            // 
            this.sqlTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sqlTypeCombo.FormattingEnabled = true;
            this.sqlTypeCombo.Items.AddRange(new object[] {
            "Microsoft SQL Server",
            "Microsoft SQL Express"});
            this.sqlTypeCombo.Location = new System.Drawing.Point(79, 22);
            this.sqlTypeCombo.Name = "sqlTypeCombo";
            this.sqlTypeCombo.Size = new System.Drawing.Size(134, 21);
            this.sqlTypeCombo.TabIndex = 1;
            this.sqlTypeCombo.SelectedIndexChanged += new System.EventHandler(this.sqlTypeCombo_SelectedIndexChanged);
            // 
            // sqlTypeLabel
            // 
            this.sqlTypeLabel.AutoSize = true;
            this.sqlTypeLabel.Location = new System.Drawing.Point(14, 27);
            this.sqlTypeLabel.Name = "sqlTypeLabel";
            this.sqlTypeLabel.Size = new System.Drawing.Size(59, 13);
            this.sqlTypeLabel.TabIndex = 0;
            this.sqlTypeLabel.Text = "SQL Profile";
            // 
            // testButton
            // 
            this.testButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Database;
            this.testButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.testButton.Location = new System.Drawing.Point(12, 135);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(75, 34);
            this.testButton.TabIndex = 1;
            this.testButton.Text = "Test";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // connText
            // 
            this.connText.Location = new System.Drawing.Point(93, 135);
            this.connText.Multiline = true;
            this.connText.Name = "connText";
            this.connText.ReadOnly = true;
            this.connText.Size = new System.Drawing.Size(343, 34);
            this.connText.TabIndex = 2;
            this.connText.Enter += new System.EventHandler(this.connText_Enter);
            // 
            // connGroup
            // 
            this.connGroup.Controls.Add(this.sqlTypeLabel);
            this.connGroup.Controls.Add(this.dbBox);
            this.connGroup.Controls.Add(this.sqlTypeCombo);
            this.connGroup.Controls.Add(this.pwdLabel);
            this.connGroup.Controls.Add(this.dbLabel);
            this.connGroup.Controls.Add(this.serverLabel);
            this.connGroup.Controls.Add(this.serverBox);
            this.connGroup.Controls.Add(this.winAuthCheck);
            this.connGroup.Controls.Add(this.uidBox);
            this.connGroup.Controls.Add(this.pwdBox);
            this.connGroup.Controls.Add(this.uidLabel);
            this.connGroup.Location = new System.Drawing.Point(12, 3);
            this.connGroup.Name = "connGroup";
            this.connGroup.Size = new System.Drawing.Size(424, 123);
            this.connGroup.TabIndex = 0;
            this.connGroup.TabStop = false;
            // 
            // SqlConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 182);
            this.Controls.Add(this.connGroup);
            this.Controls.Add(this.connText);
            this.Controls.Add(this.testButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlConfigurationForm";
            this.Text = "SQL Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SqlConfigurationForm_FormClosing);
            this.connGroup.ResumeLayout(false);
            this.connGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.Label pwdLabel;
        private System.Windows.Forms.Label uidLabel;
        private System.Windows.Forms.TextBox serverBox;
        private System.Windows.Forms.CheckBox winAuthCheck;
        private System.Windows.Forms.Label dbLabel;
        private System.Windows.Forms.TextBox pwdBox;
        private System.Windows.Forms.TextBox uidBox;
        private System.Windows.Forms.TextBox dbBox;
        private System.Windows.Forms.ComboBox sqlTypeCombo;
        private System.Windows.Forms.Label sqlTypeLabel;
        private System.Windows.Forms.Button testButton;
        private System.Windows.Forms.TextBox connText;
        private System.Windows.Forms.GroupBox connGroup;
    }
}
