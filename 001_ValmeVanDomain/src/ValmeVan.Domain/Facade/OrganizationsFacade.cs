namespace ValmeVan.Domain.Facade
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using CoreT;
  using Entities;
  using Helpers;
  using Models;
  using ValmeVan.Domain.Services;
  using ValmeVan.Domain.Repository;

  public class OrganizationsFacade : IDisposable
  {
    #region Private members

    /// <summary>
    /// Репозиторий организаций.
    /// </summary>
    private IOrganizationsRepository _orgRepos;

    /// <summary>
    /// Репозиторий огнестрельного оружия.
    /// </summary>
    private IWeaponsRepository _orRepos;

    /// <summary>
    /// Репозиторий служащих.
    /// </summary>
    private IEmployeesRepository _emplRepos;

    /// <summary>
    /// Репозиторий адресов.
    /// </summary>
    private IAddressesRepository _addrRepos;

    /// <summary>
    /// Репозиторий документов.
    /// </summary>
    private IDocumentsRepository _docRepos;

    /// <summary>
    /// Репозиторий помещений оружейных комнат
    /// </summary>
    private IWeaponRoomsRepository _kxoRepos;

    /// <summary>
    /// Репозиторий УВД.
    /// </summary>
    private IUvdRepository _uvdRepos;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="OrganizationsFacade"/>.
    /// </summary>
    /// <param name="orgRepos">Репозиторий организаций.</param>
    /// <param name="kxoRepos">Репозиторий помещений оружейных комнат.</param>
    /// <param name="orRepos">Репозиторий огнестрельного оружия.</param>
    /// <param name="emplRepos">Репозиторий служащих.</param>
    /// <param name="addrRepos">Репозиторий адресов.</param>
    /// <param name="docRepos">Репозиторий документов.</param>
    /// <param name="uvdRepos">Репозиторий УВД.</param>
    public OrganizationsFacade(IOrganizationsRepository orgRepos, IWeaponRoomsRepository kxoRepos, IWeaponsRepository orRepos, IEmployeesRepository emplRepos, IAddressesRepository addrRepos, IDocumentsRepository docRepos, IUvdRepository uvdRepos)
    {
      _orgRepos = orgRepos;
      _orRepos = orRepos;
      _emplRepos = emplRepos;
      _addrRepos = addrRepos;
      _docRepos = docRepos;
      _kxoRepos = kxoRepos;
      _uvdRepos = uvdRepos;
    }
    #endregion  

    #region Public methods

    /// <summary>
    /// Пересчитывает флаг наличия охраняемых объектов с огнестрелом
    /// </summary>
    /// <typeparam name="T">Тип элемента.</typeparam>
    /// <param name="items">Перечень элементов.</param>
    /// <param name="logAction">Функция для записи состояния.</param>
    public void RecalcWithGunFlag<T>(List<T> items, Action<string> logAction = null)
    {
      if (typeof(T) == typeof(mgo_ul))
      {
        var uls = items as List<mgo_ul>;
        this.RecalcWithGunFlagForOrganizations(uls, logAction);
      }

      if (typeof(T) == typeof(mgo_uvd))
      {
        var uvds = items as List<mgo_uvd>;

        if (uvds != null)
        {
          foreach (var uvd in uvds)
          {
            var org = uvd;
            var ul = _orgRepos.Entities.Where(u => u.UidUvd == org.UidUvd && (u.pr_status == 1 || u.pr_status == 2) && u.tiporg != 2).ToList();
            this.RecalcWithGunFlagForOrganizations(ul, logAction);
          }
        } 
      }
    }

    /// <summary>
    /// Формирование файла лицензии для передачи в ЧОП
    /// </summary>
    /// <param name="org">Организация</param>
    /// <param name="encodedFingerprint">Закодированный отпечаток</param>
    /// <param name="clientGuid">Gui сервера</param>
    /// <returns>Модель в xml</returns>
    public string GetLicenseFileText(mgo_ul org, string encodedFingerprint, Guid clientGuid)
    {
      var model = new OrgLicenseData();
      model.ProtocolVersion = "3";
      model.IsChop = true;
      model.KeyOrg = org.UidUl.ToString();
      model.NameFull = org.namefull;
      model.BIN = org.ogrn;
      model.NameShort = org.namekrat;
      var uvd = _uvdRepos.Entities.FirstOrDefault(u => u.UidUvd == org.UidUvd);
      model.OlrrCode = uvd.OlrrCode;
      model.OlrrRegion = uvd.region;
      if (string.IsNullOrWhiteSpace(model.OlrrCode) || string.IsNullOrWhiteSpace(model.OlrrRegion))
      {
        throw new Exception("Не заполнен код или регион ОЛРР");
      }

      // Ф.И.О. руководителя.
      if (org.NachUidKli.HasValue)
      {
        var kli = _emplRepos.Entities.FirstOrDefault(c => c.UidKli == org.NachUidKli);
        if (kli != null)
        {
          model.DirectorName = kli.Fio;
        }
      }

      short[] actLegalAddresses = { 1, 2, 3 };
      var addrs = _addrRepos.Entities.Where(a => a.ParentUid == org.UidUl && a.pr_status == 1 && actLegalAddresses.Contains(a.tip)).ToList();
      if (addrs.Count > 0)
      {
        // Фактический.
        var a3 = addrs.FirstOrDefault(a => a.tip == 3);
        if (a3 != null)
        {
          model.ActualAddr = a3.addr_full;
          model.LegalAddr = model.ActualAddr;
          model.ActualPhone = a3.telefon;
          model.LegalPhone = model.ActualPhone;
        }

        var a2 = addrs.FirstOrDefault(a => a.tip == 2);
        if (a2 != null)
        {
          model.ActualAddr = a2.addr_full;
          model.ActualPhone = a2.telefon;
        }

        var a1 = addrs.FirstOrDefault(a => a.tip == 1);
        if (a1 != null)
        {
          model.LegalAddr = a1.addr_full;
          model.LegalPhone = a1.telefon;
        }
      }

      short?[] secureDetective = { 08, 39 };
      var docs = _docRepos.Entities.Where(d => d.ParentUid == org.UidUl && d.doc_status == 1 && d.tipdoc != null && secureDetective.Contains(d.tipdoc)).ToList();
      if (docs.Count > 0)
      {
        // ЛЧДД
        var d39 = docs.FirstOrDefault(l => l.tipdoc == 39);
        if (d39 != null)
        {
          model.LicenseInfo = "ЛЧДД №" + d39.nomdocstr + " от " + (d39.dateot.HasValue ? d39.dateot.Value.ToString("dd.MM.yyyy") : "");
        }

        // ЛЧОД
        var d08 = docs.FirstOrDefault(l => l.tipdoc == 8);
        if (d08 != null)
        {
          model.LicenseInfo = "ЛЧОД №" + d08.nomdocstr + " от " + (d08.dateot.HasValue ? d08.dateot.Value.ToString("dd.MM.yyyy") : "");
        }
      }

      model.SoftwareVersion = AssemblyHelper.GetProgramVersion();
      model.EncodedFingerPrint = encodedFingerprint + clientGuid;

      return TXmlUtility.Obj2XmlStr(model);
    }

    public void Dispose()
    { 
    }

    /// <summary>
    /// Необходимо проставить OnCheck у организаций
    /// </summary>
    /// <param name="uls">Перечень ЧОП</param>
    public void CheckDataFromChop(List<mgo_ul> uls)
    {
      foreach (var org in uls)
      {
        var currentOrg = _orgRepos.GetEntityByEntity(org);
        if (currentOrg != null)
        {
          currentOrg.DateEdit = DateTime.Now;
          currentOrg.ProgType = 0;
          currentOrg.LoginEdit = ProgramContext.CurrentUser.login;
          _orgRepos.AddOrUpdateEntity(currentOrg);
        }
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Пересчитывает флаг наличия акта ПП для каких объекты
    /// </summary>
    /// <typeparam name="T">Тип элемента.</typeparam>
    /// <param name="items">Перечень элементов.</param>
    /// <param name="logAction">Функция для записи состояния.</param>
    public void CheckAktPpInProtocols<T>(List<T> items, Action<string> logAction)
    {
      if (typeof(T) == typeof(mgo_ul))
      {
        var uls = items as List<mgo_ul>;
        this.CheckAktPpInProtocolsForOrganizations(uls, logAction);
      }
    }

    /// <summary>
    /// Пересчитывает флаг наличия акта ПП для организаций.
    /// </summary>
    /// <param name="ul">Перечень организаций.</param>
    /// <param name="logAction">Метод для логирования.</param>
    private void CheckAktPpInProtocolsForOrganizations(List<mgo_ul> ul, Action<string> logAction)
    {
      var recalcWithGunForOrgsService = InjectionKernelHelper.Get<IRecalcWithGunFlagForOrganizationsService>();
      recalcWithGunForOrgsService.CheckAktPpInProtocolsForOrganizations(ul, logAction);
    }

    /// <summary>
    /// Пересчитывает флаг наличия охраняемых объектов с огнестрелом для организаций.
    /// </summary>
    /// <param name="ul">Перечень организаций.</param>
    /// <param name="logAction">Метод для логирования.</param>
    private void RecalcWithGunFlagForOrganizations(List<mgo_ul> ul, Action<string> logAction)
    {
      var recalcWithGunForOrgsService = InjectionKernelHelper.Get<IRecalcWithGunFlagForOrganizationsService>();
      recalcWithGunForOrgsService.RecalcWithGunFlagForOrganizations(ul, logAction);
    }

    #endregion
  }
}
