/*
 * Drives each way of logging in, from boot to the hall, through GameHost: guest, registered
 * account, Weibo, a channel partner's SDK, the saved account of a second start, and the hall's
 * nickname field. Each test starts a fresh game and servers; AtLogin gets past the notice,
 * ServerPlayer reads the server's record by provider id and account id, and InHall waits for the
 * hall and its money bar. Checks compare the client's account info and hall texts with that server
 * record.
 */
using System;
using System.IO;
using cn.sharesdk.unity3d;
using Game;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Login to the hall (issue 6): guest, account and register, Weibo, the channel SDK (issue 14), auto-login, the hall's nickname.
public class LoginTests
{
    // Game time; the servers answer in wall time, which a busy machine stretches.
    const float Timeout = 60;

    static string Input(GameHost host, string path) => host.Find(path).GetComponent<InputField>().text;

    static PlayerData ServerPlayer(GameHost host, string pid, string guid)
    {
        // The servers' state is shared with their own threads, so it is read under its lock as
        // GameHost does.
        lock (host.Servers.State) return host.Servers.State.FindByLogin(pid, guid);
    }

    static GameHost AtLogin()
    {
        var host = GameHost.Start();
        host.Until(() => host.Active("Notice"), Timeout);
        host.Do("click Notice/BtnOK");
        return host;
    }

    static void InHall(GameHost host) => host.Until(() => host.Active("Hall") && host.Active("MoneyBar"), Timeout);

    [Fact]
    public void AGuestReachesTheHallWithNameIconGradeAndMoney()
    {
        using var host = GameHost.Start();
        host.GuestInHall();

        var p = ServerPlayer(host, "Device", SystemInfo.deviceUniqueIdentifier);
        Assert.NotNull(p);
        Assert.Equal(EState.HALL, App.State.Current);
        Assert.Equal(p.UserName, host.Text("Hall/Account/User/ID"));
        var icon = host.Find("Hall/Account/Icon/Image").GetComponent<Image>();
        // The icon is loaded after the hall shows, so the test waits for the image to be enabled
        // before comparing its sprite.
        Assert.True(host.RunUntil(() => icon.enabled));
        Assert.Equal(SkinConfig.Dic[p.IconId].Head, icon.sprite.name);
        Assert.Equal(ClientTextConfig.Dic[82].Value + ":" + p.Grade, host.Text("Hall/Account/Grade/Level"));
        // A new player has 0 points towards its grade's threshold, so the bar is empty.
        Assert.Equal("0/" + GradeConfig.Dic[p.Grade].Scores, host.Text("Hall/Account/Grade/Number"));
        Assert.Equal(0f, host.Find("Hall/Account/Grade/Bar").GetComponent<Slider>().value);
        Assert.Equal(CreatePlayerConfig.Arr[0].InitMoney.ToString(), host.Text("MoneyBar/Diamond/Text"));
        Assert.Equal("0", host.Text("MoneyBar/Coin/Text"));
        // A new player has no nickname: the hall picks one and the server keeps it.
        Assert.Contains(RandomName.Arr, r => r.PlayerName == Input(host, "Hall/InputName"));
        // The hall's chosen name reaches the server only after a reply, so the test waits for the
        // server's copy to match.
        Assert.True(host.RunUntil(() => ServerPlayer(host, "Device", SystemInfo.deviceUniqueIdentifier).NickName == Input(host, "Hall/InputName"), Timeout));
    }

    [Fact]
    public void ARegisteredAccountLogsInAndAWrongPasswordShowsItsTip()
    {
        using var host = AtLogin();
        host.Do("click Login/ServersPanel/BtnLogin");
        host.Do("click Login/LoginPanel/BtnReg");
        // Types the three fields, sends the form and waits until the newest tip is the expected
        // ClientText entry.
        void Register(string name, string pwd, string pwd2, int tip)
        {
            host.Do("type Login/RegPanel/InputName " + name);
            host.Do("type Login/RegPanel/InputPwd " + pwd);
            host.Do("type Login/RegPanel/InputPwd2 " + pwd2);
            host.Do("click Login/RegPanel/BtnReg");
            host.Until(() => host.NewestTip() == ClientTextConfig.Dic[tip].Value, Timeout);
        }
        Register("player1", "123456", "123457", 11);
        Register("admin01", "123456", "123456", 13);
        Register("abc", "123456", "123456", 14);
        Register("player1", "12345", "12345", 29);
        // None of the refused forms above made an account.
        lock (host.Servers.State) Assert.Empty(host.Servers.State.Accounts);
        // A valid form registers, fills the login panel's name and closes the registration panel.
        Register("player1", "123456", "123456", 20);
        Assert.Equal("player1", Input(host, "Login/LoginPanel/InputName"));
        Assert.True(host.RunUntil(() => !host.Active("Login/RegPanel")));
        host.Do("click Login/LoginPanel/BtnReg");
        // Registering the same name a second time is refused with its own tip.
        Register("player1", "123456", "123456", 12);
        host.Do("click Login/RegPanel/BtnBack");

        host.Do("type Login/LoginPanel/InputPwd 654321");
        host.Do("click Login/LoginPanel/BtnLoginNor");
        host.Until(() => host.NewestTip() == ClientTextConfig.Dic[16].Value, Timeout);
        host.Do("type Login/LoginPanel/InputPwd 123456");
        host.Do("click Login/LoginPanel/BtnLoginNor");

        InHall(host);
        // An account login's provider id is fixed and its account id is the registered name.
        Assert.Equal("Alrelix", App.Game.AccountInfo.PID);
        Assert.Equal("player1", App.Game.AccountInfo.GUID);
        Assert.Equal(ServerPlayer(host, "Alrelix", "player1").UserName, host.Text("Hall/Account/User/ID"));
    }

    [Fact]
    public void AWeiboLoginReachesTheHallAsTheWeiboUser()
    {
        using var host = AtLogin();
        host.Do("click Login/ServersPanel/BtnLogin");
        host.Do("click Login/LoginPanel/OtherLogin/Weibo");

        InHall(host);
        // The Weibo account id is the uid from the SDK's auth info for that platform.
        string uid = App.ShareSdk.GetAuthInfo(PlatformType.SinaWeibo)["uid"].ToString();
        Assert.Equal("Weibo", App.Game.AccountInfo.PID);
        Assert.Equal(uid, App.Game.AccountInfo.GUID);
        Assert.Equal(ServerPlayer(host, "Weibo", uid).UserName, host.Text("Hall/Account/User/ID"));
    }

    [Fact]
    public void WithTheQuickPartnerTheLoginButtonLogsInThroughTheChannelSDK()
    {
        int partner = ExportSetting.ParternerIdx;
        // ExportSetting is static and shared with the other tests, so the partner index is
        // restored in finally.
        ExportSetting.ParternerIdx = Array.IndexOf(ExportSetting.PARTERNERS, "1000:Quick");
        try
        {
            using var host = AtLogin();
            host.Do("click Login/ServersPanel/BtnLogin");

            InHall(host);
            Assert.Equal("Quick", App.Game.AccountInfo.PID);
            Assert.Equal(ServerPlayer(host, "Quick", App.Game.AccountInfo.GUID).UserName, host.Text("Hall/Account/User/ID"));
        }
        finally
        {
            ExportSetting.ParternerIdx = partner;
        }
    }

    [Fact]
    public void ASecondStartLogsInAgainWithTheSavedAccount()
    {
        // Both starts share one save folder; GameHost deletes only folders it made itself, so this
        // one is removed here.
        string dir = Directory.CreateTempSubdirectory("game-").FullName;
        try
        {
            using (var host = GameHost.Start(persistentDataPath: dir)) host.GuestInHall();
            using (var host = GameHost.Start(persistentDataPath: dir))
            {
                // The second start reaches the hall with no clicks, from the account saved by the
                // first.
                InHall(host);
                Assert.NotNull(ServerPlayer(host, "Device", SystemInfo.deviceUniqueIdentifier));
                Assert.Equal("Device", App.Game.AccountInfo.PID);
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void TheHallNicknameAndTheRandomNameChangeTheNameTheServerKeeps()
    {
        using var host = GameHost.Start();
        host.GuestInHall();
        string Kept() => ServerPlayer(host, "Device", SystemInfo.deviceUniqueIdentifier).NickName;

        host.Do("type Hall/InputName admin蛇王");
        // The server keeps the name with "admin" replaced by five asterisks, and the field shows
        // the same.
        Assert.True(host.RunUntil(() => Kept() == "*****蛇王" && Input(host, "Hall/InputName") == "*****蛇王", Timeout), Kept());

        host.Do("click Hall/ChangeName");
        string name = Input(host, "Hall/InputName");
        // The random name is one of the RandomName entries.
        Assert.Contains(RandomName.Arr, r => r.PlayerName == name);
        // The server echoes each name (UPDATE_NICKNAME), the hall's first one too; the last echo leaves the hall on it.
        Assert.True(host.RunUntil(() => Kept() == name && App.Game.Player.NickName == name && Input(host, "Hall/InputName") == name, Timeout), Kept());
    }
}
