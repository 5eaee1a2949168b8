// Example host: plays the part of the document-scanning application that loads PluginForSMTP.
// It creates the plug-in's entry class, hands it the host's settings and maps each verb to one
// call of the host's plug-in interface.
using System;
using DRAVARIXPluginIF;
using PluginForSMTP;

namespace ExampleHost
{
    /// <summary>
    /// Console host that applies the host settings once and then runs a single verb per start. The
    /// verb comes from args[0], and the job id from args[1] where one is needed.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The plug-in's EditJob and RunJob can show Windows Forms dialogs, and Windows Forms needs
        /// a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            IDRAVARIXPlugin plugin = new COTSMTPPlugin();
            // The flags are found anywhere in args, so "send ID LISTFILE nocheck" and "nocheck
            // send ID LISTFILE" both count.
            bool nocheck = Array.IndexOf(args, "nocheck") >= 0;
            bool noretry = Array.IndexOf(args, "noretry") >= 0;
            // Certificate checking is on unless "nocheck" is given. All SetAppItem calls come
            // before any job call.
            plugin.SetAppItem((int)AppItem.SslCertification, !nocheck);
            plugin.SetAppItem((int)AppItem.MaxAddressHistoryCount, 20);
            plugin.SetAppItem((int)AppItem.MaxTitleHistoryCount, 20);
            plugin.SetAppItem((int)AppItem.NeedRetry, !noretry);

            try
            {
                // With no arguments the empty verb falls to the default case and prints the usage.
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "new":
                        Guid id = Guid.NewGuid();
                        plugin.CreateJob(id);
                        // The id is printed in "B" form, with braces. Guid.Parse accepts that form
                        // back for the later verbs.
                        Console.WriteLine(id.ToString("B"));
                        break;
                    case "edit":
                        Console.WriteLine(plugin.EditJob(Guid.Parse(args[1])) ? "saved" : "cancelled");
                        break;
                    case "summary":
                        Console.WriteLine(plugin.GetJobSummary(Guid.Parse(args[1])));
                        break;
                    case "send":
                        // deleteFiles is always true here, so a successful send removes the listed
                        // files and the list file.
                        plugin.RunJob(Guid.Parse(args[1]), args[2], true, IntPtr.Zero);
                        Console.WriteLine("sent");
                        break;
                    case "delete":
                        plugin.DeleteJob(Guid.Parse(args[1]));
                        Console.WriteLine("deleted");
                        break;
                    case "export":
                        plugin.ExportJobs(args[1]);
                        Console.WriteLine("exported");
                        break;
                    case "import":
                        plugin.ImportJobs(args[1]);
                        Console.WriteLine("imported");
                        break;
                    default:
                        Console.WriteLine($"{plugin.Name}\n{plugin.Title}\n{plugin.Description}\n");
                        Console.WriteLine("usage: ExampleHost.exe new | edit ID | summary ID | send ID LISTFILE [nocheck] [noretry]");
                        Console.WriteLine("                       | delete ID | export DIR | import DIR");
                        break;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // A missing argument, a bad Guid or a plug-in failure all end here. The HResult is
                // printed as eight hex digits, and the exit code is 1.
                Console.WriteLine($"{ex.Message} (0x{ex.HResult:X8})");
                return 1;
            }
        }
    }
}
