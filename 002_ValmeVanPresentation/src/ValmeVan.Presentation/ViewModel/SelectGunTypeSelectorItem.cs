namespace ValmeVan.Presentation.ViewModel
{
    using System.Collections.Generic;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// Узел дерева видов оружия в окне выбора (Value - код вида kindgun_code, GroupType - группа: 1 все, 2 иное, 3 спецсредства)
    /// </summary>
    public class SelectGunTypeSelectorItem : ViewModelBase
    {
        private bool _isExpanded;
        private bool _isSelected;

        public SelectGunTypeSelectorItem()
        {
            Children = new List<SelectGunTypeSelectorItem>();
        }

        public string Name { get; set; }

        public int? Value { get; set; }

        public int GroupType { get; set; }

        public List<SelectGunTypeSelectorItem> Children { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
