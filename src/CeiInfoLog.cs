using System;
using System.IO;

namespace PluginForSMTP
{
    /// <summary>
    /// Trace log recorder. Each call appends one line (local time, log type, message) to the log
    /// file given to the constructor.
    /// </summary>
    public class CeiInfoLog
    {
        private readonly string m_LogFilePath;

        public CeiInfoLog(string LogFilePath)
        {
            m_LogFilePath = LogFilePath;
        }

        public void WriteLog(string lpszMessage, CEIINFO_LOGTYPE dwFlags)
        {
            File.AppendAllText(m_LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\t{dwFlags}\t{lpszMessage}{Environment.NewLine}");
        }
    }
}
