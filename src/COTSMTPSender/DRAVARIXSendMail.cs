/*
 * Builds a MIME message from the sender, recipient lists, subject, plain text and attachment paths
 * set on the object. It then sends the message through MailKit's SmtpClient using AccountInfo, and
 * can write a copy to disk. Callers set the properties first and call SendMail last. The
 * constructor leaves every list empty rather than null, so only From and at least one To must be
 * supplied. Attachment files are opened while the message is built and closed in SendMail's
 * finally block, whether or not sending succeeds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using MailKit.Net.Smtp;
using MimeKit;
using MimeKit.Utils;
using System.IO;
using System.Net.Mail;
using System.Net.Security;

namespace PluginForSMTP.COTSMTPSender
{
	public class DRAVARIXSendMail
	{
		public COTSMTPAccountInfo AccountInfo { get; set; }		

		public MailboxAddress FromMailAddress { get; set; }

		public List<MailboxAddress> ToMailAddressList { get; set; }

		public List<MailboxAddress> CcMailAddressList { get; set; }

		public String Subject { get; set; } = "";

		public String MessageText { get; set; } = "";

		public MessagePriority MsgPriority { get; set; } = MessagePriority.Normal;

		public List<String> FileList { get; set; }

		public Boolean ExportSentMessage { get; set; }

		public String SentMail_SavePath { get; set; } = "";

		public Boolean EnableSslCertification { get; set; } = true;

		public DRAVARIXSendMail()
		{
			AccountInfo = new COTSMTPAccountInfo();
			ToMailAddressList = new List<MailboxAddress>();
			CcMailAddressList = new List<MailboxAddress>();
			FileList = new List<String>();
		}

		public void SendMail() 
		{
			List<MimePart> mimePartList = new List<MimePart>();

			try
			{
				var message = new MimeMessage();

                // These checks run before any attachment is opened or any connection is made, and
                // each failure is a bare InvalidOperationException.
                if (FromMailAddress == null) { throw new InvalidOperationException(); }
				message.From.Add(FromMailAddress);

                if (ToMailAddressList == null) { throw new InvalidOperationException(); }

                if (ToMailAddressList.Count == 0) { throw new InvalidOperationException(); }

				foreach (MailboxAddress to in ToMailAddressList)
				{
					message.To.Add(to);
				}

                // Cc may be empty but not null, so this check only fails if a caller replaced the
                // list with null.
                if (CcMailAddressList == null) { throw new InvalidOperationException(); }

                if (CcMailAddressList.Count > 0)
				{
					foreach (MailboxAddress cc in CcMailAddressList)
					{
						message.Cc.Add(cc);
					}
				}

				message.Subject = Subject;

				//メールアイテムの作成
				var bodyPart = new TextPart(MimeKit.Text.TextFormat.Plain) { Text = MessageText };

				// The plain-text part is added first, so it leads the multipart/mixed body and the
				// attachments follow in FileList order.
				Multipart mimeMultiPart = new Multipart("mixed");

				mimeMultiPart.Add(bodyPart);

				foreach (String filePath in FileList)
				{
					// The type comes from the extension, so report.PDF gives application/pdf. The
					// stream stays open until the finally block and is written base64-encoded.
					var attachment = new MimePart(DRAVARIXSendMailUtility.GetMIMEType(Path.GetExtension(filePath)))
					{
						Content = new MimeContent(File.OpenRead(filePath), ContentEncoding.Default),
						ContentDisposition = new ContentDisposition(),
						ContentTransferEncoding = ContentEncoding.Base64,
						FileName = Path.GetFileName(filePath)
					};

					mimeMultiPart.Add(attachment);

					// Tracked so that the finally block can close the stream. If a file is
					// missing, File.OpenRead throws before this line, and the streams already
					// listed are still closed.
					mimePartList.Add(attachment);
				}

				// get the domain of the email address 
				MailAddress fromMailAddress = new MailAddress(FromMailAddress.Address);
				String domain = "dravarix5." + fromMailAddress.Host;

				// use the same domain as whatever we are sending from
				message.MessageId = MimeUtils.GenerateMessageId(domain);

				//本文、添付ファイルを追加
				message.Body = mimeMultiPart;

				//優先度を設定
				message.Priority = MsgPriority;

				//SSL証明書の検証を行わない場合、ここで一時的に対応

				using (var smtp = new MailKit.Net.Smtp.SmtpClient())
				{
					try
					{
						// Set before Connect so that the callback runs during the TLS handshake.
						smtp.ServerCertificateValidationCallback = MySslCertificateValidationCallback;
						// The account must be a valid address even for MailProtocol.None, where no
						// login happens; a bad value throws here, before any connection is made.
						MailboxAddress account = DRAVARIXSendMailUtility.CreateAddressObjwithCheck(AccountInfo.SMTPAccount);

						// Each branch maps a MailProtocol value to a SecureSocketOptions value. An
						// SSLConnectionType outside the four values matches no branch, so no
						// Connect happens before Send.
						if (AccountInfo.SSLConnectionType == (Int32)MailProtocol.Auto)
						{
							smtp.Connect(AccountInfo.SMTPHost, AccountInfo.SMTPPort, MailKit.Security.SecureSocketOptions.Auto);
							smtp.Authenticate(account.Address, AccountInfo.SMTPPassword);
						}
						else if (AccountInfo.SSLConnectionType == (Int32)MailProtocol.SMTPS)
						{
							smtp.Connect(AccountInfo.SMTPHost, AccountInfo.SMTPPort, MailKit.Security.SecureSocketOptions.SslOnConnect);
							smtp.Authenticate(account.Address, AccountInfo.SMTPPassword);
						}
						else if (AccountInfo.SSLConnectionType == (Int32)MailProtocol.STARTTLS)
						{
							smtp.Connect(AccountInfo.SMTPHost, AccountInfo.SMTPPort, MailKit.Security.SecureSocketOptions.StartTls);
							smtp.Authenticate(account.Address, AccountInfo.SMTPPassword);
						}
						else if (AccountInfo.SSLConnectionType == (Int32)MailProtocol.None)
						{
							// Connects without TLS and skips Authenticate.
							smtp.Connect(AccountInfo.SMTPHost, AccountInfo.SMTPPort, MailKit.Security.SecureSocketOptions.None);
						}

						smtp.Send(message);

						smtp.Disconnect(true);

						// Saving runs only after the send has succeeded, so an export error comes
						// out as an exception even though the message has already gone.
						ExportSentMessageToFolder(message);
					}
					catch (Exception)
					{
						//例外はメールアイテムを破棄する前に確実に実行する
						throw;
					}

				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// Closes every opened attachment stream on success or failure, including after a
				// FileList loop that stopped partway.
				foreach(MimePart part in mimePartList)
				{
					part.Content.Stream.Dispose();
				}
			}
		}        

		//[SMTP Sample - MailKit](https://sourceforge.net/p/mimekit/discussion/highlights/thread/2c80f199/) より
		private bool MySslCertificateValidationCallback(
		                            object sender,
		                            X509Certificate certificate,
		                            X509Chain chain,
		                            SslPolicyErrors sslPolicyErrors)
		{
			// Returns true only when checking is off or the handshake reported no policy errors;
			// every other path ends in false.
			if(EnableSslCertification == false)
			{
				//SSL証明書チェックをしない場合は、検証OKで返す
				return true;
			}

			if(sslPolicyErrors == SslPolicyErrors.None)
			{
				//エラーが発生していないのでtrue
				return true;
			}

			// Note: It is possible that an error contains more than one problem so don't
			// use if/else if/else semantics here.
			if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
			{
				//証明書が取得できなかった場合は、呼び出し元へ戻る
				return false;
			}

			if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
			{
				return false;
			}

			// If there's a chain error...

			// Each X509ChainStatus may not be an error per se, but merely provide
			// additional information as to why the chain is not trustworthy.
			// The documentation does not mention what these additional status codes might be,
			// so for now just treat every status as an error.
			foreach (X509ChainElement chainElement in chain.ChainElements)
			{
				if (chainElement.ChainElementStatus.Length > 0)
				{
					foreach (X509ChainStatus chainStatus in chainElement.ChainElementStatus)
					{
					}
				}
			}

			// Any remaining policy error, such as a chain error, ends here as a rejection.
			return false;
		}

		/// <summary>
		/// Writes the message as an .eml file named from 14 digits of local time (yyyyMMddHHmmss),
		/// an underscore and the cleaned subject. For example, the subject Q1/Q2 gives a name
		/// ending in _Q1_Q2.eml.
		/// </summary>
		private void ExportSentMessageToFolder(MimeMessage Message)
		{
			try
			{
				if (ExportSentMessage == false)
				{
					//送信メール保存しない場合は、何もせずにぬける
					return;
				}

				String validatedSubject = DRAVARIXSendMailUtility.ValidFileName(Subject);

				DateTime currentTm = DateTime.Now;

				String fileName = $"{currentTm.ToString("yyyyMMddHHmmss")}_{validatedSubject}.eml";

				// A missing folder is not created; the method throws instead.
				if(Directory.Exists(SentMail_SavePath) == false)
				{
                    throw new DirectoryNotFoundException();
				}

				String emlFilePath = Path.Combine(SentMail_SavePath, fileName);

				Message.WriteTo(emlFilePath);

			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
