/*
 * Runs the AutoUpdater check for one program type. The constructor sets the library's static
 * options and picks the manifest URL. CheckUpdates runs one check at once and then starts a timer
 * that repeats the check every hour. No check happens until CheckUpdates is called.
 */
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using AutoUpdaterDotNET;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services
{
    public class AutoUpdateService
    {
        // dispatcher для AutoUpdater
        private Dispatcher _dispatcher;
        public string UpdateUr = "";
        /// <summary>
        /// 3600 * 1000 ms is 3,600,000 ms, one hour; AutoReset defaults to true, so the timer keeps
        /// firing after each interval.
        /// </summary>
        private Timer _timer = new Timer { Interval = 3600 * 1000 }; // один час

        public AutoUpdateService(ProgramTypes pt, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            AutoUpdater.ShowSkipButton = false;
            AutoUpdater.MainDispatcher = _dispatcher;
            switch (pt)
            {
                case ProgramTypes.Chop:
                    UpdateUr = "https://updates.example:47474/choprelease/AutoUpdater.xml";
                    break;
                case ProgramTypes.Bellator:
                    UpdateUr = "https://updates.example:47474/lrrrelease/AutoUpdater.xml";
                    break;
                case ProgramTypes.Licenses:
                    UpdateUr = "https://updates.example:47474/licensesrelease/AutoUpdater.xml";
                    break;
                case ProgramTypes.PoliceDepartment:
                    UpdateUr = "https://updates.example:47474/poldeptrelease/AutoUpdater.xml";
                    break;

            }
            // The UpdatesAddress app setting replaces the built-in host prefix. When the setting
            // is absent, the prefix is replaced by itself. A program type with no case leaves the
            // URL empty.
            UpdateUr = UpdateUr.Replace("https://updates.example:47474", System.Configuration.ConfigurationManager.AppSettings["UpdatesAddress"] ?? "https://updates.example:47474");
            _timer.Elapsed += (a, b) => AutoUpdater.Start(UpdateUr);

        }

        public void CheckUpdates()
        {
            AutoUpdater.Start(UpdateUr);
            _timer.Start();
        }

       
    }
}
