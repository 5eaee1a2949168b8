/*
 * Connection security choices, matched against SSLConnectionType in SendMail.
 */
namespace PluginForSMTP.COTSMTPSender
{
    public enum MailProtocol : int
    {
        Auto = 0,

        SMTPS = 1,

        STARTTLS = 2,

        None = 3
    }
}
