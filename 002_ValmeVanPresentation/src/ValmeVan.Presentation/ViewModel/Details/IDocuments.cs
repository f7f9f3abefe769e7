namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Extends IParentView, so every implementer also carries ParentObject.
    /// </summary>
    public interface IDocuments : IParentView
    {
        /// <summary>
        /// Выбранный не сотрудниками документ
        /// </summary>
        short SelectedNewTipDoc { get; set; }
    }
} 
