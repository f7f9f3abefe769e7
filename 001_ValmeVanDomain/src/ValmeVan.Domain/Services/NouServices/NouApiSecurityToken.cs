using System;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Токен доступа к API расписания НОУ
    /// </summary>
    public class NouApiSecurityToken
    {
        /// <summary> действителен до (UTC) </summary>
        public DateTime ToDateTimeUtc { get; set; }

        public string Content { get; set; }
    }
}
