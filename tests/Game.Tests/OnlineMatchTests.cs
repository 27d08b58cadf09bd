using System;
using System.Linq;
using System.Net.Sockets;
using Common.Net.Simple;
using Game;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online matches (issue 8): the mode screens, items carried and used, steering and boosting, death
// and reborn, the end on time with result and rank, joining a player's room, back to a match.
public class OnlineMatchTests
{
    // Game time; the servers answer in wall time, which a busy machine stretches.
    const float Timeout = 60;

    static bool Active(GameHost g, string path)
    {
        var go = g.Find(path);
        return go != null && go.activeInHierarchy;
    }

    static string Text(GameHost g, string path) => g.Find(path).GetComponent<Text>().text;

    static void Until(GameHost g, Func<bool> condition) => Assert.True(g.RunUntil(condition, Timeout), g.Show());

    /// <summary>A guest in the hall; the server knows the player beforehand with that grade and items owned.</summary>
    static GameHost Hall(int grade = 1, params (int id, int count)[] items)
    {
        var g = GameHost.Start();
        lock (g.Servers.State)
        {
            var p = g.Servers.State.CreatePlayer("Device", SystemInfo.deviceUniqueIdentifier);
            p.Grade = grade;
            foreach (var (id, count) in items) p.Instruments[id] = count;
        }
        Until(g, () => Active(g, "Notice"));
        g.Do("click Notice/BtnOK");
        g.Do("click Login/ServersPanel/BtnGuest");
        Until(g, () => Active(g, "Hall") && Active(g, "MoneyBar"));
        return g;
    }

    static PlayerData Me(GameHost g)
    {
        lock (g.Servers.State) return g.Servers.State.FindByLogin("Device", SystemInfo.deviceUniqueIdentifier);
    }

    static Match MatchOf(GameHost g)
    {
        lock (g.Servers.State) return g.Servers.State.MatchOf(Me(g));
    }

    static MatchSnake MySnake(GameHost g) => State.SnakeOf(MatchOf(g), Me(g));

    /// <summary>Opens a mode screen from the hall and clicks its button: the client is in the match of that map.</summary>
    static void Enter(GameHost g, string mode, string button, int mapId)
    {
        g.Do("click Hall/BattleGroup/" + mode);
        Until(g, () => Active(g, button));
        g.Do("click " + button);
        Until(g, () => App.State.Current == EState.GAME && App.Game.SelfSnake != null && MatchOf(g) != null && Active(g, "Joystack/Bg") && Active(g, "Game"));
        Assert.Equal(mapId, App.Game.MapConf.Id);
        Assert.Equal(mapId, MatchOf(g).Map.Id);
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);
    }

    /// <summary>Lays a robot's body across the way of the player's snake, put in the middle of the map: it runs into it.</summary>
    static MatchSnake Crash(GameHost g)
    {
        lock (g.Servers.State)
        {
            var me = MySnake(g);
            var robot = MatchOf(g).Snakes.First(s => s.Robot && !s.Dead);
            me.Protect = 0;
            me.Pos = default;
            robot.Pos = me.Pos + me.Dir * 40;
            robot.Dir = new System.Numerics.Vector2(-me.Dir.Y, me.Dir.X);
            robot.Body.Clear();
            for (int i = 0; i < 10; i++) robot.Body.Add(robot.Pos - robot.Dir * 16 * i);
            return robot;
        }
    }

    static void BackToHallFromDeath(GameHost g)
    {
        Crash(g);
        Until(g, () => Active(g, "MatchAbort/Btns/BtnHall"));
        g.Do("click MatchAbort/Btns/BtnHall");
        Until(g, () => App.State.Current == EState.HALL && Active(g, "Hall"));
    }

    [Fact]
    public void EachModeButtonEntersAMatchOfThatMode()
    {
        using var g = Hall();
        g.Do("click Hall/BattleGroup/PVP");
        Until(g, () => Active(g, "PvpMode/PVPGroup/PVP"));
        // Grade 1 opens only the solo battle.
        Assert.False(g.Find("PvpMode/PVPGroup/GVG").GetComponent<Button>().interactable);
        Assert.Equal(string.Format(ClientTextConfig.Dic[232].Value, 4), Text(g, "PvpMode/PVPGroup/RVB/lock/tip"));
        g.Do("click PvpMode/BtnBack");
        lock (g.Servers.State) Me(g).Grade = App.Game.Player.Grade = 4;

        foreach (var (mode, button, map) in new[]
        {
            ("PVP", "PvpMode/PVPGroup/PVP", 4), ("PVP", "PvpMode/PVPGroup/GVG", 5), ("PVP", "PvpMode/PVPGroup/RVB", 6),
            ("Crazy", "CrazyMode/BtnStart", 7),
            ("Endless", "EndlessMode/SpeedGroup/Slow", 1), ("Endless", "EndlessMode/SpeedGroup/Normal", 2), ("Endless", "EndlessMode/SpeedGroup/Fast", 3),
        })
        {
            Enter(g, mode, button, map);
            BackToHallFromDeath(g);
        }
    
    }

    /// <summary>The path of the k-th item row of a mode screen (rows share the template's name).</summary>
    static string Row(GameHost g, string list, int k) => list + "/" + g.Find(list).transform.GetChild(1).name + (k > 1 ? "#" + k : "");

    static bool Selected(GameHost g, string list, int k) => g.Find(list).transform.GetChild(k).Find("Select").gameObject.activeSelf;

    static string Tip(GameHost g)
    {
        var tips = g.Find("ErrorTip").transform;
        return tips.GetChild(tips.childCount - 1).Find("Text").GetComponent<Text>().text;
    }

    [Fact]
    public void CarryingAnItemIntoAModeAndCancellingIt()
    {
        using var g = Hall(1, (1, 5), (2, 3));
        g.Do("click Hall/BattleGroup/PVP");
        const string list = "PvpMode/Instrument/ItemList";
        Until(g, () => g.Find(list)?.transform.childCount == 5);
        Assert.Equal("5", g.Find(list).transform.GetChild(1).Find("Count/Text").GetComponent<Text>().text);

        g.Do("click " + Row(g, list, 1));
        Until(g, () => Selected(g, list, 1));
        Assert.Contains(Me(g).TakeInstruments, t => t.Id == 1 && t.GameType == 1);
        Assert.Equal(string.Format(ClientTextConfig.Dic[234].Value, "(1/1)", 3, 2), Text(g, "PvpMode/Instrument/instrumentCount"));
        // Grade 1 carries one item: a second is refused with its tip.
        g.Do("click " + Row(g, list, 2));
        Until(g, () => Tip(g) == ErrorConfig.Dic[MainServer.ITEM_CARRY_LIMIT].Value);
        Assert.False(Selected(g, list, 2));

        g.Do("click " + Row(g, list, 1));
        Until(g, () => !Selected(g, list, 1));
        Assert.Empty(Me(g).TakeInstruments);

        // An item not owned opens the buy popup.
        g.Do("click " + Row(g, list, 3));
        Until(g, () => Active(g, "BuyInstruments"));
    }

    [Fact]
    public void SteeringBoostingAndACarriedItemReachTheServerAndComeBack()
    {
        using var g = Hall(1, (1, 5));
        lock (g.Servers.State) Me(g).TakeInstruments.Add(new TakeInstrumentWrap { Id = 1, GameType = 1 });
        Enter(g, "PVP", "PvpMode/PVPGroup/PVP", 4);

        g.Do("press Joystack/Bg");
        g.Do("drag Joystack/Bg 0 100");
        Until(g, () => MySnake(g).Dir.Y > 0.9f);
        Until(g, () => Math.Abs(App.Game.SelfSnake.WantedDir.x - MySnake(g).Dir.X) < 0.01f && Math.Abs(App.Game.SelfSnake.WantedDir.y - MySnake(g).Dir.Y) < 0.01f);
        g.Do("release Joystack/Bg");

        g.Do("press Game/InstrumentList/SpeedUp/SpeedController");
        Until(g, () => MySnake(g).SpdUp && App.Game.SelfSnake.SpdUp);
        g.Do("release Game/InstrumentList/SpeedUp/SpeedController");
        Until(g, () => !MySnake(g).SpdUp && !App.Game.SelfSnake.SpdUp);

        // Grade 1 uses up to three of the five owned in a match.
        const string slot = "Game/InstrumentList/Instruments/Instrument1";
        Until(g, () => Active(g, slot + "/Instrument") && g.Find(slot + "/InstrumentBtn").GetComponent<Button>().interactable);
        Assert.Contains("(3)", Text(g, slot + "/Instrument/Title"));
        g.Do("click " + slot + "/InstrumentBtn");
        Until(g, () => Text(g, slot + "/Instrument/Title").Contains("(2)"));
        Assert.False(g.Find(slot + "/InstrumentBtn").GetComponent<Button>().interactable);
        Assert.True(g.Find(slot + "/Instrument/Mask").GetComponent<Image>().fillAmount > 0.9f);
        Assert.Equal(4, Me(g).Instruments[1]);
        Assert.Equal(2, MySnake(g).Items[1]);
        Assert.Equal(4, App.Game.Player.InstrumentInfos.First(i => i.InstrumentId == 1).InstrumentCount);
    }

    [Fact]
    public void DeathShowsTheDeathScreenRebornPutsThePlayerBackAndTheHallReturns()
    {
        using var g = Hall();
        Enter(g, "Endless", "EndlessMode/SpeedGroup/Normal", 2);
        var robot = Crash(g);
        Until(g, () => Active(g, "MatchAbort/Btns/BtnGoOn"));
        var me = MySnake(g);
        Assert.True(me.Dead);
        Assert.Equal(me.Len.ToString(), Text(g, "MatchAbort/Length/Text"));
        Assert.Contains(robot.Name, Text(g, "MatchAbort/Desc"));
        Assert.Equal(me.Len, Me(g).MaxLength);
        Assert.True(Me(g).Against.ContainsKey(robot.Player.Uid));

        g.Do("click MatchAbort/Btns/BtnGoOn");
        Until(g, () => !Active(g, "MatchAbort") && App.Game.SelfSnake != null && App.Game.SelfSnake.DieTime <= 0);
        Assert.False(MySnake(g).Dead);
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);

        BackToHallFromDeath(g);
        Assert.Null(MatchOf(g));
    }

    [Fact]
    public void TheMatchEndsOnTimeWithResultAndRankAndRestartsAndTheHallReturns()
    {
        using var g = Hall();
        g.Servers.Match.MatchSeconds = 3;
        Enter(g, "PVP", "PvpMode/PVPGroup/PVP", 4);
        var match = MatchOf(g);
        var me = MySnake(g);
        Until(g, () => Active(g, "MatchResult/Btns/BtnRestart"));
        Assert.True(match.Ended);
        Assert.Equal(me.Len.ToString(), Text(g, "MatchResult/Length/Text"));
        Assert.Equal(me.MaxLen.ToString(), Text(g, "MatchResult/MaxLength/Text"));
        Assert.Equal((me.Len / 10).ToString(), Text(g, "MatchResult/AwardBG/AwardPerson/Money"));
        Assert.Equal((1 + match.Snakes.Count(s => s.Len > me.Len)).ToString(), Text(g, "MatchResult/ScoreRank/Text"));
        Until(g, () => App.Game.Player.Coin == me.Len / 10);

        g.Do("click MatchResult/BtnRank");
        Until(g, () => Active(g, "MatchRank/ScrollView/Viewport/Content/Temp3"));
        var rows = Enumerable.Range(0, 4).Select(i => "MatchRank/ScrollView/Viewport/Content/Temp" + i).ToArray();
        Assert.Equal(match.Snakes.OrderByDescending(s => s.Len).Select(s => s.Len.ToString()), rows.Select(r => Text(g, r + "/MaxLength")));
        // A follow button on each row but the player's own.
        Assert.Equal(3, rows.Count(r => Active(g, r + "/BtnFollow")));
        var other = rows.First(r => Active(g, r + "/BtnFollow"));
        g.Do("click " + other + "/BtnFollow");
        Until(g, () => Me(g).Follows.Count == 1);
        g.Do("click MatchRank/BtnClose");

        g.Do("click MatchResult/Btns/BtnRestart");
        Until(g, () => MatchOf(g) != null && MatchOf(g) != match && !Active(g, "MatchResult"));
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);
        Until(g, () => Active(g, "MatchResult/Btns/BtnHall"));
        g.Do("click MatchResult/Btns/BtnHall");
        Until(g, () => App.State.Current == EState.HALL && Active(g, "Hall"));
        Assert.DoesNotContain(g.Servers.State.Matches, m => !m.Ended);
    }

    [Fact]
    public void JoiningAFriendsMatchFromTheirProfileEntersTheSameRoom()
    {
        using var g = Hall(3);
        var friend = g.Servers.State.FindPlayer("100001");
        lock (g.Servers.State)
        {
            Me(g).Follows[friend.Uid] = 1;
            friend.GameKey = "second";
        }
        // The friend plays from a second client.
        using var second = new TcpClient("127.0.0.1", g.Servers.MatchPort);
        foreach (var (op, args) in new (short, object[])[] { (11009, new object[] { friend.Uid, "second" }), (11100, new object[] { (short)1, (short)0, friend.NickName, friend.SkinId }) })
        {
            var pk = PackUtil.CreatePacket(0, op, args);
            second.GetStream().Write(BitConverter.GetBytes(pk.Size));
            second.GetStream().Write(pk.Buffer, 0, pk.Size);
        }
        Until(g, () => { lock (g.Servers.State) return g.Servers.State.MatchOf(friend) != null; });

        g.Do("click Hall/SetLayout/Social");
        Until(g, () => Active(g, "Social"));
        g.Do("type Social/SearchBar/ITSearch " + friend.Uid);
        g.Do("click Social/SearchBar/BtnSearch");
        Until(g, () => Active(g, "SimpleInfo/BtnGame"));
        g.Do("click SimpleInfo/BtnGame");
        Until(g, () => App.State.Current == EState.GAME && App.Game.SelfSnake != null);
        Assert.Same(g.Servers.State.MatchOf(friend), MatchOf(g));
        // The friend's snake, and no robot of the same name.
        Until(g, () => App.Game.Snakes.Any(s => s.Name == friend.NickName));
        g.Run(0.5f);
        Assert.Single(App.Game.Snakes, s => s.Name == friend.NickName);
    }

    [Fact]
    public void AfterANewLoginWithAnUnfinishedMatchTheHallAsksToGoBack()
    {
        using var g = Hall(2);
        // The hall link drops: a match game logs in again by itself, another after the network dialog.
        foreach (var (mode, button, map) in new[] { ("PVP", "PvpMode/PVPGroup/PVP", 4), ("Crazy", "CrazyMode/BtnStart", 7) })
        {
            Enter(g, mode, button, map);
            var match = MatchOf(g);
            g.Servers.Main.FindConn(Me(g).Uid).Close();
            if (map == 7)
            {
                Until(g, () => Active(g, "Dialog/BtnOK") && Text(g, "Dialog/Text") == Constant.NET_ERROR_TIP);
                g.Do("click Dialog/BtnOK");
            }
            Assert.True(g.RunUntil(() => Active(g, "Dialog/BtnYes") && Text(g, "Dialog/Text") == ClientTextConfig.Dic[8].Value, 20), "map " + map);
            Assert.Equal(EState.HALL, App.State.Current);
            g.Do("click Dialog/BtnYes");
            Until(g, () => App.State.Current == EState.GAME && App.Game.SelfSnake != null);
            Assert.Same(match, MatchOf(g));
            Assert.Equal(map, App.Game.MapConf.Id);
            BackToHallFromDeath(g);
        }
    }
}
