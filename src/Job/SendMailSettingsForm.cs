/*
 * Edits the mail settings stored in one job record and, depending on the dialog mode, saves them
 * or sends a test message. On Load, the job's JSON record fills the From, To, CC, subject, message
 * and priority controls. The same record fills the server, account and option values held by an
 * owned AccountSettingsForm, and a separate "MessageHistory" record fills the address and subject
 * history lists. Shown lays out the form for JOB_OPTION or the other mode. UpdateJobData validates
 * through CheckSettingValue, writes the job back and then rewrites the history. SendMail builds a
 * DRAVARIXSendMail from the same controls. JobId must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;   
using System.Windows.Forms;
using MimeKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginForSMTP.COTSMTPSender;
using PluginForSMTP.Properties;

namespace PluginForSMTP.Job
{
    /// <summary>
    /// A Form whose controls come from InitializeComponent; server, account and mail options are
    /// not kept here but in the child AccountSettingsForm, which this form creates, reads, writes
    /// and disposes.
    /// </summary>
    public class SendMailSettingsForm : Form
    {
        /// <summary>
        /// The same key is passed to DRAVARIXCrypt when Load decrypts "from_pw" and when
        /// UpdateJobData encrypts it, so both sides must keep using this one constant or stored
        /// passwords stop round-tripping.
        /// </summary>
        internal const string CryptoKeyMain = "YOUR_CRYPTO_KEY";

        /// <summary>
        /// Compared with (int)DialogMode.JOB_OPTION in Shown, Send_button_Click and ShowHelp; every
        /// other value selects the settings/test-send behaviour. Shown reads it once, so it must be
        /// set before the dialog is shown.
        /// </summary>
        public int ShowDialogMode { get; set; }

        // valiable list
        List<string> m_MailAddressList;
        /// <summary>
        /// Both history lists are ordered oldest first and newest last; the menus walk them
        /// backwards so the newest entry is on top. They are filled by Load and reordered, capped
        /// and saved by RecordMailAddress_Subject.
        /// </summary>
        List<string> m_SubjectList;
        /// <summary>
        /// Filled by the caller before Load; each path becomes one entry in the file list, and
        /// SendMail hands the list itself to the sender only when it has at least one entry.
        /// </summary>
        public List<string> AttachedFilePathList { get; set; }

        /// <summary>
        /// Optional; WriteLog checks it for null, so every log call is silently dropped when no log
        /// is attached.
        /// </summary>
        public CeiInfoLog TraceLog { get; set; } = null;   

        /// <summary>
        /// Guid.Empty makes Load and UpdateJobData throw InvalidOperationException; the "B" format
        /// (braces around the hyphenated digits) is the key passed to JobRW for this job's record.
        /// </summary>
        public Guid JobId { get; set; } = Guid.Empty;
        /// <summary>
        /// Copied to the sender in SendMail only; it is neither read from nor written to the job
        /// record.
        /// </summary>
        public bool EnableSslCertification { get; set; } = true;

        /// <summary>
        /// The cap is applied only when a new address is appended; moving an existing address to
        /// the end keeps the count. With 20 stored and a new one added, the count reaches 21 and
        /// index 0, the oldest, is removed.
        /// </summary>
        public int MaxMailAddressHistory { get; set; } = 20;
        /// <summary>
        /// Same rule as the address cap, applied to the subject list by RecordMailAddress_Subject.
        /// </summary>
        public int MaxSubjectHistory { get; set; } = 20;

        /// <summary>
        /// One instance lives as long as this form, so values entered in it persist across repeated
        /// ShowDialog calls; Load, CheckSettingValue, UpdateJobData and SendMail all read or write
        /// its SMTPServerInfo and MailOption.
        /// </summary>
        private AccountSettingsForm AccountSettingsDialog;         

        public SendMailSettingsForm()
        {
            // Must run first: the priority combo box filled below is created inside it.
            InitializeComponent();

            // Create dialog for setting account and option
            AccountSettingsDialog = new AccountSettingsForm();

            // Created empty here so Load can append history and the menus can count entries
            // without null checks.
            m_MailAddressList = new List<string>();
            m_SubjectList = new List<string>();
            // Default empty list so Load and SendMail can iterate it even if the caller never
            // assigns one.
            AttachedFilePathList = new List<string>();  

			// priotiry（urgent, … , normal, … , low）
			comboBox_Priority.Items.Add(new MailPriorityCombBoxItem((int)MessagePriority.Urgent, Resources.Item_Priority_Urgent));
            // Order matters: SelectedIndex 1 below relies on Normal being the second item. Each
            // item's ID is the MessagePriority cast to int, the value saved as "priority" and cast
            // back in SendMail.
            comboBox_Priority.Items.Add(new MailPriorityCombBoxItem((int)MessagePriority.Normal, Resources.Item_Priority_Normal));
            comboBox_Priority.Items.Add(new MailPriorityCombBoxItem((int)MessagePriority.NonUrgent, Resources.Item_Priority_NonUrgent));
            comboBox_Priority.SelectedIndex = 1;    // default priority is "Normal"
        }

        /// <summary>
        /// Disposes the designer components and the owned account dialog only when disposing is
        /// true, leaving managed objects alone on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The account dialog is created with new and never added to components, so it has
                // to be disposed here by hand.
                AccountSettingsDialog.Dispose();
            }
            base.Dispose(disposing);
        }
        

        #region windows form designer code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendMailSettingsForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listView_Files = new System.Windows.Forms.ListView();
            this.imageList_FileIcon = new System.Windows.Forms.ImageList(this.components);
            this.label_Files = new System.Windows.Forms.Label();
            this.textBox_From = new System.Windows.Forms.TextBox();
            this.Send_button = new System.Windows.Forms.Button();
            this.label_From = new System.Windows.Forms.Label();
            this.Account_button = new System.Windows.Forms.Button();
            this.comboBox_Priority = new System.Windows.Forms.ComboBox();
            this.linkLabel_subject = new System.Windows.Forms.LinkLabel();
            this.linkLabel_CC = new System.Windows.Forms.LinkLabel();
            this.linkLabel_To = new System.Windows.Forms.LinkLabel();
            this.textBox_Subject = new System.Windows.Forms.TextBox();
            this.textBox_CC = new System.Windows.Forms.TextBox();
            this.textBox_To = new System.Windows.Forms.TextBox();
            this.textBox_Message = new System.Windows.Forms.TextBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.contextMenuStrip_To = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Panel1.Controls.Add(this.listView_Files);
            this.splitContainer1.Panel1.Controls.Add(this.label_Files);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_From);
            this.splitContainer1.Panel1.Controls.Add(this.Send_button);
            this.splitContainer1.Panel1.Controls.Add(this.label_From);
            this.splitContainer1.Panel1.Controls.Add(this.Account_button);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_Priority);
            this.splitContainer1.Panel1.Controls.Add(this.linkLabel_subject);
            this.splitContainer1.Panel1.Controls.Add(this.linkLabel_CC);
            this.splitContainer1.Panel1.Controls.Add(this.linkLabel_To);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_Subject);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_CC);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_To);
            this.splitContainer1.Panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Panel2.Controls.Add(this.textBox_Message);
            this.splitContainer1.Panel2.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            // 
            // listView_Files
            // 
            resources.ApplyResources(this.listView_Files, "listView_Files");
            this.listView_Files.HideSelection = false;
            this.listView_Files.MultiSelect = false;
            this.listView_Files.Name = "listView_Files";
            this.listView_Files.SmallImageList = this.imageList_FileIcon;
            this.listView_Files.UseCompatibleStateImageBehavior = false;
            this.listView_Files.View = System.Windows.Forms.View.List;
            this.listView_Files.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Files_MouseDoubleClick);
            // 
            // imageList_FileIcon
            // 
            this.imageList_FileIcon.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList_FileIcon, "imageList_FileIcon");
            this.imageList_FileIcon.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label_Files
            // 
            resources.ApplyResources(this.label_Files, "label_Files");
            this.label_Files.Name = "label_Files";
            // 
            // textBox_From
            // 
            resources.ApplyResources(this.textBox_From, "textBox_From");
            this.textBox_From.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox_From.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox_From.Name = "textBox_From";
            this.textBox_From.ReadOnly = true;
            this.textBox_From.TabStop = false;
            // 
            // Send_button
            // 
            resources.ApplyResources(this.Send_button, "Send_button");
            this.Send_button.Name = "Send_button";
            this.Send_button.UseVisualStyleBackColor = true;
            this.Send_button.Click += new System.EventHandler(this.Send_button_Click);
            // 
            // label_From
            // 
            resources.ApplyResources(this.label_From, "label_From");
            this.label_From.Name = "label_From";
            // 
            // Account_button
            // 
            resources.ApplyResources(this.Account_button, "Account_button");
            this.Account_button.Name = "Account_button";
            this.Account_button.UseVisualStyleBackColor = true;
            this.Account_button.Click += new System.EventHandler(this.Account_button_Click);
            // 
            // comboBox_Priority
            // 
            resources.ApplyResources(this.comboBox_Priority, "comboBox_Priority");
            this.comboBox_Priority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Priority.DropDownWidth = 210;
            this.comboBox_Priority.FormattingEnabled = true;
            this.comboBox_Priority.Name = "comboBox_Priority";
            // 
            // linkLabel_subject
            // 
            resources.ApplyResources(this.linkLabel_subject, "linkLabel_subject");
            this.linkLabel_subject.Name = "linkLabel_subject";
            this.linkLabel_subject.TabStop = true;
            this.linkLabel_subject.Click += new System.EventHandler(this.linkLabel_subject_Click);
            // 
            // linkLabel_CC
            // 
            resources.ApplyResources(this.linkLabel_CC, "linkLabel_CC");
            this.linkLabel_CC.LinkColor = System.Drawing.Color.Blue;
            this.linkLabel_CC.Name = "linkLabel_CC";
            this.linkLabel_CC.TabStop = true;
            this.linkLabel_CC.Click += new System.EventHandler(this.linkLabel_CC_Click);
            // 
            // linkLabel_To
            // 
            resources.ApplyResources(this.linkLabel_To, "linkLabel_To");
            this.linkLabel_To.Name = "linkLabel_To";
            this.linkLabel_To.TabStop = true;
            this.linkLabel_To.Click += new System.EventHandler(this.linkLabel_To_Click);
            // 
            // textBox_Subject
            // 
            resources.ApplyResources(this.textBox_Subject, "textBox_Subject");
            this.textBox_Subject.Name = "textBox_Subject";
            // 
            // textBox_CC
            // 
            resources.ApplyResources(this.textBox_CC, "textBox_CC");
            this.textBox_CC.Name = "textBox_CC";
            // 
            // textBox_To
            // 
            resources.ApplyResources(this.textBox_To, "textBox_To");
            this.textBox_To.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox_To.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox_To.Name = "textBox_To";
            // 
            // textBox_Message
            // 
            resources.ApplyResources(this.textBox_Message, "textBox_Message");
            this.textBox_Message.Name = "textBox_Message";
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip_To
            // 
            this.contextMenuStrip_To.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip_To.Name = "contextMenuStrip_To";
            resources.ApplyResources(this.contextMenuStrip_To, "contextMenuStrip_To");
            // 
            // SendMailSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.splitContainer1);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendMailSettingsForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SendMailSettingsForm_HelpButtonClicked);
            this.Load += new System.EventHandler(this.SendMailSettingsForm_Load);
            this.Shown += new System.EventHandler(this.SendMailSettingsForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SendMailSettingsForm_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Forwards to TraceLog when one is attached; with none, the message is discarded.
        /// </summary>
        private void WriteLog(string lpszMessage, CEIINFO_LOGTYPE dwFlags)
        {
            if (TraceLog != null)
            {
                TraceLog.WriteLog(lpszMessage, dwFlags);
            }
        }

		/// <summary>
		/// Each key is read independently: a missing key or a JSON null leaves the control or
		/// default untouched. Any exception outside the history block shows a warning and stops the
		/// remaining reads, leaving the form open and partly filled.
		/// </summary>
		private void SendMailSettingsForm_Load(object sender,EventArgs e)
        {
            try
            {
                // Without a job id there is no record to read; the exception lands in the outer
                // catch and is shown as a warning.
                if(JobId == Guid.Empty)
                {    
                    throw new InvalidOperationException();
                }                

                // The returned JObject is only read here; nothing is written back until
                // UpdateJobData.
                JObject jobObject = JobRW.ReadJob(JobId.ToString("B"));

                // read from
                JValue jValue_WK = (JValue)jobObject["from"];
                // The null test on the token covers an absent key and the Value test covers JSON
                // null. A key holding an object or array fails the JValue cast with
                // InvalidCastException, which reaches the outer catch.
                if ((jValue_WK != null) && (jValue_WK.Value != null)){
                    this.textBox_From.Text = jValue_WK.Value.ToString();
                }

                // read to
                jValue_WK = (JValue)jobObject["to"];
                if ((jValue_WK != null) && jValue_WK.Value != null){
                    this.textBox_To.Text = jValue_WK.Value.ToString();
                }

                // read cc
                jValue_WK = (JValue)jobObject["cc"];
                if ((jValue_WK != null)  && jValue_WK.Value != null){
                    this.textBox_CC.Text = jValue_WK.Value.ToString();
                }

                // read subject
                jValue_WK = (JValue)jobObject["subject"];
                if ((jValue_WK != null) && jValue_WK.Value != null){
                    this.textBox_Subject.Text = jValue_WK.Value.ToString();
                }

                // read messgae
                jValue_WK = (JValue)jobObject["message"];
                if ((jValue_WK != null) && jValue_WK.Value != null){
                    this.textBox_Message.Text = jValue_WK.Value.ToString();
                }

                // read priority
                jValue_WK = (JValue)jobObject["priority"];
                if ((jValue_WK != null) && jValue_WK.Value != null){
                    // Stored ints are matched against each item's ID; when nothing matches, the
                    // Normal item chosen in the constructor stays selected.
                    foreach(MailPriorityCombBoxItem w_item in comboBox_Priority.Items){
                        if (Convert.ToInt32(jValue_WK.Value) == w_item.ID){
                            comboBox_Priority.SelectedItem = w_item;
                            break;
                        }
                    }
                }
                                
                // read attached-file
	            foreach(string file in AttachedFilePathList){
                
	                // Size is shown in whole kilobytes by integer division: 1536 bytes shows 1,
	                // anything under 1024 bytes shows 0. FileInfo.Length throws for a missing
	                // file, which ends Load before the server and account keys are read.
	                FileInfo fileInfo = new FileInfo(file);
                    ListViewItem item = new ListViewItem(string.Format("{0}({1} {2})",fileInfo.Name,(fileInfo.Length /1024),Resources.Item_KB),0);
                
                    Icon icon = SystemIcons.WinLogo;
                    // Icons are cached in the image list under the extension, so only the first
                    // file of each extension triggers an extraction; later files reuse the key.
                    if (!imageList_FileIcon.Images.ContainsKey(fileInfo.Extension)){
                        icon = Icon.ExtractAssociatedIcon(fileInfo.FullName);
                        imageList_FileIcon.Images.Add(fileInfo.Extension,icon);
                        icon.Dispose();
                    }                                        
                    // Setting ImageKey takes over from the index 0 given to the ListViewItem
                    // constructor, linking the item to the cached icon for its extension.
                    item.ImageKey = fileInfo.Extension;                    
                    // The full path kept in Tag is what the double-click handler opens; the item's
                    // text holds only the name and size.
                    item.Tag = file;
                    this.listView_Files.Items.Add(item);
                }

			    // read server
                jValue_WK = (JValue)jobObject["server"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    this.AccountSettingsDialog.SMTPServerInfo.SMTPHost = jValue_WK.Value.ToString();
                }

                // read port
			    jValue_WK = (JValue)jobObject["port"];
                // Unlike most keys, port and connection_method skip the Value null test;
                // Convert.ToInt32(null) returns 0, so a JSON null port becomes 0 and is later
                // rejected by CheckSettingValue.
                if(jValue_WK != null){
				    AccountSettingsDialog.SMTPServerInfo.SMTPPort = Convert.ToInt32(jValue_WK.Value);
                }

                // connecttion method
                jValue_WK = (JValue)jobObject["connection_method"];
                if (jValue_WK != null){
                    AccountSettingsDialog.SMTPServerInfo.SSLConnectionType = Convert.ToInt32(jValue_WK.Value);
                }
                
                // account
                jValue_WK = (JValue)jobObject["user"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    this.AccountSettingsDialog.SMTPServerInfo.SMTPAccount = jValue_WK.Value.ToString();

                    // A stored "from" wins; the account name fills From only when "from" was
                    // absent or empty.
                    if(this.textBox_From.Text.Length == 0){
                        this.textBox_From.Text = this.AccountSettingsDialog.SMTPServerInfo.SMTPAccount;
                    }
                }

                // password
                jValue_WK = (JValue)jobObject["from_pw"];
                if((jValue_WK != null) && (jValue_WK.Value != null)){
                    // The password is stored encrypted and decrypted here with the same key
                    // UpdateJobData encrypts it with.
                    this.AccountSettingsDialog.SMTPServerInfo.SMTPPassword = DRAVARIXCrypt.DecryptString(jValue_WK.Value.ToString(), CryptoKeyMain);
                }

                // read check message before sending
                jValue_WK = (JValue)jobObject["confirm_msg_before_sending"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    // The (bool) cast unboxes Value, so the stored token must be a JSON boolean; a
                    // quoted "true" throws InvalidCastException and ends Load through the outer
                    // catch.
                    this.AccountSettingsDialog.MailOption.CheckMessageBeforeSending = (bool)jValue_WK.Value;
                }

                // read check files size before sending
                jValue_WK = (JValue)jobObject["confirm_files_size"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    AccountSettingsDialog.MailOption.CheckTotalFileSize = (bool)jValue_WK.Value;
                }

                // read save sent-mail after sending
                jValue_WK = (JValue)jobObject["record_sent_mail"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    AccountSettingsDialog.MailOption.SaveSentMessage = (bool)jValue_WK.Value;
                }

                // read attachement limit
                jValue_WK = (JValue)jobObject["attachment_size_limit"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    // Converted with Convert.ToInt32, so a stored numeric string or a long both
                    // load as an int.
                    AccountSettingsDialog.MailOption.LimitFileSize = Convert.ToInt32(jValue_WK.Value);
                }

                // read save path for sent-mail
                jValue_WK = (JValue)jobObject["save_path_sent_mail"];
                if ((jValue_WK != null) && (jValue_WK.Value != null))
                {
                    AccountSettingsDialog.MailOption.FolderForSavingMessage = jValue_WK.Value.ToString();
                }
                
                // History lives in its own "MessageHistory" record; any failure here is only
                // logged, so the job values already loaded are kept and no warning is shown.
                try
                {
                    //mail-address and subject history                        
                    JObject jobTemp = JobRW.ReadJob("MessageHistory");

                    // Entries are appended in stored order, oldest first, matching the order
                    // RecordMailAddress_Subject writes them.
                    JArray jaryTemp = (JArray)jobTemp["address_list"];
                    if (jaryTemp != null)
                    {
                        for (int i = 0; i < jaryTemp.Count; i++)
                        {
                            m_MailAddressList.Add(jaryTemp[i].ToString());
                        }
                    }

                    jaryTemp = (JArray)jobTemp["subject_list"];
                    if (jaryTemp != null)
                    {
                        for (int i = 0; i < jaryTemp.Count; i++)
                        {
                            this.m_SubjectList.Add(jaryTemp[i].ToString());
                        }
                    }
                } catch(Exception ex){
                    WriteLog(string.Format("SendMailSettingsForm SendMailSettingsForm_Load Error = 0x{0}, Msg = {1}, Trace = {2}",
                        ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                }
            }
            catch (Exception exp)
            {
                // Shows the exception message followed by its HResult in hexadecimal.
                MessageBox.Show(string.Format("{0} (0x{1:X})", exp.Message, exp.HResult), 
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

        /// <summary>
        /// create dialog for each dialog-mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendMailSettingsForm_Shown(object sender, EventArgs e)
        {
            try
            {                
                // JOB_OPTION turns the button into the send action, hides OK and shows the
                // attachments; the other mode turns it into a test send, shows OK and hides the
                // attachments.
                if(ShowDialogMode == (int)DialogMode.JOB_OPTION)
                {
                    this.Send_button.Text = Resources.Form_Send;
                    // Stretches the button so its bottom edge lines up with the list's bottom:
                    // with the list at Y=100 and height 60 and the button at Y=40, height becomes
                    // 100+60-40=120.
                    this.Send_button.Height = this.listView_Files.Location.Y + this.listView_Files.Height - this.Send_button.Location.Y;

                    this.button_OK.Enabled = false;     // not use OK
                    this.button_OK.Visible = false;     // not use OK
                    this.label_Files.Enabled = true;    // visible attached-files
                    this.label_Files.Visible = true;    // visible attached-files
                    this.listView_Files.Enabled = true; // visible attached-files
                    this.listView_Files.Visible = true; // visible attached-files

                    // Places the splitter 10 pixels below the last visible control of the upper
                    // panel, so the message box fills everything beneath it.
                    this.splitContainer1.SplitterDistance = this.listView_Files.Location.Y + this.listView_Files.Height + 10;
                }
                else
                {
                    this.Send_button.Text = Resources.Form_SendTest;
                    // Same alignment as the other branch, but to the subject box because the file
                    // list is hidden in this mode.
                    this.Send_button.Height = this.textBox_Subject.Location.Y + this.textBox_Subject.Height - this.Send_button.Location.Y;

                    this.button_OK.Enabled = true;     // use OK
                    this.button_OK.Visible = true;     // use OK
                    this.label_Files.Enabled = false;  // invisible attached-files
                    this.label_Files.Visible = false;  // invisible attached-files
                    this.listView_Files.Enabled = false;    // invisible attached-files
                    this.listView_Files.Visible = false;    // invisible attached-files

                    this.splitContainer1.SplitterDistance = this.textBox_Subject.Location.Y + this.textBox_Subject.Height + 10;
                }

                // fixed upper-pannel
                this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            }
            catch (Exception exp)
            {
                MessageBox.Show(string.Format("{0} (0x{1:X})", exp.Message, exp.HResult), 
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
		/// update job-file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_OK_Click(object sender, EventArgs e)
        {
            // button_OK carries DialogResult.OK, so the form closes after this handler unless the
            // catch resets the result.
            try
            {
                UpdateJobData();
            }
            catch (Exception exp)
            {
                // After the warning, the result is set back to None so the dialog stays open with
                // the user's edits intact.
                MessageBox.Show(string.Format("{0} (0x{1:X})", exp.Message, exp.HResult), 
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // canceling update-job event
                this.DialogResult = DialogResult.None;
            }
        }


        /// <summary>
        /// Checks run in a fixed order and the first failure throws an Exception whose message is a
        /// resource string that callers show to the user. Apart from throwing, it also fills an
        /// empty From with the account name.
        /// </summary>
        private void CheckSettingValue()
        {
            if(this.AccountSettingsDialog.SMTPServerInfo.SMTPHost.Length == 0){
                throw new Exception(Resources.MSG_E_ServerName);
            }
            if(this.AccountSettingsDialog.SMTPServerInfo.SMTPPort == 0) {
                throw new Exception(Resources.MSG_E_Port);
            }
            if (this.AccountSettingsDialog.SMTPServerInfo.SMTPAccount.Length == 0) {
                throw new Exception(Resources.MSG_E_Account);
            }
            // The save folder is required, and must already exist, only when saving sent mail is
            // switched on.
            if(this.AccountSettingsDialog.MailOption.SaveSentMessage == true) {
                if (this.AccountSettingsDialog.MailOption.FolderForSavingMessage.Length == 0) {
                    throw new Exception(Resources.MSG_E_SaveDir);
                }
                if (Directory.Exists(AccountSettingsDialog.MailOption.FolderForSavingMessage) == false)
                {
                    throw new Exception(Resources.MSG_E_NotFoundSaveDir);
                }
            }
            // This side effect runs before UpdateJobData and SendMail read From, so neither ever
            // sees an empty From.
            if (this.textBox_From.Text.Length == 0) {
                this.textBox_From.Text = this.AccountSettingsDialog.SMTPServerInfo.SMTPAccount;
            }
            // To is only checked for being non-empty here; individual addresses are parsed later
            // in RecordMailAddress_Subject and SendMail.
            if (this.textBox_To.Text.Length == 0) {
                throw new Exception(Resources.MSG_E_To);
            }
            if (this.textBox_Subject.Text.Length == 0) {
                throw new Exception(Resources.MSG_E_Subject);
            }
        }

        /// <summary>
		/// update job-file
		/// </summary>
		private void UpdateJobData()
        {
            try
            {
                // Order matters: guard, validate, read the existing record, overwrite the listed
                // keys, write it back, then record history. Reading first keeps any keys in the
                // record that this form does not set.
                if(JobId == Guid.Empty)
                {    
                    throw new InvalidOperationException();
                }
                // check input value
                CheckSettingValue();


                // read old-job information
                JObject jobObject = JobRW.ReadJob(JobId.ToString("B"));                
                
                // update & record processing date-time
                // Local time with its UTC offset.
                jobObject["lastmodefied_datetime"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz");
               
                // smtp-server information
                jobObject["server"] = AccountSettingsDialog.SMTPServerInfo.SMTPHost;
                // Port and connection method are written as numbers; Load reads them back through
                // Convert.ToInt32.
                jobObject["port"] = AccountSettingsDialog.SMTPServerInfo.SMTPPort;
                jobObject["connection_method"] = AccountSettingsDialog.SMTPServerInfo.SSLConnectionType;
                jobObject["user"] = AccountSettingsDialog.SMTPServerInfo.SMTPAccount;
                // Encrypted with the same key that Load uses to decrypt it.
                jobObject["from_pw"] = DRAVARIXCrypt.EncryptString(AccountSettingsDialog.SMTPServerInfo.SMTPPassword, CryptoKeyMain);

                // mail option
                jobObject["confirm_msg_before_sending"] = AccountSettingsDialog.MailOption.CheckMessageBeforeSending;
                jobObject["confirm_files_size"] = AccountSettingsDialog.MailOption.CheckTotalFileSize;
                // Saved even when false, so a later Load restores an unchecked option instead of
                // keeping the account dialog's default.
                jobObject["record_sent_mail"] = AccountSettingsDialog.MailOption.SaveSentMessage;
                jobObject["attachment_size_limit"] = AccountSettingsDialog.MailOption.LimitFileSize;
                jobObject["save_path_sent_mail"] = AccountSettingsDialog.MailOption.FolderForSavingMessage;

                // message information
                jobObject["from"] = this.textBox_From.Text;
                jobObject["to"] = this.textBox_To.Text;
                jobObject["cc"] = this.textBox_CC.Text;
                jobObject["subject"] = this.textBox_Subject.Text;
                jobObject["message"] = this.textBox_Message.Text;
                // SelectedItem is never null here: the constructor selects Normal and Load only
                // ever selects another existing item of a drop-down list.
                jobObject["priority"] = ((MailPriorityCombBoxItem)this.comboBox_Priority.SelectedItem).ID;

                // update job-file
                JobRW.UpdateJob(JobId.ToString("B"),jobObject);

                // record mail-address and subject history
                RecordMailAddress_Subject();
            }
            catch (Exception exp)
            {
                WriteLog(string.Format("SendMailSettingsForm UpdateJobData Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // Rethrown after logging so the OK and Send handlers can show the message and keep
                // the dialog open.
                throw;
            }
        }

		/// <summary>
		/// Only an OK from the account dialog copies the account to From, replacing whatever From
		/// held. Changes made there reach the job record only when UpdateJobData runs.
		/// </summary>
		private void Account_button_Click(object sender, EventArgs e)
        {
            try
            {
                // display dilaog for setting account
                if(AccountSettingsDialog.ShowDialog() == DialogResult.OK)
                {
                    // set account to mail-address-from
                    this.textBox_From.Text = this.AccountSettingsDialog.SMTPServerInfo.SMTPAccount;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(string.Format("{0} (0x{1:X})", exp.Message, exp.HResult), 
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		/// <summary>
		/// create shortcut for "To" or "CC"
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkLabel_To_Click(object sender, EventArgs e)
        {
            // Tag 0 marks the menu items as targeting To; Link_Item_Click reads it back.
            CreateContextMenuForAddressLink(0);
        }

        /// <summary>
		/// create shortcut for "To" or "CC"
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkLabel_CC_Click(object sender, EventArgs e)
        {
            // Tag 1 marks the menu items as targeting CC; tag 2 is reserved for the delete-history
            // entry.
            CreateContextMenuForAddressLink(1);
        }


        /// <summary>
        /// The single context menu is cleared and rebuilt on every click; the subject link reuses
        /// the same menu with different items and handler.
        /// </summary>
        private void CreateContextMenuForAddressLink(int id)
        {
            this.contextMenuStrip_To.Items.Clear();

            // With no history the menu is left empty and not shown, so there is also no delete
            // entry.
            if (this.m_MailAddressList.Count <= 0) return;

            // processing histpry mail address
            for (int i = this.m_MailAddressList.Count - 1; i >= 0; i--)
            {
                // Walking backwards puts the newest address at the top of the menu.
                AddAddressHistory(id, m_MailAddressList[i]);
            }


            // processing delete-function
            contextMenuStrip_To.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem toolStripMenuItem01 = new ToolStripMenuItem();
            contextMenuStrip_To.Items.Add(toolStripMenuItem01);
            toolStripMenuItem01.Click += new System.EventHandler(this.Link_Item_Click);
            toolStripMenuItem01.Text = Resources.Item_Menu_Delete_H;
            // Tag 2 makes Link_Item_Click ask before clearing the address history instead of
            // inserting text.
            toolStripMenuItem01.Tag = 2;

            // display shortcut list
            this.contextMenuStrip_To.Show(Cursor.Position);
        }

        
		/// <summary>
		/// The item's Text is the address itself; Link_Item_Click inserts that Text, so it must not
		/// be decorated.
		/// </summary>
		private void AddAddressHistory(int DestId, string MailAddress)
        {
            ToolStripMenuItem w_tItem = new ToolStripMenuItem();
            contextMenuStrip_To.Items.Add(w_tItem);
            w_tItem.Click += new System.EventHandler(this.Link_Item_Click);
            w_tItem.Text = MailAddress;
            w_tItem.Tag = DestId;
        }


		/// <summary>
		/// The sender's Tag is unboxed to int: 0 appends to To, 1 appends to CC, 2 offers to clear
		/// the address history.
		/// </summary>
		private void Link_Item_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem item = (ToolStripMenuItem)sender;
                string wAddress = item.Text;

                if ((int) item.Tag == 0)
                {   //processing "To"
                    if (this.textBox_To.Text.Length == 0)
                    {
                        this.textBox_To.Text = wAddress;
                    }
                    else
                    {
                        string w_str = this.textBox_To.Text.TrimEnd(new char[] { ',', ' ' });
                        w_str += ", ";
                        w_str += wAddress;
                        this.textBox_To.Text = w_str;
                    }
                }
                if ((int) item.Tag == 1)
                {
                    //processing "CC"
                    if (this.textBox_CC.Text.Length == 0)
                    {
                        this.textBox_CC.Text = wAddress;
                    }
                    else
                    {
                        string w_str = this.textBox_CC.Text.TrimEnd(new char[] { ',', ' ' });
                        w_str += ", ";
                        w_str += wAddress;
                        this.textBox_CC.Text = w_str;
                    }
                }
                if ((int) item.Tag == 2)
                {
                    if (DialogResult.Yes == MessageBox.Show(Resources.MSG_Check_Delete,Resources.MSG_Confirm,MessageBoxButtons.YesNo,MessageBoxIcon.Information))
                    {
                        // Clears only the list in memory; the history record is rewritten from it
                        // the next time RecordMailAddress_Subject runs.
                        this.m_MailAddressList.Clear();
                    }
                }
            } catch(Exception exp){
                WriteLog(string.Format("SendMailSettingsForm Link_Item_Click Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw;
            }
		}

		/// <summary>
		/// Five fixed items from resources are tagged 0 and appended to the subject; history items
		/// are tagged 1 and replace it; the delete entry is tagged 2.
		/// </summary>
		private void linkLabel_subject_Click(object sender, EventArgs e)
        {
            try
            {
                // create (YYYY,MM,DD,hh,nn) shortcut
                this.contextMenuStrip_To.Items.Clear();
                AddSubjectDateItem(0, Resources.Item_Menu_YYYY);
                AddSubjectDateItem(0, Resources.Item_Menu_MM);
                AddSubjectDateItem(0, Resources.Item_Menu_DD);
                AddSubjectDateItem(0, Resources.Item_Menu_hh);
                AddSubjectDateItem(0, Resources.Item_Menu_minute);

                // show shortcuts
                if (m_SubjectList.Count > 0)
                {
                    // add history subject
                    contextMenuStrip_To.Items.Add(new ToolStripSeparator());
                    // Walking backwards puts the newest subject at the top, under the fixed items.
                    for (int i = this.m_SubjectList.Count - 1; i >= 0; i--)
                    {
                        AddSubjectDateItem(1, m_SubjectList[i]);
                    }

                    // add deleting option
                    contextMenuStrip_To.Items.Add(new ToolStripSeparator());
                    ToolStripMenuItem toolStripDelMenuItem = new ToolStripMenuItem();
                    contextMenuStrip_To.Items.Add(toolStripDelMenuItem);
                    toolStripDelMenuItem.Click += new System.EventHandler(this.Subject_Item_Click);
                    toolStripDelMenuItem.Text = Resources.Item_Menu_Delete_H;
                    // Tag 2 routes to the confirmation and clearing branch in Subject_Item_Click.
                    toolStripDelMenuItem.Tag = 2;
                }

                // show shortcut-list
                contextMenuStrip_To.Show(Cursor.Position);
            } catch(Exception exp){
                WriteLog(string.Format("SendMailSettingsForm linkLabel_subject_Click Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw;
            }
		}

		private void Subject_Item_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem item = (ToolStripMenuItem)sender;

                if ((int)item.Tag == 0) //append
                {
                    // Appends at the end of the text, not at the caret position.
                    this.textBox_Subject.Text += item.Text;
                }
                else if(1 == (int)item.Tag) //replace
                {
                    // Replaces the whole subject with the chosen history entry.
                    this.textBox_Subject.Text = item.Text;
                }
                else if (2 == (int)item.Tag)    // clear history list
                {
                    if (DialogResult.Yes == MessageBox.Show(Resources.MSG_Check_Delete, Resources.MSG_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                    {
                        // In-memory only; the history record changes the next time
                        // RecordMailAddress_Subject writes it.
                        this.m_SubjectList.Clear();
                    }
                }
            }
            catch (Exception exp)
            {
                WriteLog(string.Format("SendMailSettingsForm Subject_Item_Click Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw;
            }
        }

		/// <summary>
		/// Used for both the fixed items (tag 0) and subject history items (tag 1); the tag alone
		/// decides append versus replace.
		/// </summary>
		private void AddSubjectDateItem(int DestId, string Val)
        {
            ToolStripMenuItem w_tItem = new ToolStripMenuItem();
            contextMenuStrip_To.Items.Add(w_tItem);
            w_tItem.Click += new System.EventHandler(this.Subject_Item_Click);
            w_tItem.Text = Val;
            w_tItem.Tag = DestId;
        }

        /// <summary>
		/// record mail-address and subject history
		/// </summary>
		private void RecordMailAddress_Subject()
        {
            try
            {
                // Each non-empty comma-separated piece is parsed, and the parsed address's
                // ToString() is what is stored and compared. A piece of only spaces is not empty
                // and is still parsed; a failing parse jumps to the catch, so nothing is written
                // to the history record.
                string[] wk = this.textBox_To.Text.Split(',');
                foreach (string s in wk)
                {
                    if (string.IsNullOrEmpty(s) == false)
                    {
                        MailboxAddress addrObj = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(s);

                        // An existing entry is moved to the end without changing the count: with
                        // [a, b, c] and To "a", the list becomes [b, c, a]. A new entry is
                        // appended and the oldest dropped once the cap is passed.
                        int index = m_MailAddressList.IndexOf(addrObj.ToString());
                        if (index > -1)    // existing address
                        {
                            this.m_MailAddressList.RemoveAt(index);
                            this.m_MailAddressList.Add(addrObj.ToString());
                        }
                        else if (index == -1)   // new address
                        {
                            this.m_MailAddressList.Add(addrObj.ToString());
                            if (this.m_MailAddressList.Count > this.MaxMailAddressHistory)
                            {
                                this.m_MailAddressList.RemoveAt(0);
                            }
                        }
                    }
                }

                // CC addresses go into the same list as To, under the same move-to-end and cap
                // rules.
                wk = this.textBox_CC.Text.Split(',');
                foreach (string s in wk)
                {
                    if (string.IsNullOrEmpty(s) == false)
                    {
                        MailboxAddress addrObj = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(s);

                        int index = m_MailAddressList.IndexOf(addrObj.ToString());
                        if (index > -1)
                        {
                            this.m_MailAddressList.RemoveAt(index);
                            this.m_MailAddressList.Add(addrObj.ToString());
                        }
                        else if (index == -1)
                        {
                            this.m_MailAddressList.Add(addrObj.ToString());
                            if (this.m_MailAddressList.Count > MaxMailAddressHistory)
                            {
                                this.m_MailAddressList.RemoveAt(0);
                            }
                        }
                    }
                }

                // The subject is stored as typed, before CreateSubject's reserved-word
                // replacement; CheckSettingValue has already ensured it is not empty when called
                // from UpdateJobData.
                int index1 = this.m_SubjectList.IndexOf(this.textBox_Subject.Text);
                if (index1 > -1)
                {
                    this.m_SubjectList.RemoveAt(index1);
                    this.m_SubjectList.Add(this.textBox_Subject.Text);
                }
                else if (index1 == -1)
                {
                    this.m_SubjectList.Add(this.textBox_Subject.Text);
                    if (this.m_SubjectList.Count > this.MaxSubjectHistory)
                    {
                        this.m_SubjectList.RemoveAt(0);
                    }
                }

                // recode mail-address-history and subject history
                JObject rNode = new JObject();
                // The whole record is rebuilt from both lists and written under "MessageHistory",
                // replacing its previous content, including any clearing done from the menus.
                JArray adr_array = new JArray();
                foreach (string s in this.m_MailAddressList)
                {
                    adr_array.Add(new JValue(s));
                }
                rNode.Add("address_list", adr_array);

                JArray subject_arry = new JArray();
                foreach(string s in m_SubjectList)
                {
                    subject_arry.Add(new JValue(s));
                }
                rNode.Add("subject_list", subject_arry);

                JobRW.UpdateJob("MessageHistory", rNode);
            } catch(Exception exp){
                // Errors are only logged, never rethrown, so callers carry on as if history had
                // been saved.
                WriteLog(string.Format("SendMailSettingsForm RecordMailAddress_Subject Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
            }
        }

        /// <summary>
        /// sending email
        /// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Send_button_Click(object sender, EventArgs e)
        {
            // In JOB_OPTION the job is saved and the dialog closes with OK; otherwise the values
            // are validated and a test message is sent without saving the job.
            try
            {
                if(ShowDialogMode == (int)DialogMode.JOB_OPTION)
                {
                    // update job if trigger-mode
                    UpdateJobData();

                    // end send-workflow
                    DialogResult = DialogResult.OK;
                }
                else 
                {
                    // check input-value
                    CheckSettingValue();

                    // send e-mail
                    SendMail();

                    // notification finishing
                    MessageBox.Show(Resources.MSG_Send_Success,Resources.MSG_Confirm,MessageBoxButtons.OK);
                }
            }
            catch (Exception exp)
            {
                // Every failure, whether a validation or a send error, is reported as a send
                // failure followed by the exception message and its HResult in hexadecimal.
                MessageBox.Show(string.Format("{0}\n\n{1}:\n[{2} (0x{3:X})]",Resources.MSG_Send_Failed,Resources.MSG_Info,exp.Message, exp.HResult),
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}
        
		/// <summary>
		/// Builds the message from the current controls and the account dialog, then sends it; any
		/// failure is logged and rethrown so Send_button_Click can report it.
		/// </summary>
		private void SendMail()
        {
            try
            {
                DRAVARIXSendMail wSendMail = new DRAVARIXSendMail();
                // Assigns the dialog's own server-info object, so the sender sees exactly the
                // values being edited.
                wSendMail.AccountInfo = this.AccountSettingsDialog.SMTPServerInfo;

                // make mail address(from)
                wSendMail.FromMailAddress = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(this.textBox_From.Text);

                // make mail address(to)
                string[] wAddress = this.textBox_To.Text.Split(',');
                // Empty pieces, such as after a trailing comma, are skipped; an address that fails
                // the check throws and aborts the whole send.
                foreach (string address in wAddress)
                {
                    if(string.IsNullOrEmpty(address) == false){
                        wSendMail.ToMailAddressList.Add(DRAVARIXSendMailUtility.CreateAddressObjwithCheck(address));
                    }
                }

                // make mail address(cc)
                if (this.textBox_CC.Text.Length > 0)
                {
                    // CC is split only when it has text; an empty CC leaves the sender's CC list
                    // untouched.
                    wAddress = this.textBox_CC.Text.Split(',');
                    foreach(string address in wAddress)
                    {
                        if(string.IsNullOrEmpty(address) == false){
                            wSendMail.CcMailAddressList.Add(DRAVARIXSendMailUtility.CreateAddressObjwithCheck(address));
                        }
                    }
                }

                // Unlike the saved subject and the history, the sent subject goes through
                // reserved-word replacement.
                wSendMail.Subject = CreateSubject();
                wSendMail.MessageText = this.textBox_Message.Text;

                // append attached-file
                if(this.AttachedFilePathList.Count > 0){
                    // The list object itself is handed over, and only when it has entries;
                    // otherwise the sender keeps whatever FileList it started with.
                    wSendMail.FileList = this.AttachedFilePathList;
                }

                // priority
                // Casts back the int that was stored with the item, the same value saved as
                // "priority".
                wSendMail.MsgPriority = (MessagePriority)((MailPriorityCombBoxItem)this.comboBox_Priority.SelectedItem).ID;
                
                // sent-mail
                wSendMail.ExportSentMessage = AccountSettingsDialog.MailOption.SaveSentMessage;
                // The save path is passed only when saving is enabled, matching the rule enforced
                // in CheckSettingValue.
                if (this.AccountSettingsDialog.MailOption.SaveSentMessage){
                    wSendMail.SentMail_SavePath = AccountSettingsDialog.MailOption.FolderForSavingMessage;
                }

                // communication-control
                wSendMail.EnableSslCertification = EnableSslCertification;

                // sending at this time
                wSendMail.SendMail();
            }
            catch(Exception exp){
                WriteLog(string.Format("SendMailSettingsForm SendMail Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // Rethrown so the caller shows the failure; the log records the stack trace first.
                throw;
            }
        }
              

		/// <summary>
		/// Returns the subject text after DRAVARIXSendMailUtility replaces reserved words in it;
		/// the textbox itself is left unchanged.
		/// </summary>
		private string CreateSubject()
        {
            return DRAVARIXSendMailUtility.ReplaceReservedWord(this.textBox_Subject.Text);
        }        

		/// <summary>
        /// start associated-program
        /// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listView_Files_MouseDoubleClick(object sender, MouseEventArgs e)
		{
            try
            {
                // MultiSelect is off, so there is at most one selected item; with none selected,
                // indexing throws and the catch reports it.
                string filepath = (string)listView_Files.SelectedItems[0].Tag;

                // check file
                if(File.Exists(filepath) == false){
                    // Checking first turns a missing file into a FileNotFoundException before any
                    // process is started.
                    throw new FileNotFoundException();
                }

                Process wk = new Process();
			    wk.StartInfo.FileName = filepath;
			    // Shell execution opens the file with whatever program is associated with its
			    // type.
			    wk.StartInfo.UseShellExecute = true;
			    wk.Start();
            }
            catch(Exception exp)
            {
                WriteLog(string.Format("listView_Files_MouseDoubleClick SendMail Error = 0x{0}, Msg = {1}, Trace = {2}",
                    exp.HResult.ToString("X8"), exp.Message, exp.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                MessageBox.Show(string.Format("{0}\n\n{1}:\n[{2} (0x{3:X})]", Resources.MSG_Send_Failed, Resources.MSG_Info, exp.Message, exp.HResult),
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}
        
		private void SendMailSettingsForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the default context-help behaviour of the title-bar help button so
            // only the help page opens.
            e.Cancel = true;
            ShowHelp();
        }


		private void SendMailSettingsForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees F1 before the focused control; Handled stops the
            // key from going further.
            if (e.KeyCode == Keys.F1)
            {
                e.Handled = true;
                ShowHelp();
            }
        }

		/// <summary>
		/// Chooses the help page by dialog mode, the same JOB_OPTION test used in Shown and
		/// Send_button_Click.
		/// </summary>
		private void ShowHelp()
        {
            try
            {
                if(ShowDialogMode == (int)DialogMode.JOB_OPTION)
                {
                    // The confirm page covers the trigger mode and the mail edit page the settings mode.
                    DRAVARIXHelp.ShowHelp((long)HELP_PAGE_ID.H_MAIL_CONFIRM);
                }
                else
                {
                    DRAVARIXHelp.ShowHelp((long)HELP_PAGE_ID.H_MAIL_EDIT);
                }
            }
            catch(Exception exp)
            {
                MessageBox.Show(string.Format("{0} (0x{1:X})", exp.Message, exp.HResult), 
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// All controls below are created and laid out in InitializeComponent, and mode-specific
        /// visibility is applied later in Shown.
        /// </summary>
        private SplitContainer splitContainer1;
        private Button button_OK;
        private Button button_Cancel;
        private Button Account_button;
        private TextBox textBox_Message;
        private LinkLabel linkLabel_subject;
        private LinkLabel linkLabel_CC;
        private LinkLabel linkLabel_To;
        private TextBox textBox_Subject;
        private TextBox textBox_CC;
        private TextBox textBox_To;
        private ComboBox comboBox_Priority;
        private Label label_From;
        private TextBox textBox_From;
        private Button Send_button;
        /// <summary>
        /// Shared by the To, CC and subject links; each click clears and refills it with that
        /// link's items.
        /// </summary>
        private ContextMenuStrip contextMenuStrip_To;
        private Label label_Files;
        private ListView listView_Files;
        /// <summary>
        /// Icons are stored under the file extension as key, which the list items reference through
        /// ImageKey.
        /// </summary>
        private ImageList imageList_FileIcon;
    }
}
