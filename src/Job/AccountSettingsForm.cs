/*
 * Edits an SMTP account and its sending options in a modal dialog. The caller assigns
 * SMTPServerInfo and MailOption, and the Shown handler copies their values into the controls. The
 * OK click checks the input and then writes the values back into those same objects, so the caller
 * reads the results from them after DialogResult.OK. When a check or the save fails, a warning is
 * shown and DialogResult is reset to None, so the dialog stays open. F1 and the title-bar help
 * button both open the same help page.
 */
using PluginForSMTP.COTSMTPSender;
using System;
using System.IO;
using System.Windows.Forms;

namespace PluginForSMTP.Job
{
    public partial class AccountSettingsForm : Form
    {
        /// <summary>
        /// The caller replaces these defaults before the form is shown; OK changes their properties
        /// in place rather than creating new objects.
        /// </summary>
        public COTSMTPAccountInfo SMTPServerInfo { get; set; }
        public DRAVARIXSendOption MailOption { get; set; }
        public AccountSettingsForm()
        {
            InitializeComponent();
            SMTPServerInfo = new COTSMTPAccountInfo();
            MailOption = new DRAVARIXSendOption();

            // Each item holds the protocol enum value as an int ID. Shown matches it against
            // SSLConnectionType and OK stores the selected ID back. Index 0 (Auto) stays selected
            // when no ID matches.
            comboBox_Protocol.Items.Add( new ProtcolCombBoxItem( (int)MailProtocol.Auto, Properties.Resources.Item_Protocol_Auto ) );
            comboBox_Protocol.Items.Add( new ProtcolCombBoxItem( (int)MailProtocol.SMTPS, Properties.Resources.Item_Protocol_SMTPS ) );
            comboBox_Protocol.Items.Add( new ProtcolCombBoxItem( (int)MailProtocol.STARTTLS, Properties.Resources.Item_Protocol_STARTTLS ) );
            comboBox_Protocol.Items.Add( new ProtcolCombBoxItem( (int)MailProtocol.None, Properties.Resources.Item_Protocol_None ) );
            comboBox_Protocol.SelectedIndex = 0;
        }

        /// <summary>
        /// Loading runs on Shown rather than in the constructor, so it sees properties the caller
        /// assigned after construction.
        /// </summary>
        private void AccountSettingsForm_Shown( object sender, EventArgs e )
        {
            try
            {
                textBox_Server.Text = SMTPServerInfo.SMTPHost;
                textBox_From.Text = SMTPServerInfo.SMTPAccount;
                textBox_FromPW.Text = SMTPServerInfo.SMTPPassword;
                textBox_port.Text = SMTPServerInfo.SMTPPort.ToString();

                MessageCheck_checkBox.Checked = MailOption.CheckMessageBeforeSending;
                FileLimitCheck_checkBox.Checked = MailOption.CheckTotalFileSize;
                SaveSentMessage_checkBox.Checked = MailOption.SaveSentMessage;
                // The control's Minimum is 1, and setting Value below Minimum throws. A stored
                // limit of 0 or less is therefore shown as 1; for example, 0 becomes 1.
                FilSize_numericUpDown.Value = MailOption.LimitFileSize < 1 ? 1 : MailOption.LimitFileSize;
                SavePath_textBox.Text = MailOption.FolderForSavingMessage;

                // The first item whose ID matches wins.
                foreach( ProtcolCombBoxItem item in comboBox_Protocol.Items )
                {
                    if( SMTPServerInfo.SSLConnectionType == item.ID )
                    {
                        comboBox_Protocol.SelectedItem = item;
                        break;
                    }
                }

                // Assigning false to a check box that is already unchecked raises no
                // CheckedChanged event. The button is therefore disabled here directly.
                if( ! SaveSentMessage_checkBox.Checked )
                {
                    SelectPath_button.Enabled = false;
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message + $" (0x{ex.HResult:X})", null, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler unless the catch
        /// sets None. The checks run in this order: server, port, account, then the save folder. An
        /// empty password is accepted.
        /// </summary>
        private void button_OK_Click( object sender, EventArgs e )
        {
            try
            {
                //入力チェック
                if( textBox_Server.Text.Length == 0 )
                {
                    throw ( new Exception( Properties.Resources.MSG_E_ServerName ) );
                }
                if( textBox_port.Text.Length == 0 )
                {
                    throw ( new Exception( Properties.Resources.MSG_E_Port ) );
                }
                if( textBox_From.Text.Length == 0 )
                {
                    throw ( new Exception( Properties.Resources.MSG_E_Account ) );
                }
                // The folder is checked only when saving is on. When it is off, whatever path is
                // in the box is still stored, unchecked.
                if( SaveSentMessage_checkBox.Checked )
                {
                    if( SavePath_textBox.Text.Length == 0 )
                    {
                        throw ( new Exception( Properties.Resources.MSG_E_SaveDir ) );
                    }
                    if( ! Directory.Exists( SavePath_textBox.Text ) )
                    {
                        throw ( new Exception( Properties.Resources.MSG_E_NotFoundSaveDir ) );
                    }
                }

                // The port text is known to be non-empty. A value too large for int throws here,
                // before anything is stored, and the catch below keeps the dialog open.
                int port = int.Parse( textBox_port.Text );
                SMTPServerInfo.SMTPHost = textBox_Server.Text;
                SMTPServerInfo.SMTPAccount = textBox_From.Text;
                SMTPServerInfo.SMTPPassword = textBox_FromPW.Text;
                SMTPServerInfo.SMTPPort = port;
                // The constructor selects index 0 and the list is DropDownList, so an item is
                // always selected here.
                SMTPServerInfo.SSLConnectionType = ( (ProtcolCombBoxItem)comboBox_Protocol.SelectedItem ).ID;

                MailOption.CheckMessageBeforeSending = MessageCheck_checkBox.Checked;
                MailOption.CheckTotalFileSize = FileLimitCheck_checkBox.Checked;
                MailOption.SaveSentMessage = SaveSentMessage_checkBox.Checked;
                // Because the control's minimum is 1, the stored limit is at least 1.
                MailOption.LimitFileSize = (int)FilSize_numericUpDown.Value;
                MailOption.FolderForSavingMessage = SavePath_textBox.Text;
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message + $" (0x{ex.HResult:X})", null, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                // None overrides the OK result set by the button and keeps the dialog open.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// The path box is read-only, so this dialog is the only way to change it. It starts at the
        /// current path, or at Documents when the path is empty.
        /// </summary>
        private void SelectPath_button_Click( object sender, EventArgs e )
        {
            try
            {
                using( FolderBrowserDialog bd = new FolderBrowserDialog() )
                {
                    if( SavePath_textBox.Text.Length > 0 )
                    {
                        bd.SelectedPath = SavePath_textBox.Text;
                    }
                    else
                    {
                        bd.SelectedPath = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments );
                    }
                    bd.ShowNewFolderButton = true;

                    if( bd.ShowDialog() == DialogResult.OK )
                    {
                        SavePath_textBox.Text = bd.SelectedPath;
                    }
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message + $" (0x{ex.HResult:X})", null, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        /// <summary>
        /// Only control characters, such as Backspace, and digits reach the box; every other typed
        /// key is swallowed.
        /// </summary>
        private void textBox_port_KeyPress( object sender, KeyPressEventArgs e )
        {
            if( char.IsControl( e.KeyChar ) )
            {
                e.Handled = false;
                return;
            }
            else if( char.IsDigit( e.KeyChar ) )
            {
                e.Handled = false;
                return;
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// This keeps the folder button usable only while saving sent messages is enabled.
        /// </summary>
        private void SaveSentMessage_checkBox_CheckedChanged( object sender, EventArgs e )
        {
            if( ( (CheckBox)sender ).CheckState == CheckState.Checked )
            {
                SelectPath_button.Enabled = true;
            }
            else
            {
                SelectPath_button.Enabled = false;
            }
        }

        /// <summary>
        /// Cancel stops the default context-help mode, so only the help page opens.
        /// </summary>
        private void AccountSettingsForm_HelpButtonClicked( object sender, System.ComponentModel.CancelEventArgs e )
        {
            e.Cancel = true;
            ShowHelp();
        }

        /// <summary>
        /// KeyPreview is set in the designer, so the form sees F1 before the focused control does.
        /// </summary>
        private void AccountSettingsForm_KeyDown( object sender, KeyEventArgs e )
        {
            if( e.KeyCode == Keys.F1 )
            {
                e.Handled = true;
                ShowHelp();
            }
        }

        /// <summary>
        /// Errors from the help call are shown as a warning instead of reaching the event handlers.
        /// </summary>
        private void ShowHelp()
        {
            try
            {
                DRAVARIXHelp.ShowHelp( (long)HELP_PAGE_ID.H_ACCOUNT );
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message + $" (0x{ex.HResult:X})", null, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }
    }
}
