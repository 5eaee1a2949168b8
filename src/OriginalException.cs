/*
 * Defines error codes and an exception type for each code. Every exception sets HResult to its
 * enum value and takes its message from Resources when it is constructed. Several exceptions share
 * one message, so callers that must tell failures apart need to check the type or HResult, not the
 * text.
 */
using System;
using PluginForSMTP.Properties;

namespace PluginForSMTP
{
    // SMTPプラグインException
    public enum SMTPPluginExceptionErrorCode : Int32
    {
        /// <summary>
        /// Sixteen consecutive values, each one above the previous, and each used as HResult by
        /// exactly one class below.
        /// </summary>
        ConnectionArgumentException = -1879310235,
        ObjectDisposedException = -1879310234,
        InvalidOperationException = -1879310233,
        NotSupportedException = -1879310232,
        OperationCanceledException = -1879310231,
        SslHandshakeException = -1879310230,
        IOException = -1879310229,
        SmtpCommandException = -1879310228,
        SmtpProtocolException = -1879310227,
        AuthenticationException = -1879310226,
        SaslException = -1879310225,
        ProtocolException = -1879310224,
        ServiceNotConnectedException = -1879310223,
        ServiceNotAuthenticatedException = -1879310222,
        UriFormatException = -1879310221,
        FormatException = -1879310220,
    }


    //Win32ErrorCode
    public enum Win32ErrorCode : Int32
    { 
        /// <summary>
        /// The Win32 code for a cancelled operation.
        /// </summary>
        ERROR_CANCELLED = 1223,
    }

    // The exceptions that COTSMTPPluginSendCtrl.SendMail throws: each carries its error code as
    // HResult and a message the user can read.
    public class DRAVARIXConnectionArgumentException : Exception
    {
        /// <summary>
        /// Shares MSG_E_ServerConnection with the SMTP protocol, protocol, not-connected and URI
        /// format exceptions. HResult is assigned after the base constructor has set the message.
        /// </summary>
        public DRAVARIXConnectionArgumentException() : base(Resources.MSG_E_ServerConnection) { HResult = (int)SMTPPluginExceptionErrorCode.ConnectionArgumentException; }
    }

    public class DRAVARIXObjectDisposedException : Exception
    {
        /// <summary>
        /// Shares MSG_E_Operation with the invalid-operation, SMTP command and format exceptions.
        /// </summary>
        public DRAVARIXObjectDisposedException() : base(Resources.MSG_E_Operation) { HResult = (int)SMTPPluginExceptionErrorCode.ObjectDisposedException; }
    }

    public class DRAVARIXInvalidOperationException : Exception
    {
        public DRAVARIXInvalidOperationException() : base(Resources.MSG_E_Operation) { HResult = (int)SMTPPluginExceptionErrorCode.InvalidOperationException; }
    }

    public class DRAVARIXNotSupportedException : Exception
    {
        public DRAVARIXNotSupportedException() : base(Resources.MSG_E_NotSupport) { HResult = (int)SMTPPluginExceptionErrorCode.NotSupportedException; }
    }

    public class DRAVARIXOperationCanceledException : Exception
    {
        public DRAVARIXOperationCanceledException() : base(Resources.MSG_E_OperationCancel) { HResult = (int)SMTPPluginExceptionErrorCode.OperationCanceledException; }
    }

    public class DRAVARIXSslHandshakeException : Exception
    {
        public DRAVARIXSslHandshakeException() : base(Resources.MSG_E_NoConnect_Secure) { HResult = (int)SMTPPluginExceptionErrorCode.SslHandshakeException; }
    }

    /// <summary>
    /// Despite its different prefix, it carries the IOException code and the MSG_E_NoAccess_IO
    /// message.
    /// </summary>
    public class COTIOException : Exception
    {
        public COTIOException() : base(Resources.MSG_E_NoAccess_IO) { HResult = (int)SMTPPluginExceptionErrorCode.IOException; }
    }

    public class DRAVARIXSmtpCommandException : Exception
    {
        public DRAVARIXSmtpCommandException() : base(Resources.MSG_E_Operation) { HResult = (int)SMTPPluginExceptionErrorCode.SmtpCommandException; }
    }

    public class DRAVARIXSmtpProtocolException : Exception
    {
        public DRAVARIXSmtpProtocolException() : base(Resources.MSG_E_ServerConnection) { HResult = (int)SMTPPluginExceptionErrorCode.SmtpProtocolException; }
    }

    public class DRAVARIXAuthenticationException : Exception
    {
        /// <summary>
        /// Authentication, SASL and not-authenticated failures all show MSG_E_Auth_Fail; only
        /// HResult tells them apart.
        /// </summary>
        public DRAVARIXAuthenticationException() : base(Resources.MSG_E_Auth_Fail) { HResult = (int)SMTPPluginExceptionErrorCode.AuthenticationException; }
    }

    public class DRAVARIXSaslException : Exception
    {
        public DRAVARIXSaslException() : base(Resources.MSG_E_Auth_Fail) { HResult = (int)SMTPPluginExceptionErrorCode.SaslException; }
    }

    public class DRAVARIXProtocolException : Exception
    {
        public DRAVARIXProtocolException() : base(Resources.MSG_E_ServerConnection) { HResult = (int)SMTPPluginExceptionErrorCode.ProtocolException; }
    }

    public class DRAVARIXServiceNotConnectedException : Exception
    {
        public DRAVARIXServiceNotConnectedException() : base(Resources.MSG_E_ServerConnection) { HResult = (int)SMTPPluginExceptionErrorCode.ServiceNotConnectedException; }
    }

    public class DRAVARIXServiceNotAuthenticatedException : Exception
    {
        public DRAVARIXServiceNotAuthenticatedException() : base(Resources.MSG_E_Auth_Fail) { HResult = (int)SMTPPluginExceptionErrorCode.ServiceNotAuthenticatedException; }
    }

    public class DRAVARIXUriFormatException : Exception
    {
        public DRAVARIXUriFormatException() : base(Resources.MSG_E_ServerConnection) { HResult = (int)SMTPPluginExceptionErrorCode.UriFormatException; }
    }

    public class DRAVARIXFormatException : Exception
    {
        public DRAVARIXFormatException() : base(Resources.MSG_E_Operation) { HResult = (int)SMTPPluginExceptionErrorCode.FormatException; }
    }
}
