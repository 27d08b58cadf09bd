/*
 * xUnit tests that start the game in a GameHost per test and drive it to fixed points of the
 * start-up flow. Each test steps the host with Until, which waits on a condition, or Run, and acts
 * with Do. Each then asserts on scene objects by path and on the shared App.State. The last test
 * changes a config file on disk and puts back its bytes and write time in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Common.Utils;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start-up job (issue 5): BOOT → OSS → PRELOAD → LOGIN, and the branches it rests on.
public class StartUpTests
{
    /// <summary>
    /// Both checks are needed, so that text left on a hidden dialog never matches.
    /// </summary>
    static bool DialogSays(GameHost host, string text) => host.Active("Dialog") && host.Text("Dialog/Text") == text;

    [Fact]
    public void StartsAtTheLoginScreenWithTheServerListAndTheNotice()
    {
        using var host = GameHost.Start();

        host.Until(() => host.Active("Notice"));

        Assert.Equal(EState.LOGIN, App.State.Current);
        Assert.True(host.Active("Login/ServersPanel/BtnGuest"));
        Assert.True(host.Active("Login/ServersPanel/BtnLogin"));
        Assert.False(host.Active("Login/LoginPanel"));
        var servers = host.Find("Login/ServersPanel/DropServers").GetComponent<Dropdown>();
        // The dropdown must hold exactly one option, the name the fake OSS serves.
        Assert.Equal(new[] { host.Servers.Oss.ServerName }, servers.options.Select(o => o.text));
        Assert.Equal(host.Servers.Oss.ServerName, servers.captionText.text);
        Assert.Equal(host.Servers.Oss.NoticeContent, host.Text("Notice/ScrollView/Viewport/Content"));
        Assert.Equal(7, App.ShareIcons.Count);
        Assert.False(host.Active("LoadingFrame/LoadingBar"));
    }

    [Fact]
    public void AnOssErrorShowsTheRetryDialogAndRetryGoesOn()
    {
        using var host = GameHost.Start();
        // The first OSS request fails, so after OK the retry must still reach Login.
        host.Servers.Oss.FailNext = 1;

        host.Until(() => DialogSays(host, Constant.NET_ERROR_TIP));
        Assert.Equal(EState.OSS, App.State.Current);
        Assert.True(host.Active("Dialog/BtnOK"));
        Assert.False(host.Active("Dialog/BtnYes"));

        host.Do("click Dialog/BtnOK");

        host.Until(() => host.Active("Login"));
        Assert.False(host.Active("Dialog"));
    }

    [Fact]
    public void AnOptionalUpgradeAsksAndNoGoesOn()
    {
        using var host = GameHost.Start();
        // The test expects "1" to bring the Yes/No prompt instead of the OK-only one.
        host.Servers.Oss.UpdateFlag = "1";

        host.Until(() => DialogSays(host, Constant.UPGRADE_TIP));
        Assert.True(host.Active("Dialog/BtnYes"));
        Assert.True(host.Active("Dialog/BtnNo"));
        Assert.False(host.Active("Dialog/BtnOK"));
        // Running on with the prompt open shows the flow waits in OSS for an answer.
        host.Run(1);
        Assert.Equal(EState.OSS, App.State.Current);

        host.Do("click Dialog/BtnNo");

        host.Until(() => host.Active("Login"));
    }

    [Fact]
    public void ATableThatFailsToParseKeepsTheLoadUnfinished()
    {
        // The file's bytes and write time are saved first so the finally block can restore both.
        string file = Path.Combine(Application.dataPath, "StreamingAssets", "conf", "loadingtips.txt");
        byte[] saved = File.ReadAllBytes(file);
        DateTime savedTime = File.GetLastWriteTimeUtc(file);
        try
        {
            using var host = GameHost.Start();
            // A row without its Value.
            File.WriteAllBytes(file, EncryptHelper.EncryptDES(Encoding.UTF8.GetBytes("{\"Id\": 1, \"Desc\": \"Boost\"}\n"), Constant.CONF_KEY));
            // Dated old, so that the next build lays the table out again should this run be killed.
            File.SetLastWriteTimeUtc(file, DateTime.UnixEpoch);

            // The corrupt table never counts as loaded, so the loaded count stops one short of the
            // total; the extra Run checks that it stays there.
            host.Until(() => ConfLoader.LoadedCount == ConfLoader.TotalCount - 1);
            host.Run(2);

            Assert.False(ConfLoader.IsAllLoaded);
            Assert.Equal(EState.PRELOAD, App.State.Current);
            Assert.True(host.Active("LoadingFrame/LoadingBar"));
        }
        finally
        {
            File.WriteAllBytes(file, saved);
            File.SetLastWriteTimeUtc(file, savedTime);
        }
    }
}
