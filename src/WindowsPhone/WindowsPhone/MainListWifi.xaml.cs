/*
 * Shows a list of nearby Wi-Fi hotspots and their passwords, found from the device's GPS position,
 * and lets the user search the list, copy a password, open the map, or share the current network's
 * password. The constructor and the Refresh button check the network and GPS, then call
 * GetLocation. GetLocation stores currentLocation and calls ShowLocation, which reverse-geocodes
 * the position into the address field and starts two downloads. DownloadCompleted decodes and
 * formats the hotspot JSON and binds it to the list through a filtered collection view.
 * DownloadAdsCompleted fills the Ads field, which then decides what happens when the back key is
 * pressed.
 */
using GoogleAds;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Services;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Device.Location;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using Windows.Devices.Geolocation;
using Windows.Networking.Connectivity;
using Windows.System;
using sdkMapControlWP8CS.Resources;



namespace sdkMapControlWP8CS
{
    public partial class MainListWifi : PhoneApplicationPage
    {
        /// <summary>
        /// Suppresses the password dialog for the first list selection after a load;
        /// Button_Click_Refresh sets it back to true before reloading.
        /// </summary>
        private bool firstRun = true;
        /// <summary>
        /// Null until GetLocation succeeds; ShowLocation, sharing and the map button all depend on
        /// it.
        /// </summary>
        GeoCoordinate currentLocation;
        // A query object.
        MapAddress address;
        /// <summary>
        /// Declared on the page but not read or assigned by any method on this page.
        /// </summary>
        private MapLayer locationLayer;
        /// <summary>
        /// Base URL for share requests, taken from the WIFICHUA_HOST environment variable and
        /// falling back to a fixed host when that variable is unset.
        /// </summary>
        string ip_host_share = Environment.GetEnvironmentVariable("WIFICHUA_HOST") ?? "http://203.0.113.10";
        /// <summary>
        /// Base URL for the hotspot list and ads requests; it is resolved the same way as
        /// ip_host_share.
        /// </summary>
        string ip_host = Environment.GetEnvironmentVariable("WIFICHUA_HOST") ?? "http://203.0.113.10";
        /// <summary>
        /// Raw JSON from the last successful list download, kept so Button_Click_Map can hand it to
        /// the map page unchanged.
        /// </summary>
        string strAllWifi;
        /// <summary>
        /// Stays null until the first successful download; the search and map handlers check it
        /// before acting.
        /// </summary>
        List<WifiObject> lstWifiObjects = null;
        /// <summary>
        /// Stays null unless the ads download succeeds; OnBackKeyPress switches its behaviour on
        /// whether it is set.
        /// </summary>
        Ads Ads = null;
        /// <summary>
        /// Filter delegate that DownloadCompleted attaches to textListViewSource after each
        /// successful load.
        /// </summary>
        FilterEventHandler _searchFilter;
        // Constructor
        public MainListWifi()
        {
            InitializeComponent();
            // Hides the application bar while the feedback overlay is visible so the two do not
            // overlap.
            FeedbackOverlay.VisibilityChanged += FeedbackOverlay_VisibilityChanged;
            BuildLocalizedApplicationBar();
            // Starts as disabled so that if checkGps throws, the catch block skips every
            // GPS-specific message.
            int GPSStatus = Constants.intGPSDisable;
            bool checkNetworkFlag = false;
            //Check GPS and Network
            try
            {
                GPSStatus = checkGps();
                checkNetworkFlag = checkNetwork();
                if (checkNetworkFlag)
                {
                    // Ads load only when a connection exists; GetLocation then runs
                    // asynchronously, and its own failures are caught inside it, not here.
                    loadAds();
                    if (GPSStatus != Constants.intGPSDisable)
                    {
                        GetLocation();
                    }
                    else
                    {
                        // OK opens the system location settings; Cancel closes the app, because
                        // the page cannot work without GPS.
                        if (MessageBox.Show(Constants.stringGPSDisable + "! Vui lòng bật lên", "GPS", MessageBoxButton.OKCancel) == MessageBoxResult.OK) openLocationSetting();
                        else Application.Current.Terminate();
                    }
                }
                else
                {
                    MessageBox.Show("Vui lòng bật 3G/4G hoặc wifi!", "Không có internet", MessageBoxButton.OK);
                    tbMessage.Text = "Không có internet";
                }
            }
            catch
            {
                // Picks the message from whatever state was reached before the exception; a
                // failure inside checkNetwork leaves the flag false and shows the no-internet
                // message.
                if (checkNetworkFlag)
                {
                    if (GPSStatus != Constants.intGPSDisable)
                    {
                        if (GPSStatus == Constants.intGPSReady) MessageBox.Show(Constants.stringGPSReady + "! Vui lòng chọn lại");
                        else if (GPSStatus == Constants.intGPSInitializing) MessageBox.Show(Constants.stringGPSInitializing + "! Vui lòng chờ");
                        else if (GPSStatus == Constants.intGPSOther) MessageBox.Show(Constants.stringGPSOther + "! Vui lòng khởi động lại ứng dụng");
                    }
                }
                else
                {
                    MessageBox.Show("Vui lòng bật 3G/4G hoặc wifi!", "Không có internet", MessageBoxButton.OK);
                    tbMessage.Text = "Không có internet";
                }
            }

        }

        void FeedbackOverlay_VisibilityChanged(object sender, EventArgs e)
        {
            // ApplicationBar can be null before BuildLocalizedApplicationBar has run, so the
            // visibility toggle is guarded.
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = FeedbackOverlay.Visibility != Visibility.Visible;
            }
        }

        /// <summary>
        /// Back-key behaviour depends on the downloaded Ads. Flag "1" offers the ad link and flag
        /// "2" asks for a store rating; in both, Cancel terminates the app and OK lets the back
        /// navigation continue. Any other flag does nothing extra. With no Ads, the user confirms
        /// exit and declining cancels the navigation.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (Ads != null)
            {
                if (Ads.flag.Equals("1"))
                {
                    if (MessageBox.Show(Ads.content, Ads.title, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        WebBrowserTask webBrowserTask = new WebBrowserTask();
                        // Ads.link must be an absolute URI; otherwise the Uri constructor throws.
                        webBrowserTask.Uri = new Uri(Ads.link, UriKind.Absolute);
                        webBrowserTask.Show();
                    }
                    else Application.Current.Terminate();
                }
                else if (Ads.flag.Equals("2"))
                {
                    if (MessageBox.Show("Hãy rate 5* để khích lệ chúng tôi phát triển tốt hơn nữa nhé!", "Cảm ơn bạn đã sử dụng", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        MarketplaceReviewTask tsk = new MarketplaceReviewTask();
                        tsk.Show();
                    }
                    else Application.Current.Terminate();
                }
            }
            else
            {
                if (MessageBox.Show("Bạn thực sự muốn thoát ứng dụng?", "Xác nhận thoát", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                }
            }
        }

        // Sample code for building a localized ApplicationBar
        private void BuildLocalizedApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            ApplicationBar = new ApplicationBar();
            // Slight transparency, so content under the bar stays partly visible.
            ApplicationBar.Opacity = 0.9;
            // Mở rộng for more buttons
            ApplicationBar.Mode = ApplicationBarMode.Default;

            // Create a new button and set the text value to the localized string from AppResources.
            ApplicationBarIconButton appBarButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/appbar.share.png", UriKind.Relative));
            appBarButton.Text = AppResources.AppBarToggleShareWifiButtonText;
            appBarButton.Click += Button_Click_Share;
            // Buttons appear in the order they are added: share, Facebook, map, refresh.
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/facebook.png", UriKind.Relative));
            appBarButton.Text = AppResources.AppBarToggleFacebookButtonText;
            appBarButton.Click += Button_Click_Facebook;
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/map.gps.png", UriKind.Relative));
            appBarButton.Text = AppResources.AppBarToggleMapButtonText;
            appBarButton.Click += Button_Click_Map;
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/refresh.png", UriKind.Relative));
            appBarButton.Text = AppResources.AppBarToggleRefreshButtonText;
            appBarButton.Click += Button_Click_Refresh;
            ApplicationBar.Buttons.Add(appBarButton);

            // Menu items open the FAQ and language pages through the handlers below.
            ApplicationBarMenuItem appBarMenuItem_FAQ = new ApplicationBarMenuItem("Câu hỏi thường gặp");
            appBarMenuItem_FAQ.Click += QuestionAndAnswer;
            ApplicationBar.MenuItems.Add(appBarMenuItem_FAQ);

            ApplicationBarMenuItem appBarMenuItem_Language = new ApplicationBarMenuItem("Ngôn ngữ");
            appBarMenuItem_Language.Click += Language;
            ApplicationBar.MenuItems.Add(appBarMenuItem_Language);
        }

        private void QuestionAndAnswer(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/QuestionAndAnser.xaml", UriKind.Relative));
        }

        private void Language(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Language.xaml", UriKind.Relative));
        }

        public void loadAds()
        {
            // Runs on the UI dispatcher because the ad view is added to the admob panel, a visual
            // element.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                AdView adView = new AdView
                {
                    Format = AdFormats.Banner,
                    AdUnitID = "<ad-unit-id>"
                };

                adView.ReceivedAd += OnAdReceived;
                adView.FailedToReceiveAd += OnFailedToReceiveAd;

                // The view goes into the admob container before LoadAd, so a received banner has a
                // place to display.
                admob.Children.Add(adView);
                AdRequest adRequest = new AdRequest();
                adView.LoadAd(adRequest);
            });
        }

        private void OnAdReceived(object sender, AdEventArgs e)
        {
        }

        /// <summary>
        /// On failure the ad area is removed and collapsed, and the list margin is zeroed so the
        /// list can take the space the banner would have used.
        /// </summary>
        private void OnFailedToReceiveAd(object sender, AdErrorEventArgs errorCode)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                (sender as AdView).FailedToReceiveAd -= OnFailedToReceiveAd;
                admob.Children.Clear();
                admob.Visibility = System.Windows.Visibility.Collapsed;

                lbObjectsWifi.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            });
        }
        private enum ToggleStatus
        {
            ToggledOff,
            ToggledOn
        };

        /// <summary>
        /// Repeats the constructor's checks, but a disabled GPS with Cancel only sets a status
        /// message, and any exception terminates the app.
        /// </summary>
        public void Button_Click_Refresh(object sender, EventArgs e)
        {
            int GPSStatus = checkGps();
            bool checkNetworkFlag = checkNetwork();
            try
            {
                if (checkNetworkFlag)
                {
                    if (GPSStatus != Constants.intGPSDisable)
                    {
                        // Reset so the first selection after the reload does not open the password
                        // dialog.
                        firstRun = true;
                        GetLocation();
                    }
                    else
                    {
                        if (MessageBox.Show(Constants.stringGPSDisable + "! Vui lòng bật lên", "GPS", MessageBoxButton.OKCancel) == MessageBoxResult.OK) openLocationSetting();
                        else tbMessage.Text = "Chưa bật GPS";
                    }
                }
                else
                {
                    MessageBox.Show("Vui lòng bật 3G/4G hoặc wifi!", "Không có internet", MessageBoxButton.OK);
                    tbMessage.Text = "Không có internet";
                }
            }
            catch
            {
                Application.Current.Terminate();
            }
        }

        /// <summary>
        /// async void: the launch result is not awaited by callers, and the page continues while
        /// the settings app opens.
        /// </summary>
        private async void openLocationSetting()
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings-location:"));
        }

        private async void openWifiSetting()
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings-wifi:"));
        }

        /// <summary>
        /// Reads the password from the button's Tag and the title from its Name. The Tag text goes
        /// to the clipboard unchanged, while the message shows it passed through decodePassword.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            String strPass = ((Button)sender).Tag.ToString();
            String strName = ((Button)sender).Name.ToString();
            Clipboard.SetText(strPass);
            MessageBox.Show("Mật khẩu: " + decodePassword(strPass) + " (ĐÃ COPY)", strName, MessageBoxButton.OK);
        }

        /// <summary>
        /// Moves the last five characters to the front, moves any '=' padding to the end, then
        /// Base64-decodes to UTF-8. Example: "xyzabcde" becomes "abcdexyz" before the padding step.
        /// Every "==" is removed wherever it appears and a single "==" is appended; otherwise every
        /// "=" is removed and one is appended. Input shorter than five characters, or invalid
        /// Base64, throws inside the try and yields "".
        /// </summary>
        private string decodePassword(string paramString)
        {
            string results = "";
            try
            {
                string padString = paramString.Substring(paramString.Length - 5, 5);
                string decodeString = paramString.Substring(0, paramString.Length - 5);
                string decode = padString + decodeString;
                if (decode.Contains("=="))
                {
                    decode = decode.Replace("==", "") + "==";
                }
                else if (decode.Contains("="))
                {
                    decode = decode.Replace("=", "") + "=";
                }
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                byte[] bytes = Convert.FromBase64String(decode);
                results = encoding.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller receives the empty string set above.
                Console.WriteLine(ex.ToString());
            }
            return results;
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, so each char becomes two bytes.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            return Encoding.Unicode.GetBytes(str);
        }

        /// <summary>
        /// Runs when the map control loads, so the Maps credentials are set before the map is used.
        /// </summary>
        void sampleMap_Loaded(object sender, RoutedEventArgs e)
        {
            // Set the map authentication token. This is also where your
            // applicationId variable would be best situated, instead of
            // putting it into the XAML directly as before.
            Microsoft.Phone.Maps.MapsSettings.ApplicationContext.ApplicationId = "<applicationid>";
            Microsoft.Phone.Maps.MapsSettings.ApplicationContext.AuthenticationToken = "<authenticationtoken>";
        }

        /// <summary>
        /// Requests hotspots near currentLocation, signed with getSecurityKey(latitude +
        /// longitude). It also starts a reverse-geocode query and the ads download. Nothing happens
        /// when there is no location yet.
        /// </summary>
        private void ShowLocation()
        {
            WebClient proxy = new WebClient();
            if (currentLocation != null)
            {
                // Replaces a comma decimal separator with a dot so the query string is the same
                // under every culture, e.g. "106,66" becomes "106.66".
                string longitude = currentLocation.Longitude.ToString().Replace(",", ".");
                string latitude = currentLocation.Latitude.ToString().Replace(",", ".");
                // The sk value is the lowercased HMAC of the same latitude and longitude strings
                // sent in the URL; uuid is a fresh GUID on every call.
                string url = ip_host + "/WS_WifiChua/server.php?getUser&format=json&lat=" + latitude + "&lng=" + longitude + "&sk=" + getSecurityKey(latitude + longitude).ToLower() + "&uuid=" + Guid.NewGuid();
                // Make a reverse geocode query for the current location.
                ReverseGeocodeQuery myQuery = new ReverseGeocodeQuery { GeoCoordinate = currentLocation };

                // Register for the event called when the query has completed.
                myQuery.QueryCompleted += delegate (object s, QueryCompletedEventArgs<IList<MapLocation>> ee)
                {
                    // On error or no match, address keeps its previous value, which may be null;
                    // Button_Click_Share checks for that.
                    if (ee.Error != null || ee.Result.Count == 0)
                    {
                        return;
                    }
                    // Assume that the first result is the best.
                    address = ee.Result[0].Information.Address;
                };

                // Run the query.
                myQuery.QueryAsync();
                proxy.DownloadStringAsync(new Uri(url));
                proxy.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadCompleted);
                getAppAds();

            }
        }
        /// <summary>
        /// Fetches the back-key prompt configuration; DownloadAdsCompleted turns the reply into the
        /// Ads field.
        /// </summary>
        private void getAppAds()
        {
            WebClient proxy = new WebClient();
            string url = ip_host + "/WS_WifiChua/ads_wifi_chua_wp.php";
            proxy.DownloadStringAsync(new Uri(url));
            proxy.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadAdsCompleted);
        }

        /// <summary>
        /// Parses the hotspot JSON into lstWifiObjects, decodes each password, formats distance and
        /// address, and rebinds the list. Any exception, including a null Result or an address that
        /// is null, is logged and leaves the old list in place.
        /// </summary>
        void DownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    strAllWifi = e.Result;

                    lstWifiObjects = JsonConvert.DeserializeObject<List<WifiObject>>(strAllWifi);
                    foreach (var obj in lstWifiObjects)
                    {
                        obj.password = decodePassword(obj.password);
                        // Rounds the server value to three decimals and multiplies by 1000 for
                        // display in metres; for example 0.12345 becomes 0.123 and then about 123,
                        // shown with an "m" suffix.
                        obj.distance = Math.Round(obj.distance, 3) * 1000;
                        obj.strDistance = obj.distance + "m";
                        // Only addresses of 25 or more characters get a shortAddress: the first 25
                        // characters plus "..." (a 25-character address also gets the suffix).
                        // Shorter ones leave shortAddress as the object has it.
                        if (obj.address.Length >= 25)
                        {
                            obj.shortAddress = obj.address.Substring(0, 25) + "...";
                        }
                    }
                    tbMessage.Text = "";
                    ObservableCollection<WifiObject> fullWifiCollection = new ObservableCollection<WifiObject>(lstWifiObjects);

                    _searchFilter = new FilterEventHandler(onSearchResultsFiltering);
                    // Setting Source to null first forces the view to rebuild from the new
                    // collection.
                    textListViewSource.Source = null;
                    textListViewSource.Source = fullWifiCollection;
                    textListViewSource.Filter += _searchFilter;

                    // The list gets the unfiltered collection as its DataContext as well as the
                    // filtered view source.
                    lbObjectsWifi.DataContext = fullWifiCollection;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Loi tai DownloadCompleted: " + ex);
            }
        }
        void ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {

        }
        /// <summary>
        /// On error, Ads keeps its previous value, so the back key keeps its earlier behaviour.
        /// </summary>
        void DownloadAdsCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    Ads = JsonConvert.DeserializeObject<Ads>(e.Result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Loi tai DownloadAdsCompleted: " + ex);
            }
        }

        /// <summary>
        /// Refreshing before any data has loaded would have no view to filter, so the call is
        /// skipped until the list exists.
        /// </summary>
        private void textBoxSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if ((null != lstWifiObjects) && (lstWifiObjects.Count > 0))
            {
                // Check your data send from background thread take time then use dispatcher
                Dispatcher.BeginInvoke(prepareFilteredList);
            }
        }

        private void prepareFilteredList()
        {
            // Added below method of CollectionViewSource to refresh filter self.
            textListViewSource.View.Refresh();
        }

        /// <summary>
        /// Matching is a case-insensitive prefix test of SearchText against the search box. An
        /// empty box matches every item, and typing "CA" keeps "Cafe 1" but drops "My Cafe". Items
        /// that are not WifiObject keep the default Accepted value.
        /// </summary>
        private void onSearchResultsFiltering(object sender, FilterEventArgs e)
        {
            WifiObject obj = e.Item as WifiObject;
            if (null != obj)
            {
                if (obj.SearchText.ToUpper().StartsWith(string.Format("{0}", textBoxSearch.Text).ToUpper()))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }

            }
        }
        /// <summary>
        /// async void: callers continue at once, and any failure while getting or using the
        /// position only shows the generic GPS message.
        /// </summary>
        private async void GetLocation()
        {
            try
            {
                Windows.Devices.Geolocation.Geolocator geol = new Windows.Devices.Geolocation.Geolocator();

                Windows.Devices.Geolocation.Geoposition pos = await geol.GetGeopositionAsync();
                // Stored before ShowLocation runs, because ShowLocation does nothing while the
                // location is null.
                currentLocation = CoordinateConverter.ConvertGeocoordinate(pos.Coordinate);
                tbMessage.Text = "Đang tìm các điểm phát Wifi gần nhất";
                ShowLocation();
            }
            catch
            {
                tbMessage.Text = Constants.stringGPSOther;
            }
        }

        /// <summary>
        /// Returns true for any connection type other than None, cellular included.
        /// </summary>
        private bool checkNetwork()
        {
            if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the active interface is Wi-Fi; sharing needs this because the SSID comes
        /// from the connection profile.
        /// </summary>
        private bool checkWifiConected()
        {
            if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps Geolocator.LocationStatus onto the Constants codes: Ready, Initializing and
        /// Disabled each have a code, and any other status falls back to intGPSOther.
        /// </summary>
        private int checkGps()
        {
            Geolocator geol = new Geolocator();
            if (geol.LocationStatus == PositionStatus.Ready)
            {
                return Constants.intGPSReady;
            }
            else if (geol.LocationStatus == PositionStatus.Initializing)
            {
                return Constants.intGPSInitializing;
            }
            else if (geol.LocationStatus == PositionStatus.Disabled)
            {
                return Constants.intGPSDisable;
            }
            return Constants.intGPSOther;
        }

        /// <summary>
        /// Set while the share popup is in use so repeated taps do not open a second popup; every
        /// close path resets it.
        /// </summary>
        bool showDialog = false;
        private void Button_Click_Share(object sender, EventArgs e)
        {
            if (!showDialog)
            {
                showDialog = true;
                string SSID = "";
                string fullAddress = "";

                // Sharing needs Wi-Fi (for the SSID), GPS not disabled, and a known location for
                // the coordinates.
                if (checkWifiConected() && checkGps() != Constants.intGPSDisable && currentLocation != null)
                {
                    Popup popup = new Popup();
                    popup.Height = 300;
                    popup.Width = 400;
                    popup.VerticalOffset = 10;

                    WindowsPhoneControl1 control = new WindowsPhoneControl1();
                    popup.Child = control;
                    // The popup opens only once a connection profile name is found to use as the
                    // SSID; otherwise it stays closed and showDialog is reset.
                    popup.IsOpen = false;

                    ConnectionProfile profile = NetworkInformation.GetInternetConnectionProfile();
                    if ((null != profile) && (profile.ProfileName != null))
                    {
                        SSID = profile.ProfileName;

                        control.tblox.Text = SSID;
                        // Street, District and City are joined with spaces, skipping empty parts;
                        // an empty Street leaves a leading space, e.g. " District City".
                        if (address != null && !address.Street.Equals(""))
                        {
                            fullAddress = address.Street;
                        }
                        if (address != null && !address.District.Equals(""))
                        {
                            fullAddress = fullAddress + " " + address.District;
                        }
                        if (address != null && !address.City.Equals(""))
                        {
                            fullAddress = fullAddress + " " + address.City;
                        }

                        popup.IsOpen = true;
                    }
                    else showDialog = false;
                    // Rejects text shorter than 8 characters or with fewer than 8 non-space
                    // characters; for example "1234 567" has 8 characters but only 7 without
                    // spaces, so it is rejected.
                    control.btnOK.Click += (s, args) =>
                    {
                        if (control.tbx.Text.Length < 8 || control.tbx.Text.Replace(" ", "").Length < 8)
                        {
                            MessageBox.Show("Mật khẩu phải có ít nhất 8 ký tự và không có khoảng trắng", "Vui lòng kiểm tra lại", MessageBoxButton.OK);
                            return;
                        }

                        showDialog = false;
                        popup.IsOpen = false;

                        WebClient proxy = new WebClient();

                        string longitude = currentLocation.Longitude.ToString().Replace(",", ".");
                        string latitude = currentLocation.Latitude.ToString().Replace(",", ".");
                        // The request is sent only when an address was built; without one the
                        // popup still closes and the user is told to retry.
                        if (!fullAddress.Equals(""))
                        {
                            MessageBox.Show("Cảm ơn bạn đã chia sẻ ^^. Mật khẩu sẽ sớm được duyệt và được đưa lên", "Lời cảm ơn", MessageBoxButton.OK);
                            // SSID, password and address are URI-escaped. The sk value is the
                            // lowercased HMAC of SSID + latitude + longitude, and uuid is a fresh
                            // GUID.
                            string url = ip_host_share + "/WS_WifiChua/share2.php?sharePass&wifiName=" + Uri.EscapeDataString(SSID) + "&lat=" + latitude + "&password=" + Uri.EscapeDataString(control.tbx.Text) + "&lng=" + longitude + "&address=" + Uri.EscapeDataString(fullAddress) + "&sk=" + getSecurityKey(SSID + latitude + longitude).ToLower() + "&uuid=" + Guid.NewGuid();
                            proxy.DownloadStringAsync(new Uri(url));
                            proxy.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ShareCompleted);
                        }
                        else MessageBox.Show("Chưa xác định được địa chỉ của bạn, mật khẩu chưa được gửi. Vui lòng thử lại sau", "Chưa gửi được", MessageBoxButton.OK);
                    };
                    control.btnCancel.Click += (s, args) =>
                    {
                        showDialog = false;
                        popup.IsOpen = false;
                    };
                }
                else
                {
                    showDialog = false;
                    MessageBox.Show("Vui lòng kết nối wifi và bật GPS");
                }
            }


        }

        /// <summary>
        /// Opens the fixed Facebook page in the system browser.
        /// </summary>
        private void Button_Click_Facebook(object sender, EventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();

            webBrowserTask.Uri = new Uri("https://www.facebook.com/ExamplePage", UriKind.Absolute);

            webBrowserTask.Show();
        }

        /// <summary>
        /// Passes the raw JSON and coordinates to MapPage through application state, and only when
        /// a non-empty list has loaded. The coordinates are stored with ToString, without the dot
        /// replacement used in the URLs.
        /// </summary>
        private void Button_Click_Map(object sender, EventArgs e)
        {
            if ((null != lstWifiObjects) && (lstWifiObjects.Count > 0))
            {
                PhoneApplicationService.Current.State["strAllWifi"] = strAllWifi;
                PhoneApplicationService.Current.State["latitude"] = currentLocation.Latitude.ToString();
                PhoneApplicationService.Current.State["longitude"] = currentLocation.Longitude.ToString();
                NavigationService.Navigate(new Uri("/MapPage.xaml", UriKind.Relative));
            }
        }

        private void lbObjectsWifi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 at the end fires this handler again, and this check
            // makes that second call do nothing.
            if (lbObjectsWifi.SelectedIndex > -1)
            {
                String strPass = ((WifiObject)e.AddedItems[0]).password;
                String strName = ((WifiObject)e.AddedItems[0]).name;
                // The password is copied on every selection, including the first one, which shows
                // no dialog.
                Clipboard.SetText(strPass);
                if (!firstRun)
                {
                    if (MessageBox.Show(
                    "- Mật khẩu: " + strPass + " (ĐÃ COPY)" + "\n" +
                    "- Địa chỉ: " + ((WifiObject)e.AddedItems[0]).address + "\n" +
                    "- Khoảng cách: " + ((WifiObject)e.AddedItems[0]).distance + "m", strName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // OK in the dialog opens the system Wi-Fi settings so the user can paste
                        // the copied password.
                        openWifiSetting();
                    }
                }
                else
                {
                    firstRun = false;
                }
                lbObjectsWifi.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Returns the HMAC-SHA1 of the UTF-8 input as 40 uppercase hex characters, two per hash
        /// byte; callers lowercase it before putting it in a URL.
        /// </summary>
        private string getSecurityKey(string str)
        {
            String SECURITY_KEY_SHARE = "<security-key>";

            Encoding encoding = Encoding.UTF8;
            System.Security.Cryptography.HMACSHA1
              hmac = new System.Security.Cryptography.HMACSHA1(encoding.GetBytes(SECURITY_KEY_SHARE));

            // The return value is not used; the result is read afterwards from hmac.Hash.
            hmac.ComputeHash(encoding.GetBytes(str));
            string hashFinal = "";
            foreach (byte item in hmac.Hash)
            {
                hashFinal += (item.ToString("X2"));
            }
            return hashFinal;
        }
    }
}
