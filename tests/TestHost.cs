using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using DRAVARIXPluginIF;
using MimeKit;
using Newtonsoft.Json.Linq;
using PluginForSMTP;
using PluginForSMTP.COTSMTPSender;
using PluginForSMTP.Job;
using Xunit;

// The tests share one job folder and drive modal dialogs on their own thread: run them one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: a job folder of their own (under Mono, ApplicationData follows
/// XDG_CONFIG_HOME at each call), a self-signed certificate for the TLS servers, and the plug-in
/// created as the host creates it.
/// </summary>
static class TestHost
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "PluginForSMTP.Tests." + Guid.NewGuid().ToString("N"));
    public static readonly string CertFile = Path.Combine(Root, "cert.pem");
    public static readonly string KeyFile = Path.Combine(Root, "key.pem");

    static TestHost()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -days 2 -keyout \"{KeyFile}\" -out \"{CertFile}\"");
    }

    public static void Run(string file, string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true }))
        {
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }
    }

    public static IDRAVARIXPlugin Plugin(bool sslCertification = true, bool needRetry = false, int maxAddressHistory = 20)
    {
        IDRAVARIXPlugin plugin = new COTSMTPPlugin();
        plugin.SetAppItem((int)AppItem.SslCertification, sslCertification);
        plugin.SetAppItem((int)AppItem.MaxAddressHistoryCount, maxAddressHistory);
        plugin.SetAppItem((int)AppItem.MaxTitleHistoryCount, 20);
        plugin.SetAppItem((int)AppItem.NeedRetry, needRetry);
        return plugin;
    }

    /// <summary>A new job through the plug-in, then the given keys written into its file.</summary>
    public static Guid NewJob(IDRAVARIXPlugin plugin, params object[] settings)
    {
        Guid id = Guid.NewGuid();
        plugin.CreateJob(id);
        JObject job = JobRW.ReadJob(id.ToString("B"));
        foreach (object keys in settings)
        {
            job.Merge(JObject.FromObject(keys));
        }
        JobRW.UpdateJob(id.ToString("B"), job);
        return id;
    }

    /// <summary>A new job that sends to a@example.com through the local server without login; more keys may follow.</summary>
    public static Guid PlainJob(IDRAVARIXPlugin plugin, int port, params object[] more)
    {
        object plain = new { server = "127.0.0.1", port, connection_method = (int)MailProtocol.None, user = "user@example.com", @from = "user@example.com", to = "a@example.com", subject = "Scan" };
        return NewJob(plugin, new[] { plain }.Concat(more).ToArray());
    }

    public static JObject Job(Guid id) => JobRW.ReadJob(id.ToString("B"));

    /// <summary>Writes the files (name and size in bytes) and a UTF-8 list file naming them.</summary>
    public static string ListFile(params (string name, int size)[] files)
    {
        string dir = Path.Combine(Root, "scan" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        List<string> paths = files.Select(f => Path.Combine(dir, f.name)).ToList();
        for (int i = 0; i < files.Length; i++)
        {
            File.WriteAllBytes(paths[i], new byte[files[i].size]);
        }
        string list = Path.Combine(dir, "list.txt");
        File.WriteAllLines(list, paths);
        return list;
    }

    public static T OpenForm<T>() where T : Form => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);

    public static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    public static void Click(Form form, string name) => Control<Button>(form, name).PerformClick();

    /// <summary>A UiDriver step's work: types the texts into the form's controls, once it is open.</summary>
    public static bool Fill(Form form, params (string name, string text)[] values)
    {
        if (form == null)
        {
            return false;
        }
        foreach ((string name, string text) in values)
        {
            Control<Control>(form, name).Text = text;
        }
        return true;
    }

    /// <summary>A UiDriver step: answers the message box that is open, and hands on its text.</summary>
    public static Func<bool> Answer(DialogResult answer, List<string> texts)
    {
        return () =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
            if (box == null)
            {
                return false;
            }
            // Mono's message box keeps its text in this field.
            texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == answer.ToString()).PerformClick();
            return true;
        };
    }

    /// <summary>The password as the settings dialog stores it, for jobs written by a test.</summary>
    public static string Encrypt(string password)
    {
        Type crypt = typeof(JobRW).Assembly.GetType("PluginForSMTP.Job.DRAVARIXCrypt");
        object key = typeof(SendMailSettingsForm).GetField("CryptoKeyMain", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return (string)crypt.GetMethod("EncryptString").Invoke(null, new object[] { password, key });
    }
}

/// <summary>
/// A real SMTP server on loopback (local_smtpd.py, aiosmtpd): plain, starttls or smtps, the
/// last two with the login user@example.com / secret. Every mail it receives lands in a folder.
/// </summary>
sealed class LocalSmtpServer : IDisposable
{
    readonly Process process;
    readonly string folder = Path.Combine(TestHost.Root, "mail" + Guid.NewGuid().ToString("N"));

    public int Port { get; }

    public LocalSmtpServer(string mode = "plain")
    {
        Directory.CreateDirectory(folder);
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "local_smtpd.py");
        process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            $"-W ignore \"{script}\" {mode} {Port} \"{folder}\" \"{TestHost.CertFile}\" \"{TestHost.KeyFile}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
        Assert.Equal("ready", process.StandardOutput.ReadLine());
    }

    public List<MimeMessage> Messages => Directory.GetFiles(folder).OrderBy(f => f).Select(f => MimeMessage.Load(f)).ToList();

    public void Dispose()
    {
        process.Kill();
        process.Dispose();
    }
}

/// <summary>
/// Plays the user in the plug-in's modal dialogs: a Windows Forms timer, started before the
/// dialog opens, tries the next step on each tick until it returns true. A step may open a
/// nested dialog; the steps after it then run inside that dialog. Past the time limit every
/// open form, message boxes too, is closed on each tick, so that a test fails instead of hanging.
/// </summary>
sealed class UiDriver : IDisposable
{
    readonly Timer timer = new Timer { Interval = 100 };
    readonly Func<bool>[] steps;
    readonly DateTime deadline = DateTime.Now.AddSeconds(30);
    int next;

    public bool Done => next == steps.Length;
    public override string ToString() => $"stopped before step {next} of {steps.Length}";

    public UiDriver(params Func<bool>[] steps)
    {
        this.steps = steps;
        timer.Tick += Tick;
        timer.Start();
    }

    void Tick(object sender, EventArgs e)
    {
        if (DateTime.Now > deadline)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
            return;
        }
        if (next == steps.Length)
        {
            return;
        }
        int step = next++;
        if (!steps[step]())
        {
            next = step;
        }
    }

    public void Dispose()
    {
        timer.Stop();
        timer.Dispose();
    }
}
