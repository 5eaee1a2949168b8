/*
 * Integer-backed item keys; members after version count up from 0.
 */
namespace PluginForSMTP
{
    #region アプリコンスタント項目
    public enum AppItem : int
    {
        version = 0,
        SslCertification,
        MaxAddressHistoryCount,
		MaxTitleHistoryCount,
		NeedRetry
    }
    #endregion
}
