/*
 * Static, stateless helpers used by the sending code and the settings code. They parse and
 * validate addresses, look up MIME types by extension, clean file names, and replace date
 * placeholders in text. Two converters turn JSON settings objects into COTSMTPAccountInfo and
 * DRAVARIXSendOption. Each converter starts from the target class's defaults and overwrites only
 * the keys it finds. DRAVARIXSendOption is the plain holder that ConvertOptionObj fills.
 */
using MimeKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginForSMTP.Job;
using PluginForSMTP.Properties;
using System;
using System.IO;
using System.Net.Mail;

namespace PluginForSMTP.COTSMTPSender
{
    public static class DRAVARIXSendMailUtility
	{
		#region "メールアドレス処理"

		public static MailboxAddress CreateAddressObjwithCheck(String Address)
		{
			MailboxAddress mailBoxObj = MailboxAddress.Parse(Address);

			if(mailBoxObj.Address.Length == 0)
			{
				throw new DirectoryNotFoundException();
			}

			//メールアドレス不正なら、このタイミングで例外発生
			if(IsValidMailAddress(mailBoxObj.Address) == false)
			{
				throw new FormatException();
			}

			return mailBoxObj;
		}

		public static Boolean IsValidMailAddress(String address)
		{
			// Email check. From http://msdn.microsoft.com/en-us/library/01escwtf%28v=vs.80%29.aspx
			if (string.IsNullOrEmpty(address)) return false;

			try
			{
				MailAddress m = new MailAddress(address);
				return m.Address == address;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// Matches the extension case-insensitively, dot included, so .PDF and .pdf both give
		/// application/pdf. An extension without the dot, an empty string, null or any unlisted
		/// extension falls back to application/octet-stream.
		/// </summary>
		public static String GetMIMEType(String Extention)
		{
			String mimeType = @"application/octet-stream";

			if (String.Compare(Extention, ".pdf", true) == 0)
			{
				mimeType = @"application/pdf";
			}
			else if (String.Compare(Extention, ".jpg", true) == 0 ||
				String.Compare(Extention, ".jpeg", true) == 0)
			{
				mimeType = @"image/jpeg";
			}
			else if (String.Compare(Extention, ".tif", true) == 0 ||
				String.Compare(Extention, ".tiff", true) == 0)
			{
				mimeType = @"image/tiff";
			}
			else if(String.Compare(Extention, ".png", true) == 0)
			{
				mimeType = @"image/png";		
			}
			else if(String.Compare(Extention, ".bmp", true) == 0)
			{
				mimeType = @"image/bmp";
			}
			else if (String.Compare(Extention, ".docx", true) == 0)
			{
				mimeType = @"application/vnd.openxmlformats-officedocument.wordprocessingml.document";
			}
			else if (String.Compare(Extention, ".xlsx", true) == 0)
			{
				mimeType = @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
			}
			else if (String.Compare(Extention, ".pptx", true) == 0)
			{
				mimeType = @"application/vnd.openxmlformats-officedocument.presentationml.presentation";
			}
			else if (String.Compare(Extention, ".zip", true) == 0)
			{
				mimeType = @"application/zip";
			}
			else if (String.Compare(Extention, ".csv", true) == 0)
			{
				mimeType = @"text/csv";
			}
			else if (String.Compare(Extention, ".json", true) == 0)
			{
				mimeType = @"application/json";
			}
			else if (String.Compare(Extention, ".xml", true) == 0)
			{
				mimeType = @"text/xml";
			}

			return mimeType;
		}

		/// <summary>
		/// Replaces each character that Path.GetInvalidFileNameChars reports with an underscore, so
		/// Q1/Q2 becomes Q1_Q2. A null argument throws NullReferenceException at the first Replace.
		/// </summary>
		public static String ValidFileName(String s)
		{
			String result = s;

			Char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();

			foreach(Char ch in invalidPathChars)
			{
				result = result.Replace(ch, '_');
			}

			return result;
		}

		/// <summary>
		/// Missing keys keep the defaults: empty host and account, port 587, and connection type 0,
		/// which is MailProtocol.Auto. Each value is cast to JValue, so a nested object or array
		/// under a key throws InvalidCastException.
		/// </summary>
		public static COTSMTPAccountInfo ConvertAccountObj(JObject jObj)
		{
			COTSMTPAccountInfo settingObj = new COTSMTPAccountInfo();

			Newtonsoft.Json.Linq.JValue item = (Newtonsoft.Json.Linq.JValue)jObj["server"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.SMTPHost = item.Value.ToString();
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["port"];
            // Unlike the string keys, a JSON null is not skipped here. Convert.ToInt32(null) gives
            // 0, so "port": null sets port 0 rather than 587, and a null connection_method
            // likewise gives Auto.
            if (item != null)
            {
                settingObj.SMTPPort = Convert.ToInt32(item.Value);
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["connection_method"];
            if (item != null)
            {
                settingObj.SSLConnectionType = Convert.ToInt32(item.Value);
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["user"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.SMTPAccount = item.Value.ToString();
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["from_pw"];
            if ((item != null) && (item.Value != null))
            {
                // The stored text is passed with SendMailSettingsForm.CryptoKeyMain to
                // DRAVARIXCrypt.DecryptString, so SMTPPassword holds the decrypted result.
                settingObj.SMTPPassword = DRAVARIXCrypt.DecryptString(item.Value.ToString(), SendMailSettingsForm.CryptoKeyMain);
            }

            return settingObj;
        }

        /// <summary>
        /// A null value is skipped for every key here, so that setting keeps its default; for
        /// example, LimitFileSize stays 5. The Boolean values are unboxed directly, so a JSON
        /// string such as "true" throws InvalidCastException instead of converting.
        /// </summary>
        public static DRAVARIXSendOption ConvertOptionObj(JObject jObj)
        {
            DRAVARIXSendOption settingObj = new DRAVARIXSendOption();

            Newtonsoft.Json.Linq.JValue item = (Newtonsoft.Json.Linq.JValue)jObj["confirm_msg_before_sending"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.CheckMessageBeforeSending = (Boolean)item.Value;
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["confirm_files_size"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.CheckTotalFileSize = (Boolean)item.Value;
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["record_sent_mail"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.SaveSentMessage = (Boolean)item.Value;
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["attachment_size_limit"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.LimitFileSize = Convert.ToInt32(item.Value);
            }

            item = (Newtonsoft.Json.Linq.JValue)jObj["save_path_sent_mail"];
            if ((item != null) && (item.Value != null))
            {
                settingObj.FolderForSavingMessage = item.Value.ToString();
            }

            return settingObj;
        }

        /// <summary>
        /// Reads DateTime.Now once, so every part comes from the same instant. The year is four
        /// digits and the other parts two, so 9:05 gives hour 09 and minute 05. Placeholders are
        /// replaced in the order year, month, day, hour, minute, and a null Text throws
        /// NullReferenceException.
        /// </summary>
        public static String ReplaceReservedWord(String Text)
        {
            DateTime dtNow = DateTime.Now;

            return Text.Replace(Resources.Item_Menu_YYYY, dtNow.Year.ToString("D4"))
                .Replace(Resources.Item_Menu_MM, dtNow.Month.ToString("D2"))
                .Replace(Resources.Item_Menu_DD, dtNow.Day.ToString("D2"))
                .Replace(Resources.Item_Menu_hh, dtNow.Hour.ToString("D2"))
                .Replace(Resources.Item_Menu_minute, dtNow.Minute.ToString("D2"));
        }

        #endregion
    }

    public class DRAVARIXSendOption
    {
        public Boolean CheckMessageBeforeSending { get; set; }

        public Boolean CheckTotalFileSize { get; set; }

        public Int32 LimitFileSize { get; set; } = 5;

        public Boolean SaveSentMessage { get; set; }

        public String FolderForSavingMessage { get; set; } = "";
    }
}
