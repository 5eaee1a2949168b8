using System;

namespace PluginForSMTP
{
    // SMTPプラグインException
    public enum SMTPPluginExceptionErrorCode : Int32
    {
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
        ERROR_CANCELLED = 1223,
    }
}
