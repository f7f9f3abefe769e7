using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValmeVan.Domain.Entities
{
    public class MgoDkDTO
    {
        public MgoDkDTO()
        {
            Kli = new mgo_kli();
        }

        /// <summary>
        /// Общие сведения о ребенке
        /// </summary>
        [NotMapped]
        public mgo_kli Kli { get; set; }

        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        public Guid uid { get; set; }

        /// <summary>
        /// Идентификатор карточки документов
        /// </summary>
        public Guid? uidoc { get; set; }

        /// <summary>
        /// Идентификатор общих сведений о ребенке
        /// </summary>
        public Guid? UidKli { get; set; }
    
        /// <summary>
        /// Код категории гражданина
        /// </summary>
        public short? kodkat { get; set; }

        /// <summary>
        /// Код вида приемного родителя
        /// </summary>
        public short? vidpp { get; set; }

        /// <summary>
        /// Дата постановки ребенка на учет
        /// </summary>
        public DateTime? datepp { get; set; }

        /// <summary>
        /// Дата установки на учет/снятия с учета
        /// </summary>
        public DateTime? DateStatus { get; set; }

        /// <summary>
        /// Устройство ребенка ("вкл", "из")
        /// </summary>
        public short PrStatus { get; set; }
    }
}
