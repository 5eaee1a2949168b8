/*
 * Stores each mail job as a JSON file named <job id>.json in one per-machine or per-user folder.
 * It reads, rewrites, creates, deletes, exports and imports those files. Every method resolves
 * that folder through GetSavedFolderPath, which also creates it on demand, so no setup call is
 * needed first. CreateNewJobFile lays down the default keys that ReadJob later returns and
 * UpdateJob writes back whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;
using Newtonsoft.Json.Linq;
using PluginForSMTP.COTSMTPSender;

namespace PluginForSMTP.Job
{
    public class JobRW
    {
        public static JObject ReadJob(string JobId)
        {
            // A missing file raises FileNotFoundException without a message or file name. Text
            // that is not a JSON object makes JObject.Parse throw.
            string rw_path = System.IO.Path.Combine(GetSavedFolderPath(), JobId + ".json");
            if (!File.Exists(rw_path))
            {
                throw new System.IO.FileNotFoundException();
            }
            
            return JObject.Parse(File.ReadAllText(rw_path));
            
        }
        public static void UpdateJob(string JobId, JObject JobObj)
        {
            // Replaces the whole file with the given object, so any key absent from JobObj is lost
            // from disk. Nothing checks that the file existed before.
            File.WriteAllText(System.IO.Path.Combine(GetSavedFolderPath(), JobId + ".json"), JobObj.ToString());            
        }
        /// <summary>
        /// Writes a job with every key at its default, e.g. port 587, attachment_size_limit 5,
        /// priority Normal. An existing file for the same id is overwritten. Key names are what
        /// other readers expect, so keep their spelling.
        /// </summary>
        public static void CreateNewJobFile(string JobId)
        {
            JObject jobObj = new JObject();
            jobObj.Add("id", new JValue(JobId));
            jobObj.Add("lastmodefied_datetime", new JValue(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz")));
            jobObj.Add("server", new JValue(""));
            jobObj.Add("port", new JValue(587));
            // Enums are stored as their integer values, so saved jobs depend on those numeric
            // values staying unchanged.
            jobObj.Add("connection_method", new JValue((int)MailProtocol.Auto));
            jobObj.Add("user", new JValue(""));
            // The password starts as JSON null rather than an empty string, unlike the other text
            // keys.
            jobObj.Add("from_pw", JValue.CreateNull());
            jobObj.Add("confirm_msg_before_sending", new JValue(false));
            jobObj.Add("confirm_files_size", new JValue(false));
            jobObj.Add("record_sent_mail", new JValue(false));
            jobObj.Add("attachment_size_limit", new JValue(5));
            jobObj.Add("save_path_sent_mail", new JValue(""));
            jobObj.Add("from", new JValue(""));
            jobObj.Add("to", new JValue(""));
            jobObj.Add("cc", new JValue(""));
            jobObj.Add("subject", new JValue(""));
            jobObj.Add("message", new JValue(""));
            jobObj.Add("priority", new JValue((int)MessagePriority.Normal));
            File.WriteAllText(System.IO.Path.Combine(GetSavedFolderPath(), JobId + ".json"), jobObj.ToString());
        }

        public static void DeleteJobFile(string JobId)
        {
            string path = Path.Combine(GetSavedFolderPath(), JobId + ".json");
            // Deleting an id that has no file does nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        public static string GetSavedFolderPath()
        {
            // A location id of 1 selects the machine-wide common application data folder, creating
            // its Plugins parent first. Any other value uses the per-user roaming application data
            // folder.
            int locationID = SystemConfig.GetAppDataLocationID();
            string folderPath = "";
            if (locationID == 1)
            {
                // Common data 
                string CaptureOnTouchFolder = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                    "QualeNix\\CaptureOnTouch\\Plugins");
                if (!Directory.Exists(CaptureOnTouchFolder))
                {
                    Directory.CreateDirectory(CaptureOnTouchFolder);

                }
                folderPath = System.IO.Path.Combine(CaptureOnTouchFolder, "PluginForSMTP");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);

                }
            }
            else
            {
                // Local data
                folderPath = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    "QualeNix\\PluginForSMTP");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);

                }
            }
            return folderPath;
        }
        public static void ExportJobs(string TargetFolder)
        {
            try
            {
                DirectoryInfo an_info = new DirectoryInfo(JobRW.GetSavedFolderPath());

                // GetFiles lists only the top level, and every file is copied regardless of
                // extension. Same-named files in TargetFolder are overwritten, while its other
                // files are left alone.
                FileInfo[] an_file_list = an_info.GetFiles();

                foreach (FileInfo an_file in an_file_list)
                {
                    string Target = Path.Combine(TargetFolder, an_file.Name);

                    an_file.CopyTo(Target, true);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        public static void ImportJobs(string srcFolder)
        {
            try
            {
                DirectoryInfo an_src_info = new DirectoryInfo(srcFolder);

                FileInfo[] an_src_file_list = an_src_info.GetFiles();

                foreach (FileInfo an_src_file in an_src_file_list)
                {
                    string Target = Path.Combine(JobRW.GetSavedFolderPath(), an_src_file.Name);

                    an_src_file.CopyTo(Target, true);
                }
                // After copying, any saved file whose name does not match a source file
                // (case-insensitively) is deleted, so the folder ends up mirroring srcFolder. For
                // example, with a.json and b.json saved and b.json and c.json in the source,
                // b.json is overwritten, c.json is added and a.json is removed. An empty source
                // folder therefore deletes every saved job.
                DirectoryInfo an_dest_info = new DirectoryInfo(JobRW.GetSavedFolderPath());
                FileInfo[] an_dest_file_list = an_dest_info.GetFiles();
                foreach (FileInfo an_dest_file in an_dest_file_list)
                {
                    bool isExist = false;

                    foreach (FileInfo an_src_file in an_src_file_list)
                    {

                        if (String.Compare(an_dest_file.Name, an_src_file.Name, true) == 0)
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        an_dest_file.Delete();
                    }
                }
            }
            catch (Exception)
            {

                throw;

            }
        }
    }
}
