using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game as the Launcher starts it, for a test: a fresh world and save folder, the servers'
/// stand-in on free ports with the settings' URLs pointed at it, and App booted from the prefab
/// Main. Frames are stepped with a fixed delta of 1/30 s, at most five times faster than the wall
/// clock so that the servers' replies come in the game time they would on a device.
/// </summary>
public sealed class GameHost : IDisposable
{
    public const float FrameTime = 1 / 30f;
    const double MinFrameSeconds = FrameTime / 5;

    string _tempPath;

    public ServerHost Servers { get; private set; }
    /// <summary>The UIRoot canvas: the root of the commands' paths.</summary>
    public Transform UI { get; private set; }

    /// <summary>
    /// Without servers, the OSS and login URLs point at a closed port, so every request fails.
    /// </summary>
    public static GameHost Start(bool servers = true, string persistentDataPath = null)
    {
        var host = new GameHost();
        try
        {
            if (persistentDataPath == null) persistentDataPath = host._tempPath = Directory.CreateTempSubdirectory("game-").FullName;
            PlayerLoop.Reset(persistentDataPath);
            if (servers)
            {
                host.Servers = ServerHost.Start();
                ExportSetting.OssUrl = host.Servers.OssUrl;
                ExportSetting.LoginUrl = host.Servers.LoginUrl;
            }
            else ExportSetting.OssUrl = ExportSetting.LoginUrl = "http://127.0.0.1:" + ClosedPort();
            host.UI = Launcher.Program.Boot().UIRoot.transform;
            return host;
        }
        catch
        {
            host.Dispose();
            throw;
        }
    }

    /// <summary>Runs the frames of that many seconds of game time.</summary>
    public void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Step();
    }

    /// <summary>Runs frames until the condition holds (true) or the game time runs out (false).</summary>
    public bool RunUntil(Func<bool> condition, float timeoutSeconds = 60)
    {
        for (float t = 0; !condition(); t += FrameTime)
        {
            if (t >= timeoutSeconds) return false;
            Step();
        }
        return true;
    }

    /// <summary>Runs a Launcher command (then the frames a wait asks for); an error answer fails the test.</summary>
    public string Do(string command)
    {
        string output = UICommands.Execute(UI, command, out float wait);
        if (output != null && output.StartsWith("error:")) Assert.Fail(command + ": " + output + "\n" + Show());
        Run(wait);
        return output;
    }

    public string Show() => UICommands.Show(UI);

    /// <summary>The object at the path under UIRoot, inactive ones too; null if there is none.</summary>
    public GameObject Find(string pathUnderUIRoot) => UI.Find(pathUnderUIRoot)?.gameObject;

    public void Dispose()
    {
        PlayerLoop.Reset();
        Servers?.Dispose();
        if (_tempPath != null) try { Directory.Delete(_tempPath, true); } catch (IOException) { }
    }

    static void Step()
    {
        var clock = Stopwatch.StartNew();
        PlayerLoop.Frame(FrameTime);
        double left = MinFrameSeconds - clock.Elapsed.TotalSeconds;
        if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
    }

    static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
