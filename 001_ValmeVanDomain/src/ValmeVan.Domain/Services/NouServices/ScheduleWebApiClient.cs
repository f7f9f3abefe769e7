/*
 * Calls the scheduling web API on behalf of one organisation id. The constructor loads a bearer
 * token from stored settings, or fetches a new one through the registration route when none is
 * stored or it is near expiry, and keeps it in _token. Each GET or POST builds a new HttpClient
 * carrying a JSON accept header, a freshly generated X-Check value, a fixed X-KindToken and the
 * bearer token. The call blocks on the result, then the client is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository.Concrete;

namespace ValmeVan.Domain.Services.NouServices
{
    public class ScheduleWebApiClient
    {
        private const string ApiUrl = "https://booking-host.example/scheduleApi/";

        private string _token = "";

        public ScheduleWebApiClient(Guid chopId)
        {
            _token = GetValidToken(chopId);
        }

        private HttpClient GetHttpClient()
        {

            // NouSettings.ScheduleApiUrl wins and the constant is only the fallback for null;
            // callers' relative routes resolve against this base, so it needs a trailing slash to
            // keep its last path segment.
            var httpClient = new HttpClient { BaseAddress = new Uri(NouSettings.ScheduleApiUrl ?? ApiUrl) };
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // используем токен 
            var tokens = GetScheduleApiTokens(_token);
            foreach (var tokenKey in tokens)
            {
                httpClient.DefaultRequestHeaders.Add(tokenKey.Key, tokenKey.Value);
            }
            return httpClient;
        }

        public TRes GetData<TRes>(string url)
        {
            var result = TryGetData<TRes>(url);
            return result;
        }

        private TRes TryGetData<TRes>(string url)
        {
            TRes result = default(TRes);
            using (var httpClient = GetHttpClient())
            {
                // .Result blocks the calling thread, and a transport failure arrives wrapped in an
                // AggregateException.
                var response = httpClient.GetAsync(url).Result;
                // Non-success codes throw HttpRequestException; other 2xx codes such as 204 pass
                // this check but skip deserialization, so the caller gets default(TRes), null for
                // reference types.
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result = response.Content.ReadAsAsync<TRes>().Result;
                }
            }
            return result;
        }

        public TRes PostData<TSend, TRes>(string url, TSend obj)
        {
            var result = TryPostData<TSend, TRes>(url, obj);
            return result;
        }

        private TRes TryPostData<TSend, TRes>(string url, TSend obj)
        {
            TRes result = default(TRes);
            using (var httpClient = GetHttpClient())
            {
                var response = httpClient.PostAsJsonAsync(url, obj).Result;
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result = response.Content.ReadAsAsync<TRes>().Result;
                }
            }
            return result;
        }

        private Dictionary<string, string> GetScheduleApiTokens(string token)
        {
            var tokens = new Dictionary<string, string>();
            // добавляем в заголовок информацию о текущей дате и времени (предположительно на клиенте)
            // подписываем текущую дату
            var xCheck = SecurityTokenHelper.GenerateSecureTimeToken();
            // тип организации, использующей токен
            var kindToken = GetBase64Str("74"); //https://eais.rkn.gov.ru/docs/Классификатор_права_действий.xlsx
            tokens.Add("X-Check", xCheck);
            tokens.Add("X-KindToken", kindToken);
            // передаем токен
            tokens.Add("Authorization", "Bearer " + token);
            return tokens;
        }

        private string GetBase64Str(string key)
        {
            // Encoding.Unicode yields UTF-16 bytes, two per character here, before Base64
            // encoding.
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(key));
        }

        private string GetValidToken(Guid chopId)
        {
            var settingRepo = new SettingsRepository();
            // пытаемся получить сохраненный токен
            var tokenDateStr = settingRepo.GetSettingBySettingType($"token_to_{chopId}");
            if (string.IsNullOrEmpty(tokenDateStr))
            {
                return UpdateToken(chopId);
            }
            // The stored text must match this exact pattern, or ParseExact throws FormatException
            // out of the constructor.
            DateTime tokenDateUtc = DateTime.ParseExact(tokenDateStr, "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
            // если до окончания действия токена осталось меньше 2 минут, обновляем
            if ((tokenDateUtc - DateTime.UtcNow).TotalMinutes < 2)
            {
                return UpdateToken(chopId);
            }
            // берем из базы сохраненный токен
            return settingRepo.GetSettingBySettingType($"token_{chopId}");
        }

        private string UpdateToken(Guid chopId)
        {
            var nouRpo = new NouBookingService(DatabaseHelper.GetDc());
            // запрашиваем требуемую для получения токена информацию о ЧОП 
            var chopData = nouRpo.CreateChopForSchedule(chopId);
            // запрашиваем токен
            var apiToken = GetAccessToken(chopData);
            // Seconds are dropped when the expiry is stored, so the saved time can be up to 59
            // seconds earlier than the real one, which only makes a refresh come sooner.
            var ustr = apiToken.ToDateTimeUtc.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
            var settingRepo = new SettingsRepository();
            // сохраняем новый токен и дату до которой он действителен
            settingRepo.SaveSetting($"token_to_{chopId}", ustr);
            settingRepo.SaveSetting($"token_{chopId}", apiToken.Content);
            return apiToken.Content;
        }

        public NouApiSecurityToken GetAccessToken(ChopForSchedule chopData)
        {
            // When reached from the constructor, _token is still empty, so this request goes out
            // with a bare "Bearer " header.
            return PostData<ChopForSchedule, NouApiSecurityToken>("Registration/AccessChopRequest", chopData);
        }
    }
}
