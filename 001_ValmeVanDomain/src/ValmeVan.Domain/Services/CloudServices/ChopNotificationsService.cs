using System;
using System.Collections.Generic;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Уведомления портала для ЧОП
    /// </summary>
    public class ChopNotificationsService
    {
        public IEnumerable<NotificationForChop> GetUnreadedNotifications(int chopNum)
        {
            return new WebApiClient(ProgrKindEnum.Chop, chopNum.ToString())
                .GetData<List<NotificationForChop>>("api/Chop/GetUnreadedNotifications") ?? new List<NotificationForChop>();
        }

        public void SetReadFlagOnNotification(Guid notificationId, int chopNum)
        {
            new WebApiClient(ProgrKindEnum.Chop, chopNum.ToString())
                .PostData<Guid, object>("api/Chop/SetReadFlagOnNotification", notificationId);
        }
    }
}
