using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Web-сокет клиента на сервере уведомлений портала: по каждому сообщению сервера
    /// обрабатываются непрочитанные уведомления (ChopNotificationsProcessor или OlrrNotificationsProcessor)
    /// </summary>
    public class NotificationsChecker
    {
        private readonly ChopNotificationsProcessor _chopProc;
        private readonly OlrrNotificationsProcessor _olrrProc;
        private readonly string _id;
        private readonly ProgrKindEnum _progKind;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly object _syncObj = new object();
        private ClientWebSocket _socket;

        public NotificationsChecker(ChopNotificationsProcessor chopProc, OlrrNotificationsProcessor olrrProc, string id, ProgrKindEnum progKind)
        {
            _chopProc = chopProc;
            _olrrProc = olrrProc;
            _id = id;
            _progKind = progKind;
        }

        /// <summary>
        /// Адрес сокета: ws(s)://адрес портала/ws/Chop?id=номер ЧОП или /ws/Olrr?id=регион/код
        /// </summary>
        private Uri GetServerUri()
        {
            var portal = new UriBuilder(PortalSettings.Address);
            portal.Scheme = portal.Scheme == "https" ? "wss" : "ws";
            portal.Path = "ws/" + (_progKind == ProgrKindEnum.Chop ? "Chop" : "Olrr");
            portal.Query = "id=" + Uri.EscapeDataString(_id);
            return portal.Uri;
        }

        public void TryConnectToWebSocketsServer()
        {
            try
            {
                _socket = new ClientWebSocket();
                _socket.ConnectAsync(GetServerUri(), _cts.Token).Wait();
                Logger.WriteLog("Подключено к серверу уведомлений: " + _id, "Info");
                Task.Run(() => Listen());
                // уведомления, пришедшие без подключения
                ProcAllUnreadedNotifications();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Нет связи с сервером уведомлений (" + _id + "): " + ex.GetBaseException().Message, "Error");
            }
        }

        private async Task Listen()
        {
            var buffer = new ArraySegment<byte>(new byte[4096]);
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    var result = await _socket.ReceiveAsync(buffer, _cts.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    if (result.EndOfMessage)
                        ProcAllUnreadedNotifications();
                }
            }
            catch (Exception ex)
            {
                if (!_cts.IsCancellationRequested)
                    Logger.WriteLog("Соединение с сервером уведомлений прервано (" + _id + "): " + ex.GetBaseException().Message, "Error");
            }
        }

        private void ProcAllUnreadedNotifications()
        {
            try
            {
                lock (_syncObj)
                {
                    if (_progKind == ProgrKindEnum.Chop)
                        _chopProc.ProcAllUnreadedNotifications(int.Parse(_id));
                    else
                        _olrrProc.ProcAllUnreadedNotifications(_id);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Ошибка обработки уведомлений (" + _id + "): " + ex, "Error");
            }
        }

        public void OnClosing()
        {
            _cts.Cancel();
            try
            {
                if (_socket != null && _socket.State == WebSocketState.Open)
                    _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(2000);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.GetBaseException().Message, "Error");
            }
        }
    }
}
