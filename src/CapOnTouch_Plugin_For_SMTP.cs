/*
 * Loads, edits, summarises and runs mail-sending jobs that the host asks for by GUID, and exports
 * or imports them; JobRW stores each job under the GUID in its braces ("B") form. Host settings
 * arrive through SetAppItem and are copied into every settings dialog and every send controller
 * that the plug-in creates. RunJob hands a file list to COTSMTPPluginSendCtrl.Execute, which reads
 * the job, checks the attachment size and may show the dialog before sending. It then builds the
 * mail from the job's JSON fields, sends it, can retry through the dialog after a failure, and can
 * delete the files afterwards. Mail and IO exceptions from sending are logged and rethrown as the
 * plug-in's own exception types.
 */
using DRAVARIXPluginIF;
using MimeKit;
using Newtonsoft.Json.Linq;
using PluginForSMTP.COTSMTPSender;
using PluginForSMTP.Job;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Xml.XPath;

namespace PluginForSMTP
{

    /// <summary>
    /// COTSMTPPlugin Class: the plug-in's entry, which the host application creates and calls.
    /// </summary>
    public class COTSMTPPlugin : IDRAVARIXPlugin
    {
        /// <summary>
        /// These four values hold their defaults until the host calls SetAppItem. They are copied
        /// into each dialog or send controller when that object is created, so a later change
        /// reaches only later edits and runs.
        /// </summary>
        private bool m_EnableSslCertification = true;
        private bool m_NeedRetry = true;
        /// <summary>
        /// Limits on how many history entries the settings dialog keeps, for addresses here and for
        /// subjects on the next line.
        /// </summary>
        private int m_MaxMailAddressHistory = 20;
        private int m_MaxSubjectHistory = 20;

        // One trace log for the plug-in's lifetime. It stays out of the job folder, because
        // ExportJobs and ImportJobs take every file there.
        private readonly CeiInfoLog m_TraceLog = new CeiInfoLog(Path.Combine(Path.GetTempPath(), "PluginForSMTP.log"));

        public string Name { get { return Properties.Resources.PLUGIN_Name; } }

        public string Title { get { return Properties.Resources.PLUGIN_Title; } }

        public string Description { get { return Properties.Resources.PLUGIN_Description; } }

        /// <summary>
        /// Keeps the host's settings for the send control and the dialog. AppItem.version has no
        /// reader in the plug-in.
        /// </summary>
        public void SetAppItem(int item, object value)
        {
            // The host passes a plain int, which is cast to AppItem. An item with no case here is
            // ignored. A value that Convert cannot turn into a bool or an int throws back to the
            // host, and the field keeps its old value.
            switch ((AppItem)item)
            {
                case AppItem.SslCertification: m_EnableSslCertification = Convert.ToBoolean(value); break;
                case AppItem.MaxAddressHistoryCount: m_MaxMailAddressHistory = Convert.ToInt32(value); break;
                case AppItem.MaxTitleHistoryCount: m_MaxSubjectHistory = Convert.ToInt32(value); break;
                case AppItem.NeedRetry: m_NeedRetry = Convert.ToBoolean(value); break;
            }
        }

        /// <summary>
        /// Every job call formats the GUID with "B" (braces around the hyphenated digits), so that
        /// CreateJob, DeleteJob, ReadJob and the dialog's JobId all resolve to the same stored job.
        /// </summary>
        public void CreateJob(Guid jobId)
        {
            JobRW.CreateNewJobFile(jobId.ToString("B"));
        }

        public void DeleteJob(Guid jobId)
        {
            JobRW.DeleteJobFile(jobId.ToString("B"));
        }

        /// <summary>
        /// Opens the dialog in SETTINGS mode, unlike the JOB_OPTION mode used while a job runs, and
        /// gives it the current host limits and the shared trace log.
        /// </summary>
        public bool EditJob(Guid jobId)
        {
            using (SendMailSettingsForm frmSetting = new SendMailSettingsForm())
            {
                frmSetting.ShowDialogMode = (int)DialogMode.SETTINGS;
                frmSetting.JobId = jobId;
                frmSetting.EnableSslCertification = m_EnableSslCertification;
                frmSetting.MaxMailAddressHistory = m_MaxMailAddressHistory;
                frmSetting.MaxSubjectHistory = m_MaxSubjectHistory;
                frmSetting.TraceLog = m_TraceLog;

                // Only OK counts as an edit. Cancel or any other close result returns false to the
                // host.
                return DialogResult.OK == frmSetting.ShowDialog();
            }
        }

        /// <summary>
        /// The summary text is built from the stored job for this GUID, not from any state held by
        /// this object.
        /// </summary>
        public string GetJobSummary(Guid jobId)
        {
            return SendMailSettingsSummary.CreateSettingSummary(jobId);
        }

        /// <summary>
        /// A new send controller is made for every run, so no state carries over between runs
        /// except the files that JobRW reads and writes.
        /// </summary>
        public void RunJob(Guid jobId, string fileList, bool deleteFiles, IntPtr hWindow)
        {
            COTSMTPPluginSendCtrl sendCtrl = new COTSMTPPluginSendCtrl();
            sendCtrl.JobId = jobId;
            sendCtrl.EnableSslCertification = m_EnableSslCertification;
            sendCtrl.NeedRetry = m_NeedRetry;
            sendCtrl.MaxMailAddressHistory = m_MaxMailAddressHistory;
            sendCtrl.MaxSubjectHistory = m_MaxSubjectHistory;
            sendCtrl.TraceLog = m_TraceLog;

            // Execute runs synchronously on the caller's thread and may show message boxes and the
            // settings dialog. Exceptions from it reach the host, after it has logged them.
            sendCtrl.Execute(fileList, deleteFiles, hWindow);
        }

        /// <summary>
        /// Export and import are handled entirely by JobRW. The trace log is kept out of the job
        /// folder that they copy.
        /// </summary>
        public void ExportJobs(string targetFolder)
        {
            JobRW.ExportJobs(targetFolder);
        }

        public void ImportJobs(string sourceFolder)
        {
            JobRW.ImportJobs(sourceFolder);
        }
    }

    /// <summary>
    /// COTSMTPPluginSendCtrl Class
    /// </summary>
    public class COTSMTPPluginSendCtrl
    {
        /// <summary>
        /// Get or set trace log recorder.
        /// </summary>
        public CeiInfoLog TraceLog { get; set; } = null;

        /// <summary>
        /// Get or set Job ID.
        /// </summary>
        public System.Guid JobId { get; set; } = Guid.Empty;

        /// <summary>
        /// Get or set SSL enabling flag
        /// </summary>
        public bool EnableSslCertification { get; set; } = true;

        /// <summary>
        /// Get or set a flag whether retry is needed after an error.
        /// </summary>
        public bool NeedRetry { get; set; } = true;

        /// <summary>
        /// Get or set the maximum number of mail address history.
        /// </summary>
        public int MaxMailAddressHistory { get; set; } = 20;

        /// <summary>
        /// Get or set the maximum number of subject history.
        /// </summary>
        public int MaxSubjectHistory { get; set; } = 20;

        /// <summary>
        /// Initializes a new instance of the COTSMTPPluginSendCtrl class.
        /// </summary>
        public COTSMTPPluginSendCtrl() { }

        /// <summary>
        /// Write error log
        /// </summary>
        /// <param name="lpszMessage">error log</param>
        /// <param name="dwFlags">error log Type</param>
        private void WriteLog(string lpszMessage, CEIINFO_LOGTYPE dwFlags)
        {
            // TraceLog stays null unless the caller sets it, and logging is then skipped without
            // error.
            if (TraceLog != null)
            {
                TraceLog.WriteLog(lpszMessage, dwFlags);
            }
        }

        /// <summary>
        /// execute
        /// </summary>
        /// <param name="filelist">File List File</param>
        /// <param name="bfiledelete">Deleting Temporary File</param>
		public void Execute(string filelist, bool bfiledelete, IntPtr hWindow)
        {
            // Steps run in a fixed order: read the job, read the file list, check the total size,
            // optionally confirm in the dialog, send, then optionally delete. Any failure before
            // or during sending skips the deletion step, so the files stay on disk.
            try
            {
                JObject jObj;

                List<string> FilePathList;

                // The job is read once here. Only ShowSettingUI replaces it later, with a fresh
                // read after its dialog closes.
                jObj = JobRW.ReadJob(JobId.ToString("B"));

                FilePathList = CreateUploadFileList(filelist);

                // The size check runs only once, before the first attempt. Retries go through the
                // dialog but do not repeat this check.
                CheckLimitSizeForFiles(jObj, FilePathList);

                // jObj is passed by ref because the confirmation dialog can change the stored job,
                // and the re-read copy must be the one that is sent.
                CheckBeforeSending(ref jObj, FilePathList);

                bool requestRetry = false;

                // With NeedRetry false, any send error is rethrown inside the catch, so the loop
                // runs once. With NeedRetry true, it repeats until a send succeeds or the dialog
                // is cancelled, which throws out of the loop.
                do
                {
                    requestRetry = false;
                    try
                    {
                        SendMail(jObj, FilePathList);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(string.Format("Execute SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                        // The error is logged before this decision, so every failed attempt leaves
                        // a log entry even when it is shown to the user and then retried.
                        if (!NeedRetry)
                        {
                            throw;
                        }

                        // The warning shows the mapped exception's message and its HResult in hex,
                        // such as 0x80004005, before the user is asked for new settings.
                        System.Windows.Forms.MessageBox.Show($"{ex.Message} (0x{ex.HResult:X})",
                                                              null,
                                                              MessageBoxButtons.OK,
                                                              MessageBoxIcon.Warning);
                        requestRetry = true;
                    }

                    // A successful send leaves requestRetry false and ends the loop here, before
                    // any dialog is shown.
                    if (!requestRetry) { break; }

                    // After a failure, the dialog lets the user correct the job and re-reads it.
                    // Cancel throws ERROR_CANCELLED, which the outer catch logs and rethrows.
                    if (NeedRetry)
                    {
                        ShowSettingUI(ref jObj, FilePathList);
                    }
                } while (NeedRetry);


                //execute finished
                if (bfiledelete)
                {
                    // Attachments are deleted first and the list file last. RemoveFile swallows
                    // its own errors, so one file that cannot be deleted does not stop the rest.
                    foreach (string path in FilePathList)
                    {
                        RemoveFile(path);
                    }
                    RemoveFile(filelist);
                }
            }
            catch (Exception ex)
            {
                // Every failure in the steps above reaches this catch, including user cancels from
                // the size prompt or the dialog. Each is logged once more here and rethrown
                // unchanged.
                WriteLog(string.Format("COTSMTPPluginSendCtrl Execute Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw;
            }
        }

        /// <summary>
        /// Create file list to be uploaded
        /// </summary>
        /// <param name="filelist">File list</param>
        /// <returns>List of files to be uploaded</returns>
        private List<string> CreateUploadFileList(string filelist)
        {
            // Each line of the UTF-8 list file becomes one path, in file order. Lines are not
            // trimmed and blank lines are kept as empty entries. An empty file gives an empty
            // list, and the mail is then sent with no files set.
            var strFileList = new List<string>();

            using (StreamReader sr = new StreamReader(filelist, Encoding.UTF8))
            {
                while (!sr.EndOfStream)
                {
                    strFileList.Add(sr.ReadLine());
                }
            }

            return strFileList;
        }
        /// <summary>
        /// File size check before mail transmission
        /// </summary>
        /// <param name="jObj">Job setting</param>
        /// <param name="Files">List of files to be attached</param>
        private void CheckLimitSizeForFiles(JObject jObj, List<string> Files)
        {
            DRAVARIXSendOption oMSendOption;
            // The send options are rebuilt from the job here and again in SendMail. Neither keeps
            // them.
            oMSendOption = DRAVARIXSendMailUtility.ConvertOptionObj(jObj);

            // With the check turned off, no file is opened or measured at this point.
            if (oMSendOption.CheckTotalFileSize)
            {
                // For example, a LimitFileSize of 10 gives a limit of 10240 KB.
                int iSizeLimit_KBorder;
                iSizeLimit_KBorder = oMSendOption.LimitFileSize * 1024; // MB 

                FileInfo fmFileInfo;
                long TotalFileSize_KBorder = 0;

                foreach (string sPath in Files)
                {
                    fmFileInfo = new FileInfo(sPath);

                    float FileSize_KBorder;
                    // The size is counted in kilobytes, and the fraction is dropped for each file
                    // before it is added. For example, two files of 1536 bytes are 1.5 KB each,
                    // but they add up to 2 KB, not 3.
                    FileSize_KBorder = fmFileInfo.Length / 1024f;

                    TotalFileSize_KBorder += (long)FileSize_KBorder;
                }

                // The comparison is strict, so a total exactly equal to the limit passes without a
                // prompt.
                if (TotalFileSize_KBorder > iSizeLimit_KBorder)
                {
                    // Going over the limit does not stop the send by itself. Yes continues, and
                    // only No cancels.
                    if (DialogResult.No == MessageBox.Show(Properties.Resources.MSG_Check_Size, Properties.Resources.MSG_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                    {
                        // A cancel is thrown as a Win32Exception that carries the HRESULT form of
                        // ERROR_CANCELLED, the same form that ShowSettingUI uses when the dialog
                        // is cancelled.
                        throw new Win32Exception(Win32ErrorException.GetHRForWin32Error((int)Win32ErrorCode.ERROR_CANCELLED));
                    }
                }
            }
        }
        /// <summary>
        /// transmission 
        /// </summary>
        /// <param name="jObj">Job setting</param>
        /// <param name="Files">attached file</param>
        private void CheckBeforeSending(ref JObject jObj, List<string> Files)
        {
            bool isConfirmMsgBeforeSending = false;
            // A missing key or a null value leaves confirmation off. Any other value must be a
            // JSON boolean, or the cast below throws InvalidCastException, which goes to Execute's
            // outer catch.
            JValue jValue = (JValue)jObj["confirm_msg_before_sending"];

            if (jValue != null)
            {
                if (jValue.Value != null)
                {
                    isConfirmMsgBeforeSending = (bool)jValue.Value;
                }
            }

            if (isConfirmMsgBeforeSending)
            {
                // The same dialog used for retries serves as the confirmation. Cancel aborts the
                // run before anything is sent.
                ShowSettingUI(ref jObj, Files);
            }
        }

        /// <summary>
        /// Display of MSG before sending E-mail
        /// </summary>
        /// <param name="jObj">Global settings / Job settings</param>
        /// <param name="Files">attached file</param>
        private void ShowSettingUI(ref JObject jObj, List<string> Files)
        {
            using (SendMailSettingsForm frmSetting = new SendMailSettingsForm())
            {
                // JOB_OPTION mode, together with the attached file list below, marks this as a
                // per-run confirmation rather than the host's job editing in EditJob.
                frmSetting.ShowDialogMode = (int)DialogMode.JOB_OPTION;
                frmSetting.JobId = JobId;
                frmSetting.EnableSslCertification = EnableSslCertification;
                frmSetting.MaxMailAddressHistory = MaxMailAddressHistory;
                frmSetting.MaxSubjectHistory = MaxSubjectHistory;
                frmSetting.TraceLog = TraceLog;

                // The dialog gets the same list object that Execute uses, so the files shown are
                // the files that will be attached.
                frmSetting.AttachedFilePathList = Files;

                DialogResult dlgResult = frmSetting.ShowDialog();

                // Only Cancel aborts. Any other result goes on to the re-read and then to sending.
                if (DialogResult.Cancel == dlgResult)
                {
                    throw new Win32Exception(Win32ErrorException.GetHRForWin32Error((int)Win32ErrorCode.ERROR_CANCELLED));
                }
            }

            // The job is read again after the dialog closes, so any settings that were saved to
            // the stored job are used. The ref parameter hands the new object back to the caller.
            jObj = JobRW.ReadJob(JobId.ToString("B"));
        }

        /// <summary>
        /// Send E-mail
        /// </summary>
        /// <param name="jObj">Job setting</param>
        /// <param name="AttachedFilePathList">List of local file paths to attach</param>
        private void SendMail(JObject jObj, List<string> AttachedFilePathList)
        {
            try
            {
                COTSMTPAccountInfo oMAccountInfo;

                // Account and option objects are both built from the same job JSON. An invalid
                // field may throw here, and the catches below map the exception like any other
                // send error.
                oMAccountInfo = DRAVARIXSendMailUtility.ConvertAccountObj(jObj);
                DRAVARIXSendOption oMSendOption = DRAVARIXSendMailUtility.ConvertOptionObj(jObj);

                DRAVARIXSendMail oMSendMail = new DRAVARIXSendMail();
                oMSendMail.AccountInfo = oMAccountInfo;

                JValue jValue;

                jValue = (JValue)jObj["from"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        // The "from" field is taken as one address, with no comma splitting,
                        // unlike "to" and "cc".
                        oMSendMail.FromMailAddress = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(jValue.Value.ToString());
                    }
                }

                jValue = (JValue)jObj["to"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        // For example, "a@x,,b@x" splits into three parts, and the empty middle
                        // part is skipped, giving two recipients. Spaces around an address are not
                        // trimmed before the check.
                        string[] stemp = jValue.Value.ToString().Split(','); // Split the mail address by comma
                        for (int i = 0; i < stemp.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(stemp[i]))
                            {
                                oMSendMail.ToMailAddressList.Add(DRAVARIXSendMailUtility.CreateAddressObjwithCheck(stemp[i]));
                            }
                        }
                    }
                }

                jValue = (JValue)jObj["cc"];
                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        // Cc uses the same splitting and empty-part skipping as "to". A missing or
                        // null "cc" key leaves the list as DRAVARIXSendMail created it.
                        string[] stemp = jValue.Value.ToString().Split(','); // Split the mail address by comma
                        for (int i = 0; i < stemp.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(stemp[i]))
                            {
                                oMSendMail.CcMailAddressList.Add(DRAVARIXSendMailUtility.CreateAddressObjwithCheck(stemp[i]));
                            }
                        }
                    }
                }


                jValue = (JValue)jObj["subject"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        // Only the subject goes through ReplaceReservedWord. The message body is
                        // copied exactly as stored.
                        oMSendMail.Subject = DRAVARIXSendMailUtility.ReplaceReservedWord(jValue.Value.ToString());
                    }
                }

                jValue = (JValue)jObj["message"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        oMSendMail.MessageText = jValue.Value.ToString();
                    }
                }

                // With no paths, FileList keeps whatever default DRAVARIXSendMail gives it rather than
                // being set to an empty list.
                if (AttachedFilePathList.Count > 0)
                {
                    oMSendMail.FileList = AttachedFilePathList;
                }

                jValue = (JValue)jObj["priority"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                        // The stored number is cast straight to MimeKit's MessagePriority. A value
                        // that is not a number makes Convert throw, and that exception is mapped
                        // to DRAVARIXFormatException below.
                        oMSendMail.MsgPriority = (MessagePriority)Convert.ToInt32(jValue.Value); // There is a possibility of an exception being thrown from Convert class
                    }
                }

                // A non-boolean "record_sent_mail" value makes the cast throw
                // InvalidCastException. No catch below handles that type, so it passes through the
                // final catch unchanged.
                jValue = (JValue)jObj["record_sent_mail"];

                if (jValue != null)
                {
                    if (jValue.Value != null)
                    {
                       oMSendMail.ExportSentMessage = (bool)jValue.Value;
                       if (oMSendMail.ExportSentMessage)
                       {
                            // The save path is read only when recording is on. Otherwise any
                            // stored path is ignored.
                            jValue = (JValue)jObj["save_path_sent_mail"];

                            if(jValue != null)
                            {
                                if(jValue.Value != null)
                                {
                                    oMSendMail.SentMail_SavePath = jValue.Value.ToString();
                                }
                            }
                        
                       }
                    }
                }

                // The SSL setting comes from the host through this controller and not from the job
                // JSON.
                oMSendMail.EnableSslCertification = EnableSslCertification;

                // All the fields above are only assigned. Connecting, authenticating and
                // transmitting happen inside this call, and that is where most of the mapped
                // exceptions come from.
                oMSendMail.SendMail();
            }
            catch (System.ArgumentNullException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // A derived exception type must be caught before its base type, or the compiler
                // rejects the catch, so ArgumentNullException and ArgumentOutOfRangeException come
                // before ArgumentException. Each catch logs the original details, because the
                // replacement exception carries none of them.
                throw new DRAVARIXConnectionArgumentException();
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXConnectionArgumentException();
            }
            catch (System.ArgumentException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXConnectionArgumentException();
            }
            catch (System.ObjectDisposedException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXObjectDisposedException();
            }
            catch (MailKit.ServiceNotConnectedException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXServiceNotConnectedException();
            }
            catch (MailKit.ServiceNotAuthenticatedException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXServiceNotAuthenticatedException();
            }
            catch (System.InvalidOperationException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXInvalidOperationException();
            }
            catch (System.NotSupportedException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXNotSupportedException();
            }
            catch (System.OperationCanceledException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXOperationCanceledException();
            }
            catch (MailKit.Security.SslHandshakeException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXSslHandshakeException();
            }
            catch (System.IO.IOException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // Any IOException not matched by an earlier catch ends up here as COTIOException.
                throw new COTIOException();
            }
            catch (MailKit.Net.Smtp.SmtpCommandException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXSmtpCommandException();
            }
            catch (MailKit.Net.Smtp.SmtpProtocolException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXSmtpProtocolException();
            }
            catch (MailKit.Security.SaslException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXSaslException();
            }
            catch (MailKit.Security.AuthenticationException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXAuthenticationException();
            }
            catch (MailKit.ProtocolException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                throw new DRAVARIXProtocolException();
            }
            catch (System.UriFormatException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // UriFormatException derives from FormatException, so it has to be caught before
                // the FormatException handler on the next catch.
                throw new DRAVARIXUriFormatException();
            }
            catch (System.FormatException ex)
            {
                WriteLog(string.Format("COTSMTPPluginSendCtrl SendMail Error = 0x{0}, Msg = {1}, Trace = {2}", ex.HResult.ToString("X8"), ex.Message, ex.StackTrace), CEIINFO_LOGTYPE.CEIINFOLOG_ERROR);
                // This handler also receives the Convert failure from a non-numeric "priority"
                // value.
                throw new DRAVARIXFormatException();
            }
            catch (Exception)
            {
                // Exceptions of types not listed above, such as cancels thrown as Win32Exception,
                // pass through unchanged and are not logged at this level.
                throw;
            }
            
        }

        /// <summary>
        ///Setting file deletion
        /// </summary>
        /// <param name="FilePath">File name to be deleted</param>
        private void RemoveFile(string FilePath)
        {
            try
            {
                // A blank or malformed path makes this constructor throw, and the empty catch
                // below absorbs that as well.
                FileInfo oFileInfoname = new FileInfo(FilePath);
                if (oFileInfoname.Exists)
                {
                    // The read-only flag is cleared first, because deleting a read-only file fails
                    // with an access error.
                    if((oFileInfoname.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        oFileInfoname.Attributes = FileAttributes.Normal;
                    }
                }
                // Delete is called even when Exists was false. A missing file adds no error of its
                // own, and any failure is swallowed below.
                oFileInfoname.Delete();
            }
            catch
            {
                //Processing continues even if an exception is thrown because there are cases where users cannot change the deeper directory created by hard copy capture YourDirectory\yyyymmdd.
            }

        }
    }



    internal class SystemConfig
    {
        /// <summary>
        /// Returns 0 whenever the file is missing, the element is absent, its text is not an
        /// integer, or loading fails in any other way. The throws inside the try only route those
        /// cases to the default.
        /// </summary>
        public static int GetAppDataLocationID()
        {
            int iAppDataLocationID = 0;

            try
            {
                // The config file sits under a fixed relative path below the machine-wide
                // CommonApplicationData folder, not under any per-user folder.
                string strConfigFile_COTDB40 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Selnevel Electronics\CaptureOnTouch\UserConfig\COTDB40_Config.XML");
                if (!File.Exists(strConfigFile_COTDB40))
                {
                    throw new FileNotFoundException();
                }

                System.Xml.Linq.XDocument xmlDoc = System.Xml.Linq.XDocument.Load(strConfigFile_COTDB40);

                // The XPath is relative, so it matches an AppDataLocationID element inside a root
                // element named UserConfig.
                System.Xml.Linq.XElement xelemAppDataLocationID = xmlDoc.XPathSelectElement("UserConfig/AppDataLocationID");
                if (null == xelemAppDataLocationID)
                {
                    throw new System.Collections.Generic.KeyNotFoundException();
                }

                iAppDataLocationID = int.Parse(xelemAppDataLocationID.Value);
            }
            catch(Exception)
            {
                // Default value is 0.
            }

            return iAppDataLocationID;
        }
    }

    internal class Win32ErrorException
    {
        /// <summary>
        /// Converts a positive Win32 error code to the FACILITY_WIN32 HRESULT form. For example, x
        /// = 5 gives (5 &amp; 0xffff) | 0x70000 | 0x80000000 = 0x80070005.
        /// </summary>
        public static int GetHRForWin32Error(int x)
        {
            if (x > 0)
            {
                // Only the low 16 bits of the code are kept, so codes above 0xFFFF lose their high
                // bits.
                return (int)((x & 0xffff) | 0x70000 | 0x80000000);
            }

            // Zero and negative values are returned unchanged. Zero stays a success code and a
            // negative value is taken as an HRESULT already.
            return x;
        }
    }

}
