namespace ValmeVan.Presentation.Views
{
  using System;
  using System.Threading;
  using System.Windows;
  using System.ComponentModel;
  using GalaSoft.MvvmLight.Messaging;
  using Domain.Services.DbUpdates;

  public partial class LoginWindow
  {
    private DbUpdatesWindow _dbUpdatesWindow;

    private bool _isInShutingDownProcess = false;

    readonly AutoResetEvent _resetEvent = new AutoResetEvent(false);

    public LoginWindow()
    {
      InitializeComponent();

      // ReSharper disable PossiblyMistakenUseOfParamsMethod
      Messenger.Default.Register<NotificationMessage>(this, nm =>
      {
        // ReSharper restore PossiblyMistakenUseOfParamsMethod
        if (nm.Sender != DataContext ||
          nm.Notification != "CloseWindowBoundToMe")
          return;

        _isInShutingDownProcess = true;

        Close();
      });

      DebugText.Visibility = Visibility.Collapsed;
#if DEBUG
      DebugText.Visibility = Visibility.Visible; 
#endif
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      pwdTb.Focus();
    }

    public void ShowUpdatesWindow(object s, DbUpdatesService.UpdateInformation updInfo)
    {
      Dispatcher.Invoke(new Action(() =>
      {
        if (_dbUpdatesWindow == null)
          _dbUpdatesWindow = new DbUpdatesWindow();

        _dbUpdatesWindow.Show();
        _dbUpdatesWindow.SetMessage(updInfo.Message);
      }));
    }

    public void CloseUpdatesWindow(object s, DbUpdatesService.UpdateInformation updInfo)
    {
      Dispatcher.Invoke(new Action(() =>
      {
        if (_dbUpdatesWindow != null)
        {
          _dbUpdatesWindow.Close();
          _dbUpdatesWindow = null;
        }
      }));
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      if (Application.Current.MainWindow == this)
      {
        if (!_isInShutingDownProcess)
          e.Cancel = !((App)Application.Current).WndManager.ShowQuestionMessage("Вы точно хотите выйти из программы?");

        if (!e.Cancel)
          Application.Current.Shutdown();
      }
    }
  }
}
