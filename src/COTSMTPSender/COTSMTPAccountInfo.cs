/*
 * Holds the SMTP connection settings that ConvertAccountObj fills and SendMail reads; the port
 * defaults to 587.
 */
using System;

namespace PluginForSMTP.COTSMTPSender
{
    public class COTSMTPAccountInfo
    {
        public String SMTPHost { get; set; } = "";

        public Int32 SMTPPort { get; set; } = 587;

        public Int32 SSLConnectionType { get; set; }

        public String SMTPAccount { get; set; } = "";

        public String SMTPPassword { get; set; } = "";
    }
}
