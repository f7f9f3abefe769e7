namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Typed as object, so the parent's type is only known to the implementer.
    /// </summary>
    public interface IParentView
    {
        /// <summary>
        /// Родительский объект (как правило - текущее выбранное в дереве подразделение)
        /// </summary>
        object ParentObject { get; set; }
    }
}
