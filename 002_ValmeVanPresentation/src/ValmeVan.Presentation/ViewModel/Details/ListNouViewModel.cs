using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using System.Linq;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Список НОУ
    /// </summary>
    public class ListNouViewModel : DetailsBaseViewModel<mgo_slovso>
    {
        private ISlovSoRepository _repSo;

        public ListNouViewModel(ISlovSoRepository repSo)
            : base(repSo)
        {
            _repSo = repSo;
            // Fills the list as soon as it is built. The defaults leave filterByFields false, so
            // archived rows are shown too.
            ApplyFilter();
        }

        /// <summary>
        /// Примение фильтра
        /// </summary>
        /// <param name="filterAll">Если равен <b>true</b> - показываем все записи в текущем контексте</param>
        /// <param name="filterByFields">Фильтровать по полям фильтра или без фильтра</param>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            base.ApplyFilter(false, false);
            var selectItem = AllEntitiesQuery;

            if (filterByFields)
            {
                // "!= true" keeps rows whose arc is false, and also null if the column allows it.
                selectItem = selectItem.Where(i => i.arc != true);
            }

            // Rows are ordered by keyso whether or not the archive filter was applied.
            selectItem = selectItem.OrderBy(i => i.keyso);
            EntityItems = new System.Collections.ObjectModel.ObservableCollection<mgo_slovso>(selectItem);
        }

        /// <summary>
        /// Определяет, можно ли создавать новый объект
        /// </summary>
        /// <returns></returns>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            return false;
        }

        /// <summary>
        /// Определяет, можно ли удалить выделенный объект
        /// </summary>
        /// <returns></returns>
        public override bool CanDeleteItem()
        {
            return false;
        }

        /// <summary>
        /// Определяет, можно ли отредактировать выделенный объект
        /// </summary>
        /// <returns></returns>
        public override bool CanEditItem()
        {
            return false;
        }
    }
}
