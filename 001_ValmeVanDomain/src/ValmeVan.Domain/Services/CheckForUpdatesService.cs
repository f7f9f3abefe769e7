/*
 * Sets the static AutoUpdater options, picks the update manifest URL from the program type and
 * runs one check on demand. Unlike AutoUpdateService, it turns on error reporting and opening the
 * download page, reads no configured address and starts no timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using AutoUpdaterDotNET;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services
{   
    public class CheckForUpdatesService
    {
        private Dispatcher _dispatcher;
        public string UpdateUr = "";

        public CheckForUpdatesService(ProgramTypes pt, Dispatcher dispatcher)
        {
            // The AutoUpdater settings are static, so they apply to the whole process.
            // Constructing either update service again overwrites them.
            _dispatcher = dispatcher;
            AutoUpdaterDotNET.AutoUpdater.ShowSkipButton = false;
            AutoUpdaterDotNET.AutoUpdater.ReportErrors = true;
            AutoUpdaterDotNET.AutoUpdater.OpenDownloadPage = true;
            AutoUpdaterDotNET.AutoUpdater.MainDispatcher = _dispatcher;
            // A program type with no case leaves UpdateUr empty, and CheckUpdates passes that
            // empty string to AutoUpdater.Start unchanged.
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
        }

        public void CheckUpdates()
        {
            try
            {
                AutoUpdater.Start(UpdateUr);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
