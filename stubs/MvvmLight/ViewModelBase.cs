// Stand-in for MvvmLight's GalaSoft.MvvmLight.ViewModelBase (package not served): property-change notification,
// design-mode flag and Cleanup(), which unregisters the view model from Messenger.Default.
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private static bool? _isInDesignMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsInDesignMode
        {
            get { return IsInDesignModeStatic; }
        }

        public static bool IsInDesignModeStatic
        {
            get
            {
                if (!_isInDesignMode.HasValue)
                    _isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return _isInDesignMode.Value;
            }
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
