// Stand-in of the Windows Phone 8 platform: the phone's types that the app calls (shell, tasks, maps, GPS, network, launcher, Google ads, RateMyApp),
// and the phone's part (class Phone) that stubs/PhoneRun and the tests drive: its devices' settings, the user's touches and the screen as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Services;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public static class Phone
    {
        public static GeoCoordinate Position;
        public static NetworkInterfaceType Network;
        public static string Ssid;
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Answer;
        public static readonly List<string> Opened = new();
        public static bool Closed;

        public static PhoneApplicationFrame Frame => (PhoneApplicationFrame)Application.Current.RootVisual;
        public static PhoneApplicationPage Page => (PhoneApplicationPage)Frame.Content;
        static FrameworkElement Scope => (FrameworkElement)Popup.Open.LastOrDefault()?.Child ?? Page;

        internal static void Open(object target)
        {
            Opened.Add(target.ToString());
            Console.WriteLine("-> " + target);
        }

        public static void Do(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
            Deployment.Current.Dispatcher.WaitIdle();
        }

        public static void Launch(Assembly app) => Do(() =>
        {
            Closed = false;
            Popup.Open.Clear();
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
            XElement task = Xaml.Read(app, "WMAppManifest.xml").Descendants().First(e => e.Name.LocalName == "DefaultTask");
            Frame.Navigate(new Uri("/" + task.Attribute("NavigationPage").Value, UriKind.Relative));
        });

        public static void Type(string name, string text) => Do(() => ((TextBox)Scope.FindName(name)).Type(text));
        public static void Click(string name) => Do(() => ((Button)Scope.FindName(name)).Tap());
        public static void Tap(int item) => Do(() => Page.Names.Values.OfType<ListBox>().First().SelectedIndex = item - 1);
        public static void AppBar(int button) => Do(() => Page.ApplicationBar.Buttons[button - 1].Tap());
        public static void Menu(int item) => Do(() => Page.ApplicationBar.MenuItems[item - 1].Tap());
        public static void Show(string name, bool visible) => Do(() => ((UIElement)Page.FindName(name)).Visibility = visible ? Visibility.Visible : Visibility.Collapsed);

        public static void Back() => Do(() =>
        {
            var e = new CancelEventArgs();
            Page.BackKey(e);
            if (e.Cancel) return;
            if (Frame.Pages.Count > 1) Frame.GoBack();
            else Closed = true;
        });

        public static string Screen()
        {
            var screen = new StringBuilder("== " + Page.GetType().Name + "\n");
            Print(Page, screen, "");
            foreach (Popup popup in Popup.Open) Print(popup.Child, screen.Append("-- popup\n"), "  ");
            ApplicationBar bar = Page.ApplicationBar;
            if (bar?.IsVisible == true) screen.Append("app bar: " + string.Join(" | ", bar.Buttons.Select(b => b.Text)) + "; menu: " + string.Join(" | ", bar.MenuItems.Select(m => m.Text)) + "\n");
            return screen.ToString();
        }

        static void Print(object o, StringBuilder screen, string indent)
        {
            if (o is UIElement element && element.Visibility == Visibility.Collapsed) return;
            switch (o)
            {
                case TextBlock t:
                    if (!string.IsNullOrEmpty(t.Text)) screen.Append(indent + t.Text + "\n");
                    break;
                case TextBox t:
                    screen.Append(indent + "[" + t.Name + ": " + t.Text + "]\n");
                    break;
                case Button b:
                    screen.Append(indent + "(" + b.Name + ": " + b.Content + ")\n");
                    break;
                case ListBox l:
                    int i = 0;
                    foreach (object item in l.ItemsSource)
                    {
                        var line = new StringBuilder();
                        Print(Xaml.Load(l.ItemTemplate, item), line, "");
                        screen.Append(indent + ++i + ". " + line.ToString().TrimEnd().Replace("\n", " | ") + "\n");
                    }
                    break;
                case Map m:
                    screen.Append(indent + "map, centre " + m.Center + "\n");
                    foreach (MapOverlay pin in m.Layers.SelectMany(layer => layer)) screen.Append(indent + "  pin " + pin.Content + " at " + pin.GeoCoordinate + "\n");
                    break;
                case Panel p:
                    foreach (UIElement child in p.Children) Print(child, screen, indent);
                    break;
                case ContentControl c when c.Content != null:
                    Print(c.Content, screen, indent);
                    break;
                case UIElement:
                    screen.Append(indent + "[" + o.GetType().Name + "]\n");
                    break;
            }
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public ApplicationBar ApplicationBar;
        public NavigationService NavigationService { get; } = new();
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        internal void BackKey(CancelEventArgs e) => OnBackKeyPress(e);
    }

    public class PhoneApplicationFrame : ContentControl
    {
        internal Stack<PhoneApplicationPage> Pages = new();

        /// <summary>
        /// Shows the new page at once and calls no OnNavigatedTo or Navigated handler, unlike the
        /// phone's frame, which navigates asynchronously and raises those events.
        /// </summary>
        public bool Navigate(Uri source)
        {
            Assembly app = Application.Current.GetType().Assembly;
            string page = Xaml.Read(app, source.OriginalString.TrimStart('/')).Attribute(Xaml.X + "Class").Value;
            Pages.Push((PhoneApplicationPage)Activator.CreateInstance(app.GetType(page)));
            Content = Pages.Peek();
            return true;
        }

        internal void GoBack()
        {
            Pages.Pop();
            Content = Pages.Peek();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }

    public class ApplicationBar
    {
        public bool IsVisible = true;
        public double Opacity;
        public ApplicationBarMode Mode;
        public List<ApplicationBarMenuItem> Buttons = new(), MenuItems = new();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text = null) { Text = text; }
        public string Text;
        public event EventHandler Click;
        internal void Tap() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        /// <summary>
        /// The icon URI is dropped, unlike the phone's button, which keeps it as its IconUri.
        /// </summary>
        public ApplicationBarIconButton(Uri iconUri) { }
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public Dictionary<string, object> State = new();
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri;
        /// <summary>
        /// Records and prints the address instead of opening the browser as the phone's task does.
        /// </summary>
        public void Show() => Phone.Open(Uri);
    }

    /// <summary>
    /// Records a fixed marker instead of opening the Store review page.
    /// </summary>
    public class MarketplaceReviewTask { public void Show() => Phone.Open("zune:reviewapp"); }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Wireless80211, MobileBroadbandGsm }

    public static class NetworkInterface { public static NetworkInterfaceType NetworkInterfaceType => Phone.Network; }
}

namespace Microsoft.Phone.Maps
{
    public static class MapsSettings { public static MapsApplicationContext ApplicationContext = new(); }

    public class MapsApplicationContext { public string ApplicationId, AuthenticationToken; }
}

namespace Microsoft.Phone.Maps.Controls
{
    public class Map : FrameworkElement
    {
        public GeoCoordinate Center;
        public List<MapLayer> Layers = new();
    }

    public class MapLayer : List<MapOverlay> { }

    public class MapOverlay
    {
        public GeoCoordinate GeoCoordinate;
        public object Content;
    }
}

namespace Microsoft.Phone.Maps.Services
{
    public class MapAddress { public string Street, District, City; }

    public class MapLocation
    {
        public MapLocation Information => this;
        public MapAddress Address;
    }

    public class QueryCompletedEventArgs<T> : EventArgs
    {
        public Exception Error;
        public T Result;
    }

    public class ReverseGeocodeQuery
    {
        static readonly (double Latitude, double Longitude, MapAddress Address)[] Places =
        {
            (21.0285, 105.8522, new() { Street = "Đinh Tiên Hoàng", District = "Hoàn Kiếm", City = "Hà Nội" }),
            (10.7769, 106.7009, new() { Street = "Lê Lợi", District = "Quận 1", City = "Hồ Chí Minh" }),
            (16.0611, 108.2272, new() { Street = "Bạch Đằng", District = "Hải Châu", City = "Đà Nẵng" }),
        };

        public GeoCoordinate GeoCoordinate;
        public event EventHandler<QueryCompletedEventArgs<IList<MapLocation>>> QueryCompleted;

        /// <summary>
        /// Matches only three built-in places whose latitude and longitude differences add up to
        /// under one degree, and never sets Error, where the phone queries its online map service;
        /// 21.0285, 105.8542 gives the Hà Nội address, and 15, 112 gives an empty list.
        /// </summary>
        public void QueryAsync()
        {
            MapLocation[] found = Places.Where(p => Math.Abs(p.Latitude - GeoCoordinate.Latitude) + Math.Abs(p.Longitude - GeoCoordinate.Longitude) < 1).Select(p => new MapLocation { Address = p.Address }).ToArray();
            Deployment.Current.Dispatcher.BeginInvoke(() => QueryCompleted?.Invoke(this, new() { Result = found }));
        }
    }
}

namespace System.Device.Location
{
    /// <summary>
    /// Takes any latitude and longitude unchecked, where the .NET class throws
    /// ArgumentOutOfRangeException outside −90 to 90 or −180 to 180.
    /// </summary>
    public class GeoCoordinate(double latitude, double longitude)
    {
        public double Latitude = latitude, Longitude = longitude;
        public override string ToString() => Latitude + ", " + Longitude;
    }
}

namespace Windows.Devices.Geolocation
{
    public enum PositionStatus { Ready, Initializing, Disabled }

    public class Geolocator
    {
        /// <summary>
        /// Only Ready or Disabled; the phone's Geolocator can also report Initializing, NoData,
        /// NotInitialized and NotAvailable.
        /// </summary>
        public PositionStatus LocationStatus => Phone.Position == null ? PositionStatus.Disabled : PositionStatus.Ready;
        public Task<Geoposition> GetGeopositionAsync() => double.IsNaN(Phone.Position.Latitude) ? throw new TimeoutException() : Task.FromResult(new Geoposition { Coordinate = new() { Latitude = Phone.Position.Latitude, Longitude = Phone.Position.Longitude } });
    }

    public class Geoposition { public Geocoordinate Coordinate; }

    public class Geocoordinate { public double Latitude, Longitude; }
}

namespace Windows.Networking.Connectivity
{
    public class ConnectionProfile { public string ProfileName = Phone.Ssid; }

    public static class NetworkInformation { public static ConnectionProfile GetInternetConnectionProfile() => Phone.Network == NetworkInterfaceType.None ? null : new(); }
}

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>
        /// Records the address and reports success without starting any app.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            Phone.Open(uri);
            return Task.FromResult(true);
        }
    }
}

namespace GoogleAds
{
    public enum AdFormats { Banner }

    public class AdRequest { }

    public class AdEventArgs : EventArgs { }

    public class AdErrorEventArgs : EventArgs { }

    public class AdView : FrameworkElement
    {
        public AdFormats Format;
        public string AdUnitID;
        public event EventHandler<AdEventArgs> ReceivedAd { add { } remove { } }
        public event EventHandler<AdErrorEventArgs> FailedToReceiveAd;
        /// <summary>
        /// Never delivers an ad: LoadAd raises FailedToReceiveAd at once and ReceivedAd handlers
        /// are dropped, unlike the Google Ads control, which requests an ad over the network.
        /// </summary>
        public void LoadAd(AdRequest request) => FailedToReceiveAd?.Invoke(this, new());
    }
}

namespace RateMyApp.Controls
{
    public class FeedbackOverlay : UserControl
    {
        public FeedbackOverlay() { base.Visibility = Visibility.Collapsed; }
        public event EventHandler VisibilityChanged;

        public override Visibility Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
