/*
 * Builds a short, readable summary of a saved job's To recipients, starting from the localised To
 * label. The job is read as JSON through JobRW.ReadJob using the id in braced B format. Its to
 * value is split on commas, and each non-empty entry is validated and shown as its display name,
 * or as <address> when it has none. Any exception, including one for an empty id or an invalid
 * address, is swallowed, and the text built so far is returned.
 */
using DRAVARIXPluginIF;
using Newtonsoft.Json.Linq;
using PluginForSMTP.COTSMTPSender;
using PluginForSMTP.Properties;
using System;
using System.Windows.Forms;

namespace PluginForSMTP.Job
{
    class SendMailSettingsSummary
    {
        public static System.String CreateSettingSummary(Guid id)
        {
            String result = $"{Resources.Form_To} : ";

            try
            {
                if (id == Guid.Empty) { throw new InvalidOperationException(); }

                JObject mapper = JobRW.ReadJob($"{id:B}");

                Newtonsoft.Json.Linq.JValue item = (Newtonsoft.Json.Linq.JValue)mapper["to"];

                if ((item != null) && (item.Value != null))
                {
	                string[] toAddresses = item.Value.ToString().Split(',');

	                for(int idx = 0; idx < toAddresses.Length; idx++)
	                {
		                if (!string.IsNullOrEmpty(toAddresses[idx]))
		                {
		                    MimeKit.MailboxAddress address = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(toAddresses[idx]);

		                    if (idx > 0)
		                    {
		                        result += ",\n";
		                    }

		                    if (address.Name.Length > 0)
		                    {
		                        result += $"{address.Name}";
		                    }
		                    else
		                    {
		                        result += $"<{address.Address}>";
		                    }

		                    // The length is checked after appending, so the result can exceed 256
		                    // characters by one entry; only the entries after that are dropped.
		                    if (result.Length > 256)
		                    {
		                        break;
		                    }
		                }
	                }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
