// Stand-in: the phone's part. Starts Wifi Chùa on the stand-in platform (stubs/Phone) and takes typed commands.
// Arguments: the GPS position "lat,lng" (or "off"), the network (wifi, cellular or none), the SSID of the Wi-Fi.
using System;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone;
using Microsoft.Phone.Net.NetworkInformation;

string[] position = args[0].Split(',');
Phone.Position = args[0] == "off" ? null : new GeoCoordinate(double.Parse(position[0]), double.Parse(position[1]));
Phone.Network = args[1] == "wifi" ? NetworkInterfaceType.Wireless80211 : args[1] == "none" ? NetworkInterfaceType.None : NetworkInterfaceType.MobileBroadbandGsm;
Phone.Ssid = args.Length > 2 ? args[2] : null;
Phone.Answer = (text, caption, button) =>
{
    Console.Write("<< " + caption + ": " + text + (button == MessageBoxButton.OK ? " [ok] " : " [ok/cancel] "));
    return Console.ReadLine() == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
};
Console.WriteLine("commands: type NAME TEXT, tap N, click NAME, button N, menu N, show NAME, hide NAME, back, screen, quit");
Phone.Launch(typeof(sdkMapControlWP8CS.App).Assembly);
while (!Phone.Closed)
{
    Console.Write(Phone.Screen() + "> ");
    string[] c = (Console.ReadLine() ?? "quit").Split(' ', 3);
    string arg = c.Length > 1 ? c[1] : "0";
    switch (c[0])
    {
        case "type": Phone.Type(arg, c.Length > 2 ? c[2] : ""); break;
        case "tap": Phone.Tap(int.Parse(arg)); break;
        case "click": Phone.Click(arg); break;
        case "button": Phone.AppBar(int.Parse(arg)); break;
        case "menu": Phone.Menu(int.Parse(arg)); break;
        case "show": case "hide": Phone.Show(arg, c[0] == "show"); break;
        case "back": Phone.Back(); break;
        case "quit": return;
    }
}
Console.WriteLine("(the app has closed)");
