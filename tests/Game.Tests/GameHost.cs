using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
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

    public static GameHost Start(string persistentDataPath = null)
    {
        var host = new GameHost();
        try
        {
            if (persistentDataPath == null) persistentDataPath = host._tempPath = Directory.CreateTempSubdirectory("game-").FullName;
            PlayerLoop.Reset(persistentDataPath);
            host.Servers = ServerHost.Start();
            ExportSetting.OssUrl = host.Servers.OssUrl;
            ExportSetting.LoginUrl = host.Servers.LoginUrl;
            ExportSetting.ShortUrlServiceUrl = host.Servers.ShortUrlServiceUrl;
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

    /// <summary>
    /// Runs frames until the condition holds; past the time it fails the test with what show prints.
    /// The time is game time; the servers answer in wall time, which a busy machine stretches.
    /// </summary>
    public void Until(Func<bool> condition, float timeoutSeconds = 60) => Assert.True(RunUntil(condition, timeoutSeconds), Show());

    public string Show() => UICommands.Show(UI);

    /// <summary>The object at the path under UIRoot, inactive ones too; null if there is none.</summary>
    public GameObject Find(string pathUnderUIRoot) => UI.Find(pathUnderUIRoot)?.gameObject;

    /// <summary>The object at the path is there and active in the hierarchy.</summary>
    public bool Active(string pathUnderUIRoot)
    {
        var go = Find(pathUnderUIRoot);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>The text of the Text component at the path.</summary>
    public string Text(string pathUnderUIRoot) => Find(pathUnderUIRoot).GetComponent<Text>().text;

    /// <summary>
    /// What show prints after the path (e.g. "\"text\"" or "[button]"), or null when it is not shown
    /// (rows of one template: name#k).
    /// </summary>
    public string Shown(string path) =>
        Show().Split('\n').FirstOrDefault(l => l == path || l.StartsWith(path + " "))?.Substring(path.Length).Trim();

    /// <summary>The newest error tip's text.</summary>
    public string NewestTip()
    {
        var tips = Find("ErrorTip").transform;
        return tips.GetChild(tips.childCount - 1).Find("Text").GetComponent<Text>().text;
    }

    /// <summary>
    /// Logs this machine's guest in and runs until the hall and its money bar show; returns the guest's
    /// player on the servers' state. prepare, if given, first makes that player there and sets it up.
    /// closeNotice: the notice is waited for and closed first, and the hall waited for until it has gone;
    /// a start with the save folder of an earlier one logs the guest in by itself. Without it, the guest
    /// button is clicked as soon as it shows, and the notice may open over the hall later.
    /// </summary>
    public PlayerData GuestInHall(Action<PlayerData> prepare = null, bool closeNotice = true)
    {
        if (prepare != null)
            lock (Servers.State) prepare(Servers.State.CreatePlayer("Device", SystemInfo.deviceUniqueIdentifier));
        if (closeNotice)
        {
            Until(() => Active("Notice"));
            Do("click Notice/BtnOK");
            if (!Active("Hall")) Do("click Login/ServersPanel/BtnGuest");
        }
        else
        {
            Until(() => Active("Login/ServersPanel/BtnGuest"));
            Do("click Login/ServersPanel/BtnGuest");
        }
        Until(() => Active("Hall") && Active("MoneyBar") && (!closeNotice || !Active("Notice")));
        lock (Servers.State) return Servers.State.FindByLogin("Device", SystemInfo.deviceUniqueIdentifier);
    }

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
}
