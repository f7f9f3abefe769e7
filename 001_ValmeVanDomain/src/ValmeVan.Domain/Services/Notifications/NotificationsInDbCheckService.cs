/*
 * Polls mgo_notifications for the current user and passes new warning texts to a callback. Init
 * stores the callback, starts a 10-minute timer and schedules one extra check a minute later. Each
 * check reads the user's TimeLastReadingNotice from mgo_workers and fetches newer rows whose text
 * contains "!!!" and whose login is the user's or empty. It shows them in date order, keeps the
 * latest text per type in AllMessages and moves the stored time forward, so shown rows are not
 * fetched again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Notifications
{
    public class NotificationsInDbCheckService
    {
        private System.Timers.Timer _timer = new System.Timers.Timer(10 * 60 * 1000); //10 min
        private BellatorContext _context;
        private Action<string> _showNotification = null;
        public System.Collections.Generic.Dictionary<string, string> AllMessages { get; set; }
        public bool Initiated { get; private set; } = false;

        public NotificationsInDbCheckService(BellatorContext context) { AllMessages = new System.Collections.Generic.Dictionary<string, string>();
            _timer.Elapsed += OnTimedEvent;
            _context = context;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            CheckDb();
        }

        private DateTime GetLastReadNotificationTime(string login)
        {
            // With no matching worker or no stored time, GlobalDictionary.MinMySqlDate is the
            // lower bound, so every matching notification counts as unread.
            var lastDateTime = GlobalDictionary.MinMySqlDate;
            var currentUserStored = _context.mgo_workers.FirstOrDefault(w => w.login == login);
            if (currentUserStored != null)
            {
                if (currentUserStored.TimeLastReadingNotice != null)
                {
                    lastDateTime = currentUserStored.TimeLastReadingNotice.Value;
                }
            }
            return lastDateTime;
        }

        private void SetLastReadNotificationTime(string login, DateTime date)
        {
            var currentUserStored = _context.mgo_workers.FirstOrDefault(w => w.login == login);
            // If no mgo_workers row has this login nothing is saved, and the same notifications
            // are fetched again on the next check.
            if (currentUserStored != null)
            {
                currentUserStored.TimeLastReadingNotice = date;
                _context.SaveChanges();
            }
        }

        private void CheckDb()
        {
            // Cleared at the start of every check, so AllMessages holds only what this check found
            // and is empty when nothing is new.
            AllMessages.Clear();

            var lastReadNotificationDT = GetLastReadNotificationTime(ProgramContext.CurrentUser.login);

            // Rows without "!!!" in their text, such as per-record check results, are never shown,
            // whatever their login.
            var notifications = _context.mgo_notifications
                .Where(n =>
                n.Date > lastReadNotificationDT
                && n.NotificationText.Contains("!!!")
                && (n.Login == ProgramContext.CurrentUser.login || n.Login == "")
                ).OrderBy(n => n.Date).ToList();
            foreach (var n in notifications)
            {
                string notifText = n.NotificationText;
                _showNotification(notifText);
                // Keyed by type name, so when one type has several new rows the later one by date
                // replaces the earlier.
                AllMessages[n.NotificationTypeName] = notifText;
            }
            if (notifications.Any())
            {
                // After OrderBy the last element has the newest Date; storing it lets the strict >
                // comparison skip every row shown now.
                var maxDate = notifications.Last().Date;
                SetLastReadNotificationTime(ProgramContext.CurrentUser.login, maxDate);
            }
        }

        public void Init(Action<string> showNotification)
        {
            _showNotification = showNotification;
            _timer.Start();
            Initiated = true;
            // The first check runs about one minute after Init on a pool thread, instead of
            // waiting ten minutes for the timer.
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(1 * 60 * 1000);
                CheckDb();
            });
        }

        public void Stop()
        {
            _timer.Stop();
            Initiated = false;
        }
    }
}
