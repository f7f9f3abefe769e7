using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Активация и продление лицензий ЧОП на портале. Пустой ответ - в активации отказано
    /// </summary>
    public class ActivationService
    {
        public class LicenseRequest
        {
            public int ChopNum { get; set; }

            public string LicenseFileText { get; set; }

            public string AccessCode { get; set; }
        }

        private WebApiClient GetClient(int chopNum)
        {
            return new WebApiClient(ProgrKindEnum.ChopLicenseUpdate, chopNum.ToString());
        }

        /// <summary>
        /// Новый ключ по действующей лицензии (переактивация)
        /// </summary>
        public string GetReActivation(int chopNum, string licText, string accessCode)
        {
            return GetClient(chopNum).PostData<LicenseRequest, string>("api/License/ReActivation",
                new LicenseRequest { ChopNum = chopNum, LicenseFileText = licText, AccessCode = accessCode });
        }

        /// <summary>
        /// Продление лицензии, срок которой истекает
        /// </summary>
        public string GetRenewLicense(int chopNum, string licText)
        {
            return GetClient(chopNum).PostData<LicenseRequest, string>("api/License/RenewLicense",
                new LicenseRequest { ChopNum = chopNum, LicenseFileText = licText });
        }

        /// <summary>
        /// Сведения о зарегистрированном ЧОП
        /// </summary>
        public void SendRegisteredChopData(int chopNum, string licText)
        {
            GetClient(chopNum).PostData<LicenseRequest, object>("api/License/RegisteredChopData",
                new LicenseRequest { ChopNum = chopNum, LicenseFileText = licText });
        }
    }
}
