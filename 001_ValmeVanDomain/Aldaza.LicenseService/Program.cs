using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.FileExchangeServices;

namespace Aldaza.LicenseService
{
    /// <summary>
    /// Фоновая служба: работает до Ctrl+C, файла stop рядом с программой или ShutdownServerOnUpdateLicense
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ExchangeMappingConfig.Configure();
            var core = InjectionKernelHelper.Get<AldazaLicenseServiceCore>();
            core.Start(Dispatcher.CurrentDispatcher);

            var stop = new ManualResetEvent(false);
            AldazaLicenseServiceCore.OnShutdown = () => stop.Set();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            string stopFile = Path.Combine(PathHelper.GetApplicationPath(), "stop");
            while (!stop.WaitOne(1000) && !File.Exists(stopFile)) { }
            File.Delete(stopFile);

            core.Stop();
        }
    }
}
