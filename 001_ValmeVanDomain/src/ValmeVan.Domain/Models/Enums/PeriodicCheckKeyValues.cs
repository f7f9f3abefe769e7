// Коды справочников пересчета сроков периодических проверок и признаков организаций
// (RecalcPeriodicCheckTermForClientsService, RecalcWithGunFlagForOrganizationsService).
// Значения взяты из числовых литералов соседнего кода (EmployesFacade, StatusFacade, DocumentsFacade) и словаря mgo_slov;
// коды с числом в имени имеют это число; где соседний код числа не называет, код выбран свободный.
namespace ValmeVan.Domain.Models.Enums
{
    /// <summary>
    /// Типы организаций (mgo_ul.tiporg)
    /// </summary>
    public enum BellatorMembers : short
    {
        BranchRegist = 2,
        Rspn = 3,
        BranchTsul2 = 4,
        Oiv_25_Ore = 25,
        Oiv_34_Vgku = 34,
        Chop = 107,
        Oiv_120 = 120,
        Oiv_125 = 125,
        Oiv_126 = 126,
        Oiv_127_FkuIro = 127,
        Oiv_128_FkuIro = 128,
        Oiv_130_Agkn = 130,
        Oiv_131_Agkn = 131,
        Oiv_132_Agkn = 132
    }

    /// <summary>
    /// Категории периодической проверки (kodkat)
    /// </summary>
    public enum KategorianPp : short
    {
        Undefined = 0,
        KategLicenz = 1,
        KategZomzSro = 2
    }

    /// <summary>
    /// Вид периодической проверки сотрудника (mgo_kli.vidpp)
    /// </summary>
    public enum VipiskaPp : short
    {
        VidppOth = 0,
        Vidpp1 = 1,
        Vidpp2 = 2,
        VidppOth_T = 3
    }

    /// <summary>
    /// Вид периодической проверки в акте (mgo_doc.vidpp)
    /// </summary>
    public enum Vidpp : short
    {
        Vidpp1 = 1,
        Vidpp2 = 2,
        Vidpp4 = 4,
        Vidpp5 = 5,
        Vidpp6 = 6
    }

    /// <summary>
    /// Тип документа периодической проверки (mgo_kli.TipDocPp)
    /// </summary>
    public enum TipDocPp : short
    {
        Undefined = 0
    }

    /// <summary>
    /// Должности, для которых проверка не рассчитывается (mgo_kli.dolg)
    /// </summary>
    public enum TipDolgPp : short
    {
        Chop_501 = 501,
        Chop_502 = 502,
        Chop_501_Def = 503,
        Chop_501_Vdpo = 504
    }

    /// <summary>
    /// Статус записи (pr_status)
    /// </summary>
    public enum StatusOutput : short
    {
        Active = 1
    }

    /// <summary>
    /// Типы документов периодической проверки (mgo_doc.tipdoc)
    /// </summary>
    public enum TipDoc : short
    {
        VipiskaDlya_PPO = 24,
        Spiski_doc_BELLATOR = 35,
        UvedomleniePpo = 39
    }

    /// <summary>
    /// Статусы документов (mgo_doc.doc_status)
    /// </summary>
    public enum DocStatus : short
    {
        Active = 1,
        DocAdd = 36
    }

    /// <summary>
    /// Результат проверки (mgo_doc.result)
    /// </summary>
    public enum Progrez : short
    {
        IpPrd = 1
    }

    /// <summary>
    /// Тип программы, внесшей запись (ProgType)
    /// </summary>
    public enum ProgTypes : short
    {
        Bellator = 0,
        Chop = 1
    }

    /// <summary>
    /// Типы документов (mgo_doc.tipdoc), код равен числу в имени
    /// </summary>
    public enum DocTypes : short
    {
        W007 = 7,
        Wr14 = 14,
        W024 = 24,
        Wr25 = 25,
        W035 = 35,
        W101 = 101,
        W401 = 401,
        W501 = 501,
        W601 = 601,
        W604 = 604,
        W605 = 605,
        W606 = 606,
        W612 = 612
    }

    /// <summary>
    /// Статусы документов (mgo_doc.doc_status)
    /// </summary>
    public enum DocStatusesTypes : short
    {
        Deist = 1,
        SpecDatedo = 14,
        LostForce = 16
    }

    /// <summary>
    /// Статусы учредителей (mgo_uch.pr_status)
    /// </summary>
    public enum FounderStatusesTypes : short
    {
        Deist = 1,
        DeistNoManager = 11
    }

    /// <summary>
    /// Статусы организаций (mgo_ul.pr_status)
    /// </summary>
    public enum OrgStatusesTypes : short
    {
        Deist = 1,
        Liquidated = 10
    }

    /// <summary>
    /// Статусы сотрудников (mgo_kli.pr_status)
    /// </summary>
    public enum ClientStatusesTypes : short
    {
        Deist = 1,
        DeistSvPov = 11
    }

    /// <summary>
    /// Статусы КХО (mgo_kxo.pr_status)
    /// </summary>
    public enum AktZaprStatusesTypes : short
    {
        Deist = 1
    }

    /// <summary>
    /// Тип организации без периодических проверок по протоколам (mgo_ul.tiporg)
    /// </summary>
    public enum KodKategosType : short
    {
        WithGun = 2
    }

    /// <summary>
    /// Номера словарей (mgo_slov.nomsl)
    /// </summary>
    public enum SlovTypes : short
    {
        KodTipDocPp = 7003
    }

    /// <summary>
    /// Владелец записи (ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum ParentTypes : short
    {
        Kli = 4
    }
}
