namespace PluginForSMTP.Job
{
    partial class AccountSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AccountSettingsForm ) );
            this.label_Server = new System.Windows.Forms.Label();
            this.textBox_Server = new System.Windows.Forms.TextBox();
            this.textBox_From = new System.Windows.Forms.TextBox();
            this.textBox_FromPW = new System.Windows.Forms.TextBox();
            this.label_From = new System.Windows.Forms.Label();
            this.label_FromPW = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox_port = new System.Windows.Forms.TextBox();
            this.label_Port = new System.Windows.Forms.Label();
            this.label_Protocol = new System.Windows.Forms.Label();
            this.comboBox_Protocol = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label6 = new System.Windows.Forms.Label();
            this.SelectPath_button = new System.Windows.Forms.Button();
            this.SavePath_textBox = new System.Windows.Forms.TextBox();
            this.FilSize_numericUpDown = new System.Windows.Forms.NumericUpDown();
            this.SaveSentMessage_checkBox = new System.Windows.Forms.CheckBox();
            this.FileLimitCheck_checkBox = new System.Windows.Forms.CheckBox();
            this.MessageCheck_checkBox = new System.Windows.Forms.CheckBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.FilSize_numericUpDown ) ).BeginInit();
            this.SuspendLayout();
            // 
            // label_Server
            // 
            resources.ApplyResources( this.label_Server, "label_Server" );
            this.label_Server.Name = "label_Server";
            // 
            // textBox_Server
            // 
            resources.ApplyResources( this.textBox_Server, "textBox_Server" );
            this.textBox_Server.Name = "textBox_Server";
            // 
            // textBox_From
            // 
            resources.ApplyResources( this.textBox_From, "textBox_From" );
            this.textBox_From.Name = "textBox_From";
            // 
            // textBox_FromPW
            // 
            resources.ApplyResources( this.textBox_FromPW, "textBox_FromPW" );
            this.textBox_FromPW.Name = "textBox_FromPW";
            // 
            // label_From
            // 
            resources.ApplyResources( this.label_From, "label_From" );
            this.label_From.Name = "label_From";
            // 
            // label_FromPW
            // 
            resources.ApplyResources( this.label_FromPW, "label_FromPW" );
            this.label_FromPW.Name = "label_FromPW";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources( this.button1, "button1" );
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler( this.button_OK_Click );
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources( this.button2, "button2" );
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // textBox_port
            // 
            resources.ApplyResources( this.textBox_port, "textBox_port" );
            this.textBox_port.Name = "textBox_port";
            this.textBox_port.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.textBox_port_KeyPress );
            // 
            // label_Port
            // 
            resources.ApplyResources( this.label_Port, "label_Port" );
            this.label_Port.Name = "label_Port";
            // 
            // label_Protocol
            // 
            resources.ApplyResources( this.label_Protocol, "label_Protocol" );
            this.label_Protocol.Name = "label_Protocol";
            // 
            // comboBox_Protocol
            // 
            this.comboBox_Protocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Protocol.DropDownWidth = 210;
            this.comboBox_Protocol.FormattingEnabled = true;
            resources.ApplyResources( this.comboBox_Protocol, "comboBox_Protocol" );
            this.comboBox_Protocol.Name = "comboBox_Protocol";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add( this.tabPage1 );
            this.tabControl1.Controls.Add( this.tabPage2 );
            resources.ApplyResources( this.tabControl1, "tabControl1" );
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add( this.label_FromPW );
            this.tabPage1.Controls.Add( this.comboBox_Protocol );
            this.tabPage1.Controls.Add( this.label_Protocol );
            this.tabPage1.Controls.Add( this.textBox_Server );
            this.tabPage1.Controls.Add( this.textBox_FromPW );
            this.tabPage1.Controls.Add( this.label_Server );
            this.tabPage1.Controls.Add( this.label_From );
            this.tabPage1.Controls.Add( this.label_Port );
            this.tabPage1.Controls.Add( this.textBox_port );
            this.tabPage1.Controls.Add( this.textBox_From );
            resources.ApplyResources( this.tabPage1, "tabPage1" );
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add( this.label6 );
            this.tabPage2.Controls.Add( this.SelectPath_button );
            this.tabPage2.Controls.Add( this.SavePath_textBox );
            this.tabPage2.Controls.Add( this.FilSize_numericUpDown );
            this.tabPage2.Controls.Add( this.SaveSentMessage_checkBox );
            this.tabPage2.Controls.Add( this.FileLimitCheck_checkBox );
            this.tabPage2.Controls.Add( this.MessageCheck_checkBox );
            resources.ApplyResources( this.tabPage2, "tabPage2" );
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.Name = "label6";
            // 
            // SelectPath_button
            // 
            resources.ApplyResources( this.SelectPath_button, "SelectPath_button" );
            this.SelectPath_button.Name = "SelectPath_button";
            this.SelectPath_button.UseVisualStyleBackColor = true;
            this.SelectPath_button.Click += new System.EventHandler( this.SelectPath_button_Click );
            // 
            // SavePath_textBox
            // 
            resources.ApplyResources( this.SavePath_textBox, "SavePath_textBox" );
            this.SavePath_textBox.Name = "SavePath_textBox";
            this.SavePath_textBox.ReadOnly = true;
            // 
            // FilSize_numericUpDown
            // 
            resources.ApplyResources( this.FilSize_numericUpDown, "FilSize_numericUpDown" );
            this.FilSize_numericUpDown.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
            this.FilSize_numericUpDown.Name = "FilSize_numericUpDown";
            this.FilSize_numericUpDown.Value = new decimal( new int[] { 1, 0, 0, 0 } );
            // 
            // SaveSentMessage_checkBox
            // 
            resources.ApplyResources( this.SaveSentMessage_checkBox, "SaveSentMessage_checkBox" );
            this.SaveSentMessage_checkBox.Name = "SaveSentMessage_checkBox";
            this.SaveSentMessage_checkBox.UseVisualStyleBackColor = true;
            this.SaveSentMessage_checkBox.CheckedChanged += new System.EventHandler( this.SaveSentMessage_checkBox_CheckedChanged );
            // 
            // FileLimitCheck_checkBox
            // 
            resources.ApplyResources( this.FileLimitCheck_checkBox, "FileLimitCheck_checkBox" );
            this.FileLimitCheck_checkBox.Name = "FileLimitCheck_checkBox";
            this.FileLimitCheck_checkBox.UseVisualStyleBackColor = true;
            // 
            // MessageCheck_checkBox
            // 
            resources.ApplyResources( this.MessageCheck_checkBox, "MessageCheck_checkBox" );
            this.MessageCheck_checkBox.Name = "MessageCheck_checkBox";
            this.MessageCheck_checkBox.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // AccountSettingsForm
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.tabControl1 );
            this.Controls.Add( this.button2 );
            this.Controls.Add( this.button1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountSettingsForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler( this.AccountSettingsForm_HelpButtonClicked );
            this.Shown += new System.EventHandler( this.AccountSettingsForm_Shown );
            this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.AccountSettingsForm_KeyDown );
            this.tabControl1.ResumeLayout( false );
            this.tabPage1.ResumeLayout( false );
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout( false );
            this.tabPage2.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.FilSize_numericUpDown ) ).EndInit();
            this.ResumeLayout( false );
        }

        private System.Windows.Forms.Label label_Server;
        private System.Windows.Forms.TextBox textBox_Server;
        private System.Windows.Forms.TextBox textBox_From;
        private System.Windows.Forms.TextBox textBox_FromPW;
        private System.Windows.Forms.Label label_From;
        private System.Windows.Forms.Label label_FromPW;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label_Port;
        private System.Windows.Forms.TextBox textBox_port;
        private System.Windows.Forms.Label label_Protocol;
        private System.Windows.Forms.ComboBox comboBox_Protocol;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox MessageCheck_checkBox;
        private System.Windows.Forms.CheckBox FileLimitCheck_checkBox;
        private System.Windows.Forms.CheckBox SaveSentMessage_checkBox;
        private System.Windows.Forms.NumericUpDown FilSize_numericUpDown;
        private System.Windows.Forms.Button SelectPath_button;
        private System.Windows.Forms.TextBox SavePath_textBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label6;
    }
}
