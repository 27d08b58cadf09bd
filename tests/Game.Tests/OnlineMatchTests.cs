/*
 * Plays online matches against the in-process servers of a GameHost. Hall seeds the server's
 * player record and logs a guest into the hall; Enter then opens a mode and waits until client and
 * server agree the player is in a match of the expected map. Me, MatchOf and MySnake read the
 * server's player, match and match snake, and reads and writes of g.Servers.State are done inside
 * a lock on that object. Crash arranges a robot across the player's path on the server so the
 * player dies. BackToHallFromDeath uses Crash to leave a match through the death screen, and
 * several tests rely on it to finish or to move on.
 */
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
    /// <summary>A guest in the hall; the server knows the player beforehand with that grade and items owned.</summary>
    static GameHost Hall(int grade = 1, params (int id, int count)[] items)
    {
        var g = GameHost.Start();
        // The lambda sets up the player's record before the guest reaches the hall. The grade
        // decides which modes and how many carried items the tests below get.
        g.GuestInHall(p =>
        {
            p.Grade = grade;
            // Each (id, count) pair becomes an owned item count.
            foreach (var (id, count) in items) p.Instruments[id] = count;
        });
        return g;
    }

    static PlayerData Me(GameHost g)
    {
        // The guest is found by its device login: the "Device" provider and this machine's unique
        // identifier.
        lock (g.Servers.State) return g.Servers.State.FindByLogin("Device", SystemInfo.deviceUniqueIdentifier);
    }

    static Match MatchOf(GameHost g)
    {
        lock (g.Servers.State) return g.Servers.State.MatchOf(Me(g));
    }

    /// <summary>
    /// Takes no lock of its own; MatchOf and Me each lock while they read.
    /// </summary>
    static MatchSnake MySnake(GameHost g) => State.SnakeOf(MatchOf(g), Me(g));

    /// <summary>Opens a mode screen from the hall and clicks its button: the client is in the match of that map.</summary>
    static void Enter(GameHost g, string mode, string button, int mapId)
    {
        g.Do("click Hall/BattleGroup/" + mode);
        g.Until(() => g.Active(button));
        g.Do("click " + button);
        // Entry counts as done only when the client is in the game state with its own snake, the
        // server has put the player in a match, and the joystick and game UI are both up.
        g.Until(() => App.State.Current == EState.GAME && App.Game.SelfSnake != null && MatchOf(g) != null && g.Active("Joystack/Bg") && g.Active("Game"));
        Assert.Equal(mapId, App.Game.MapConf.Id);
        Assert.Equal(mapId, MatchOf(g).Map.Id);
        // The client's snake must carry the ID of the server's match snake for this player.
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);
    }

    /// <summary>Lays a robot's body across the way of the player's snake, put in the middle of the map: it runs into it.</summary>
    static MatchSnake Crash(GameHost g)
    {
        // The whole arrangement is made under the state lock, so the servers can't see it half
        // done.
        lock (g.Servers.State)
        {
            var me = MySnake(g);
            var robot = MatchOf(g).Snakes.First(s => s.Robot && !s.Dead);
            // Protection is cleared so that the collision kills.
            me.Protect = 0;
            // The player is moved to the origin, the middle of the map.
            me.Pos = default;
            // The robot's head is placed 40 ahead along the player's heading.
            robot.Pos = me.Pos + me.Dir * 40;
            // The robot faces across the player's path: (x, y) turned a quarter turn is (-y, x),
            // so a heading of (1, 0) gives (0, 1).
            robot.Dir = new System.Numerics.Vector2(-me.Dir.Y, me.Dir.X);
            robot.Body.Clear();
            // Ten body points 16 apart, trailing behind the robot's head, make a wall 144 long
            // across the player's path.
            for (int i = 0; i < 10; i++) robot.Body.Add(robot.Pos - robot.Dir * 16 * i);
            return robot;
        }
    }

    static void BackToHallFromDeath(GameHost g)
    {
        Crash(g);
        // The death screen's hall button ends the match for the player.
        g.Until(() => g.Active("MatchAbort/Btns/BtnHall"));
        g.Do("click MatchAbort/Btns/BtnHall");
        g.Until(() => App.State.Current == EState.HALL && g.Active("Hall"));
    }

    [Fact]
    public void EachModeButtonEntersAMatchOfThatMode()
    {
        using var g = Hall();
        g.Do("click Hall/BattleGroup/PVP");
        g.Until(() => g.Active("PvpMode/PVPGroup/PVP"));
        // Grade 1 opens only the solo battle.
        Assert.False(g.Find("PvpMode/PVPGroup/GVG").GetComponent<Button>().interactable);
        // The locked RVB button's tip is client text 232 filled with grade 4.
        Assert.Equal(string.Format(ClientTextConfig.Dic[232].Value, 4), g.Text("PvpMode/PVPGroup/RVB/lock/tip"));
        g.Do("click PvpMode/BtnBack");
        // The grade is raised to 4 on both the server and the client, so every PVP button opens.
        lock (g.Servers.State) Me(g).Grade = App.Game.Player.Grade = 4;

        // Each mode button with the map ID its match must use.
        foreach (var (mode, button, map) in new[]
        {
            ("PVP", "PvpMode/PVPGroup/PVP", 4), ("PVP", "PvpMode/PVPGroup/GVG", 5), ("PVP", "PvpMode/PVPGroup/RVB", 6),
            ("Crazy", "CrazyMode/BtnStart", 7),
            ("Endless", "EndlessMode/SpeedGroup/Slow", 1),
        })
        {
            Enter(g, mode, button, map);
            // Each match is left through a death before the next mode is tried.
            BackToHallFromDeath(g);
        }
    
    }

    /// <summary>The path of the k-th item row of a mode screen (rows share the template's name).</summary>
    static string Row(GameHost g, string list, int k) => list + "/" + g.Find(list).transform.GetChild(1).name + (k > 1 ? "#" + k : "");

    /// <summary>
    /// Row k is child k of the list, matching Row, where child 1 is the first row. An active Select
    /// child marks the row as carried.
    /// </summary>
    static bool Selected(GameHost g, string list, int k) => g.Find(list).transform.GetChild(k).Find("Select").gameObject.activeSelf;

    [Fact]
    public void ASnakeOfASkinTheTablesLackIsDrawnWithTheWhiteFallback()
    {
        using var g = Hall();
        // Every robot player is given skin 99, which the skin tables lack.
        lock (g.Servers.State) foreach (var p in g.Servers.State.Players.Values.Where(p => p.Pid == "Robot")) p.SkinId = 99;
        Enter(g, "PVP", "PvpMode/PVPGroup/PVP", 4);
        // Waits until the client knows about every snake in the server's match.
        g.Until(() => App.Game.Snakes.Count == MatchOf(g).Snakes.Count, 10);
        var robot = App.Game.Snakes.First(s => s != App.Game.SelfSnake);
        g.Until(() => robot.HeadNode.Obj && robot.HeadNode.Obj.activeSelf, 10);
        Assert.Equal(Color.white, robot.Obj.transform.Find("name").GetComponent<TextMesh>().color);
    }

    [Fact]
    public void CarryingAnItemIntoAModeAndCancellingIt()
    {
        // The player owns 5 of item 1 and 3 of item 2, and none of the item on the third row.
        using var g = Hall(1, (1, 5), (2, 3));
        g.Do("click Hall/BattleGroup/PVP");
        const string list = "PvpMode/Instrument/ItemList";
        // The list is ready once it has five children.
        g.Until(() => g.Find(list)?.transform.childCount == 5);
        // The first row shows the count of item 1.
        Assert.Equal("5", g.Find(list).transform.GetChild(1).Find("Count/Text").GetComponent<Text>().text);

        g.Do("click " + Row(g, list, 1));
        g.Until(() => Selected(g, list, 1));
        // The server records the carried item under game type 1.
        Assert.Contains(Me(g).TakeInstruments, t => t.Id == 1 && t.GameType == 1);
        // The count text is client text 234 filled with "(1/1)", 3 and 2.
        Assert.Equal(string.Format(ClientTextConfig.Dic[234].Value, "(1/1)", 3, 2), g.Text("PvpMode/Instrument/instrumentCount"));
        // Grade 1 carries one item: a second is refused with its tip.
        g.Do("click " + Row(g, list, 2));
        g.Until(() => g.NewestTip() == ErrorConfig.Dic[MainServer.ITEM_CARRY_LIMIT].Value);
        Assert.False(Selected(g, list, 2));

        g.Do("click " + Row(g, list, 1));
        g.Until(() => !Selected(g, list, 1));
        // Cancelling removes the item from the server's carried list.
        Assert.Empty(Me(g).TakeInstruments);

        // An item not owned opens the buy popup.
        g.Do("click " + Row(g, list, 3));
        g.Until(() => g.Active("BuyInstruments"));
    }

    [Fact]
    public void SteeringBoostingAndACarriedItemReachTheServerAndComeBack()
    {
        using var g = Hall(1, (1, 5));
        // The item is marked as carried on the server directly, without going through the mode
        // screen.
        lock (g.Servers.State) Me(g).TakeInstruments.Add(new TakeInstrumentWrap { Id = 1, GameType = 1 });
        Enter(g, "PVP", "PvpMode/PVPGroup/PVP", 4);

        g.Do("press Joystack/Bg");
        // Dragging straight up must turn the server's snake until its heading's Y is above 0.9.
        g.Do("drag Joystack/Bg 0 100");
        g.Until(() => MySnake(g).Dir.Y > 0.9f);
        // The client's wanted direction must then match the server's direction to within 0.01 on
        // each axis, showing that the server's heading comes back.
        g.Until(() => Math.Abs(App.Game.SelfSnake.WantedDir.x - MySnake(g).Dir.X) < 0.01f && Math.Abs(App.Game.SelfSnake.WantedDir.y - MySnake(g).Dir.Y) < 0.01f);
        g.Do("release Joystack/Bg");

        g.Do("press Game/InstrumentList/SpeedUp/SpeedController");
        // Boost goes on, and after the release off, on both the server and the client.
        g.Until(() => MySnake(g).SpdUp && App.Game.SelfSnake.SpdUp);
        g.Do("release Game/InstrumentList/SpeedUp/SpeedController");
        g.Until(() => !MySnake(g).SpdUp && !App.Game.SelfSnake.SpdUp);

        // Grade 1 uses up to three of the five owned in a match.
        const string slot = "Game/InstrumentList/Instruments/Instrument1";
        g.Until(() => g.Active(slot + "/Instrument") && g.Find(slot + "/InstrumentBtn").GetComponent<Button>().interactable);
        // The slot title shows the uses left in this match, here 3.
        Assert.Contains("(3)", g.Text(slot + "/Instrument/Title"));
        g.Do("click " + slot + "/InstrumentBtn");
        g.Until(() => g.Text(slot + "/Instrument/Title").Contains("(2)"));
        // After a use, the button is disabled and its mask is filled above 0.9.
        Assert.False(g.Find(slot + "/InstrumentBtn").GetComponent<Button>().interactable);
        Assert.True(g.Find(slot + "/Instrument/Mask").GetComponent<Image>().fillAmount > 0.9f);
        // One use takes one from each count: owned items drop from 5 to 4 on both server and
        // client, and match uses drop from 3 to 2.
        Assert.Equal(4, Me(g).Instruments[1]);
        Assert.Equal(2, MySnake(g).Items[1]);
        Assert.Equal(4, App.Game.Player.InstrumentInfos.First(i => i.InstrumentId == 1).InstrumentCount);
    }

    [Fact]
    public void DeathShowsTheDeathScreenRebornPutsThePlayerBackAndTheHallReturns()
    {
        using var g = Hall();
        // Endless mode's Normal button uses map 2.
        Enter(g, "Endless", "EndlessMode/SpeedGroup/Normal", 2);
        var robot = Crash(g);
        g.Until(() => g.Active("MatchAbort/Btns/BtnGoOn"));
        var me = MySnake(g);
        Assert.True(me.Dead);
        Assert.Equal(me.Len.ToString(), g.Text("MatchAbort/Length/Text"));
        Assert.Contains(robot.Name, g.Text("MatchAbort/Desc"));
        // The death records this length as the player's best.
        Assert.Equal(me.Len, Me(g).MaxLength);
        // The killer's player is recorded in the player's Against map.
        Assert.True(Me(g).Against.ContainsKey(robot.Player.Uid));

        g.Do("click MatchAbort/Btns/BtnGoOn");
        // Reborn is done once the death screen is gone and the client has a live snake (DieTime
        // not above 0).
        g.Until(() => !g.Active("MatchAbort") && App.Game.SelfSnake != null && App.Game.SelfSnake.DieTime <= 0);
        Assert.False(MySnake(g).Dead);
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);

        BackToHallFromDeath(g);
        // Leaving through the hall removes the player from any match.
        Assert.Null(MatchOf(g));
    }

    [Fact]
    public void TheMatchEndsOnTimeWithResultAndRankAndRestartsAndTheHallReturns()
    {
        using var g = Hall();
        // Matches last 3 seconds, so the result screen comes soon.
        g.Servers.Match.MatchSeconds = 3;
        Enter(g, "PVP", "PvpMode/PVPGroup/PVP", 4);
        // The match and snake are kept for after the end, since MatchOf changes once the player
        // restarts.
        var match = MatchOf(g);
        var me = MySnake(g);
        g.Until(() => g.Active("MatchResult/Btns/BtnRestart"));
        Assert.True(match.Ended);
        Assert.Equal(me.Len.ToString(), g.Text("MatchResult/Length/Text"));
        Assert.Equal(me.MaxLen.ToString(), g.Text("MatchResult/MaxLength/Text"));
        // The coin award is length / 10 with integer division; e.g. a length of 57 gives 5.
        Assert.Equal((me.Len / 10).ToString(), g.Text("MatchResult/AwardBG/AwardPerson/Money"));
        // The rank is one plus the number of snakes that are strictly longer, so equal lengths
        // share a rank.
        Assert.Equal((1 + match.Snakes.Count(s => s.Len > me.Len)).ToString(), g.Text("MatchResult/ScoreRank/Text"));
        // The client's coin count reaches exactly the award.
        g.Until(() => App.Game.Player.Coin == me.Len / 10);

        g.Do("click MatchResult/BtnRank");
        // An active Temp3 means all four rows are up.
        g.Until(() => g.Active("MatchRank/ScrollView/Viewport/Content/Temp3"));
        var rows = Enumerable.Range(0, 4).Select(i => "MatchRank/ScrollView/Viewport/Content/Temp" + i).ToArray();
        // The rows list the snakes in descending order of length.
        Assert.Equal(match.Snakes.OrderByDescending(s => s.Len).Select(s => s.Len.ToString()), rows.Select(r => g.Text(r + "/MaxLength")));
        // A follow button on each row but the player's own.
        Assert.Equal(3, rows.Count(r => g.Active(r + "/BtnFollow")));
        var other = rows.First(r => g.Active(r + "/BtnFollow"));
        g.Do("click " + other + "/BtnFollow");
        // Following makes the server record exactly one follow.
        g.Until(() => Me(g).Follows.Count == 1);
        g.Do("click MatchRank/BtnClose");

        g.Do("click MatchResult/Btns/BtnRestart");
        // Restart puts the player into a new match object and closes the result screen.
        g.Until(() => MatchOf(g) != null && MatchOf(g) != match && !g.Active("MatchResult"));
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);
        // The new match also ends after 3 seconds, bringing back the result screen with its hall
        // button.
        g.Until(() => g.Active("MatchResult/Btns/BtnHall"));
        g.Do("click MatchResult/Btns/BtnHall");
        g.Until(() => App.State.Current == EState.HALL && g.Active("Hall"));
    }

    [Fact]
    public void JoiningAFriendsMatchFromTheirProfileEntersTheSameRoom()
    {
        using var g = Hall(3);
        var friend = g.Servers.State.FindPlayer("100001");
        lock (g.Servers.State)
        {
            // Following the friend makes the profile offer the join button, as the social tests
            // show.
            Me(g).Follows[friend.Uid] = 1;
            // This game key must match the key in the second client's first packet.
            friend.GameKey = "second";
        }
        // The friend plays from a second client.
        using var second = new TcpClient("127.0.0.1", g.Servers.MatchPort);
        // Two requests are sent on the match port: the first carries the friend's UID and the game
        // key, the second two shorts, the friend's nick and skin.
        foreach (var (op, args) in new (short, object[])[] { (11009, new object[] { friend.Uid, "second" }), (11100, new object[] { (short)1, (short)0, friend.NickName, friend.SkinId }) })
        {
            var pk = PackUtil.CreatePacket(0, op, args);
            // Each packet is sent as its size, from BitConverter in machine byte order, followed
            // by that many bytes of its buffer.
            second.GetStream().Write(BitConverter.GetBytes(pk.Size));
            second.GetStream().Write(pk.Buffer, 0, pk.Size);
        }
        // Waits until the server has put the friend in a match.
        g.Until(() => { lock (g.Servers.State) return g.Servers.State.MatchOf(friend) != null; });

        g.Do("click Hall/SetLayout/Social");
        g.Until(() => g.Active("Social"));
        g.Do("type Social/SearchBar/ITSearch " + friend.Uid);
        g.Do("click Social/SearchBar/BtnSearch");
        g.Until(() => g.Active("SimpleInfo/BtnGame"));
        g.Do("click SimpleInfo/BtnGame");
        g.Until(() => App.State.Current == EState.GAME && App.Game.SelfSnake != null);
        // The server holds the same match object for both players.
        Assert.Same(g.Servers.State.MatchOf(friend), MatchOf(g));
        // The friend's snake, and no robot of the same name.
        g.Until(() => App.Game.Snakes.Any(s => s.Name == friend.NickName));
        // After half a second more, exactly one snake has the friend's name, so no robot took it.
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
            // The main server's connection for this player is closed, not the match link.
            g.Servers.Main.FindConn(Me(g).Uid).Close();
            // For the Crazy map, the network error dialog must be confirmed first.
            if (map == 7)
            {
                g.Until(() => g.Active("Dialog/BtnOK") && g.Text("Dialog/Text") == Constant.NET_ERROR_TIP);
                g.Do("click Dialog/BtnOK");
            }
            // Up to 20 is allowed for the hall's go-back dialog with client text 8.
            Assert.True(g.RunUntil(() => g.Active("Dialog/BtnYes") && g.Text("Dialog/Text") == ClientTextConfig.Dic[8].Value, 20), "map " + map);
            Assert.Equal(EState.HALL, App.State.Current);
            g.Do("click Dialog/BtnYes");
            g.Until(() => App.State.Current == EState.GAME && App.Game.SelfSnake != null);
            // Yes brings back the very same match, on the same map.
            Assert.Same(match, MatchOf(g));
            Assert.Equal(map, App.Game.MapConf.Id);
            BackToHallFromDeath(g);
        }
    }
}
