/*
 * Code-behind for the main window. It listens on the default messenger for an
 * "AnimateNotificationButton" notification sent by its own DataContext and flashes the
 * notifications button in response. On load it runs the view model's WindowLoaded command. When
 * the user closes it, it asks for confirmation unless the application is already shutting down,
 * and once closed it calls CleanAll on the view model.
 */
namespace ValmeVan.Presentation.Views
{
  using System;
  using System.Windows;
  using System.ComponentModel;
  using System.Windows.Media;
  using System.Windows.Media.Animation;
  using GalaSoft.MvvmLight.Messaging;
  using ViewModel;

  public partial class MainWindow
  {
    public MainWindow()
    {
      InitializeComponent();
      Closed += MainWindow_Closed;
      // ReSharper disable PossiblyMistakenUseOfParamsMethod
      Messenger.Default.Register<NotificationMessage>(this, nm =>
      {
        // ReSharper restore PossiblyMistakenUseOfParamsMethod
        if (nm.Sender != DataContext ||
            nm.Notification != "AnimateNotificationButton")
          return;

        var defaultBackground = Colors.Transparent;
        // A new brush is assigned on every message, so each animation runs on a brush that belongs
        // to this button alone.
        this.NotificationsButton.Background = new SolidColorBrush(defaultBackground);

        var brush = this.NotificationsButton.Background as SolidColorBrush;

        var colorAnimation = new ColorAnimation(
          defaultBackground,
          Color.FromRgb(0xFF, 0x5A, 0x3D),
          new Duration(TimeSpan.FromMilliseconds(300))
        );

        colorAnimation.AutoReverse = true;
        // One cycle is 300 ms to the accent colour plus 300 ms back, because of AutoReverse. Over
        // the 6 second repeat window that gives about ten flashes.
        colorAnimation.RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(6));

        colorAnimation.Completed += (s, a) =>
        {
          // Sets the brush's base colour back to transparent once the 6 seconds have passed.
          brush.Color = defaultBackground;
        };

        brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
      });
    }
    private void MainWindow_Closed(object sender, EventArgs e)
    {
      var viewModel = DataContext as MainViewModel;
      if (viewModel != null)
        viewModel.CleanAll();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // The prompt is shown only for the application's main window, and only when the app is not
      // already shutting down. Answering no cancels the close.
      if (Application.Current.MainWindow == this
        && !((App)Application.Current).IsAppInShuttingDownProcess)
        e.Cancel = !((App)Application.Current).WndManager.ShowQuestionMessage("Вы точно хотите выйти из программы?");
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      ((MainViewModel)DataContext).WindowLoaded.Execute(null);
    }
  }
}
