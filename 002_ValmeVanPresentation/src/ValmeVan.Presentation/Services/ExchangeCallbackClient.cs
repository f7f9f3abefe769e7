/*
 * Duplex callback that hands each log line pushed by the exchange service to whatever is
 * subscribed to LogEmmited, and drops the line when nothing is subscribed.
 */
using System;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ExchangeServiceRef;

namespace ValmeVan.Presentation.Services
{
    class ExchangeCallbackClient: IExchangeServiceCallback
    {
        public event Action<string> LogEmmited;

        public void SendLogMessage(string msg)
        {
            if (LogEmmited != null)
            {
                LogEmmited(msg);
            }
        }
    }
}
