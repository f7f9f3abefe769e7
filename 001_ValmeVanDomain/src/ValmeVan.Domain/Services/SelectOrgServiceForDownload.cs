using System;
using System.Linq;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Выбор предприятия базы, в которое загружается файл ЧОП (.4op)
    /// </summary>
    public class SelectOrgServiceForDownload
    {
        private readonly IUnitOfWork _unitOfWork;

        public SelectOrgServiceForDownload(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Предприятие с тем же идентификатором, иначе единственное с тем же ОГРН; Guid.Empty - загрузить как новое;
        /// null - загрузка отменена (в базе несколько предприятий с тем же ОГРН)
        /// </summary>
        public Guid? GetOrgForDownload(ChopData data, ProgramTypes programType, Action<string> logAction)
        {
            var uidUl = data.Org.UidUl;
            if (_unitOfWork.OrgsRepos.Entities.Any(o => o.UidUl == uidUl))
            {
                return uidUl;
            }

            var ogrn = data.Org.ogrn;
            var sameOgrn = string.IsNullOrWhiteSpace(ogrn)
                ? new Guid[0]
                : _unitOfWork.OrgsRepos.Entities.Where(o => o.ogrn == ogrn).Select(o => o.UidUl).ToArray();
            if (sameOgrn.Length > 1)
            {
                logAction("В базе несколько предприятий с ОГРН " + ogrn + ". Оставьте одно из них и повторите загрузку.");
                return null;
            }
            if (sameOgrn.Length == 1)
            {
                logAction("Данные загружаются в предприятие с ОГРН " + ogrn);
                return sameOgrn[0];
            }

            logAction((programType == ProgramTypes.Chop ? "Предприятие" : "ЧОП") + " " + data.Org.namekrat + " загружается как новое");
            return Guid.Empty;
        }
    }
}
