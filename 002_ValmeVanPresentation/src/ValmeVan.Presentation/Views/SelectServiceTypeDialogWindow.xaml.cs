/*
 * Dialog that closes itself on a "CloseWindowBoundToMe" notification. Messages from any sender
 * other than its own DataContext are ignored, so other windows' close requests don't affect it.
 */
namespace ValmeVan.Presentation.Views
{
  using GalaSoft.MvvmLight.Messaging;

  public partial class SelectServiceTypeDialogWindow
  {
    public SelectServiceTypeDialogWindow()
    {
      InitializeComponent();

      // ReSharper disable PossiblyMistakenUseOfParamsMethod
      Messenger.Default.Register<NotificationMessage>(this, nm =>
      {
        // ReSharper restore PossiblyMistakenUseOfParamsMethod
        if (nm.Sender != DataContext ||
          nm.Notification != "CloseWindowBoundToMe")
          return;

        Close();
      });
    }
  }
}
