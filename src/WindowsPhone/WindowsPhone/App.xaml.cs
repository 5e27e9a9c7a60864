/*
 * Creates the app's single navigation frame and makes it the visible root, shared statically as
 * RootFrame.
 */
using Microsoft.Phone.Controls;
using System.Windows;

namespace sdkMapControlWP8CS
{
    public partial class App : Application
    {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }
    }
}
