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
    static bool Active(GameHost host, string path)
    {
        var go = host.Find(path);
        return go != null && go.activeInHierarchy;
    }

    static string Text(GameHost host, string path) => host.Find(path).GetComponent<Text>().text;

    static bool DialogSays(GameHost host, string text) => Active(host, "Dialog") && Text(host, "Dialog/Text") == text;

    [Fact]
    public void StartsAtTheLoginScreenWithTheServerListAndTheNotice()
    {
        using var host = GameHost.Start();

        Assert.True(host.RunUntil(() => Active(host, "Notice")), host.Show());

        Assert.Equal(EState.LOGIN, App.State.Current);
        Assert.True(Active(host, "Login/ServersPanel/BtnGuest"));
        Assert.True(Active(host, "Login/ServersPanel/BtnLogin"));
        Assert.False(Active(host, "Login/LoginPanel"));
        var servers = host.Find("Login/ServersPanel/DropServers").GetComponent<Dropdown>();
        Assert.Equal(new[] { host.Servers.Oss.ServerName }, servers.options.Select(o => o.text));
        Assert.Equal(host.Servers.Oss.ServerName, servers.captionText.text);
        Assert.Equal(host.Servers.Oss.NoticeContent, Text(host, "Notice/ScrollView/Viewport/Content"));
        Assert.Equal(7, App.ShareIcons.Count);
        Assert.False(Active(host, "LoadingFrame/LoadingBar"));
    }

    [Fact]
    public void AnOssErrorShowsTheRetryDialogAndRetryGoesOn()
    {
        using var host = GameHost.Start();
        host.Servers.Oss.FailNext = 1;

        Assert.True(host.RunUntil(() => DialogSays(host, Constant.NET_ERROR_TIP)), host.Show());
        Assert.Equal(EState.OSS, App.State.Current);
        Assert.True(Active(host, "Dialog/BtnOK"));
        Assert.False(Active(host, "Dialog/BtnYes"));

        host.Do("click Dialog/BtnOK");

        Assert.True(host.RunUntil(() => Active(host, "Login")), host.Show());
        Assert.False(Active(host, "Dialog"));
    }

    [Fact]
    public void AnOptionalUpgradeAsksAndNoGoesOn()
    {
        using var host = GameHost.Start();
        host.Servers.Oss.UpdateFlag = "1";

        Assert.True(host.RunUntil(() => DialogSays(host, Constant.UPGRADE_TIP)), host.Show());
        Assert.True(Active(host, "Dialog/BtnYes"));
        Assert.True(Active(host, "Dialog/BtnNo"));
        Assert.False(Active(host, "Dialog/BtnOK"));
        host.Run(1);
        Assert.Equal(EState.OSS, App.State.Current);

        host.Do("click Dialog/BtnNo");

        Assert.True(host.RunUntil(() => Active(host, "Login")), host.Show());
    }

    [Fact]
    public void ATableThatFailsToParseKeepsTheLoadUnfinished()
    {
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

            Assert.True(host.RunUntil(() => ConfLoader.LoadedCount == ConfLoader.TotalCount - 1), host.Show());
            host.Run(2);

            Assert.False(ConfLoader.IsAllLoaded);
            Assert.Equal(EState.PRELOAD, App.State.Current);
            Assert.True(Active(host, "LoadingFrame/LoadingBar"));
        }
        finally
        {
            File.WriteAllBytes(file, saved);
            File.SetLastWriteTimeUtc(file, savedTime);
        }
    }
}
