namespace PluginForSMTP.Job
{
	#region HELPクラス
	// 新しく追加する場合は enum → url の順で追加する。
	public enum HELP_PAGE_ID : int
	{
		// 0:インデックス
		H_INDEX =0,

		// 1:アカウント
		H_ACCOUNT,

		// 2:メール作成
		H_MAIL_EDIT,

		// 3:送信確認
		H_MAIL_CONFIRM,

	}
	#endregion
}
