// Stand-in for the cloud portal (https://portal.example) and its web-socket notification server, written for this project
// from the calls of ValmeVan.Domain.Services.CloudServices and WebApiClient. It serves on http://127.0.0.1:<port>/
// (websocket-sharp's HttpServer: Mono's HttpListener does not accept web sockets):
//  - api/License/*: activation and renewal always refuse (empty key);
//  - api/Chop|Olrr/TestAuth: 401, no client is activated;
//  - api/Chop|Olrr/GetUnreadedNotifications, SetReadFlagOnNotification: the notifications posted to
//    test/Chop|Olrr/notifications?id=<client id> (a JSON object), the client id taken from the X-ClientId header;
//  - ws/Chop|Olrr?id=<client id>: web socket; each posted notification sends the text "notification" to that client's sockets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp.Server;

namespace PortalStandIn
{
    public class PortalServer : IDisposable
    {
        private class NotificationsSocket : WebSocketBehavior
        {
        }

        private readonly HttpServer _server;
        private readonly object _sync = new object();
        // "Chop/123" или "Olrr/77/1234" -> уведомления
        private readonly Dictionary<string, List<JObject>> _notifications = new Dictionary<string, List<JObject>>();
        // заявки на экзамен и результаты экзаменов (Collector.cs)
        private readonly Collector _collector = new Collector();

        public string Address { get; private set; }

        public PortalServer(int port)
        {
            Address = "http://127.0.0.1:" + port + "/";
            _server = new HttpServer(IPAddress.Parse("127.0.0.1"), port);
            _server.AddWebSocketService<NotificationsSocket>("/ws/Chop");
            _server.AddWebSocketService<NotificationsSocket>("/ws/Olrr");
            _server.OnGet += (s, e) => Handle(e);
            _server.OnPost += (s, e) => Handle(e);
        }

        public void Start()
        {
            _server.Start();
        }

        private void Handle(HttpRequestEventArgs e)
        {
            try
            {
                string path = e.Request.Url.AbsolutePath.Trim('/');
                string body = e.Request.HasEntityBody ? new StreamReader(e.Request.InputStream, Encoding.UTF8).ReadToEnd() : "";
                string kind = path.Split('/').Length > 1 ? path.Split('/')[1] : "";
                string clientKey = kind + "/" + e.Request.Headers["X-ClientId"];

                if (path.StartsWith("test/") && path.EndsWith("/notifications"))
                {
                    string id = e.Request.QueryString["id"];
                    lock (_sync)
                    {
                        if (!_notifications.ContainsKey(kind + "/" + id)) _notifications[kind + "/" + id] = new List<JObject>();
                        _notifications[kind + "/" + id].Add(JObject.Parse(body));
                    }
                    var sessions = _server.WebSocketServices["/ws/" + kind].Sessions;
                    foreach (var session in sessions.Sessions.Where(x => x.Context.QueryString["id"] == id).ToList())
                        sessions.SendTo("notification", session.ID);
                    Reply(e, 200, "true");
                }
                else if (_collector.TryHandle(path, e.Request.QueryString, e.Request.Headers["X-ClientId"], body, out int code, out string text))
                    Reply(e, code, text);
                else if (path.StartsWith("api/License/"))
                    Reply(e, 200, path.EndsWith("RegisteredChopData") ? "null" : "\"\"");
                else if (path.EndsWith("/TestAuth"))
                    Reply(e, 401, "");
                else if (path.EndsWith("/GetUnreadedNotifications"))
                {
                    lock (_sync)
                    {
                        List<JObject> list;
                        _notifications.TryGetValue(clientKey, out list);
                        Reply(e, 200, JsonConvert.SerializeObject((list ?? new List<JObject>()).Where(n => n["WasRead"] == null || !(bool)n["WasRead"])));
                    }
                }
                else if (path.EndsWith("/SetReadFlagOnNotification"))
                {
                    var id = JsonConvert.DeserializeObject<Guid>(body);
                    lock (_sync)
                    {
                        List<JObject> list;
                        if (_notifications.TryGetValue(clientKey, out list))
                            foreach (var n in list.Where(n => n.Properties().Any(p => p.Name.EndsWith("NotificationId") && (Guid)p.Value == id)))
                                n["WasRead"] = true;
                    }
                    Reply(e, 200, "null");
                }
                else
                    Reply(e, 404, "");
            }
            catch (Exception ex)
            {
                Reply(e, 500, JsonConvert.SerializeObject(ex.Message));
            }
        }

        private static void Reply(HttpRequestEventArgs e, int code, string text)
        {
            e.Response.StatusCode = code;
            e.Response.ContentType = "application/json";
            byte[] data = Encoding.UTF8.GetBytes(text);
            e.Response.ContentLength64 = data.Length;
            e.Response.OutputStream.Write(data, 0, data.Length);
            e.Response.Close();
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
