using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// таблица мунювд в гнив
    /// </summary>
    [Table("mgo_uvd_regions")]
    public class mgo_uvd_regions
    {
        /// <summary>
        /// Код субъекта РФ - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// ключ в таблице в ГНИВ
        /// </summary>
        public string region { get; set; }

        /// <summary>
        /// Уникальный идентификатор записи в БД общественного контроля - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// первичный ключ в таблице в СПВБ
        /// </summary>
        [Key]
        public Guid UidUvd { get; set; }
        /// <summary>
        /// Наименование АО - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string name_ao { get; set; }
        /// <summary>
        /// Наименование МУНЮВД - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string name_uvd { get; set; }
        /// <summary>
        /// Наименование ЛРР - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string name_bellator { get; set; }
        /// <summary>
        /// Дата загрузки записи из СПВБ в ГНИВ - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? dateload { get; set; }
        /// <summary>
        /// Дата выгрузки из ГНИВ - устанавливается по дате выгрузки оригинальной записи из карты СПВБ - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? dateunload { get; set; }
        /// <summary>
        /// e-mail МУНЮВД - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string email_uvd { get; set; }
        /// <summary>
        /// e-mail ЛРР региона - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string email_parent { get; set; }
        /// <summary>
        /// версия программы - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string prog_ver { get; set; }
        public string pr_cur { get; set; }
        /// <summary>
        /// Код классификатора CD_REG (Код субъекта Российской Федерации)
        /// </summary>
        public string na_cd_reg { get; set; }
        /// <summary>
        /// Срок действии используемой лицензии
        /// </summary>
        public DateTime? term_of_use { get; set; }
        /// <summary>
        /// версия программы выгрузки - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string unload_ver { get; set; }
        /// <summary>
        /// версия программы перерасчета сроков - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string recalc_pp_ver { get; set; }

        /// <summary>
        /// Код Комиссии - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string ComissionCode { get; set; }        
        /// <summary>
        /// Код ОЛРР - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string OlrrCode { get; set; }

        /// <summary>
        /// Дата загрузки записи в другую БД - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? AnotherDbUploadDateTime { get; set; }

        /// <summary>
        /// Признак Синхронизации - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        ///  комментарий - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string prim { get; set; }

        /// <summary>
        ///  Дата последнего перерассчта флагов - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? LastRecalcFlagTimer { get; set; }

        /// <summary>
        ///  Дата последнего перерассчта сроков ПП - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? LastRecalcSrokPpTimer { get; set; }

        /// <summary>
        ///  Дата последнего перерассчта флагов - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? LastRecalcFlagDate { get; set; }

        /// <summary>
        ///  Дата последнего перерассчта сроков ПП - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public DateTime? LastRecalcSrokPpDate { get; set; }

        /// <summary>
        ///  Пользователь произведьший последний перерассчта флагов - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string LastRecalcFlagLogin { get; set; }

        /// <summary>
        ///  Пользователь произведьший последний перерассчта сроков ПП - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string LastRecalcSrokPpLogin { get; set; }

        /// <summary>
        ///  Признак необходимости перерасчета флагов - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public bool IsRecalcFlag { get; set; }

        /// <summary>
        ///  Признак необходимости перерасчета сроков ПП - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public bool IsRecalcPp { get; set; }

        /// <summary>
        /// Фамилия Имя Отчество произведьший последний перерассчта флагов - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string FioLastRecalcFlag { get; set; }

        /// <summary>
        ///  Фамилия Имя Отчество произведьший последний перерассчта сроков ПП - не участвует в синхронизации БД ГНИВ и карты СПВБ
        /// </summary>
        public string FioLastRecalcSrokPp { get; set; }
        public bool? pr_chop { get; set; } = false;
        public byte? prog_type { get; set; } = 0;
    }
}
