// Stand-in for the WPFGrowlNotification library (not served): a borderless topmost window that stacks
// pop-up notifications (title, image, message); each disappears after a few seconds, the window hides when empty.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WPFGrowlNotification
{
    public class Notification
    {
        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public string Message { get; set; }
    }

    public class GrowlNotifiactions : Window
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(6);

        private readonly StackPanel _panel = new StackPanel();

        public GrowlNotifiactions()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Topmost = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = _panel;
        }

        public void AddNotification(Notification notification)
        {
            var item = CreateItem(notification);
            _panel.Children.Insert(0, item);
            if (!IsVisible)
                Show();

            var timer = new DispatcherTimer { Interval = ShowTime };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                _panel.Children.Remove(item);
                if (_panel.Children.Count == 0)
                    Hide();
            };
            timer.Start();
        }

        private static UIElement CreateItem(Notification notification)
        {
            var text = new StackPanel { Margin = new Thickness(8, 0, 0, 0), MaxWidth = 260 };
            text.Children.Add(new TextBlock { Text = notification.Title, FontWeight = FontWeights.Bold, Foreground = Brushes.White });
            text.Children.Add(new TextBlock { Text = notification.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White });

            var row = new StackPanel { Orientation = Orientation.Horizontal };
            if (!string.IsNullOrEmpty(notification.ImageUrl))
            {
                try
                {
                    row.Children.Add(new Image { Source = new BitmapImage(new Uri(notification.ImageUrl)), Width = 32, Height = 32, VerticalAlignment = VerticalAlignment.Top });
                }
                catch (Exception)
                {
                    // нет картинки - показываем только текст
                }
            }
            row.Children.Add(text);

            return new Border
            {
                Width = 320,
                Margin = new Thickness(4),
                Padding = new Thickness(8),
                CornerRadius = new CornerRadius(4),
                Background = new SolidColorBrush(Color.FromArgb(0xE0, 0x30, 0x30, 0x30)),
                Child = row
            };
        }
    }
}
