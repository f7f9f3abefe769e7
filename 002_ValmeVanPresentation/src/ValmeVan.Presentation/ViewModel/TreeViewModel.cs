namespace ValmeVan.Presentation.ViewModel
{
    using System.Collections.ObjectModel;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// Узел дерева выбора (текст, объект, раскрытие и выделение для TreeView)
    /// </summary>
    public class TreeViewModel : ViewModelBase
    {
        private bool _isExpanded;
        private bool _isSelected;

        public TreeViewModel()
        {
            Children = new ObservableCollection<TreeViewModel>();
        }

        public ObservableCollection<TreeViewModel> Children { get; private set; }

        public TreeViewModel Parent { get; set; }

        public string Text { get; set; }

        public object ContextObject { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
