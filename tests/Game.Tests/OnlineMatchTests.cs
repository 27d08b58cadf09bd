using System.Linq;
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

    static void Until(GameHost g, System.Func<bool> condition) => Assert.True(g.RunUntil(condition, Timeout), g.Show());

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
        Until(g, () => App.State.Current == EState.GAME && App.Game.SelfSnake != null && MatchOf(g) != null);
        Assert.Equal(mapId, App.Game.MapConf.Id);
        Assert.Equal(mapId, MatchOf(g).Map.Id);
        Assert.Equal(MySnake(g).Id, App.Game.SelfSnake.SnakeID);
    }

    /// <summary>Lays a robot's body across the player's way: the player's snake runs into it.</summary>
    static MatchSnake Crash(GameHost g)
    {
        lock (g.Servers.State)
        {
            var me = MySnake(g);
            var robot = MatchOf(g).Snakes.First(s => s.Robot && !s.Dead);
            me.Protect = 0;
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
}
