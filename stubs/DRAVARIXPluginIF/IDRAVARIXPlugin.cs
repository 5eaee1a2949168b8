// Stand-in for the host application's plug-in interface assembly, which is not part of this
// project. It holds only the members that PluginForSMTP's entry class implements, so that the
// plug-in builds and can be driven by the example host and the tests.
using System;

namespace DRAVARIXPluginIF
{
    /// <summary>
    /// What the host calls on a mail plug-in. Jobs are keyed by the Guid the host keeps for them.
    /// </summary>
    public interface IDRAVARIXPlugin
    {
        string Name { get; }
        string Title { get; }
        string Description { get; }

        /// <summary>Hands one of the host's settings (an AppItem value) to the plug-in.</summary>
        void SetAppItem(int item, object value);

        void CreateJob(Guid jobId);
        void DeleteJob(Guid jobId);

        /// <summary>Opens the job's settings; true when they were saved.</summary>
        bool EditJob(Guid jobId);

        string GetJobSummary(Guid jobId);

        /// <summary>Runs the job on the files named in fileList, one path per line.</summary>
        void RunJob(Guid jobId, string fileList, bool deleteFiles, IntPtr hWindow);

        void ExportJobs(string targetFolder);
        void ImportJobs(string sourceFolder);
    }
}
