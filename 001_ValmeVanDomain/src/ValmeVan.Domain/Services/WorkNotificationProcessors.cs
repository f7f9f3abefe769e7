/*
 * Applies unread exam-booking notifications from two sources to the local database. Each processor
 * fetches its unread notifications from its notifications service and handles them one at a time:
 * type-specific work, a log entry keyed by the processor's type name plus the type code, marking
 * the notification read through the service, and a save of the context. The OLRR processor only
 * hands completed bookings to the results processor. The Chop processor also finds the linked
 * document and copies the notification's status, text and time onto it.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.CloudServices;
using ValmeVan.Domain.Services.Notifications;

namespace ValmeVan.Domain.Services
{
    public class OlrrNotificationsProcessor
    {
        private OlrrNotificationsService _notificationService;
        private ExamBookingService _bookingService;
        private BellatorContext _context;
        private ExamResultsProcessor _resultsProcessor;
        private NotificationsDbWriterService _notificationWriter;

        public OlrrNotificationsProcessor(OlrrNotificationsService notificationService, ExamBookingService bookingService, BellatorContext context,
            ExamResultsProcessor resultsProcessor, NotificationsDbWriterService notificationWriter)
        {
            _notificationService = notificationService;
            _notificationWriter = notificationWriter;
            _bookingService = bookingService;
            _context = context;
            _resultsProcessor = resultsProcessor;
        }

        /// <summary>
        /// Completed notifications with a booking id go to the results processor, with
        /// regionAndCodeId passed through unchanged. Every other type is only logged and marked
        /// read.
        /// </summary>
        public void ProcessNotification(NotificationForOlrrDTO notification, string regionAndCodeId)
        {
            var typeN = (OlrrNotificationTypes)notification.NotificationType;
            if (typeN == OlrrNotificationTypes.Completed && notification.BookingId.HasValue)
            {
                _resultsProcessor.ProcessBookingResults(notification.BookingId.Value,
                    regionAndCodeId,
                    ProgrKindEnum.Bellator);
            }
            // The label is the processor's full type name followed by the type code, for example
            // ValmeVan.Domain.Services.OlrrNotificationsProcessor1 for code 1.
            _notificationWriter.Write(this.GetType().ToString() + notification.NotificationType, notification.Text);
            _notificationService.SetReadFlagOnNotification(notification.OLRRNotificationId, regionAndCodeId);
            _context.SaveChanges();
        }        

        /// <summary>
        /// regionAndCodeId must contain a '/': for "77/12" the region is "77" and the code is "12".
        /// Without a slash, codeSplitted[1] throws IndexOutOfRangeException. Each notification is
        /// saved on its own, so if one throws, the earlier ones stay saved and the rest are not
        /// processed.
        /// </summary>
        public void ProcAllUnreadedNotifications(string regionAndCodeId)
        {
            var codeSplitted = regionAndCodeId.Split('/');
            var notifications = _notificationService.GetUnreadedNotifications(codeSplitted[0],
                codeSplitted[1]);
            foreach (var notificationForChop in notifications)
            {
                ProcessNotification(notificationForChop, regionAndCodeId);
            }
        }
    }

    public class ChopNotificationsProcessor
    {
        private ChopNotificationsService _notificationService;
        private ExamBookingService _bookingService;
        private BellatorContext _context;
        private ExamResultsProcessor _resultsProcessor;
        private NotificationsDbWriterService _notificationWriter;

        public ChopNotificationsProcessor(ChopNotificationsService notificationService, ExamBookingService bookingService, BellatorContext context,
            ExamResultsProcessor resultsProcessor, NotificationsDbWriterService notificationWriter)
        {
            _notificationService = notificationService;
            _notificationWriter = notificationWriter;
            _bookingService = bookingService;
            _context = context;
            _resultsProcessor = resultsProcessor;
        }

        /// <summary>
        /// Returns null when the notification has no booking id, when the booking service finds no
        /// booking, or when no mgo_doc has the booking's ChopDocId.
        /// </summary>
        private mgo_doc GetDocFromNotification(NotificationForChop notification, int chopNum)
        {
            mgo_doc doc = null;
            if (notification.BookingId != null)
            {
                var booking = _bookingService.GetBookingById(notification.BookingId.Value, chopNum);
                if (booking != null)
                {
                    doc = _context.mgo_doc.FirstOrDefault(d => d.uidoc == booking.ChopDocId);
                    if (doc == null)
                    {
                        return null;
                    }
                }
            }
            return doc;
        }

        private void SetDateAndNotificationForDoc(mgo_doc doc, NotificationForChop notification)
        {
            var text = notification.Text;
            // Text is cut to its first 150 characters, so 200 characters become 150. For null text
            // the lifted comparison is false, and null is stored.
            if (text?.Length > 150) {
                text = text.Substring(0, 150);
            }
            doc.osn_vidana = text;
            var time = notification.TimeStamp.ToLocalTime();
            doc.dt_status = time;
        }

        /// <summary>
        /// A missing document is skipped without error. The status written is the notification's
        /// own type code.
        /// </summary>
        private void UpdateDocByNotification(NotificationForChop notification, short status, int chopNum)
        {
            var doc = GetDocFromNotification(notification, chopNum);
            if (doc != null)
            {
                doc.BookingStatus = status;
                SetDateAndNotificationForDoc(doc, notification);
            }
        }
        

        public void ProcessNotification(NotificationForChop notification, int chopNum)
        {
            // сохранить уведомление
            var typeN = (ChopNotificationTypes)notification.NotificationType;
            // InviteForChop changes no document. NumbersForGuards syncs serial numbers from the
            // raw text and then replaces the text, so the log keeps the fixed message instead.
            // Completed updates the document and, when there is a booking id, processes results
            // under the ChopId string rather than chopNum. Any other type only updates the
            // document.
            switch (typeN)
            {
                case ChopNotificationTypes.InviteForChop:
                    break;
                case ChopNotificationTypes.NumbersForGuards:
                    _bookingService.SyncSerialNumbersByText(notification.Text);
                    notification.Text = "Присвоение номеров сотрудникам в рамках синхронизации";
                    break;
                case ChopNotificationTypes.Completed:
                    UpdateDocByNotification(notification, (short)notification.NotificationType, chopNum);
                    if (notification.BookingId != null)
                    {
                        _resultsProcessor.ProcessBookingResults(notification.BookingId.Value,
                            notification.ChopId.ToString(),
                            ProgrKindEnum.Chop);
                    }
                    break;
                default:
                    UpdateDocByNotification(notification, (short)notification.NotificationType, chopNum);
                    break;
            }
            var notificationLabel = this.GetType().ToString() + notification.NotificationType;

            _notificationWriter.Write(notificationLabel, notification.Text);
            // The document changes are tracked by _context, so the SaveChanges that follows
            // marking the notification read persists them together.
            _notificationService.SetReadFlagOnNotification(notification.ChopNotificationId, chopNum);
            _context.SaveChanges();
        }        
        
        public void ProcAllUnreadedNotifications(int chopNum)
        {
            var notifications = _notificationService.GetUnreadedNotifications(chopNum);
            foreach (var notificationForChop in notifications)
            {
                ProcessNotification(notificationForChop, chopNum);
            }
        }
    }
}
