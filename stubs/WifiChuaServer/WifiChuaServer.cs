// Stand-in: a small working replacement of the WS_WifiChua web service, on 127.0.0.1.
// Arguments: the port, then a campaign file other than ads.json (an empty file: no campaign).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public static class WifiChuaServer
{
    record Hotspot(string name, string address, double lat, double lng, string password);

    public static string Campaign = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ads.json"));
    public static readonly List<string> Shares = new();

    public static void Main(string[] args)
    {
        if (args.Length > 1) Campaign = File.ReadAllText(args[1]);
        Start(int.Parse(args[0]));
        Console.WriteLine("WifiChuaServer on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
    }

    static void Answer(HttpListenerContext context)
    {
        NameValueCollection q = HttpUtility.ParseQueryString(context.Request.Url.Query);
        string body = context.Request.Url.AbsolutePath switch
        {
            "/WS_WifiChua/ads_wifi_chua_wp.php" => Campaign,
            "/WS_WifiChua/server.php" when Key(q["lat"] + q["lng"]) == q["sk"] => Hotspots(double.Parse(q["lat"], CultureInfo.InvariantCulture), double.Parse(q["lng"], CultureInfo.InvariantCulture)),
            "/WS_WifiChua/share2.php" when Key(q["wifiName"] + q["lat"] + q["lng"]) == q["sk"] => Share(q),
            _ => null
        };
        if (body == null) context.Response.StatusCode = 403;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body ?? "refused"));
        context.Response.Close();
    }

    static string Key(string s) => Convert.ToHexStringLower(HMACSHA1.HashData(Encoding.UTF8.GetBytes("<security-key>"), Encoding.UTF8.GetBytes(s)));

    static string Hotspots(double lat, double lng)
    {
        var hotspots = JsonSerializer.Deserialize<Hotspot[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hotspots.json")));
        return JsonSerializer.Serialize(hotspots.Select(h => new { h.name, h.address, h.lat, h.lng, distance = Distance(lat, lng, h.lat, h.lng), password = Encode(h.password) }).OrderBy(h => h.distance));
    }

    static double Distance(double lat1, double lng1, double lat2, double lng2)
    {
        double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lng2 - lng1) * r / 2), 2);
        return 12742 * Math.Asin(Math.Sqrt(a));
    }

    // The app's decodePassword moves the last 5 characters to the front before it reads the base64.
    static string Encode(string password)
    {
        string b = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        return b.Substring(5) + b.Substring(0, 5);
    }

    static string Share(NameValueCollection q)
    {
        string share = q["wifiName"] + " | " + q["password"] + " | " + q["address"] + " | " + q["lat"] + ", " + q["lng"];
        Shares.Add(share);
        Console.WriteLine("Chờ duyệt: " + share);
        return "1";
    }
}
