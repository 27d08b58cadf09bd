/*
 * Drives the social, profile, share, settings, level-up and notice screens for a guest in the
 * hall, against the in-process servers. Guest starts the host, optionally with a save folder, and
 * passes prepare into GuestInHall so the server's State is seeded before the guest reaches the
 * hall. Locked and Me read that state under its lock, and Rows collects the names shown on the
 * social list's up to six rows. Each test clicks and types by UI path and checks the texts shown
 * against the server's records. The tests that take a save folder start two hosts in turn on one
 * temporary folder and delete it at the end, to see what a restart keeps.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Game;
using Servers;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The social, share and settings screens, the level-up popup and the notice (issue 10); the QQ group copy (issue 14).
public class SocialShareSetUpTests
{
    /// <summary>
    /// Every read of the server's State goes through a lock on that object.
    /// </summary>
    static T Locked<T>(GameHost g, Func<State, T> read) { lock (g.Servers.State) return read(g.Servers.State); }

    /// <summary>
    /// The guest in the hall, the notice closed. prepare may set the server's state first (the
    /// guest's player is made for it); with a save folder from an earlier start the guest logs in by itself.
    /// </summary>
    static GameHost Guest(Action<State, PlayerData> prepare = null, string dir = null)
    {
        var g = GameHost.Start(persistentDataPath: dir);
        // prepare receives the server state and the guest's player; without it, no set-up runs.
        g.GuestInHall(prepare == null ? null : me => prepare(g.Servers.State, me));
        return g;
    }

    /// <summary>
    /// The server's record for the UID the client is logged in as.
    /// </summary>
    static PlayerData Me(GameHost g) => Locked(g, s => s.FindPlayer(App.Game.Player.UID));

    /// <summary>
    /// At most six rows are read. Inactive rows are skipped, so a short page gives a short array.
    /// </summary>
    static string[] Rows(GameHost g) =>
        Enumerable.Range(0, 6).Where(i => g.Active($"Social/Elems/Elem{i}/Name")).Select(i => g.Text($"Social/Elems/Elem{i}/Name")).ToArray();

    [Fact]
    public void SocialListsAskTheServerForEachTabSortAndPageAndAFollowRefreshesThem()
    {
        using var g = Guest((s, me) =>
        {
            me.Grade = 3;
            s.CreatePlayer("Robot", "Boa").Grade = 2;
            string last = s.CreatePlayer("Robot", "Asp").Uid;
            // Every player except the guest and the last one made is followed, with its UID's
            // number as the stored value. Two players follow the guest back, and one is blocked.
            foreach (var p in s.Players.Values.Where(p => p != me && p.Uid != last)) me.Follows[p.Uid] = long.Parse(p.Uid);
            s.FindPlayer("100001").Follows[me.Uid] = 1;
            s.FindPlayer("100002").Follows[me.Uid] = 2;
            me.Blacks["100005"] = 1;
        });
        g.Do("click Hall/SetLayout/Social");
        g.Until(() => g.Active("Social") && g.Text("Social/Page") == "1/1");
        // The default order puts the highest value first, #100007 down to #100001.
        Assert.Equal(new[] { "#100007", "#100005", "#100004", "#100003", "#100002", "#100001" }, Rows(g));
        Assert.Equal("6", g.Text("Social/SocialNum/Attantion/Count"));

        g.Do("select Social/SearchBar/DPSort 1");
        g.Until(() => Rows(g)[0] == "#100004");
        Assert.Equal(new[] { "#100004", "#100003", "#100007", "#100002", "#100005", "#100001" }, Rows(g));

        // A follow from the small profile: the list is asked for again, still six a page.
        g.Do("type Social/SearchBar/ITSearch 100008");
        g.Do("click Social/SearchBar/BtnSearch");
        g.Until(() => g.Active("SimpleInfo/BtnFollow") && g.Text("SimpleInfo/Name") == "#100008");
        // The join button only appears once the player is followed.
        Assert.False(g.Active("SimpleInfo/BtnGame"));
        g.Do("click SimpleInfo/BtnFollow");
        // Seven follows now fill two pages, and the list is asked for again.
        g.Until(() => g.Text("Social/Page") == "1/2" && g.Active("SimpleInfo/BtnGame"));
        Assert.Equal(ErrorConfig.Dic[201].Value, g.NewestTip());
        Assert.Equal(6, Rows(g).Length);
        Assert.Equal("7", g.Text("Social/SocialNum/Attantion/Count"));
        Assert.True(Me(g).Follows.ContainsKey("100008"));
        // Clicking the popup itself closes it.
        g.Do("click SimpleInfo");

        g.Do("click Social/BtnNext");
        g.Until(() => g.Text("Social/Page") == "2/2");
        Assert.Equal(new[] { "#100001" }, Rows(g));
        g.Do("click Social/BtnNext");
        // Next on the last page gives client text 155 as a tip.
        Assert.Equal(ClientTextConfig.Dic[155].Value, g.NewestTip());

        g.Do("toggle Social/SocialNum/Fans");
        // The fans list holds the two players who follow the guest.
        g.Until(() => g.Text("Social/SocialNum/Fans/Count") == "2" && Rows(g).Length == 2);
        Assert.Equal(new[] { "#100002", "#100001" }, Rows(g));
        g.Do("toggle Social/SocialNum/Black");
        // The block list holds the one blocked player, on a single page.
        g.Until(() => Rows(g).SequenceEqual(new[] { "#100005" }));
        Assert.Equal("1/1", g.Text("Social/Page"));
    }

    [Fact]
    public void FollowUnfollowLikeBlockAndUnblockFromTheProfileChangeItAndTheLists()
    {
        using var g = Guest((s, me) => { me.Grade = 3; me.Follows["100001"] = 1; });
        g.Do("click Hall/SetLayout/Social");
        g.Until(() => Rows(g).SequenceEqual(new[] { "#100001" }));
        g.Do("click Social/Elems/Elem0");
        const string Home = "Info/Home/";
        // Clicking a row opens the full profile of that player.
        g.Until(() => g.Active("Info") && g.Text(Home + "UName") == "#100001");
        Assert.Equal(ClientTextConfig.Dic[162].Value, g.Text(Home + "BtnGroup/BtnFollow/Text"));
        Assert.Equal("1", g.Text(Home + "SocialGroup/Fans/Count"));

        g.Do($"click {Home}BtnGroup/BtnLike");
        g.Until(() => g.Text(Home + "SocialGroup/Praise/Count") == "1");
        g.Do($"click {Home}BtnGroup/BtnLike");
        // A second like is refused with error text 206 and leaves the count at 1, on screen and on
        // the server.
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[206].Value);
        Assert.Equal("1", g.Text(Home + "SocialGroup/Praise/Count"));
        Assert.Equal(1, Locked(g, s => s.FindPlayer("100001").LikeCount));

        g.Do($"click {Home}BtnGroup/BtnFollow");
        // Unfolding flips the button text and empties the follow list, whose page reads 0/0.
        g.Until(() => g.Text(Home + "BtnGroup/BtnFollow/Text") == ClientTextConfig.Dic[161].Value && Rows(g).Length == 0);
        Assert.Equal("0", g.Text(Home + "SocialGroup/Fans/Count"));
        Assert.Equal("0", g.Text("Social/SocialNum/Attantion/Count"));
        Assert.Equal("0/0", g.Text("Social/Page"));

        g.Do($"click {Home}BtnGroup/BtnBlack");
        // Blocking changes the block button to client text 164, and the block list then shows the
        // player.
        g.Until(() => g.Text(Home + "BtnGroup/BtnBlack/Text") == ClientTextConfig.Dic[164].Value);
        g.Do("toggle Social/SocialNum/Black");
        g.Until(() => Rows(g).SequenceEqual(new[] { "#100001" }));
        g.Do($"click {Home}BtnGroup/BtnBlack");
        // Unblocking changes the button back and empties both the block list and the server's
        // Blacks.
        g.Until(() => g.Text(Home + "BtnGroup/BtnBlack/Text") == ClientTextConfig.Dic[163].Value && Rows(g).Length == 0);
        Assert.Empty(Me(g).Blacks);
    }

    [Fact]
    public void SearchByIdAndNameShakeRadarAndConstellationFindPlayers()
    {
        // Constellation 5 gives the constellation search below a match.
        using var g = Guest((s, me) => { me.Grade = 3; me.Constellation = 5; });
        g.Do("click Hall/SetLayout/Social");
        g.Until(() => g.Active("Social"));
        g.Do("type Social/SearchBar/ITSearch 100001");
        g.Do("click Social/SearchBar/BtnSearch");
        g.Until(() => g.Active("SimpleInfo") && g.Text("SimpleInfo/Name") == "#100001");
        Assert.Equal("Level:1", g.Text("SimpleInfo/Grade"));
        g.Do("click SimpleInfo");

        g.Do("click Social/SearchBar/BtnFind");
        g.Until(() => g.Active("SocialSearch"));
        Assert.Equal(App.Game.Player.UserName, g.Text("SocialSearch/UserID"));
        // The name search runs on typing, without any button press.
        g.Do("type SocialSearch/Search mamba");
        g.Until(() => g.Active("SocialSearch/UserFound") && g.Text("SocialSearch/UserFound/UName") == "#100002");
        Assert.Equal("Level:2", g.Text("SocialSearch/UserFound/Grade"));
        g.Do("type SocialSearch/Search nobody");
        // A name that matches no player gives the no-player error.
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[MainServer.ERR_NO_PLAYER].Value);

        g.Do("click SocialSearch/BtnShake");
        g.Until(() => g.Active("SocialShake"));
        g.Do("click SocialShake/Shake");
        g.Until(() => g.Active("SocialShake/UserFound") && g.Text("SocialShake/UserFound/Name").StartsWith("#"));
        // The shaken result is someone other than the guest.
        Assert.NotEqual(App.Game.Player.UserName, g.Text("SocialShake/UserFound/Name"));
        g.Do("click SocialShake/BtnClose");

        g.Do("click SocialSearch/BtnRadar");
        g.Until(() => g.Active("SocialRadar/Radar/Found") && g.Text("SocialRadar/Radar/Found/Name").StartsWith("#"));
        g.Do("click SocialRadar/BtnClose");

        g.Do("click SocialSearch/BtnConstellation");
        const string Row = "SocialConstellation/List/Temp";
        // Shown gives a text quoted. The missing Temp#2 row means exactly one player matched.
        g.Until(() => g.Shown(Row + "/Name") == "\"#100003\"");
        Assert.Equal("\"Leo\"", g.Shown(Row + "/Constellation"));
        Assert.Null(g.Shown(Row + "#2"));
        g.Do("click " + Row);
        g.Until(() => g.Active("SimpleInfo") && g.Text("SimpleInfo/Name") == "#100003");
        // Detail opens the full profile of the same player.
        g.Do("click SimpleInfo/BtnDetail");
        g.Until(() => g.Active("Info") && g.Text("Info/Home/UName") == "#100003");
    }

    [Fact]
    public void ShareClaimTheRewardAndRedeemGiftCodes()
    {
        using var g = Guest();
        // The short link the stand-in made on entering the hall, for the player's long link, which it redirects to.
        g.Until(() => !string.IsNullOrEmpty(App.Game.AccountInfo.ShortUrl));
        string link = App.Game.AccountInfo.ShortUrl;
        g.Do("click Hall/SetLayout/Award");
        g.Until(() => g.Active("Share/SharePage"));
        // The link points at the short-link service on the loopback port.
        Assert.StartsWith($"http://127.0.0.1:{g.Servers.ShortUrlPort}/", link);
        Assert.Equal("Your link: " + link, g.Text("Share/SharePage/Link/LinkText"));
        // Redirects are not followed, so the Location header can be read.
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        // The link redirects to the download URL with the player's uid as the first query
        // parameter.
        Assert.StartsWith($"{ExportSetting.DownloadUrl}?uid={App.Game.AccountInfo.UID}&", http.Send(new(HttpMethod.Get, link)).Headers.Location.AbsoluteUri);
        g.Do("click Share/SharePage/BtnShare");
        // Sharing puts 20 in waiting to be claimed, and the award button shows its hint.
        g.Until(() => g.Text("Share/SharePage/Receive/NotRe/Count") == "x20");
        Assert.NotNull(App.ShareSdk.LastShared);
        Assert.Equal("x0", g.Text("Share/SharePage/Receive/Re/Count"));
        Assert.True(g.Active("Hall/SetLayout/Award/Hint"));

        g.Do("click Share/SharePage/Receive/BtnReceive");
        g.Until(() => g.Text("Share/SharePage/Receive/Re/Count") == "x20");
        Assert.Equal("x0", g.Text("Share/SharePage/Receive/NotRe/Count"));
        // Claiming moves the 20 to claimed, and Money reaches 120.
        Assert.Equal(120, App.Game.Player.Money);
        g.Do("click Share/SharePage/Receive/BtnReceive");
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[MainServer.NO_SHARE_REWARD].Value);

        g.Do("toggle Share/Toggle/ActionToggle");
        Assert.False(g.Active("Share/SharePage"));
        g.Do("type Share/ActionPage/Receive/InputField wel-come1");
        // The field drops non-letters as it is typed into: "wel-come1" becomes "welcome".
        Assert.Equal("welcome", g.Find("Share/ActionPage/Receive/InputField").GetComponent<InputField>().text);
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        // This code raises Coin to 200 and adds 50 to Money, from 120 to 170.
        g.Until(() => App.Game.Player.Coin == 200);
        Assert.Equal(170, App.Game.Player.Money);
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        // Using the same code again gives the used-code error.
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[MainServer.GIFT_CODE_USED].Value);
        g.Do("type Share/ActionPage/Receive/InputField NOPE");
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[MainServer.GIFT_CODE_UNKNOWN].Value);
        g.Do("type Share/ActionPage/Receive/InputField SNAKEFAN");
        g.Do("click Share/ActionPage/Receive/BtnReceive");
        // Another code gives two of item 2.
        g.Until(() => App.Game.Player.InstrumentInfos.Any(i => i.InstrumentId == 2 && i.InstrumentCount == 2));
        // A tip fades out over 8 s.
        g.Run(6);
        Assert.Equal(ErrorConfig.Dic[MainServer.GIFT_CODE_UNKNOWN].Value, g.NewestTip());
    }

    [Fact]
    public void TheHallsQQGroupTextIsCopiedToTheClipboard()
    {
        using var g = Guest();
        g.Do("click Hall/QQ/Text");
        g.Until(() => g.NewestTip() == ClientTextConfig.Dic[19].Value);
        // Clicking the hall's group text copies client text 141 and shows client text 19 as a tip.
        Assert.Equal(ClientTextConfig.Dic[141].Value, AndroidDevice.Clipboard);
    }

    static void LogIn(GameHost g, string user, string pwd)
    {
        // Fills in and submits the login panel. Callers wait for their own result, since binding,
        // a new account and a switch each end differently.
        g.Until(() => g.Active("Login/LoginPanel"));
        g.Do("type Login/LoginPanel/InputName " + user);
        g.Do("type Login/LoginPanel/InputPwd " + pwd);
        g.Do("click Login/LoginPanel/BtnLoginNor");
    }

    static void OpenSetUp(GameHost g)
    {
        g.Do("click Hall/SetLayout/Setting");
        g.Until(() => g.Active("SetUp/Account"));
    }

    [Fact]
    public void BindTheGuestThenRenameChangeThePasswordSignAndGender()
    {
        // The server has an account ready to bind to.
        using var g = Guest((s, me) => s.Accounts["alice1"] = "secret1");
        OpenSetUp(g);
        Assert.False(g.Active("SetUp/Account/Info"));
        g.Do("click SetUp/Account/Bind/Button");
        LogIn(g, "alice1", "secret1");
        g.Until(() => g.Active("SetUp/Account/Info") && !g.Active("Login"));
        // Binding moves the guest's login to the account's provider and name.
        Assert.Equal(("Alrelix", "alice1"), Locked(g, s => (Me(g).Pid, Me(g).Guid)));
        // The password is shown masked.
        Assert.Equal("******", g.Text("SetUp/Account/Info/Pwd/TName"));

        g.Do("click SetUp/Account/Info/Name/BtnChange");
        g.Do("type SetUp/PanelChangeName/InputNewName Alice");
        g.Do("click SetUp/PanelChangeName/BtnYes");
        // A rename changes UserName, shown in settings and in the hall, while NickName stays as it
        // was.
        g.Until(() => g.Text("SetUp/Account/Info/Name/TName") == "Alice" && g.Text("Hall/Account/User/ID") == "Alice");
        Assert.Equal("Alice", Me(g).UserName);
        Assert.NotEqual("Alice", Me(g).NickName);
        g.Do("click SetUp/Account/Info/Name/BtnChange");
        // A second rename straight away is refused with client text 28 filled with 30, and its
        // panel does not open.
        Assert.Equal(string.Format(ClientTextConfig.Dic[28].Value, 30), g.NewestTip());
        Assert.False(g.Active("SetUp/PanelChangeName"));

        // A wrong old password gives tip 16; the right one gives tip 26 and changes the password
        // on the server.
        foreach (var (old, tip) in new[] { ("wrong1", 16), ("secret1", 26) })
        {
            g.Do("click SetUp/Account/Info/Pwd/BtnChange");
            g.Do("type SetUp/PanelChangePwd/InputOldPwd " + old);
            g.Do("type SetUp/PanelChangePwd/InputNewPwd secret2");
            g.Do("type SetUp/PanelChangePwd/InputRepeatPwd secret2");
            g.Do("click SetUp/PanelChangePwd/BtnYes");
            g.Until(() => g.NewestTip() == ClientTextConfig.Dic[tip].Value);
        }
        Assert.Equal("secret2", Locked(g, s => s.Accounts["alice1"]));
        Assert.False(g.Active("SetUp/PanelChangePwd"));

        g.Do("select SetUp/Account/Info/Constellation/Dropdown 5");
        g.Do("toggle SetUp/Account/Info/Gender/Female");
        // Constellation 5 and female reach the server as 5 and 2, and the other gender toggle
        // turns off.
        g.Until(() => App.Game.Player.Constellation == 5 && App.Game.Player.Gender == Gender.FEMALE);
        Assert.Equal((short)5, Me(g).Constellation);
        Assert.Equal((short)2, Me(g).Gender);
        Assert.False(g.Find("SetUp/Account/Info/Gender/Other").GetComponent<Toggle>().isOn);

        g.Do("click SetUp/Account/Icon");
        g.Until(() => g.Active("ChooseIcon/ScrollView"));
        g.Do("click ChooseIcon/ScrollView/Viewport/Content/GameIcons/Icon3");
        // Icon3 selects the fourth of the first create-player config's random icon IDs.
        g.Until(() => App.Game.Player.IconID == CreatePlayerConfig.Arr[0].RandIconIDs[3]);
        Assert.Equal(App.Game.Player.IconID, Me(g).IconId);
    }

    [Fact]
    public void ANewAccountThenSwitchBackAndForth()
    {
        using var g = Guest((s, me) => { s.Accounts["bob123"] = "secret1"; s.Accounts["carol1"] = "secret1"; });
        // The guest's name, kept for the account list checked later.
        string guest = App.Game.Player.UserName;
        foreach (string user in new[] { "bob123", "carol1" })
        {
            OpenSetUp(g);
            g.Do("click SetUp/Account/BtnNewAcc");
            LogIn(g, user, "secret1");
            g.Until(() => App.Game.AccountInfo.GUID == user && g.Active("Hall"));
            g.Run(2);
        }
        string bob = Locked(g, s => s.FindByLogin("Alrelix", "bob123").UserName);
        OpenSetUp(g);
        var accounts = g.Find("SetUp/Account/Dropdown").GetComponent<Dropdown>().options.Select(o => o.text).ToArray();
        // The list shows the current account first, then the earlier ones, newest first.
        Assert.Equal(new[] { App.Game.Player.UserName, bob, guest }, accounts);
        foreach (var (i, name) in new[] { (1, bob), (2, guest) })
        {
            // Picking an entry logs into that account and returns to its hall.
            g.Do("select SetUp/Account/Dropdown " + i);
            g.Until(() => g.Active("Hall") && g.Text("Hall/Account/User/ID") == name);
            OpenSetUp(g);
        }
        // Back on the guest, the login provider is Device again.
        Assert.Equal("Device", App.Game.AccountInfo.PID);
    }

    [Fact]
    public void ControlsAndSoundSettingsAreKeptAcrossARestart()
    {
        // A temporary save folder shared by both hosts.
        string dir = Directory.CreateTempSubdirectory("game-").FullName;
        try
        {
            using (var g = Guest(dir: dir))
            {
                OpenSetUp(g);
                g.Do("toggle SetUp/Titles/TogControl");
                g.Do("click SetUp/Control/Direct/Button3");
                g.Do("click SetUp/Control/SpdUp/Switch");
                // Direction scheme 3 is marked as used.
                Assert.True(g.Active("SetUp/Control/Direct/Button3/ImgUsed"));
                g.Do("toggle SetUp/Titles/TogGame");
                g.Do("toggle SetUp/Setting/Game/Sound/Close");
                // Closing sound turns off the Open toggle of its pair.
                Assert.False(g.Find("SetUp/Setting/Game/Sound/Open").GetComponent<Toggle>().isOn);
            }
            using (var g = Guest(dir: dir))
            {
                // Reads the audio manager's private volume fields.
                float Volume(string field) => (float)typeof(Common.Audio.AudioMgr).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Audio);
                // After the restart, music is still at 1 and sound effects at 0.
                Assert.Equal((1f, 0f), (Volume("_bgmVolume"), Volume("_seVolume")));
                OpenSetUp(g);
                g.Do("toggle SetUp/Titles/TogControl");
                Assert.True(g.Active("SetUp/Control/Direct/Button3/ImgUsed"));
                Assert.False(g.Active("SetUp/Control/Direct/Button1/ImgUsed"));
                // The boost switch's saved state shows as client text 110.
                Assert.Equal(ClientTextConfig.Dic[110].Value, g.Text("SetUp/Control/SpdUp/Desc"));
                g.Do("toggle SetUp/Titles/TogGame");
                Assert.True(g.Find("SetUp/Setting/Game/Sound/Close").GetComponent<Toggle>().isOn);
                Assert.True(g.Find("SetUp/Setting/Game/Music/Open").GetComponent<Toggle>().isOn);
                g.Do("toggle SetUp/Setting/Game/Music/Close");
                // Closing music as well brings both volumes to 0 and sets MusicClosed.
                Assert.Equal((0f, 0f), (Volume("_bgmVolume"), Volume("_seVolume")));
                Assert.True(PlayerSetting.MusicClosed);
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void TheLevelUpPopupShowsWhatTheNewGradeUnlocks()
    {
        // Grade 2 with a total score of 240.
        using var g = Guest((s, me) => { me.Grade = 2; me.TotalScore = 240; });
        var me = Me(g);
        // AddScore is called on the server under the state lock, and 20 more is enough for grade
        // 3.
        lock (g.Servers.State) g.Servers.Main.AddScore(me, 20);
        g.Until(() => g.Active("Levelup"));
        Assert.Equal(3, me.Grade);
        Assert.Equal("Level:3", g.Text("Hall/Account/Grade/Level"));
        // Names of a group's active items, sorted so the order on screen doesn't matter.
        string[] Names(string group) => Enumerable.Range(1, 3).Where(i => g.Active($"Levelup/Unlock/{group}/Item{i}"))
            .Select(i => g.Text($"Levelup/Unlock/{group}/Item{i}/Name")).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { "排行榜", "社交", "团队战" }.OrderBy(x => x), Names("thisUnlock/UnlockGroup"));
        Assert.Equal(new[] { "红蓝对决", "好友对战" }.OrderBy(x => x), Names("nextUnlock/WillUnlockGroup"));
        // The first next-unlock item shows client text 232 filled with grade 4.
        Assert.Equal(string.Format(ClientTextConfig.Dic[232].Value, 4), g.Text("Levelup/Unlock/nextUnlock/WillUnlockGroup/Item1/Level"));
        Assert.True(g.Active("Levelup/BtnClose"));
        // A close button and no next button.
        Assert.False(g.Active("Levelup/BtnNext"));
        // Team battle's item opens the battle modes.
        int team = Enumerable.Range(1, 3).First(i => g.Text($"Levelup/Unlock/thisUnlock/UnlockGroup/Item{i}/Name") == "团队战");
        // The popup closes and the battle mode screen opens.
        g.Do($"click Levelup/Unlock/thisUnlock/UnlockGroup/Item{team}");
        g.Until(() => !g.Active("Levelup") && g.Active("PvpMode"));
    }

    [Fact]
    public void TheNoticeOpensAtLoginAndInTheHallAfterAnAutomaticLogin()
    {
        string dir = Directory.CreateTempSubdirectory("game-").FullName;
        try
        {
            using (var g = GameHost.Start(persistentDataPath: dir))
            {
                // On a first start with an empty folder, the notice shows on the login screen.
                g.Until(() => g.Active("Notice"));
                Assert.Equal(EState.LOGIN, App.State.Current);
                g.Do("click Notice/BtnOK");
                g.Do("click Login/ServersPanel/BtnGuest");
                g.Until(() => g.Active("Hall"));
                g.Run(2);
                // After a guest login from the login screen, the notice doesn't show again in the
                // hall.
                Assert.False(g.Active("Notice"));
            }
            using (var g = GameHost.Start(persistentDataPath: dir))
            {
                // The second start logs in by itself and opens the notice in the hall.
                g.Until(() => g.Active("Hall") && g.Active("Notice"));
                // The notice shows the content the server holds.
                Assert.Equal(g.Servers.Oss.NoticeContent, g.Text("Notice/ScrollView/Viewport/Content"));
                g.Do("click Notice/BtnOK");
                g.Until(() => !g.Active("Notice"));
            }
        }
        finally { Directory.Delete(dir, true); }
    }
}
