/*
 * Drives the hall's store, item purchase popup, profile, rank lists and achievement screens end to
 * end through GameHost. Each test starts a fresh game and servers, prepares this machine's guest
 * on the server state, logs in to the hall and then clicks and toggles UI paths, waiting on what
 * Show prints. Assertions read both the printed UI and the PlayerData returned by LogIn, which is
 * the server's own record, so money, skins and achievements checked on it reflect what the server
 * did with the client's requests. A path ending in name#k addresses the k-th row of one template,
 * and the bare name the first.
 */
using System;
using System.Linq;
using Game;
using Servers;
using UnityEngine.UI;
using Xunit;

// Hall screens, part one (issue 9): store, buying items, profile and icon, ranks, achievements.
public class HallScreensTests
{
    /// <summary>
    /// Content roots of the scroll views; a test appends a row template name, with #k for later
    /// rows, and a child path.
    /// </summary>
    const string Skins = "Store/Skin/ScrollView/Viewport/Content/";
    const string Items = "Store/Instrument/ScrollView/Viewport/Content/";
    const string Rows = "Rank/ScrollView/Viewport/Content/";

    /// <summary>Show prints the path: unlike GameHost.Active, rows of one template are found as name#k.</summary>
    static bool IsShown(GameHost g, string path) => g.Shown(path) != null;

    /// <summary>
    /// Show prints a text value in quotes, so this holds only for exactly that text; a path that is
    /// not shown gives null and so false.
    /// </summary>
    static bool Says(GameHost g, string path, string text) => g.Shown(path) == "\"" + text + "\"";

    /// <summary>The guest player of this machine, named Tester and prepared on the server, then logged in to the hall.</summary>
    static PlayerData LogIn(GameHost g, Action<PlayerData> prepare) =>
        g.GuestInHall(p => { p.NickName = "Tester"; prepare(p); }, closeNotice: false);

    static void Confirm(GameHost g, string saying = "")
    {
        // Show quotes the text, so a length over two means the dialog's message has been filled in
        // before it is checked and Yes is clicked.
        g.Until(() => g.Shown("Dialog/Text") is string t && t.Length > 2);
        Assert.Contains(saying, g.Text("Dialog/Text"));
        g.Do("click Dialog/BtnYes");
    }

    /// <summary>
    /// Do runs the click and any wait it asks for; Until then fails the test with Show's output if
    /// the screen never prints shownPath.
    /// </summary>
    static void Open(GameHost g, string button, string shownPath)
    {
        g.Do("click " + button);
        g.Until(() => IsShown(g, shownPath));
    }

    [Fact]
    public void StoreChoosesAnOwnedSkinAndBuysOneWhileTheMoneyLasts()
    {
        using var g = GameHost.Start();
        // Row #k of the skin list holds skin k, as the checks on SkinId and Skins below show, so
        // #7 is the shadow skin of SkinConfig.Dic[7].
        var p = LogIn(g, p => { p.Grade = 2; p.Money = 70; p.SkinId = 1; });
        Open(g, "Hall/SetLayout/Skin", "Store/Skin/ScrollView");
        Assert.True(Says(g, Skins + "skinTmp#7/Name", "暗影"), g.Show());

        g.Do($"click {Skins}skinTmp#3/BtnChoose");
        g.Until(() => g.Shown(Skins + "skinTmp#3/Chosen") != null);
        Assert.Equal(3, p.SkinId);
        // The first row, skin 1, was chosen before and now offers its choose button again.
        Assert.NotNull(g.Shown(Skins + "skinTmp/BtnChoose"));

        // The shadow skin: 20 diamonds for 24 hours; a colour channel under 16 keeps two hex digits.
        SkinConfig.Dic[7].TextColor[1] = 8;
        // With channel 1 set to 8, the colour in the dialog reads "08" in its place rather than
        // "8", which the Confirm text below checks.
        g.Do($"click {Skins}skinTmp#7/BtnBuy");
        Confirm(g, "<color=#a008beff>[暗影]</color>");
        g.Until(() => g.Shown(Skins + "skinTmp#7/BtnChoose") != null);
        // 70 diamonds less the 20 the shadow skin costs.
        Assert.Equal(50, p.Money);
        // The expiry is a server timestamp about 24 hours ahead; the lower bound allows a minute
        // for the time the test took to get here.
        Assert.InRange(p.Skins[7] - State.Now, 24 * 3600 - 60, 24 * 3600);
        // The remaining time may show as 23 or 24 hours depending on how it is rounded, so both
        // are accepted.
        Assert.Matches("Expires in 2[34]h", g.Shown(Skins + "skinTmp#7/Time"));
        Assert.True(Says(g, "MoneyBar/Diamond/Text", "50"));

        // The golden dragon costs 60: the store's own check shows the tip and sends nothing.
        g.Do($"click {Skins}skinTmp#6/BtnBuy");
        // One second of frames gives the tip time to appear; the checks after it show that no
        // dialog opened and the server was asked for nothing.
        g.Run(1);
        Assert.True(Says(g, "ErrorTip/ErrorTip1/Text", ClientTextConfig.Dic[214].Value), g.Show());
        Assert.False(IsShown(g, "Dialog"));
        Assert.Equal(50, p.Money);
        Assert.False(p.Skins.ContainsKey(6));
    }

    [Fact]
    public void BuyingItemsCountsWithinOneTo99AndTheServerTakesTheCoins()
    {
        using var g = GameHost.Start();
        // Item 2 costs 80 coins: 99 of them show 7920 and 3 of them 240, leaving 300 − 240 = 60.
        var p = LogIn(g, p => { p.Grade = 2; p.Coin = 300; });
        Open(g, "Hall/SetLayout/Skin", "Store/Skin");
        g.Do("toggle Store/Tabs/TogInstrument");
        g.Until(() => Says(g, Items + "instrumentTmp#2/Title", "灵巧"));
        Open(g, Items + "instrumentTmp#2/BtnBuy", "BuyInstruments/BtnYes");

        // The count starts at 1 and a decrease there keeps it at 1, the lower bound.
        g.Do("click BuyInstruments/DesBtn");
        Assert.Equal("[input \"1\"]", g.Shown("BuyInstruments/Item/Count"));
        // Holding the button for five seconds of game time keeps raising the count until it stops
        // at the upper bound of 99.
        g.Do("press BuyInstruments/AddBtn");
        g.Run(5);
        g.Do("release BuyInstruments/AddBtn");
        Assert.Equal("[input \"99\"]", g.Shown("BuyInstruments/Item/Count"));
        Assert.True(Says(g, "BuyInstruments/Item/Money", "7920"));
        // Holding decrease brings it back to 1, and two single clicks then make 3.
        g.Do("press BuyInstruments/DesBtn");
        g.Run(5);
        g.Do("release BuyInstruments/DesBtn");
        g.Do("click BuyInstruments/AddBtn");
        g.Do("click BuyInstruments/AddBtn");
        Assert.Equal("[input \"3\"]", g.Shown("BuyInstruments/Item/Count"));

        g.Do("click BuyInstruments/BtnYes");
        g.Until(() => Says(g, "Dialog/Text", "Confirm purchase: 3 x 灵巧 for 240 coins?"));
        g.Do("click Dialog/BtnYes");
        g.Until(() => Says(g, Items + "instrumentTmp#2/Count/Text", "3"));
        Assert.Equal(60, p.Coin);
        Assert.Equal(3, p.Instruments[2]);
        Assert.True(Says(g, "MoneyBar/Coin/Text", "60"), g.Show());

        // The popup checks no money: the server refuses and the store shows why.
        g.Do("press BuyInstruments/AddBtn");
        g.Run(5);
        g.Do("release BuyInstruments/AddBtn");
        g.Do("click BuyInstruments/BtnYes");
        Confirm(g);
        g.Until(() => Says(g, "ErrorTip/ErrorTip2/Text", ErrorConfig.Dic[MainServer.ERR_NO_COINS].Value));
        // The refusal leaves the coins and the owned count as they were.
        Assert.Equal(60, p.Coin);
        Assert.Equal(3, p.Instruments[2]);
    }

    [Fact]
    public void OwnProfileShowsNameGradeAndRecordsAndANewIconReachesTheHall()
    {
        using var g = GameHost.Start();
        var p = LogIn(g, p =>
        {
            p.Grade = 2;
            p.TotalScore = 130;
            p.MaxLength = 321;
            p.MaxMatchKill = 7;
            p.FightRecords.Add(new FightRecordWrap { NickName = "Tester", Rank = 2, Kill = 3, Die = 1, LiveTime = 95, Score = 40, MapID = 1 });
        });
        Open(g, "Hall/Account", "Info/Home");
        Assert.True(Says(g, "Info/Home/UName", p.UserName));
        Assert.True(Says(g, "Info/Home/NikeName/Text", "Tester"));

        g.Do("toggle Info/Titles/TogReport");
        // Level 2 with 130 of the grade's 250 points, as set up in prepare.
        Assert.True(Says(g, "Info/Report/Grade/Level", "Level:2"));
        Assert.True(Says(g, "Info/Report/Grade/Number", "130/250"));
        const string Report = "Info/Report/ScrollView/Viewport/Content/";
        // Report rows #4 and #6 hold the longest length and the most kills in a match, taken from
        // the player's record.
        Assert.True(Says(g, Report + "Temp#4/Name", ClientTextConfig.Dic[63].Value));
        Assert.True(Says(g, Report + "Temp#4/Value", "321"));
        Assert.True(Says(g, Report + "Temp#6/Value", "7"));
        g.Do("toggle Info/Titles/TogHistory");
        const string History = "Info/History/ScrollView/Viewport/Content/Temp/";
        // The one fight record shows as the single history row, its mode named by the map's
        // description.
        Assert.True(Says(g, History + "Mode", GameMapConfig.Dic[1].Description), g.Show());
        Assert.True(Says(g, History + "Kill", "3"));
        Assert.True(Says(g, History + "Score", "40"));

        g.Do("toggle Info/Titles/TogHome");
        Open(g, "Info/Home/Icon", "ChooseIcon/ScrollView");
        // The fifth icon cell, Icon4, stands for the fifth of the first create-player config's
        // random icon ids.
        int icon = CreatePlayerConfig.Arr[0].RandIconIDs[4];
        g.Do("click ChooseIcon/ScrollView/Viewport/Content/GameIcons/Icon4");
        // The client's player takes the new icon once the server has answered, then the server
        // record, the cell's check mark and the hall's head sprite are compared.
        g.Until(() => App.Game.Player.IconID == icon);
        Assert.Equal(icon, p.IconId);
        Assert.NotNull(g.Shown("ChooseIcon/ScrollView/Viewport/Content/GameIcons/Icon4/Choosed"));
        Assert.Equal(SkinConfig.Dic[icon].Head, g.Find("Hall/Account/Icon/Image").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void EachRankPeriodAndKindListsTheServersOrderAndARowOpensThatProfile()
    {
        using var g = GameHost.Start();
        var p = LogIn(g, p => { p.Grade = 3; p.MaxLength = 100; });
        // A snapshot of every player on the server, Tester and the others the servers hold, used
        // to compute each list's expected order.
        var players = g.Servers.State.Players.Values.ToList();
        // Every icon is set to 1, so whichever list's icons land last, Tester's row should show
        // icon 1's head.
        lock (g.Servers.State) players.ForEach(x => x.IconId = 1);
        Open(g, "Hall/SetLayout/Ranking", Rows + "Temp#6");
        // Two lists asked for at once: the first list's slower icon on a row doesn't replace the second's.
        g.Run(0.5f);
        lock (g.Servers.State) players.First(x => x.NickName == "Mamba").IconId = 2;
        g.Do("toggle Rank/Menus/TogHistory/MenuView/Viewport/Content/TogScore");
        g.Do("toggle Rank/Menus/TogHistory/MenuView/Viewport/Content/TogLen");
        Image Icon() => g.Find("Rank/ScrollView/Viewport/Content").GetComponentsInChildren<RankTempRef>(false).FirstOrDefault(r => r.Name.text == "Tester")?.IconImg;
        // Icons load after the rows, so the test waits until the image is enabled, then runs half
        // a second more so that a late icon from the first list would have landed before the
        // sprite is compared.
        g.Until(() => Icon() is Image icon && icon.enabled);
        g.Run(0.5f);
        Assert.Equal(SkinConfig.Dic[1].Head, Icon().sprite.name);
        // Each kind pairs its toggle name, the ClientText id of the column title and the player
        // field the server ranks by.
        var kinds = new (string toggle, int title, Func<PlayerData, long> value)[]
        {
            // One kind of each layout: a grade column and a time column.
            ("TogLen", 84, x => x.MaxLength), ("TogScore", 85, x => x.TotalScore),
        };
        foreach (string period in new[] { "TogHistory", "TogWeek", "TogDaily" })
        {
            // The history period is the one open; the other periods are switched to before their
            // kinds are toggled.
            if (period != "TogHistory") g.Do("toggle Rank/Menus/" + period);
            foreach (var (toggle, title, value) in kinds)
            {
                // History's length list is the one already showing, since TogLen was toggled last
                // above.
                if (period != "TogHistory" || toggle != "TogLen")
                    g.Do($"toggle Rank/Menus/{period}/MenuView/Viewport/Content/{toggle}");
                // Expected order: highest value first, ties broken by Uid; ranked[5] is the sixth
                // row, Temp#6. Every period is checked against the same order, as the fields it is
                // computed from are the same.
                var ranked = players.OrderByDescending(value).ThenBy(x => x.Uid).ToList();
                string top = ranked[0].NickName, last = ranked[5].NickName;
                Assert.True(g.RunUntil(() => Says(g, Rows + "Temp/Name", top) && Says(g, Rows + "Temp#6/Name", last)
                    && Says(g, "Rank/Title/Text3", ClientTextConfig.Dic[title].Value) && Says(g, Rows + "Temp/Text2", value(ranked[0]).ToString())),
                    period + " " + toggle + "\n" + g.Show());
                // Tester's place is its 1-based index in that order: index 2 shows as 3.
                Assert.True(Says(g, "Rank/RankSelf", string.Format(ClientTextConfig.Dic[81].Value, ranked.IndexOf(p) + 1)));
            }
        }

        // Show quotes the name, so the quotes are trimmed before the name is looked up among the
        // players.
        string second = g.Shown(Rows + "Temp#2/Name").Trim('"');
        var other = players.First(x => x.NickName == second);
        g.Do($"click {Rows}Temp#2/BG");
        g.Until(() => Says(g, "Info/Home/UName", other.UserName));
        Assert.True(Says(g, "Info/Home/NikeName/Text", second));
        // Another player's profile shows the follow button.
        Assert.NotNull(g.Shown("Info/Home/BtnGroup/BtnFollow"));
    }

    [Fact]
    public void TheReportsShareButtonAndIconFollowThePlayerShown()
    {
        using var g = GameHost.Start();
        LogIn(g, p => p.Grade = 3);
        Open(g, "Hall/SetLayout/Ranking", Rows + "Temp#2");
        g.Do($"click {Rows}Temp#2/BG");
        g.Until(() => IsShown(g, "Info/Home/BtnGroup"));
        g.Do("toggle Info/Titles/TogReport");
        // For another player's report there is no share button, and clicking the icon opens no
        // icon chooser.
        Assert.Null(g.Shown("Info/Report/Share"));
        g.Do("click Info/Report/Icon");
        g.Run(1);
        Assert.False(IsShown(g, "ChooseIcon"));
        g.Do("click Info/BtnClose");
        g.Run(1);

        // Opened from the hall's own account, the report has the share button and the icon opens
        // the chooser.
        Open(g, "Hall/Account", "Info/Report");
        Assert.NotNull(g.Shown("Info/Report/Share"));
        Open(g, "Info/Report/Icon", "ChooseIcon/ScrollView");
    }

    [Fact]
    public void ClaimingTasksGivesTheirRewardsAndRaisesTheGradeAndTitlesAreChosenAndCleared()
    {
        using var g = GameHost.Start();
        var p = LogIn(g, p =>
        {
            p.Grade = 2;
            p.TotalScore = 248;
            p.Achievements.Add(new AchievementWrap { AchId = 1, AchType = 1, AchScore = 10, AchState = MainServer.ACH_FINISHED });
            p.Achievements.Add(new AchievementWrap { AchId = 5, AchType = 3, AchScore = 10, AchState = MainServer.ACH_FINISHED });
            p.Achievements.Add(new AchievementWrap { AchId = 101, AchType = 11, AchScore = 3, AchState = MainServer.ACH_FINISHED, TaskType = 1 });
        });
        g.Do("click Hall/SetLayout/Ranking");
        // At grade 2 the ranking button shows only the tip naming grade 3 and its title; the same
        // button opens the list at the end, once the grade has risen.
        Assert.True(Says(g, "ErrorTip/ErrorTip1/Text", string.Format(ClientTextConfig.Dic[233].Value, 3, LevelUpConfig.Dic[7].Title)), g.Show());

        const string Daily = "AchieveMent/daily/ScrollView/Viewport/Content/dailyTmp/";
        Open(g, "Hall/SetLayout/Achieve", Daily + "BtnGet");
        g.Do("click " + Daily + "BtnGet");
        g.Until(() => Says(g, Daily + "BtnGet/Text", ClientTextConfig.Dic[230].Value));
        // Claiming the daily task gives 30 coins and marks it claimed on the server.
        Assert.Equal(30, p.Coin);
        Assert.Equal(MainServer.ACH_CLAIMED, p.Achievements.Find(a => a.AchId == 101).AchState);

        // Kill 10 snakes: 100 coins and the title 1; then 10 matches: 5 experience, grade 3.
        const string Achieve = "AchieveMent/achieve/ScrollView/Viewport/Content/acheveTmp";
        g.Do("toggle AchieveMent/Tabs/TogAchieve");
        g.Until(() => IsShown(g, Achieve + "#3/BtnGet"));
        g.Do($"click {Achieve}/BtnGet");
        // Once the first achievement is claimed, its row moves on to describe achievement 2.
        g.Until(() => Says(g, Achieve + "/Desc", AchievementConfig.Dic[2].Ach_desc));
        Assert.Equal(130, p.Coin);
        Assert.Equal(new[] { 1 }, p.Designations);
        g.Do($"click {Achieve}#3/BtnGet");
        // 248 + 5 experience = 253 passes the grade's 250, so the client's player reaches grade 3.
        g.Until(() => App.Game.Player.Grade == 3);
        Assert.Equal(253, p.TotalScore);
        Assert.Equal(3, p.Grade);
        // Each claimed achievement with a title adds it: 1 from the first, 4 from the second.
        Assert.Equal(new[] { 1, 4 }, p.Designations);
        Assert.All(p.Achievements, a => Assert.Equal(MainServer.ACH_CLAIMED, a.AchState));

        const string Title = "AchieveMent/designation/Viewport/Content/Designation0/";
        g.Do("toggle AchieveMent/Tabs/TogDesignation");
        g.Until(() => Says(g, Title + "State", ClientTextConfig.Dic[227].Value));
        // The same button chooses title 1 and then clears it, setting DesignationId back to 0.
        g.Do($"click {Title}SelectBtn");
        g.Until(() => Says(g, Title + "State", ClientTextConfig.Dic[228].Value));
        Assert.Equal(1, p.DesignationId);
        g.Do($"click {Title}SelectBtn");
        g.Until(() => Says(g, Title + "State", ClientTextConfig.Dic[227].Value));
        Assert.Equal(0, p.DesignationId);

        g.Do("click AchieveMent/BtnClose");
        Open(g, "Hall/SetLayout/Ranking", Rows + "Temp");
    }
}
