/*
 * Lets the user choose a UI language: each button's Tag holds a culture name, which is applied to
 * the current thread before opening the Wi-Fi list page.
 */
using Microsoft.Phone.Controls;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace sdkMapControlWP8CS
{
    public partial class Language : PhoneApplicationPage
    {
        public Language()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A missing or unknown culture name in Tag throws here.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo((string)((Button)sender).Tag);
            NavigationService.Navigate(new Uri("/MainListWifi.xaml", UriKind.Relative));
        }
    }
}
