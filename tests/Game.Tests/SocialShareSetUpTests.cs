using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The social, share and settings screens, the level-up popup and the notice (issue 10).
public class SocialShareSetUpTests
{
    static bool Active(GameHost g, string path) => g.Find(path) is GameObject go && go.activeInHierarchy;

    static string Text(GameHost g, string path) => g.Find(path).GetComponent<Text>().text;

    /// <summary>What show prints after the path, or null when it is not shown (rows of one template: name#k).</summary>
    static string Shown(GameHost g, string path) =>
        g.Show().Split('\n').FirstOrDefault(l => l == path || l.StartsWith(path + " "))?.Substring(path.Length).Trim();

    static string Tip(GameHost g)
    {
        var tips = g.Find("ErrorTip").transform;
        return tips.GetChild(tips.childCount - 1).Find("Text").GetComponent<Text>().text;
    }

    static void Until(GameHost g, Func<bool> condition) => Assert.True(g.RunUntil(condition), g.Show());

    static T Locked<T>(GameHost g, Func<State, T> read) { lock (g.Servers.State) return read(g.Servers.State); }

    /// <summary>
    /// The guest in the hall, the notice closed. prepare may set the server's state first (the
    /// guest's player is made for it); with a save folder from an earlier start the guest logs in by itself.
    /// </summary>
    static GameHost Guest(Action<State, PlayerData> prepare = null, string dir = null)
    {
        var g = GameHost.Start(persistentDataPath: dir);
        prepare?.Invoke(g.Servers.State, g.Servers.State.CreatePlayer("Device", SystemInfo.deviceUniqueIdentifier));
        Until(g, () => Active(g, "Notice"));
        g.Do("click Notice/BtnOK");
        if (!Active(g, "Hall")) g.Do("click Login/ServersPanel/BtnGuest");
        Until(g, () => Active(g, "Hall") && !Active(g, "Notice"));
        return g;
    }

    static PlayerData Me(GameHost g) => Locked(g, s => s.FindPlayer(App.Game.Player.UID));

    static string[] Rows(GameHost g) =>
        Enumerable.Range(0, 6).Where(i => Active(g, $"Social/Elems/Elem{i}/Name")).Select(i => Text(g, $"Social/Elems/Elem{i}/Name")).ToArray();

    [Fact]
    public void SocialListsAskTheServerForEachTabSortAndPageAndAFollowRefreshesThem()
    {
        using var g = Guest((s, me) =>
        {
            me.Grade = 3;
            s.CreatePlayer("Robot", "Boa").Grade = 2;
            string last = s.CreatePlayer("Robot", "Asp").Uid;
            foreach (var p in s.Players.Values.Where(p => p != me && p.Uid != last)) me.Follows[p.Uid] = long.Parse(p.Uid);
            s.FindPlayer("100001").Follows[me.Uid] = 1;
            s.FindPlayer("100002").Follows[me.Uid] = 2;
            me.Blacks["100005"] = 1;
        });
        g.Do("click Hall/SetLayout/Social");
        Until(g, () => Active(g, "Social") && Text(g, "Social/Page") == "1/1");
        Assert.Equal(new[] { "#100007", "#100005", "#100004", "#100003", "#100002", "#100001" }, Rows(g));
        Assert.Equal("6", Text(g, "Social/SocialNum/Attantion/Count"));

        g.Do("select Social/SearchBar/DPSort 1");
        Until(g, () => Rows(g)[0] == "#100004");
        Assert.Equal(new[] { "#100004", "#100003", "#100007", "#100002", "#100005", "#100001" }, Rows(g));

        // A follow from the small profile: the list is asked for again, still six a page.
        g.Do("type Social/SearchBar/ITSearch 100008");
        g.Do("click Social/SearchBar/BtnSearch");
        Until(g, () => Active(g, "SimpleInfo/BtnFollow") && Text(g, "SimpleInfo/Name") == "#100008");
        Assert.False(Active(g, "SimpleInfo/BtnGame"));
        g.Do("click SimpleInfo/BtnFollow");
        Until(g, () => Text(g, "Social/Page") == "1/2" && Active(g, "SimpleInfo/BtnGame"));
        Assert.Equal(ErrorConfig.Dic[201].Value, Tip(g));
        Assert.Equal(6, Rows(g).Length);
        Assert.Equal("7", Text(g, "Social/SocialNum/Attantion/Count"));
        Assert.True(Me(g).Follows.ContainsKey("100008"));
        g.Do("click SimpleInfo");

        g.Do("click Social/BtnNext");
        Until(g, () => Text(g, "Social/Page") == "2/2");
        Assert.Equal(new[] { "#100001" }, Rows(g));
        g.Do("click Social/BtnNext");
        Assert.Equal(ClientTextConfig.Dic[155].Value, Tip(g));

        g.Do("toggle Social/SocialNum/Fans");
        Until(g, () => Text(g, "Social/SocialNum/Fans/Count") == "2" && Rows(g).Length == 2);
        Assert.Equal(new[] { "#100002", "#100001" }, Rows(g));
        g.Do("toggle Social/SocialNum/Black");
        Until(g, () => Rows(g).SequenceEqual(new[] { "#100005" }));
        Assert.Equal("1/1", Text(g, "Social/Page"));
    }

    [Fact]
    public void FollowUnfollowLikeBlockAndUnblockFromTheProfileChangeItAndTheLists()
    {
        using var g = Guest((s, me) => { me.Grade = 3; me.Follows["100001"] = 1; });
        g.Do("click Hall/SetLayout/Social");
        Until(g, () => Rows(g).SequenceEqual(new[] { "#100001" }));
        g.Do("click Social/Elems/Elem0");
        const string Home = "Info/Home/";
        Until(g, () => Active(g, "Info") && Text(g, Home + "UName") == "#100001");
        Assert.Equal(ClientTextConfig.Dic[162].Value, Text(g, Home + "BtnGroup/BtnFollow/Text"));
        Assert.Equal("1", Text(g, Home + "SocialGroup/Fans/Count"));

        g.Do($"click {Home}BtnGroup/BtnLike");
        Until(g, () => Text(g, Home + "SocialGroup/Praise/Count") == "1");
        g.Do($"click {Home}BtnGroup/BtnLike");
        Until(g, () => Tip(g) == ErrorConfig.Dic[206].Value);
        Assert.Equal("1", Text(g, Home + "SocialGroup/Praise/Count"));
        Assert.Equal(1, Locked(g, s => s.FindPlayer("100001").LikeCount));

        g.Do($"click {Home}BtnGroup/BtnFollow");
        Until(g, () => Text(g, Home + "BtnGroup/BtnFollow/Text") == ClientTextConfig.Dic[161].Value && Rows(g).Length == 0);
        Assert.Equal("0", Text(g, Home + "SocialGroup/Fans/Count"));
        Assert.Equal("0", Text(g, "Social/SocialNum/Attantion/Count"));
        Assert.Equal("0/0", Text(g, "Social/Page"));

        g.Do($"click {Home}BtnGroup/BtnBlack");
        Until(g, () => Text(g, Home + "BtnGroup/BtnBlack/Text") == ClientTextConfig.Dic[164].Value);
        g.Do("toggle Social/SocialNum/Black");
        Until(g, () => Rows(g).SequenceEqual(new[] { "#100001" }));
        g.Do($"click {Home}BtnGroup/BtnBlack");
        Until(g, () => Text(g, Home + "BtnGroup/BtnBlack/Text") == ClientTextConfig.Dic[163].Value && Rows(g).Length == 0);
        Assert.Empty(Me(g).Blacks);
    }

    [Fact]
    public void SearchByIdAndNameShakeRadarAndConstellationFindPlayers()
    {
        using var g = Guest((s, me) => { me.Grade = 3; me.Constellation = 5; });
        g.Do("click Hall/SetLayout/Social");
        Until(g, () => Active(g, "Social"));
        g.Do("type Social/SearchBar/ITSearch 100001");
        g.Do("click Social/SearchBar/BtnSearch");
        Until(g, () => Active(g, "SimpleInfo") && Text(g, "SimpleInfo/Name") == "#100001");
        Assert.Equal("Level:1", Text(g, "SimpleInfo/Grade"));
        g.Do("click SimpleInfo");

        g.Do("click Social/SearchBar/BtnFind");
        Until(g, () => Active(g, "SocialSearch"));
        Assert.Equal(App.Game.Player.UserName, Text(g, "SocialSearch/UserID"));
        g.Do("type SocialSearch/Search mamba");
        Until(g, () => Active(g, "SocialSearch/UserFound") && Text(g, "SocialSearch/UserFound/UName") == "#100002");
        Assert.Equal("Level:2", Text(g, "SocialSearch/UserFound/Grade"));
        g.Do("type SocialSearch/Search nobody");
        Until(g, () => Tip(g) == ErrorConfig.Dic[MainServer.ERR_NO_PLAYER].Value);

        g.Do("click SocialSearch/BtnShake");
        Until(g, () => Active(g, "SocialShake"));
        g.Do("click SocialShake/Shake");
        Until(g, () => Active(g, "SocialShake/UserFound") && Text(g, "SocialShake/UserFound/Name").StartsWith("#"));
        Assert.NotEqual(App.Game.Player.UserName, Text(g, "SocialShake/UserFound/Name"));
        g.Do("click SocialShake/BtnClose");

        g.Do("click SocialSearch/BtnRadar");
        Until(g, () => Active(g, "SocialRadar/Radar/Found") && Text(g, "SocialRadar/Radar/Found/Name").StartsWith("#"));
        g.Do("click SocialRadar/BtnClose");

        g.Do("click SocialSearch/BtnConstellation");
        const string Row = "SocialConstellation/List/Temp";
        Until(g, () => Shown(g, Row + "/Name") == "\"#100003\"");
        Assert.Equal("\"Leo\"", Shown(g, Row + "/Constellation"));
        Assert.Null(Shown(g, Row + "#2"));
        g.Do("click " + Row);
        Until(g, () => Active(g, "SimpleInfo") && Text(g, "SimpleInfo/Name") == "#100003");
        g.Do("click SimpleInfo/BtnDetail");
        Until(g, () => Active(g, "Info") && Text(g, "Info/Home/UName") == "#100003");
    }

    [Fact]
    public void ShareClaimTheRewardAndRedeemGiftCodes()
    {
        using var g = Guest();
        g.Do("click Hall/SetLayout/Award");
        Until(g, () => Active(g, "Share/SharePage"));
        g.Do("click Share/SharePage/BtnShare");
        Until(g, () => Text(g, "Share/SharePage/Receive/NotRe/Count") == "x20");
        Assert.NotNull(App.ShareSdk.LastShared);
        Assert.Equal("x0", Text(g, "Share/SharePage/Receive/Re/Count"));
        Assert.True(Active(g, "Hall/SetLayout/Award/Hint"));

        g.Do("click Share/SharePage/Receive/BtnReceive");
        Until(g, () => Text(g, "Share/SharePage/Receive/Re/Count") == "x20");
        Assert.Equal("x0", Text(g, "Share/SharePage/Receive/NotRe/Count"));
        Assert.Equal(120, App.Game.Player.Money);
        g.Do("click Share/SharePage/Receive/BtnReceive");
        Until(g, () => Tip(g) == ErrorConfig.Dic[MainServer.NO_SHARE_REWARD].Value);

        g.Do("toggle Share/Toggle/ActionToggle");
        Assert.False(Active(g, "Share/SharePage"));
        g.Do("type Share/ActionPage/Receive/InputField wel-come1");
        Assert.Equal("welcome", g.Find("Share/ActionPage/Receive/InputField").GetComponent<InputField>().text);
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        Until(g, () => App.Game.Player.Coin == 200);
        Assert.Equal(170, App.Game.Player.Money);
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        Until(g, () => Tip(g) == ErrorConfig.Dic[MainServer.GIFT_CODE_USED].Value);
        g.Do("type Share/ActionPage/Receive/InputField NOPE");
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        Until(g, () => Tip(g) == ErrorConfig.Dic[MainServer.GIFT_CODE_UNKNOWN].Value);
        g.Do("type Share/ActionPage/Receive/InputField SNAKEFAN");
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        Until(g, () => App.Game.Player.InstrumentInfos.Any(i => i.InstrumentId == 2 && i.InstrumentCount == 2));
        // A tip fades out over 8 s.
        g.Run(6);
        Assert.Equal(ErrorConfig.Dic[MainServer.GIFT_CODE_UNKNOWN].Value, Tip(g));
    }

    static void LogIn(GameHost g, string user, string pwd)
    {
        Until(g, () => Active(g, "Login/LoginPanel"));
        g.Do("type Login/LoginPanel/InputName " + user);
        g.Do("type Login/LoginPanel/InputPwd " + pwd);
        g.Do("click Login/LoginPanel/BtnLoginNor");
    }

    static void OpenSetUp(GameHost g)
    {
        g.Do("click Hall/SetLayout/Setting");
        Until(g, () => Active(g, "SetUp/Account"));
    }

    [Fact]
    public void BindTheGuestThenRenameChangeThePasswordSignAndGender()
    {
        using var g = Guest((s, me) => s.Accounts["alice1"] = "secret1");
        OpenSetUp(g);
        Assert.False(Active(g, "SetUp/Account/Info"));
        g.Do("click SetUp/Account/Bind/Button");
        LogIn(g, "alice1", "secret1");
        Until(g, () => Active(g, "SetUp/Account/Info") && !Active(g, "Login"));
        Assert.Equal(("Alrelix", "alice1"), Locked(g, s => (Me(g).Pid, Me(g).Guid)));
        Assert.Equal("******", Text(g, "SetUp/Account/Info/Pwd/TName"));

        g.Do("click SetUp/Account/Info/Name/BtnChange");
        g.Do("type SetUp/PanelChangeName/InputNewName Alice");
        g.Do("click SetUp/PanelChangeName/BtnYes");
        Until(g, () => Text(g, "SetUp/Account/Info/Name/TName") == "Alice" && Text(g, "Hall/Account/User/ID") == "Alice");
        Assert.Equal("Alice", Me(g).UserName);
        Assert.NotEqual("Alice", Me(g).NickName);
        g.Do("click SetUp/Account/Info/Name/BtnChange");
        Assert.Equal(string.Format(ClientTextConfig.Dic[28].Value, 30), Tip(g));
        Assert.False(Active(g, "SetUp/PanelChangeName"));

        foreach (var (old, tip) in new[] { ("wrong1", 16), ("secret1", 26) })
        {
            g.Do("click SetUp/Account/Info/Pwd/BtnChange");
            g.Do("type SetUp/PanelChangePwd/InputOldPwd " + old);
            g.Do("type SetUp/PanelChangePwd/InputNewPwd secret2");
            g.Do("type SetUp/PanelChangePwd/InputRepeatPwd secret2");
            g.Do("click SetUp/PanelChangePwd/BtnYes");
            Until(g, () => Tip(g) == ClientTextConfig.Dic[tip].Value);
        }
        Assert.Equal("secret2", Locked(g, s => s.Accounts["alice1"]));
        Assert.False(Active(g, "SetUp/PanelChangePwd"));

        g.Do("select SetUp/Account/Info/Constellation/Dropdown 5");
        g.Do("toggle SetUp/Account/Info/Gender/Female");
        Until(g, () => App.Game.Player.Constellation == 5 && App.Game.Player.Gender == Gender.FEMALE);
        Assert.Equal((short)5, Me(g).Constellation);
        Assert.Equal((short)2, Me(g).Gender);
        Assert.False(g.Find("SetUp/Account/Info/Gender/Other").GetComponent<Toggle>().isOn);

        g.Do("click SetUp/Account/Icon");
        Until(g, () => Active(g, "ChooseIcon/ScrollView"));
        g.Do("click ChooseIcon/ScrollView/Viewport/Content/GameIcons/Icon3");
        Until(g, () => App.Game.Player.IconID == CreatePlayerConfig.Arr[0].RandIconIDs[3]);
        Assert.Equal(App.Game.Player.IconID, Me(g).IconId);
    }

    [Fact]
    public void ANewAccountThenSwitchBackAndForth()
    {
        using var g = Guest((s, me) => { s.Accounts["bob123"] = "secret1"; s.Accounts["carol1"] = "secret1"; });
        string guest = App.Game.Player.UserName;
        foreach (string user in new[] { "bob123", "carol1" })
        {
            OpenSetUp(g);
            g.Do("click SetUp/Account/BtnNewAcc");
            LogIn(g, user, "secret1");
            Until(g, () => App.Game.AccountInfo.GUID == user && Active(g, "Hall"));
            g.Run(2);
        }
        string bob = Locked(g, s => s.FindByLogin("Alrelix", "bob123").UserName);
        OpenSetUp(g);
        var accounts = g.Find("SetUp/Account/Dropdown").GetComponent<Dropdown>().options.Select(o => o.text).ToArray();
        Assert.Equal(new[] { App.Game.Player.UserName, bob, guest }, accounts);
        foreach (var (i, name) in new[] { (1, bob), (2, guest) })
        {
            g.Do("select SetUp/Account/Dropdown " + i);
            Until(g, () => Active(g, "Hall") && Text(g, "Hall/Account/User/ID") == name);
            OpenSetUp(g);
        }
        Assert.Equal("Device", App.Game.AccountInfo.PID);
    }

    [Fact]
    public void ControlsAndSoundSettingsAreKeptAcrossARestart()
    {
        string dir = Directory.CreateTempSubdirectory("game-").FullName;
        try
        {
            using (var g = Guest(dir: dir))
            {
                OpenSetUp(g);
                g.Do("toggle SetUp/Titles/TogControl");
                g.Do("click SetUp/Control/Direct/Button3");
                g.Do("click SetUp/Control/SpdUp/Switch");
                Assert.True(Active(g, "SetUp/Control/Direct/Button3/ImgUsed"));
                g.Do("toggle SetUp/Titles/TogGame");
                g.Do("toggle SetUp/Setting/Game/Sound/Close");
                Assert.False(g.Find("SetUp/Setting/Game/Sound/Open").GetComponent<Toggle>().isOn);
            }
            using (var g = Guest(dir: dir))
            {
                float Volume(string field) => (float)typeof(Common.Audio.AudioMgr).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Audio);
                Assert.Equal((1f, 0f), (Volume("_bgmVolume"), Volume("_seVolume")));
                OpenSetUp(g);
                g.Do("toggle SetUp/Titles/TogControl");
                Assert.True(Active(g, "SetUp/Control/Direct/Button3/ImgUsed"));
                Assert.False(Active(g, "SetUp/Control/Direct/Button1/ImgUsed"));
                Assert.Equal(ClientTextConfig.Dic[110].Value, Text(g, "SetUp/Control/SpdUp/Desc"));
                g.Do("toggle SetUp/Titles/TogGame");
                Assert.True(g.Find("SetUp/Setting/Game/Sound/Close").GetComponent<Toggle>().isOn);
                Assert.True(g.Find("SetUp/Setting/Game/Music/Open").GetComponent<Toggle>().isOn);
                g.Do("toggle SetUp/Setting/Game/Music/Close");
                Assert.Equal((0f, 0f), (Volume("_bgmVolume"), Volume("_seVolume")));
                Assert.True(PlayerSetting.MusicClosed);
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void TheLevelUpPopupShowsWhatTheNewGradeUnlocks()
    {
        using var g = Guest((s, me) => { me.Grade = 2; me.TotalScore = 240; });
        var me = Me(g);
        lock (g.Servers.State) g.Servers.Main.AddScore(me, 20);
        Until(g, () => Active(g, "Levelup"));
        Assert.Equal(3, me.Grade);
        Assert.Equal("Level:3", Text(g, "Hall/Account/Grade/Level"));
        string[] Names(string group) => Enumerable.Range(1, 3).Where(i => Active(g, $"Levelup/Unlock/{group}/Item{i}"))
            .Select(i => Text(g, $"Levelup/Unlock/{group}/Item{i}/Name")).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { "排行榜", "社交", "团队战" }.OrderBy(x => x), Names("thisUnlock/UnlockGroup"));
        Assert.Equal(new[] { "红蓝对决", "好友对战" }.OrderBy(x => x), Names("nextUnlock/WillUnlockGroup"));
        Assert.Equal(string.Format(ClientTextConfig.Dic[232].Value, 4), Text(g, "Levelup/Unlock/nextUnlock/WillUnlockGroup/Item1/Level"));
        Assert.True(Active(g, "Levelup/BtnClose"));
        Assert.False(Active(g, "Levelup/BtnNext"));
        // Team battle's item opens the battle modes.
        int team = Enumerable.Range(1, 3).First(i => Text(g, $"Levelup/Unlock/thisUnlock/UnlockGroup/Item{i}/Name") == "团队战");
        g.Do($"click Levelup/Unlock/thisUnlock/UnlockGroup/Item{team}");
        Until(g, () => !Active(g, "Levelup") && Active(g, "PvpMode"));
    }

    [Fact]
    public void TheNoticeOpensAtLoginAndInTheHallAfterAnAutomaticLogin()
    {
        string dir = Directory.CreateTempSubdirectory("game-").FullName;
        try
        {
            using (var g = GameHost.Start(persistentDataPath: dir))
            {
                Until(g, () => Active(g, "Notice"));
                Assert.Equal(EState.LOGIN, App.State.Current);
                g.Do("click Notice/BtnOK");
                g.Do("click Login/ServersPanel/BtnGuest");
                Until(g, () => Active(g, "Hall"));
                g.Run(2);
                Assert.False(Active(g, "Notice"));
            }
            using (var g = GameHost.Start(persistentDataPath: dir))
            {
                Until(g, () => Active(g, "Hall") && Active(g, "Notice"));
                Assert.Equal(g.Servers.Oss.NoticeContent, Text(g, "Notice/ScrollView/Viewport/Content"));
                g.Do("click Notice/BtnOK");
                Until(g, () => !Active(g, "Notice"));
            }
        }
        finally { Directory.Delete(dir, true); }
    }
}
