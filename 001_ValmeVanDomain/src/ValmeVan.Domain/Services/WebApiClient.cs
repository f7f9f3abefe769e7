/*
 * Wraps a web portal's JSON API in blocking GET and POST calls that return deserialized results.
 * Each call builds a fresh HttpClient carrying auth headers for the stored program kind and client
 * id. Any failure goes to ProcessException, which always throws an exception with a Russian
 * user-facing message, so callers get a result or an exception, never a silent default. The two
 * access tests turn that exception into false.
 */
using Newtonsoft.Json;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.CloudServices;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ValmeVan.Domain.Services
{
    public class WebApiClient
    {
        /// <summary>
        /// Together with _clientId, this selects which auth tokens GetHttpClient asks AuthService
        /// for on every request.
        /// </summary>
        private ProgrKindEnum _progKind;
        private string _clientId;

        public const string BaseAddress = "https://portal.example";

        public WebApiClient(ProgrKindEnum progKind, string clientId)
        {
            _progKind = progKind;
            _clientId = clientId;
        }

        public bool TestChopHaveAccess()
        {
            try
            {
                // The response is discarded; only whether GetData throws matters, so any failure,
                // including a non-success status, yields false.
                GetData<object>("api/Chop/TestAuth");
                return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        public bool TestOlrrHaveAccess()
        {
            try
            {
                // Same probe as the Chop test, against the Olrr auth endpoint.
                GetData<object>("api/Olrr/TestAuth");
                return true;

            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Returns a new client per call, which the caller must dispose, as GetData and PostData do
        /// with using.
        /// </summary>
        public HttpClient GetHttpClient()
        {
            var Client = new HttpClient();
            Client.BaseAddress = new Uri(PortalSettings.Address);
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Each token pair becomes a default header, so every request sent through this client
            // carries it.
            foreach (var item in new AuthService().GetAuthTokens(_progKind, _clientId))
            {
                Client.DefaultRequestHeaders.Add(item.Key, item.Value);
            }
            return Client;
        }

        public TRes GetData<TRes>(string url)
        {
            // Stays null until a response arrives, letting ProcessException tell a transport
            // failure from an HTTP error status.
            HttpStatusCode? code = null;
            TRes res = default(TRes);
            try
            {
                using (var Client = GetHttpClient())
                {
                    // .Result blocks the calling thread and wraps failures in AggregateException,
                    // which is why ProcessException also checks the inner exception.
                    var response = Client.GetAsync(url).Result;
                    code = response.StatusCode;
                    response.EnsureSuccessStatusCode();

                    res = JsonConvert.DeserializeObject<TRes>(response.Content.ReadAsStringAsync().Result);

                }
            }
            catch (Exception ex)
            {
                ProcessException(ex, code, url);
            }
            // Reached only on success, because ProcessException never returns normally.
            return res;
        }

        /// <summary>
        /// Обработка исключения. Запись в лог и объяснение, что случйл с пользователем. Зарезеврированные коды ошибок 500,401,403.
        /// </summary>
        private void ProcessException(Exception ex, HttpStatusCode? code, string url)
        {
            var userString = "";
            var intCode = -1;
            // No status code means the request never got a response, and only this branch writes
            // to the log, recording code -1.
            if (code == null)
            {
                // A timeout surfaces as TaskCanceledException, often wrapped by .Result, so both
                // levels are checked.
                if (ex != null && (ex is TaskCanceledException || ex.InnerException is TaskCanceledException))
                { userString = "Превышен интервал ожидания. Попробуйте еще раз."; }
                else { userString = "Нет связи с Порталом. Проверьте соединение с Интернет и повторите запрос."; }
                Logger.WriteLog($"Ошибка веб-запроса. Адрес {url}, код:{intCode}, подробности: {ex.ToString()}", "Error");
            }
            else
            {
                intCode = (int)code;
                switch (code)
                {
                    case HttpStatusCode.Unauthorized: userString = "Доступ запрещен. Необходима активация."; break;
                    case HttpStatusCode.InternalServerError: userString = "На сервере произошла ошибка. Попробуйте повторить запрос позже. (" + url + ")"; break;
                    case HttpStatusCode.Forbidden: userString = "Доступ к запрашиваемому ресурсу запрещен (" + url + ")."; break;
                    // Also hit when the status was successful but deserialization failed; for
                    // example, a 200 with bad JSON reports code 200 here.
                    default: userString = $"Ошибка запроса {intCode} ({code}) по адресу {url}. " + ex?.Message; break;
                }
            }
            throw new Exception(userString);
        }


        public TRes PostData<TSend, TRes>(string url, TSend obj)
        {
            HttpStatusCode? code = null;
            TRes res = default(TRes);
            try
            {
                using (var Client = GetHttpClient())
                {
                    // The payload is sent as a UTF-8 JSON body; the response is read and
                    // deserialized exactly as in GetData.
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    var response = Client.PostAsync(url, content).Result;
                    code = response.StatusCode;
                    response.EnsureSuccessStatusCode();
                    var cont = response.Content.ReadAsStringAsync().Result;
                    res = JsonConvert.DeserializeObject<TRes>(cont);

                }
            }
            catch (Exception ex)
            {
                ProcessException(ex, code, url);
            }
            return res;
        }


    }
}
