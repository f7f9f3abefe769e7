/*
 * Persists notifications in mgo_notifications through one BellatorContext. Write adds a single row
 * and saves at once, and CleanNotificationsForType deletes every row whose NotificationTypeName
 * equals a type's full name. Check tasks pass GetType().ToString() as that name, so a task's
 * earlier rows can be removed by passing its type.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Notifications
{
    public class NotificationsDbWriterService
    {
        private BellatorContext _context;

        public NotificationsDbWriterService(BellatorContext context)
        {
            _context = context;
        }

        public void Write(string notificationType, string text, string login = "", Guid? uidUl = null, Guid? uidUvd = null)
        {
            var notification = new mgo_notifications()
            {
                NotificationTypeName = notificationType.ToString(),
                NotificationText = text,
                Login = login,
                UidUl = uidUl,
                UidUvd = uidUvd
            };
            _context.mgo_notifications.Add(notification);
            _context.SaveChanges();
        }

        public void CleanNotificationsForType(Type notificationType)
        {
            // Uses the same Type.ToString() form that tasks write under, so the match is exact.
            var typeName = notificationType.ToString();
            // Rows are loaded before removal; when none match, the save has nothing to delete.
            var byTypeNotifications = _context.mgo_notifications.Where(n => n.NotificationTypeName == typeName).ToList();
            _context.mgo_notifications.RemoveRange(byTypeNotifications);
            _context.SaveChanges();
        }

    }
}
