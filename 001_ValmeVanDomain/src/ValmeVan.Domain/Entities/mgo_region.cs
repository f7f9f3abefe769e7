using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Словарь территорий (регионы, районы, населённые пункты)
    /// </summary>
    [Table("mgo_region")]
    public class mgo_region
    {
        private static List<mgo_region> _allItems;

        /// <summary>
        /// Все записи словаря (читаются из БД один раз)
        /// </summary>
        public static List<mgo_region> AllItems
        {
            get
            {
                if (_allItems == null)
                {
                    using (var context = DatabaseHelper.GetDc())
                    {
                        _allItems = context.mgo_region.AsNoTracking().OrderBy(r => r.rdesc).ToList();
                    }
                }
                return _allItems;
            }
        }

        [StringLength(40)]
        [Key]
        [Column(TypeName = "char")]
        public string na_cd { get; set; }

        [StringLength(40)]
        [Column(TypeName = "char")]
        public string na_cd_pre { get; set; }

        [StringLength(10)]
        [Column(TypeName = "char")]
        public string rprefix { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rdesc { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rcenter { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string rcode { get; set; }

        [StringLength(20)]
        [Column(TypeName = "char")]
        public string rzone { get; set; }

        /// <summary>
        /// Тип территории (2..6 - субъекты РФ, 2 - города федерального значения)
        /// </summary>
        public short? p_tip { get; set; }

        [StringLength(100)]
        [Column(TypeName = "char")]
        public string rnote { get; set; }

        /// <summary>
        /// Субъект РФ (область), к которому относится территория
        /// </summary>
        [NotMapped]
        public string Domain
        {
            get
            {
                var chain = GetChain();
                return chain.Count > 0 ? chain[0].rdesc : null;
            }
        }

        /// <summary>
        /// Район, к которому относится населённый пункт
        /// </summary>
        [NotMapped]
        public string Area
        {
            get
            {
                var chain = GetChain();
                return chain.Count > 2 ? chain[1].rdesc : null;
            }
        }

        /// <summary>
        /// Населённый пункт
        /// </summary>
        [NotMapped]
        public string City
        {
            get
            {
                var chain = GetChain();
                if (chain.Count > 1 || p_tip == 2)
                {
                    return rdesc;
                }
                return null;
            }
        }

        /// <summary>
        /// Полное наименование: территории от субъекта РФ до текущей записи
        /// </summary>
        [NotMapped]
        public string FullName
        {
            get { return String.Join(", ", GetChain().Select(r => r.rdesc)); }
        }

        /// <summary>
        /// Цепочка территорий от субъекта РФ до текущей записи (по na_cd_pre)
        /// </summary>
        private List<mgo_region> GetChain()
        {
            var domainTips = new short?[] { 2, 3, 4, 5, 6 };
            var chain = new List<mgo_region>();
            var current = this;
            while (current != null && !chain.Contains(current))
            {
                chain.Insert(0, current);
                if (domainTips.Contains(current.p_tip) || String.IsNullOrWhiteSpace(current.na_cd_pre))
                {
                    break;
                }
                var parentCode = current.na_cd_pre;
                current = AllItems.FirstOrDefault(r => r.na_cd == parentCode);
            }
            return chain.Where(r => r.na_cd_pre != "").ToList();
        }
    }
}
