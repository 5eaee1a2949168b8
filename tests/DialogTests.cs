/*
 * Drives the plug-in's mail and account dialogs through a UiDriver while EditJob or RunJob blocks
 * in a modal dialog. Afterwards the tests check the job file or the mails a LocalSmtpServer
 * received. Each step is retried on timer ticks and returns false while its form is not yet
 * visible, so the order of the steps follows the order in which the dialogs open. Clicks that open
 * a nested dialog or a message box are posted, so that the timer keeps ticking inside that dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVARIXPluginIF;
using Newtonsoft.Json.Linq;
using PluginForSMTP.COTSMTPSender;
using PluginForSMTP.Job;
using Xunit;

/// <summary>The mail and account dialogs, driven as a user would.</summary>
public class DialogTests
{
    /// <summary>
    /// Gives null until the dialog is visible, so a step that uses it waits.
    /// </summary>
    static SendMailSettingsForm MailDialog => TestHost.OpenForm<SendMailSettingsForm>();

    /// <summary>The account dialog, once Shown has filled it from the job.</summary>
    static AccountSettingsForm AccountDialog
    {
        get
        {
            AccountSettingsForm form = TestHost.OpenForm<AccountSettingsForm>();
            // The port box is filled when Shown runs. Waiting for it keeps a step's typing from
            // being overwritten by the job's stored values.
            return form != null && TestHost.Control<TextBox>(form, "textBox_port").Text.Length > 0 ? form : null;
        }
    }

    /// <summary>
    /// Clicks the button once the form is open. The click is posted, not made within the timer's
    /// tick: Mono's timer does not tick again until its Tick returns, and the click may open a
    /// nested dialog whose steps the timer must still run.
    /// </summary>
    static Func<bool> Press(Func<Form> form, string button)
    {
        return () =>
        {
            Form open = form();
            // The step returns true as soon as the form is found. The click runs later from the
            // form's message queue.
            open?.BeginInvoke((Action)(() => TestHost.Click(open, button)));
            return open != null;
        };
    }

    /// <summary>Clicks a link label of the mail dialog and gives the menu it opens.</summary>
    static ToolStripItemCollection OpenLinkMenu(string linkLabel)
    {
        SendMailSettingsForm form = MailDialog;
        // LinkLabel has no PerformClick, so the protected OnClick is invoked by reflection. The
        // label's click handler fills the menu.
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TestHost.Control<LinkLabel>(form, linkLabel), new object[] { EventArgs.Empty });
        // The To, subject and CC labels are all read through this one menu field, so each click
        // refills the same strip.
        return ((ContextMenuStrip)typeof(SendMailSettingsForm).GetField("contextMenuStrip_To", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Items;
    }

    [Fact]
    public void EditJob_SavesTheMailAndTheAccount_AndTheSavedJobRuns()
    {
        using (LocalSmtpServer server = new LocalSmtpServer("starttls"))
        {
            // Certificate checking is off because the test server's certificate is self-signed.
            IDRAVARIXPlugin plugin = TestHost.Plugin(sslCertification: false);
            Guid id = Guid.NewGuid();
            plugin.CreateJob(id);
            bool masked = false;
            bool saved;

            using (UiDriver user = new UiDriver(
                () => TestHost.Fill(MailDialog, ("textBox_To", "a@example.com"), ("textBox_Subject", "Scan"), ("textBox_Message", "Hello")),
                Press(() => MailDialog, "Account_button"),
                () => TestHost.Fill(AccountDialog, ("textBox_Server", "127.0.0.1"), ("textBox_port", server.Port.ToString()), ("textBox_From", "user@example.com"), ("textBox_FromPW", "secret")),
                () =>
                {
                    // The password box must mask its text.
                    masked = TestHost.Control<TextBox>(AccountDialog, "textBox_FromPW").UseSystemPasswordChar;
                    // The combo's item index is set from the enum value, and the saved
                    // connection_method reads back as 2.
                    TestHost.Control<ComboBox>(AccountDialog, "comboBox_Protocol").SelectedIndex = (int)MailProtocol.STARTTLS;
                    return true;
                },
                Press(() => AccountDialog, "button1"),
                Press(() => MailDialog, "button_OK")))
            {
                saved = plugin.EditJob(id);
                Assert.True(user.Done, user.ToString());
            }

            Assert.True(saved);
            Assert.True(masked);
            JObject job = TestHost.Job(id);
            // The user and from keys both take the value typed into textBox_From.
            Assert.Equal("a@example.com|Scan|Hello|127.0.0.1|user@example.com|user@example.com|2",
                string.Join("|", new[] { "to", "subject", "message", "server", "user", "from", "connection_method" }.Select(k => (string)job[k])));
            Assert.Equal(server.Port, (int)job["port"]);
            // The password is stored only in encrypted form, so the plain text never appears in
            // the job JSON.
            Assert.DoesNotContain("secret", job.ToString());

            // The saved job must then send, with the message body as typed.
            plugin.RunJob(id, TestHost.ListFile(("a.pdf", 1)), true, IntPtr.Zero);
            Assert.Equal("Hello", server.Messages.Single().TextBody.Trim());
        }
    }

    [Fact]
    public void SettingsDialogs_RefuseAMissingValueWithItsMessage()
    {
        IDRAVARIXPlugin plugin = TestHost.Plugin();
        Guid id = Guid.NewGuid();
        plugin.CreateJob(id);
        (string, string)[] account = { ("textBox_Server", "127.0.0.1"), ("textBox_port", "25"), ("textBox_From", "user@example.com") };
        // Collects the text of each message box in the order the boxes appear.
        List<string> shown = new List<string>();
        bool saved;

        // Under Mono a dialog closes after the refusal, as the button's DialogResult is set; each
        // case therefore opens the account dialog again.
        using (UiDriver user = new UiDriver(
            Press(() => MailDialog, "Account_button"),
            () => TestHost.Fill(AccountDialog, account.Concat(new[] { ("textBox_Server", "") }).ToArray()),
            Press(() => AccountDialog, "button1"),
            TestHost.Answer(DialogResult.OK, shown),
            Press(() => MailDialog, "Account_button"),
            () => TestHost.Fill(AccountDialog, account),
            () => TestHost.Control<CheckBox>(AccountDialog, "SaveSentMessage_checkBox").Checked = true,
            Press(() => AccountDialog, "button1"),
            TestHost.Answer(DialogResult.OK, shown),
            Press(() => MailDialog, "Account_button"),
            () => TestHost.Fill(AccountDialog, account),
            Press(() => AccountDialog, "button1"),
            () => TestHost.OpenForm<AccountSettingsForm>() == null,
            Press(() => MailDialog, "button_OK"),
            TestHost.Answer(DialogResult.OK, shown)))
        {
            saved = plugin.EditJob(id);
            Assert.True(user.Done, user.ToString());
        }

        // The mail dialog was refused, so EditJob reports nothing saved.
        Assert.False(saved);
        // Each refusal ends with an HResult suffix, which is stripped before comparing.
        Assert.Equal(new[] { "\"Server\" is empty.", "\"Save folder\" is empty.", "\"To\" is empty." },
            shown.Select(text => text.Replace(" (0x80131500)", "")));
        // The server accepted on the third try is not written, because the mail dialog itself was
        // never saved.
        Assert.Equal("", (string)TestHost.Job(id)["server"]);
    }

    [Fact]
    public void ConfirmBeforeSending_ListsTheFiles_AndSendMailsThem()
    {
        using (LocalSmtpServer server = new LocalSmtpServer())
        {
            IDRAVARIXPlugin plugin = TestHost.Plugin();
            // With confirm_msg_before_sending, RunJob opens the mail dialog with a file list
            // before sending.
            Guid id = TestHost.PlainJob(plugin, server.Port, new { confirm_msg_before_sending = true });
            string[] listed = null;

            using (UiDriver user = new UiDriver(
                () =>
                {
                    ListView files = MailDialog == null ? null : TestHost.Control<ListView>(MailDialog, "listView_Files");
                    listed = files?.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                    // Waits until the file list is visible, and records its entries on every try.
                    return files != null && files.Visible;
                },
                Press(() => MailDialog, "Send_button")))
            {
                plugin.RunJob(id, TestHost.ListFile(("page.pdf", 2048), ("photo.png", 100)), true, IntPtr.Zero);
                Assert.True(user.Done, user.ToString());
            }

            // Sizes are shown as whole KB: 2048 bytes gives 2 KB and 100 bytes gives 0 KB.
            Assert.Equal(new[] { "page.pdf(2 KB)", "photo.png(0 KB)" }, listed);
            // Send mails both listed files as attachments of one message.
            Assert.Equal(2, server.Messages.Single().Attachments.Count());
        }
    }

    [Fact]
    public void History_ListsEarlierAddressesAndSubjects_UpToTheHostsMaximum_AndClears()
    {
        IDRAVARIXPlugin plugin = TestHost.Plugin(maxAddressHistory: 2);
        Guid id = TestHost.PlainJob(plugin, 25);
        Func<ToolStripItemCollection, string[]> texts = menu => menu.Cast<ToolStripItem>().Select(item => item is ToolStripSeparator ? "-" : item.Text).ToArray();
        string[] toMenu = null, subjectMenu = null;
        string fields = null;
        int afterClear = -1;

        // The first edit saves To, CC and subject, and these fill the histories.
        using (UiDriver user = new UiDriver(
            () => TestHost.Fill(MailDialog, ("textBox_To", "a@example.com,b@example.com"), ("textBox_CC", "c@example.com"), ("textBox_Subject", "Report")),
            Press(() => MailDialog, "button_OK")))
        {
            Assert.True(plugin.EditJob(id));
        }

        using (UiDriver user = new UiDriver(
            () => TestHost.Fill(MailDialog, ("textBox_To", ""), ("textBox_Subject", "")),
            () =>
            {
                ToolStripItemCollection menu = OpenLinkMenu("linkLabel_To");
                toMenu = texts(menu);
                menu[0].PerformClick();
                menu = OpenLinkMenu("linkLabel_subject");
                subjectMenu = texts(menu);
                // Item 6 is "Report", and item 0 then appends "<YYYY>" to it, giving
                // "Report<YYYY>".
                menu[6].PerformClick();
                menu[0].PerformClick();
                return true;
            },
            () =>
            {
                ToolStripItem clear = OpenLinkMenu("linkLabel_CC").Cast<ToolStripItem>().Last();
                // "Clear history" is posted because it shows a Yes/No box, which the next step
                // answers.
                MailDialog.BeginInvoke((Action)clear.PerformClick);
                return true;
            },
            TestHost.Answer(DialogResult.Yes, new List<string>()),
            () =>
            {
                // After clearing, the CC menu is empty, with no separator and no "Clear history"
                // item.
                afterClear = OpenLinkMenu("linkLabel_CC").Count;
                fields = TestHost.Control<TextBox>(MailDialog, "textBox_To").Text + "|" + TestHost.Control<TextBox>(MailDialog, "textBox_Subject").Text;
                TestHost.Click(MailDialog, "button_Cancel");
                return true;
            }))
        {
            Assert.False(plugin.EditJob(id));
            Assert.True(user.Done, user.ToString());
        }

        // The history limit is 2: of a, b and c only the last two remain, newest first, and CC and
        // To share one history.
        Assert.Equal(new[] { "c@example.com", "b@example.com", "-", "Clear history" }, toMenu);
        // The menu holds five date tokens, a separator, the subject history, another separator and
        // "Clear history".
        Assert.Equal(new[] { "<YYYY>", "<MM>", "<DD>", "<hh>", "<mm>", "-", "Report", "-", "Clear history" }, subjectMenu);
        Assert.Equal("c@example.com|Report<YYYY>", fields);
        Assert.Equal(0, afterClear);
    }
}
