using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.UserControls
{
    /// <summary>
    /// Список реестра (таблица, команды, дочернее содержимое) для вью модели DetailsBaseViewModel&lt;T&gt;
    /// </summary>
    public partial class DetailsBaseView : UserControl
    {
        private readonly List<FrameworkElement> _childButtonList = new List<FrameworkElement>();

        public DetailsBaseView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
            // расширенный поиск виден, когда представление реестра задало его поля
            Loaded += (s, e) => AdvancedSearch.Visibility = AdvancedFilterPanel.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Пункты дерева селектора (Tag - селектор ApplyFilter вью модели)
        /// </summary>
        public ItemCollection SelectorItems { get { return SelectorTree.Items; } }

        /// <summary>
        /// Кнопки дочерних таблиц (ToggleButton, Tag - дочерняя таблица)
        /// </summary>
        public UIElementCollection ChildButtons { get { return ChildPanel.Children; } }

        /// <summary>
        /// Поля фильтра (MainFilter)
        /// </summary>
        public UIElementCollection FilterFields { get { return FilterPanel.Children; } }

        /// <summary>
        /// Поля расширенного поиска (AdvancedFilter)
        /// </summary>
        public UIElementCollection AdvancedFilterFields { get { return AdvancedFilterPanel.Children; } }

        /// <summary>
        /// Кнопки команд реестра
        /// </summary>
        public UIElementCollection CommandButtons { get { return CommandPanel.Children; } }

        /// <summary>
        /// Кнопки дочерних таблиц для ShowChildViewCommand
        /// </summary>
        public List<FrameworkElement> ChildButtonList { get { return _childButtonList; } }

        private void Selector_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // команда модели (Tag дерева) получает аргументы события
            ((ICommand)((FrameworkElement)sender).Tag).Execute(e);
        }

        private void ChildPanel_Click(object sender, RoutedEventArgs e)
        {
            // отмечена только нажатая кнопка; команда (выполняется после Click) получает все кнопки
            foreach (var button in ChildPanel.Children.OfType<ToggleButton>())
                if (button != e.OriginalSource)
                    button.IsChecked = false;
            _childButtonList.Clear();
            _childButtonList.AddRange(ChildPanel.Children.OfType<FrameworkElement>());
        }

        private void FilterPanel_Click(object sender, RoutedEventArgs e)
        {
            // кнопка строки фильтра (или расширенного поиска): команда модели (Tag) очищает поле перед ней
            var button = e.OriginalSource as Button;
            if (button != null && button.Parent == sender)
                ((ICommand)((FrameworkElement)sender).Tag).Execute(e);
        }

        /// <summary>
        /// Сообщения вью модели своему списку
        /// </summary>
        private void OnNotification(NotificationMessage message)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => OnNotification(message)));
                return;
            }
            if (message.Sender == null || message.Sender != DataContext)
                return;
            switch (message.Notification)
            {
                case "SetTreeViewAll":
                    SelectTreeItem("DataGrid_All");
                    break;
                case "SetDefaultSelector":
                    SelectTreeItem("FirstSelectedTag");
                    break;
                case "ClearTreeView":
                    var selected = SelectorTree.SelectedItem as TreeViewItem;
                    if (selected != null)
                        selected.IsSelected = false;
                    break;
                case "UncheckTopItems":
                    foreach (var button in ChildPanel.Children.OfType<ToggleButton>())
                        button.IsChecked = false;
                    break;
                case "SetFocusOnRow":
                    var row = ((IHaveDetailsBaseView)DataContext).FocusedItem;
                    if (row != null && EntitiesGrid.Items.Contains(row))
                    {
                        EntitiesGrid.SelectedItem = row;
                        EntitiesGrid.ScrollIntoView(row);
                    }
                    EntitiesGrid.Focus();
                    break;
            }
        }

        /// <summary>
        /// Выбирает пункт дерева с данным Tag
        /// </summary>
        private void SelectTreeItem(string tag)
        {
            var item = FindTreeItem(SelectorTree.Items, tag);
            if (item != null)
                item.IsSelected = true;
        }

        private static TreeViewItem FindTreeItem(ItemCollection items, string tag)
        {
            foreach (var item in items.OfType<TreeViewItem>())
            {
                var found = tag.Equals(item.Tag) ? item : FindTreeItem(item.Items, tag);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
