/*
 * Opens a help page in the user's default viewer. ShowHelp picks a language folder under the Help
 * directory next to the running assembly, based on the current UI culture. It asks
 * ConvertPageIdToFileName for the page file and launches the resulting path through the shell.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Threading;

namespace PluginForSMTP.Job
{
    class DRAVARIXHelp
    {
        /// <summary>
        /// Builds the path as &lt;assembly folder&gt;\Help\&lt;language&gt;\&lt;page file&gt; and
        /// starts it. For example, with UI culture "de" and the H_MAIL_EDIT id, it opens
        /// Help\german\ScanToMail_002.html.
        /// </summary>
        public static void ShowHelp(long PageId)
        {
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            string pluginPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string strExe ;
            // Each test compares the whole culture name case-insensitively, so only neutral names
            // such as "fr" or "zh-Hans" match. A specific name such as "fr-FR" fails every test
            // and falls through to the English folder.
            if (String.Compare(ci.Name, "fr", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\french", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "de", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\german", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "it", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\italian", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "es", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\spanish", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "ja", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\japanese", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "tr", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\turkish", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "nl", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\dutch", ConvertPageIdToFileName(PageId));
            }
            else if (String.Compare(ci.Name, "ko", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\korean", ConvertPageIdToFileName(PageId));
            }     
            else if (String.Compare(ci.Name, "zh-Hans", true) == 0)
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\chinese-simplified", ConvertPageIdToFileName(PageId));
            }
            else
            {
                strExe = Path.Combine(Path.GetDirectoryName(pluginPath), "Help\\english", ConvertPageIdToFileName(PageId));
            }

            // UseShellExecute hands the .html path to the shell's file association instead of
            // running it as a program. The using block only releases the Process object, and the
            // opened viewer keeps running.
            using (Process p = new Process())
            {
                p.StartInfo.FileName = strExe;
                p.StartInfo.UseShellExecute = true;
                p.Start();
            }
         }
        public static string ConvertPageIdToFileName(long id)
        {
            string fileName = "index.html";

            // The id is cast to the page enum. H_INDEX and any value without a matching case both
            // yield index.html.
            switch ((HELP_PAGE_ID)id)
            {
                case HELP_PAGE_ID.H_INDEX:
                    fileName = "index.html";
                    break;
                case HELP_PAGE_ID.H_ACCOUNT:
                    fileName = "ScanToMail_001.html";
                    break;
                case HELP_PAGE_ID.H_MAIL_EDIT:
                    fileName = "ScanToMail_002.html";
                    break;
                case HELP_PAGE_ID.H_MAIL_CONFIRM:
                    fileName = "ScanToMail_003.html";
                    break;
                default:
                    fileName = "index.html";
                    break;
            }
            return fileName;
        }
    }

}
