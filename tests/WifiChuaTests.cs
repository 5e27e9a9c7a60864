/*
 * Drives the Wifi Chùa app end to end through the Phone driver and a local WifiChuaServer, one
 * xUnit test per behaviour. A static constructor starts the server once on a free loopback port
 * and sets WIFICHUA_HOST to its address; each test's constructor then resets the phone's position,
 * network, SSID, opened-address log and the server's campaign. Every message box goes through a
 * callback that logs "caption: text" and answers from a queue the test fills, so tests check both
 * what was said and how replies steer the app. Assertions read the screen as text, the page's
 * named controls and the server's received shares.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;
using Microsoft.Phone.Net.NetworkInformation;
using sdkMapControlWP8CS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WifiChuaTests
{
    readonly List<string> messages = new();
    /// <summary>
    /// Replies for the coming message boxes, in order; once the queue is empty, every box gets OK.
    /// </summary>
    readonly Queue<MessageBoxResult> answers = new();
    /// <summary>
    /// Copied at class load, before any test changes it, so the constructor can put the server's
    /// default campaign back.
    /// </summary>
    static readonly string Campaign = WifiChuaServer.Campaign;

    static WifiChuaTests()
    {
        // Binding port 0 lets the system pick a free port; the listener is stopped again so the
        // server can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        WifiChuaServer.Start(port);
        Environment.SetEnvironmentVariable("WIFICHUA_HOST", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so these resets and the empty message and answer
    /// lists hold at the start of every test.
    /// </summary>
    public WifiChuaTests()
    {
        Phone.Position = new GeoCoordinate(21.0285, 105.8542);
        Phone.Network = NetworkInterfaceType.Wireless80211;
        Phone.Ssid = "Cafe Gió";
        Phone.Opened.Clear();
        WifiChuaServer.Campaign = Campaign;
        Phone.Answer = (text, caption, button) =>
        {
            messages.Add(caption + ": " + text);
            return answers.TryDequeue(out MessageBoxResult answer) ? answer : MessageBoxResult.OK;
        };
    }

    void Launch(params MessageBoxResult[] replies)
    {
        foreach (MessageBoxResult reply in replies) answers.Enqueue(reply);
        Phone.Launch(typeof(App).Assembly);
    }

    /// <summary>
    /// Splits the screen text at line breaks: Lines[0] is "== " with the page's class name, and
    /// since the text ends with a line break the last entry is empty, so Lines[^2] is the last
    /// printed line.
    /// </summary>
    static string[] Lines => Phone.Screen().Split('\n');

    [Fact]
    public void StartListsTheNearestHotspotsFirstWithTheirDecodedPasswords()
    {
        Launch();
        Assert.Equal("1. Highlands Coffee Nhà Thờ | 1 Nhà Thờ, Hàng Trống, Ho... | 511m", Lines[2]);
        Assert.Equal("2. Cộng Cà Phê | 21 Hàng Bè, Hoàn Kiếm | 567m", Lines[3]);
        var wifis = ((ListBox)Phone.Page.FindName("lbObjectsWifi")).ItemsSource.Cast<WifiObject>();
        // The server sends each password as base64 with its first five characters moved to the
        // end, so comparing with the plain passwords checks that the list holds them decoded.
        Assert.Equal(new[] { "highlands2024", "congcaphe", "thuvien123", "lotte@wifi", "caurong2024", "benthanh88" }, wifis.Select(w => w.password));
    }

    [Fact]
    public void WithNoNetworkTheStartSaysSo()
    {
        Phone.Network = NetworkInterfaceType.None;
        Launch();
        Assert.Equal("Không có internet: Vui lòng bật 3G/4G hoặc wifi!", messages.Single());
        Assert.Equal("Không có internet", Lines[2]);
    }

    [Fact]
    public void WithGpsOffTheStartAsksAndCancelEndsTheAppWhileOkOpensTheLocationSettings()
    {
        Phone.Position = null;
        // Cancel on the GPS question closes the app; the second Launch sets Closed back to false,
        // so OK is then checked on a fresh start.
        Launch(MessageBoxResult.Cancel);
        Assert.Equal("GPS: GPS đang tắt! Vui lòng bật lên", messages.Single());
        Assert.True(Phone.Closed);
        Launch(MessageBoxResult.OK);
        Assert.False(Phone.Closed);
        Assert.Equal(new[] { "ms-settings-location:" }, Phone.Opened);
    }

    [Fact]
    public void SearchKeepsTheHotspotsWhoseNameStartsWithTheTextInAnyCase()
    {
        Launch();
        Phone.Type("textBoxSearch", "cH");
        Assert.StartsWith("1. Chợ Bến Thành |", Lines[2]);
        Assert.StartsWith("app bar:", Lines[3]);
    }

    [Fact]
    public void PickingCopiesThePasswordAndFromTheSecondPickShowsItWhereOkOpensTheWifiSettings()
    {
        Launch();
        // Tap(1) sets SelectedIndex to 0, the first hotspot; only the second pick brings a message
        // box.
        Phone.Tap(1);
        Assert.Equal("highlands2024", Clipboard.GetText());
        Assert.Empty(messages);
        Phone.Tap(2);
        Assert.Equal("congcaphe", Clipboard.GetText());
        Assert.Equal("Cộng Cà Phê: - Mật khẩu: congcaphe (ĐÃ COPY)\n- Địa chỉ: 21 Hàng Bè, Hoàn Kiếm\n- Khoảng cách: 567m", messages.Single());
        Assert.Equal(new[] { "ms-settings-wifi:" }, Phone.Opened);
    }

    [Fact]
    public void ShareSendsTheWifiPasswordForReviewOnlyOnWifiAndWhenItIsLongEnough()
    {
        Phone.Network = NetworkInterfaceType.MobileBroadbandGsm;
        Launch();
        Phone.AppBar(1);
        Assert.Equal(": Vui lòng kết nối wifi và bật GPS", messages.Single());
        Phone.Network = NetworkInterfaceType.Wireless80211;
        Phone.Ssid = null;
        Phone.AppBar(1);
        Phone.Ssid = "Cafe Gió";
        Phone.AppBar(1);
        Assert.Contains("-- popup\n  Chia sẻ mật khẩu wifi\n  Cafe Gió\n", Phone.Screen());
        Phone.Click("btnCancel");
        Assert.DoesNotContain("popup", Phone.Screen());
        Phone.AppBar(1);
        // "abc 1234" has the eight characters needed but holds a space, so it is refused and
        // nothing reaches the server.
        Phone.Type("tbx", "abc 1234");
        Phone.Click("btnOK");
        Assert.Equal("Vui lòng kiểm tra lại: Mật khẩu phải có ít nhất 8 ký tự và không có khoảng trắng", messages.Last());
        Assert.Empty(WifiChuaServer.Shares);
        Phone.Type("tbx", "matkhau123");
        Phone.Click("btnOK");
        Assert.StartsWith("Lời cảm ơn: Cảm ơn bạn đã chia sẻ", messages.Last());
        // The address comes from ReverseGeocodeQuery's fixed places: 21.0285, 105.8542 lies 0 +
        // 0.002 degrees from the Hà Nội place, under the limit of 1.
        Assert.Equal("Cafe Gió | matkhau123 | Đinh Tiên Hoàng Hoàn Kiếm Hà Nội | 21.0285, 105.8542", WifiChuaServer.Shares.Single());
        Assert.DoesNotContain("popup", Phone.Screen());
    }

    [Fact]
    public void WithNoFixOrNoAddressTheAppStaysOpenAndSaysSoAndSendsNoShare()
    {
        // A NaN latitude makes Geolocator throw TimeoutException, so no position fix is obtained.
        Phone.Position = new GeoCoordinate(double.NaN, 0);
        Launch();
        Assert.Equal("GPS không xác định được vị trí", Lines[2]);
        // Latitude 15, longitude 112 is more than one summed degree from all three fixed geocoder
        // places (Đà Nẵng is 1.06 + 3.77 away), so no address is found and the share is not sent.
        Phone.Position = new GeoCoordinate(15, 112);
        Phone.AppBar(4);
        Phone.AppBar(1);
        Phone.Type("tbx", "matkhau123");
        Phone.Click("btnOK");
        Assert.StartsWith("Chưa gửi được:", messages.Single());
        Assert.False(Phone.Closed);
    }

    [Fact]
    public void FacebookOpensThePage()
    {
        Launch();
        Phone.AppBar(2);
        Assert.Equal(new[] { "https://www.facebook.com/ExamplePage" }, Phone.Opened);
    }

    [Fact]
    public void RefreshShowsTheHotspotsNearTheNewPositionAndWithGpsOffCancelSaysSo()
    {
        Launch();
        Phone.Position = new GeoCoordinate(10.7769, 106.7009);
        Phone.AppBar(4);
        Assert.StartsWith("1. Chợ Bến Thành |", Lines[2]);
        Phone.Position = null;
        answers.Enqueue(MessageBoxResult.Cancel);
        Phone.AppBar(4);
        Assert.Equal("GPS: GPS đang tắt! Vui lòng bật lên", messages.Last());
        Assert.Contains("Chưa bật GPS", Lines);
        Assert.False(Phone.Closed);
    }

    [Fact]
    public void BackShowsTheCampaignOrAsksBeforeTheAppCloses()
    {
        void Back(string campaign, MessageBoxResult answer)
        {
            WifiChuaServer.Campaign = campaign;
            Launch();
            answers.Enqueue(answer);
            Phone.Back();
        }
        Back("{\"flag\":\"1\",\"title\":\"Quán mới\",\"content\":\"Ghé thăm nhé\",\"link\":\"https://example.com/\"}", MessageBoxResult.OK);
        Assert.Equal("Quán mới: Ghé thăm nhé", messages.Last());
        Back(Campaign, MessageBoxResult.OK);
        Assert.Equal("Cảm ơn bạn đã sử dụng: Hãy rate 5* để khích lệ chúng tôi phát triển tốt hơn nữa nhé!", messages.Last());
        // Opened is cleared only in the constructor, so it holds the addresses from both earlier
        // Back calls in order.
        Assert.Equal(new[] { "https://example.com/", "zune:reviewapp" }, Phone.Opened);
        Back(Campaign, MessageBoxResult.Cancel);
        Assert.True(Phone.Closed);
        Back("", MessageBoxResult.Cancel);
        Assert.Equal("Xác nhận thoát: Bạn thực sự muốn thoát ứng dụng?", messages.Last());
        Assert.False(Phone.Closed);
    }

    [Fact]
    public void NoAdIsReceivedSoTheAdAreaIsHiddenAndTheListTakesItsSpace()
    {
        Launch();
        Assert.Equal(Visibility.Collapsed, ((UIElement)Phone.Page.FindName("admob")).Visibility);
        // The AdView never receives an ad, so the ad area should end collapsed and the list's
        // margin zero.
        Assert.Equal(new Thickness(0, 0, 0, 0), ((FrameworkElement)Phone.Page.FindName("lbObjectsWifi")).Margin);
    }

    [Fact]
    public void TheRatingOverlayHidesTheAppBarWhileItShows()
    {
        Launch();
        Phone.Show("FeedbackOverlay", true);
        Assert.False(Phone.Page.ApplicationBar.IsVisible);
        Phone.Show("FeedbackOverlay", false);
        Assert.True(Phone.Page.ApplicationBar.IsVisible);
    }

    [Fact]
    public void MapShowsAPinAtEachHotspotAroundThePhoneOnceTheListHasLoaded()
    {
        Phone.Network = NetworkInterfaceType.None;
        Launch();
        Phone.AppBar(3);
        Assert.IsType<MainListWifi>(Phone.Page);
        Phone.Network = NetworkInterfaceType.Wireless80211;
        Launch();
        Phone.AppBar(3);
        // Lines[..3] is the header, the centre line and the first pin, since Print writes a map's
        // centre before its pins.
        Assert.Equal(new[] { "== MapPage", "map, centre 21.0285, 105.8542", "  pin Highlands Coffee Nhà Thờ at 21.0289, 105.8493" }, Lines[..3]);
        Assert.Equal("  pin Cầu Rồng at 16.0612, 108.2272", Lines[6]);
        Phone.Back();
        Assert.IsType<MainListWifi>(Phone.Page);
    }

    [Fact]
    public void TheFaqPageOpensFromTheMenuWithItsQuestions()
    {
        Launch();
        Phone.Menu(1);
        Assert.Equal(new[] { "== QuestionAndAnser", "Câu hỏi thường gặp", "Mật khẩu wifi ở đây từ đâu ra?" }, Lines[..3]);
    }

    [Fact]
    public void PickingEnglishGivesTheListPageItsAppBarInEnglish()
    {
        Launch();
        Phone.Menu(2);
        Phone.Click("btnEnglish");
        Assert.IsType<MainListWifi>(Phone.Page);
        // Lines[^2] is the app bar line, printed last; its buttons are in English while the menu
        // keeps its Vietnamese texts.
        Assert.Equal("app bar: share | facebook | map | refresh; menu: Câu hỏi thường gặp | Ngôn ngữ", Lines[^2]);
    }
}
