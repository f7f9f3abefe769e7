// Stand-in for MvvmLight's GalaSoft.MvvmLight.Threading.DispatcherHelper (package not served).
using System;
using System.Windows.Threading;

namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Запоминает диспетчер потока интерфейса (вызывается при старте приложения)
        /// </summary>
        public static void Initialize()
        {
            if (UIDispatcher != null && UIDispatcher.Thread.IsAlive)
                return;
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (action == null)
                return;
            if (UIDispatcher == null)
                throw new InvalidOperationException("The DispatcherHelper is not initialized. Call DispatcherHelper.Initialize() in the static App constructor.");
            if (UIDispatcher.CheckAccess())
                action();
            else
                UIDispatcher.BeginInvoke(action);
        }
    }
}
