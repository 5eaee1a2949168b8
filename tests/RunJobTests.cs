/*
 * Runs jobs the way the host does, through RunJob with a list file, against LocalSmtpServer
 * instances, and inspects the received MIME messages. The tests cover recipients, subject tokens,
 * priority and attachment types, and deletion of files only when deleteFiles is true. They also
 * cover TLS methods with and without certificate checking, how failures surface as exceptions, log
 * lines and retry dialogs, the size warning, and the saving of sent mail as .eml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVARIXPluginIF;
using MimeKit;
using PluginForSMTP;
using PluginForSMTP.COTSMTPSender;
using Xunit;

/// <summary>Running a job, as the host does: RunJob with a list file.</summary>
public class RunJobTests
{
    static Guid LoginJob(IDRAVARIXPlugin plugin, LocalSmtpServer server, MailProtocol method, string password = "secret")
    {
        // The password is stored through the same encryption the settings dialog uses, so the
        // plug-in can decrypt it.
        return TestHost.PlainJob(plugin, server.Port, new { connection_method = (int)method, from_pw = TestHost.Encrypt(password) });
    }

    [Fact]
    public void RunJob_MailsEveryListedFile_ThenDeletesThemOnlyWhenAsked()
    {
        using (LocalSmtpServer server = new LocalSmtpServer())
        {
            IDRAVARIXPlugin plugin = TestHost.Plugin();
            // A new job given only its server, account and addresses.
            Guid id = TestHost.PlainJob(plugin, server.Port, new { to = "a@example.com,b@example.com", cc = "c@example.com", subject = "Scan <YYYY>-<MM>-<DD> <hh>:<mm>", priority = (int)MessagePriority.Urgent });
            string list = TestHost.ListFile(("page.pdf", 100), ("photo.png", 100));
            string[] files = File.ReadAllLines(list);
            DateTime before = DateTime.Now;

            plugin.RunJob(id, list, true, IntPtr.Zero);

            MimeMessage mail = server.Messages.Single();
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mail.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("c@example.com", mail.Cc.Mailboxes.Single().Address);
            // The tokens are replaced at send time. The time before and after the call are both
            // allowed, in case the minute changes during the send.
            Assert.Contains(mail.Subject, new[] { before, DateTime.Now }.Select(t => t.ToString("'Scan 'yyyy-MM-dd HH:mm")));
            Assert.Equal(MessagePriority.Urgent, mail.Priority);
            // Each attachment's MIME type follows its file extension.
            Assert.Equal(new[] { "page.pdf application/pdf", "photo.png image/png" }, mail.Attachments.OfType<MimePart>().Select(a => a.FileName + " " + a.ContentType.MimeType));
            Assert.False(File.Exists(list));
            // With deleteFiles true, both the list file and every file it names are removed.
            Assert.DoesNotContain(files, File.Exists);

            // With deleteFiles false the host keeps its files and the list.
            string kept = TestHost.ListFile(("kept.pdf", 100));
            plugin.RunJob(id, kept, false, IntPtr.Zero);
            Assert.Equal(2, server.Messages.Count);
            Assert.True(File.Exists(kept));
            Assert.All(File.ReadAllLines(kept), f => Assert.True(File.Exists(f)));
        }
    }

    [Fact]
    public void ConnectionMethods_LogInOverTls_AndTheCertificateCheckRefusesABadCertificate()
    {
        using (LocalSmtpServer starttls = new LocalSmtpServer("starttls"))
        using (LocalSmtpServer smtps = new LocalSmtpServer("smtps"))
        {
            IDRAVARIXPlugin trusting = TestHost.Plugin(sslCertification: false);
            trusting.RunJob(LoginJob(trusting, starttls, MailProtocol.STARTTLS), TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero);
            // Auto also reaches the STARTTLS server, which is why that server gets two messages.
            trusting.RunJob(LoginJob(trusting, starttls, MailProtocol.Auto), TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero);
            trusting.RunJob(LoginJob(trusting, smtps, MailProtocol.SMTPS), TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero);
            Assert.Equal(2, starttls.Messages.Count);
            Assert.Single(smtps.Messages);

            // With SslCertification on, the server's self-signed certificate is refused.
            IDRAVARIXPlugin checking = TestHost.Plugin(sslCertification: true);
            Exception ex = Assert.ThrowsAny<Exception>(() => checking.RunJob(LoginJob(checking, smtps, MailProtocol.SMTPS), TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero));
            // The refused certificate surfaces with the plug-in's SslHandshakeException code, and
            // no mail is received.
            Assert.Equal((int)SMTPPluginExceptionErrorCode.SslHandshakeException, ex.HResult);
            Assert.Single(smtps.Messages);
        }
    }

    [Fact]
    public void FailedSend_BecomesThePluginsException_IsLogged_AndWithNeedRetryOpensTheDialogAgain()
    {
        using (LocalSmtpServer server = new LocalSmtpServer("starttls"))
        {
            string log = Path.Combine(Path.GetTempPath(), "PluginForSMTP.log");
            // Only the part of the shared log written after this point is checked.
            long logLength = File.Exists(log) ? new FileInfo(log).Length : 0;
            IDRAVARIXPlugin plugin = TestHost.Plugin(sslCertification: false, needRetry: false);
            string list = TestHost.ListFile(("a.pdf", 1));

            Exception ex = Assert.ThrowsAny<Exception>(() => plugin.RunJob(LoginJob(plugin, server, MailProtocol.STARTTLS, "wrong"), list, true, IntPtr.Zero));

            Assert.IsType<DRAVARIXAuthenticationException>(ex);
            Assert.Equal((int)SMTPPluginExceptionErrorCode.AuthenticationException, ex.HResult);
            Assert.StartsWith("Authentication failed.", ex.Message);
            using (StreamReader reader = new StreamReader(log))
            {
                reader.BaseStream.Seek(logLength, SeekOrigin.Begin);
                Assert.Contains($"Error = 0x{ex.HResult:X8}, Msg = {ex.Message}", reader.ReadToEnd());
            }
            // A failed send leaves the host's list file in place.
            Assert.True(File.Exists(list));

            // NeedRetry: the message is shown, then the job's dialog opens; Cancel stops the job.
            IDRAVARIXPlugin retrying = TestHost.Plugin(sslCertification: false, needRetry: true);
            List<string> shown = new List<string>();
            // With NeedRetry, the error box is answered first. The job dialog that follows is then
            // closed, which counts as Cancel.
            using (UiDriver user = new UiDriver(TestHost.Answer(DialogResult.OK, shown),
                () => { Form dialog = TestHost.OpenForm<PluginForSMTP.Job.SendMailSettingsForm>(); dialog?.Close(); return dialog != null; }))
            {
                Win32Exception stop = Assert.Throws<Win32Exception>(() => retrying.RunJob(LoginJob(retrying, server, MailProtocol.STARTTLS, "wrong"), list, true, IntPtr.Zero));
                Assert.True(user.Done);
                // The cancelled run is reported as a Win32Exception with this fixed native code.
                Assert.Equal(unchecked((int)0x800704C7), stop.NativeErrorCode);
            }
            // The retry message is the error text followed by its HResult in hex without padding.
            Assert.Equal($"{ex.Message} (0x{ex.HResult:X})", shown.Single());
            Assert.Empty(server.Messages);
        }
    }

    [Fact]
    public void SizeWarning_NoStopsTheJob_YesSends()
    {
        using (LocalSmtpServer server = new LocalSmtpServer())
        {
            IDRAVARIXPlugin plugin = TestHost.Plugin();
            Guid id = TestHost.PlainJob(plugin, server.Port, new { confirm_files_size = true, attachment_size_limit = 1 });
            // With a limit of 1, a file of 1025 × 1024 bytes draws the warning. The later file of
            // exactly 1024 × 1024 bytes does not.
            string list = TestHost.ListFile(("big.pdf", 1025 * 1024));
            List<string> shown = new List<string>();

            using (UiDriver user = new UiDriver(TestHost.Answer(DialogResult.No, shown)))
            {
                // Answering No ends the job with the cancel code, sends nothing and keeps the
                // list.
                Win32Exception stop = Assert.Throws<Win32Exception>(() => plugin.RunJob(id, list, true, IntPtr.Zero));
                Assert.Equal(unchecked((int)0x800704C7), stop.NativeErrorCode);
            }
            Assert.Empty(server.Messages);
            Assert.True(File.Exists(list));

            using (UiDriver user = new UiDriver(TestHost.Answer(DialogResult.Yes, shown)))
            {
                plugin.RunJob(id, list, true, IntPtr.Zero);
            }
            Assert.Single(server.Messages);
            // The warning was shown once for each run that passed the limit.
            Assert.Equal(2, shown.Count);

            // A total that does not pass the limit is sent without asking.
            plugin.RunJob(id, TestHost.ListFile(("small.pdf", 1024 * 1024)), true, IntPtr.Zero);
            Assert.Equal(2, server.Messages.Count);
        }
    }

    [Fact]
    public void SentMail_IsKeptAsEmlInTheChosenFolder()
    {
        using (LocalSmtpServer server = new LocalSmtpServer())
        {
            IDRAVARIXPlugin plugin = TestHost.Plugin();
            string folder = Path.Combine(TestHost.Root, "sent" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Guid id = TestHost.PlainJob(plugin, server.Port, new { subject = "Scan/1", record_sent_mail = true, save_path_sent_mail = folder });

            plugin.RunJob(id, TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero);

            string eml = Directory.GetFiles(folder).Single();
            // The file name is 14 digits, an underscore and the subject, with "/" replaced by "_".
            Assert.Matches(new Regex(@"^\d{14}_Scan_1\.eml$"), Path.GetFileName(eml));
            // The .eml file holds the very message sent, matched by Message-Id.
            Assert.Equal(server.Messages.Single().MessageId, MimeMessage.Load(eml).MessageId);
        }
    }
}
