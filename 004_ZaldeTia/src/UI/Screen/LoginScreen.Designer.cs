namespace ZaldeTia.UI.Screen;

partial class LoginScreen
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button buttonSettings;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelLogin;
    private System.Windows.Forms.Label labelUsername;
    private System.Windows.Forms.Label labelPassword;
    private System.Windows.Forms.TextBox textBoxUsername;
    private System.Windows.Forms.TextBox textBoxPassword;
    private System.Windows.Forms.Button buttonLogin;
    private System.Windows.Forms.CheckBox checkBoxCredentials;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
            buttonSettings = new System.Windows.Forms.Button();
            tableLayoutPanelLogin = new System.Windows.Forms.TableLayoutPanel();
            labelUsername = new System.Windows.Forms.Label();
            labelPassword = new System.Windows.Forms.Label();
            textBoxUsername = new System.Windows.Forms.TextBox();
            textBoxPassword = new System.Windows.Forms.TextBox();
            buttonLogin = new System.Windows.Forms.Button();
            checkBoxCredentials = new System.Windows.Forms.CheckBox();
            tableLayoutPanelLogin.SuspendLayout();
            SuspendLayout();
            // 
            // buttonSettings
            // 
            buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            buttonSettings.Location = new System.Drawing.Point(436, 3);
            buttonSettings.Name = "buttonSettings";
            buttonSettings.Size = new System.Drawing.Size(75, 23);
            buttonSettings.TabIndex = 1;
            buttonSettings.Text = "Settings";
            buttonSettings.UseVisualStyleBackColor = true;
            buttonSettings.Click += buttonSettings_Click;
            // 
            // tableLayoutPanelLogin
            // 
            tableLayoutPanelLogin.Anchor = System.Windows.Forms.AnchorStyles.None;
            tableLayoutPanelLogin.BackColor = System.Drawing.Color.Gainsboro;
            tableLayoutPanelLogin.ColumnCount = 2;
            tableLayoutPanelLogin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.5F));
            tableLayoutPanelLogin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 63.5F));
            tableLayoutPanelLogin.Controls.Add(labelUsername, 0, 0);
            tableLayoutPanelLogin.Controls.Add(labelPassword, 0, 1);
            tableLayoutPanelLogin.Controls.Add(textBoxUsername, 1, 0);
            tableLayoutPanelLogin.Controls.Add(textBoxPassword, 1, 1);
            tableLayoutPanelLogin.Controls.Add(buttonLogin, 1, 3);
            tableLayoutPanelLogin.Controls.Add(checkBoxCredentials, 0, 2);
            tableLayoutPanelLogin.Location = new System.Drawing.Point(135, 115);
            tableLayoutPanelLogin.Name = "tableLayoutPanelLogin";
            tableLayoutPanelLogin.Padding = new System.Windows.Forms.Padding(5);
            tableLayoutPanelLogin.RowCount = 4;
            tableLayoutPanelLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            tableLayoutPanelLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanelLogin.Size = new System.Drawing.Size(245, 137);
            tableLayoutPanelLogin.TabIndex = 0;
            // 
            // labelUsername
            // 
            labelUsername.AutoSize = true;
            labelUsername.Dock = System.Windows.Forms.DockStyle.Fill;
            labelUsername.Location = new System.Drawing.Point(8, 5);
            labelUsername.Name = "labelUsername";
            labelUsername.Size = new System.Drawing.Size(79, 30);
            labelUsername.TabIndex = 0;
            labelUsername.Text = "Username:";
            labelUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            labelPassword.Location = new System.Drawing.Point(8, 35);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new System.Drawing.Size(79, 30);
            labelPassword.TabIndex = 2;
            labelPassword.Text = "Password:";
            labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxUsername
            // 
            textBoxUsername.Dock = System.Windows.Forms.DockStyle.Fill;
            textBoxUsername.Location = new System.Drawing.Point(93, 8);
            textBoxUsername.Name = "textBoxUsername";
            textBoxUsername.Size = new System.Drawing.Size(144, 23);
            textBoxUsername.TabIndex = 1;
            textBoxUsername.KeyUp += textBox_KeyUp;
            // 
            // textBoxPassword
            // 
            textBoxPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            textBoxPassword.Location = new System.Drawing.Point(93, 38);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new System.Drawing.Size(144, 23);
            textBoxPassword.TabIndex = 3;
            textBoxPassword.UseSystemPasswordChar = true;
            textBoxPassword.KeyUp += textBox_KeyUp;
            // 
            // buttonLogin
            // 
            buttonLogin.Location = new System.Drawing.Point(93, 98);
            buttonLogin.Name = "buttonLogin";
            buttonLogin.Size = new System.Drawing.Size(75, 29);
            buttonLogin.TabIndex = 5;
            buttonLogin.Text = "Login";
            buttonLogin.UseVisualStyleBackColor = true;
            buttonLogin.Click += buttonLogin_Click;
            // 
            // checkBoxCredentials
            // 
            checkBoxCredentials.AutoSize = true;
            tableLayoutPanelLogin.SetColumnSpan(checkBoxCredentials, 2);
            checkBoxCredentials.Dock = System.Windows.Forms.DockStyle.Fill;
            checkBoxCredentials.Location = new System.Drawing.Point(15, 68);
            checkBoxCredentials.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            checkBoxCredentials.Name = "checkBoxCredentials";
            checkBoxCredentials.Size = new System.Drawing.Size(222, 24);
            checkBoxCredentials.TabIndex = 4;
            checkBoxCredentials.Text = "Remember credentials";
            checkBoxCredentials.UseVisualStyleBackColor = true;
            // 
            // LoginScreen
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonSettings);
            Controls.Add(tableLayoutPanelLogin);
            Name = "LoginScreen";
            Size = new System.Drawing.Size(514, 367);
            tableLayoutPanelLogin.ResumeLayout(false);
            tableLayoutPanelLogin.PerformLayout();
            ResumeLayout(false);
    }
}
