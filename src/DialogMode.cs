namespace PluginForSMTP
{
    #region SendMailSettingsForm.ShowDialogMode
    public enum DialogMode : int
    {
        // 0: edit the job's settings (OK saves, Send sends a test mail)
        SETTINGS = 0,

        // 1: confirm before sending while a job runs (Send saves and closes, attached files listed)
        JOB_OPTION = 1
    }
    #endregion
}
