using System;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Интерфейс, который реализуют вью модели, в которых присутствуют кнопки выбора отображаемых данных по:
    /// 1. Всем
    /// 2. Подразделению
    /// 3. Объекту
    /// </summary>
    public interface ISelectorable
    {
        Guid LastBoundedOrganization { get; set; }
        /// <summary>
        /// Tag values are plain strings, so callers and implementers must use the same literals.
        /// </summary>
        string SelectedSelectorTag { get; set; }
        bool LeaveCheckedTopItems { get; set; }
        /// <summary>
        /// Settable from outside, so the caller owns resetting it before a new filter pass.
        /// </summary>
        bool AlreadyFiltered { get; set; }

        /// <summary>
        /// Default arguments on an interface apply only to calls made through the interface type.
        /// Implementations may declare other defaults, so calls on the concrete type can behave
        /// differently.
        /// </summary>
        void BeginApplyFilter(bool filterAll = true, bool filterByFields = false);

        /// <summary>
        /// Применяет фильтр по выбранному в переключателе значению и по выбранным в таблице значениям (подразделения/объекты/список лиц/оружия и т.д.)
        /// Добавляется в список ViewModelBase._checkedItemVms, который в дальнейшем используется для первоначального отображения отфильтрованного 
        /// содержимого при любом обновлении представляения (Обновить/Добавить/Редактировать и т.д.)
        /// </summary>
        /// <param name="filterAll">Фильтровать по всем элементам</param>
        void ApplyFilter(bool filterAll = true, bool filterByFields = false);

        /// <summary>
        /// Очищает таблицу
        /// </summary>
        void ClearItems();

        /// <summary>
        /// Обновление данных в представлении объекта для выбранного элемента
        /// Например в случае редактирования содержимого карточки ЛРР нужно отобразить внесенные данные в представлении подразделения
        /// </summary>
        void RefreshParentVm();

        /// <summary>
        /// Выбирает по кнопке "Все"
        /// </summary>
        void SetAllSelector();

        /// <summary>
        /// Выбирает по умолчанию необходимую кнопку на данном представлении
        /// </summary>
        void SetDefaultSelector();
    }
}
