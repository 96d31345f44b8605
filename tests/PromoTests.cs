/*
 * Starts a python3 promo server on a local port for the tests that need it and checks how the
 * intro, the data manager and the promo page use what it serves: title lists, trailer and custom
 * strings, mail and rate-me data kept in player prefs, the picture cache, and opening a title
 * behind the parents' gate. Tap positions are read from host.Look lines, not fixed. Dispose stops
 * the server when one was started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using LorleMex;
using LorleMex.Data;
using UnityEngine;
using Xunit;

/// <summary>The cross-promotion through the promo server stand-in, reached as the runs reach it:
/// http_proxy (set for the whole test run, before the first web request).</summary>
public class PromoTests : GameTest
{
    /// <summary>
    /// The same port goes into the proxy variable and to the server as its argument.
    /// </summary>
    private const int Port = 8766;
    private Process server;

    /// <summary>
    /// ModuleInitializer makes the runtime call this as the assembly loads, ahead of any test.
    /// </summary>
    [ModuleInitializer]
    internal static void PointWebAddressesAtThePromoServer()
    {
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
    }

    public override void Dispose()
    {
        // Only tests that called StartServer have a process; it is killed and waited for, so the
        // next test can bind the port again.
        if (server != null) { server.Kill(); server.WaitForExit(); }
        base.Dispose();
    }

    private void StartServer()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "PromoServer"))) dir = Path.GetDirectoryName(dir);
        server = Process.Start(new ProcessStartInfo("python3", Path.Combine(dir, "stubs", "PromoServer", "promo_server.py") + " " + Port) { RedirectStandardOutput = true });
        // Polls with a TCP connect up to 100 times, 50 ms apart, about five seconds, and returns
        // without error if none succeeds.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", Port).Close(); return; } catch (SocketException) { Thread.Sleep(50); }
        }
    }

    private string LookAt(string path)
    {
        // The first look line naming the path followed by " at", or null when none does.
        return host.Look().FirstOrDefault(l => l.Contains(path + " at"));
    }

    private static Vector2 PositionOf(string lookLine)
    {
        // Reads the integer pair after "at (", signs included: "at (-12, 40)" gives (-12, 40).
        Match m = Regex.Match(lookLine, @"at \((-?\d+), (-?\d+)\)");
        return new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
    }

    [Fact]
    public void TitleFetchesThePromoXmlAndTheDataManagerKeepsMailAndRateMe()
    {
        StartServer();
        host.Start("SampleIntro");
        WaitFor(() => CsDataManager.GetDataManager().GetSmallTitlesData() != null);

        CsDataManager data = CsDataManager.GetDataManager();
        Assert.Equal(new[] { "Zoo Friends", "Farm Day", "Little Train", "Ocean Dive", "Space Trip", "Bakery Fun" },
            data.GetSmallTitlesData().Select(t => t.name));
        Assert.Equal("http://rdr.promogames.example/store?gid=101", data.GetSmallTitlesData()[0].url);
        Assert.Equal("http://rdr.promogames.example/trailer?gid=105", data.GetTrailerData().bigimageredirection);
        Assert.Equal("More games for little builders", data.GetCustomStringData("title").value);
        // An unknown custom string key gives null.
        Assert.Null(data.GetCustomStringData("missing"));
        data.SetRateMeData(new CsDataRateMe { lastplaytime = 12.5f, popupshowtimes = 2, ratedversion = "1.0" });

        // A new run: mail and rate-me come back from the player prefs, the rest is gone.
        ResetStatic(typeof(CsDataManager), "dataManager");
        ResetStatic(typeof(CsDataPrefsManager), "dataManager");
        data = CsDataManager.GetDataManager();
        Assert.Null(data.GetSmallTitlesData());
        Assert.Equal("http://rdr.promogames.example/newsletter", data.GetMailData().url);
        Assert.Equal(2, data.GetRateMeData().popupshowtimes);
        Assert.Equal("1.0", data.GetRateMeData().ratedversion);
    }

    [Fact]
    public void CachedPictureIsReadBackWithoutADownload()
    {
        string url = "http://img.promogames.example/images/cached-title.png";
        byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 48, 0, 0, 0, 32 };
        Assert.True(CsDataCacheManager.GetManager().WriteToCache(png, url));
        // The cache file takes the file name of the URL with a .bytes extension.
        Assert.True(File.Exists(Path.Combine(dataPath, "cached-title.bytes")));

        GameObject quad = new GameObject("Picture", typeof(MeshRenderer));
        quad.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        CsLoadableImage image = quad.AddComponent<CsLoadableImage>();
        image.LoadImage(url);
        WaitFor(() => image.IsImageLoaded());

        Assert.Equal(48, quad.renderer.material.mainTexture.width);
        Assert.Equal(32, quad.renderer.material.mainTexture.height);
        // With no download line, the texture came from the cache file written above.
        Assert.DoesNotContain(log, l => l.Contains("Trying to download"));
    }

    [Fact]
    public void TitleOnThePromoPageOpensOnlyWhenTheParentsGateIsPassed()
    {
        StartServer();
        host.Start("SampleIntro");
        WaitFor(() => LookAt("CsMainScreenSplash/Splash") != null);
        // The splash's position is read from its look line and tapped, which opens the promo page.
        Vector2 splash = PositionOf(LookAt("CsMainScreenSplash/Splash"));
        host.Tap(splash.x, splash.y);
        host.Wait(1.5f);
        Assert.Equal("PromoPage", Application.loadedLevelName);

        string tile = host.Look().First(l => l.Contains("text \"Zoo Friends\""));
        // First a wrong answer, then the right one.
        foreach (string choice in new[] { "wrong", "right" })
        {
            // The tile is tapped twice, with a wrong gate answer first and the right one second;
            // only the second pass may log the opening.
            host.Tap(PositionOf(tile).x, PositionOf(tile).y);
            host.Frames(2);
            TapGate(choice);
            host.Frames(2);
            Assert.Equal(choice == "right", log.Any(l => l.Contains("Opening url for a small title Zoo Friends (url: http://rdr.promogames.example/store?gid=101)")));
        }

        // Escape leaves the promo page for the intro.
        host.Key(KeyCode.Escape);
        host.Wait(1.5f);
        Assert.Equal("SampleIntro", Application.loadedLevelName);
    }
}
