/*
 * Replaces the ServicePassword setting with a new six-character string from RandomString each time
 * the task runs.
 */
namespace ValmeVan.Domain.Services.Notifications
{
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Helpers;
    using ValmeVan.Domain.Repository;

    public class UpdatePasswordForEdit : IMyTask
    {
        #region Dependencies

        private NotificationsDbWriterService _notificationWriter;

        #endregion

        public UpdatePasswordForEdit(
            NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            // The value goes straight into SetSetting. Nothing here returns or logs it, so it can
            // only be found in the settings store afterwards.
            string pass = RandomString.GetRandomString(6);
            var settingService = InjectionKernelHelper.Get<SettingsService>();
            settingService.SetSetting("ServicePassword", pass);
        }
    }
}
