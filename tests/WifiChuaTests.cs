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
    readonly Queue<MessageBoxResult> answers = new();

    static WifiChuaTests()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        WifiChuaServer.Start(port);
        Environment.SetEnvironmentVariable("WIFICHUA_HOST", "http://127.0.0.1:" + port);
    }

    public WifiChuaTests()
    {
        Phone.Position = new GeoCoordinate(21.0285, 105.8542);
        Phone.Network = NetworkInterfaceType.Wireless80211;
        Phone.Ssid = "Cafe Gió";
        Phone.Opened.Clear();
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

    static string[] Lines => Phone.Screen().Split('\n');

    [Fact]
    public void StartListsTheNearestHotspotsFirstWithTheirDecodedPasswords()
    {
        Launch();
        Assert.Equal("1. Highlands Coffee Nhà Thờ | 1 Nhà Thờ, Hàng Trống, Ho... | 511m", Lines[2]);
        Assert.Equal("2. Cộng Cà Phê | 21 Hàng Bè, Hoàn Kiếm | 567m", Lines[3]);
        var wifis = ((ListBox)Phone.Page.FindName("lbObjectsWifi")).ItemsSource.Cast<WifiObject>();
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
        Launch(MessageBoxResult.Cancel);
        Assert.Equal("GPS: GPS đang tắt! Vui lòng bật lên", messages.Single());
        Assert.True(Phone.Closed);
        Launch(MessageBoxResult.OK);
        Assert.False(Phone.Closed);
        Assert.Equal(new[] { "ms-settings-location:" }, Phone.Opened);
    }
}
