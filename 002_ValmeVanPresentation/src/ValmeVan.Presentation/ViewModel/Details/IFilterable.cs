namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Интерфейс для фильтрации содержимого представлений
    /// </summary>
    public interface IFilterable
    {
        /// <summary>
        /// Filters and focus are reset separately. Callers wanting both must call both.
        /// </summary>
        void ClearFilters();

        void ResetFocus();
    }
}
