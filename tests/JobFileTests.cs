/*
 * Exercises the job files through the plug-in interface and reads or edits their JSON directly
 * with JobRW. Each job is one file named by its "B"-form id in JobRW's saved folder. The tests
 * create, summarise and delete a job, export and import the folder, and check the plug-in's names
 * and its help pages on disk.
 */
using System;
using System.IO;
using System.Linq;
using DRAVARIXPluginIF;
using Newtonsoft.Json.Linq;
using PluginForSMTP;
using PluginForSMTP.Job;
using Xunit;

/// <summary>What the host does with the job files: create, summarise, delete, export, import; and the plug-in's name and help.</summary>
public class JobFileTests
{
    [Fact]
    public void CreateSummariseDelete()
    {
        IDRAVARIXPlugin plugin = TestHost.Plugin();
        Assert.Equal(new[] { "SMTP mail", "SMTP mail plug-in", "Plug-in that sends scanned files by SMTP mail" }, new[] { plugin.Name, plugin.Title, plugin.Description });
        Guid id = Guid.NewGuid();

        plugin.CreateJob(id);
        JObject job = TestHost.Job(id);
        Assert.Equal(id.ToString("B"), (string)job["id"]);
        // These are the stored defaults of a new job.
        Assert.Equal("587|0|False|5|1", string.Join("|", new[] { "port", "connection_method", "confirm_msg_before_sending", "attachment_size_limit", "priority" }.Select(k => (string)job[k])));
        // With an empty "to" the summary is just its label.
        Assert.Equal("To : ", plugin.GetJobSummary(id));

        job["to"] = "Ann <ann@example.com>,bob@example.com";
        JobRW.UpdateJob(id.ToString("B"), job);
        // A display name is shown alone, and a bare address is wrapped in angle brackets. The
        // entries are joined by ",\n".
        Assert.Equal("To : Ann,\n<bob@example.com>", plugin.GetJobSummary(id));

        plugin.DeleteJob(id);
        Assert.False(File.Exists(Path.Combine(JobRW.GetSavedFolderPath(), id.ToString("B") + ".json")));
        // A job whose file is gone still gives the empty summary rather than failing.
        Assert.Equal("To : ", plugin.GetJobSummary(id));
    }

    [Fact]
    public void ExportCopiesEveryJob_ImportMirrorsTheSourceFolder()
    {
        IDRAVARIXPlugin plugin = TestHost.Plugin();
        Guid kept = TestHost.NewJob(plugin, new { to = "kept@example.com" });
        string folder = Path.Combine(TestHost.Root, "export" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);

        plugin.ExportJobs(folder);
        Assert.Equal(Directory.GetFiles(JobRW.GetSavedFolderPath()).Select(Path.GetFileName).OrderBy(n => n), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

        Guid added = TestHost.NewJob(plugin, new { to = "added@example.com" });
        TestHost.NewJob(plugin, new { to = "changed@example.com" });
        plugin.DeleteJob(kept);
        // Import makes the job folder match the export: the deleted job returns, jobs made after
        // the export vanish, and the file counts agree.
        plugin.ImportJobs(folder);

        Assert.Equal("To : <kept@example.com>", plugin.GetJobSummary(kept));
        Assert.Equal("To : ", plugin.GetJobSummary(added));
        Assert.Equal(Directory.GetFiles(folder).Length, Directory.GetFiles(JobRW.GetSavedFolderPath()).Length);
    }

    [Fact]
    public void HelpPages_StandBesideThePlugin()
    {
        // The runner shadow-copies assemblies: CodeBase is where the plug-in was built.
        string help = Path.Combine(Path.GetDirectoryName(new Uri(typeof(COTSMTPPlugin).Assembly.CodeBase).LocalPath), "Help", "english");
        // The help pages must sit in Help/english next to the built plug-in.
        foreach (string page in new[] { "index.html", "ScanToMail_001.html", "ScanToMail_002.html", "ScanToMail_003.html" })
        {
            Assert.Contains("<title>", File.ReadAllText(Path.Combine(help, page)));
        }
    }
}
