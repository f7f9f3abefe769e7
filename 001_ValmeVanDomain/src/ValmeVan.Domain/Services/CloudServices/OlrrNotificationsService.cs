using System;
using System.Collections.Generic;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Уведомления портала для ОЛРР (ид клиента "регион/код")
    /// </summary>
    public class OlrrNotificationsService
    {
        public IEnumerable<NotificationForOlrrDTO> GetUnreadedNotifications(string region, string code)
        {
            return new WebApiClient(ProgrKindEnum.Bellator, region + "/" + code)
                .GetData<List<NotificationForOlrrDTO>>("api/Olrr/GetUnreadedNotifications") ?? new List<NotificationForOlrrDTO>();
        }

        public void SetReadFlagOnNotification(Guid notificationId, string regionAndCodeId)
        {
            new WebApiClient(ProgrKindEnum.Bellator, regionAndCodeId)
                .PostData<Guid, object>("api/Olrr/SetReadFlagOnNotification", notificationId);
        }
    }
}
