/*
 * Drives the single-player game end to end through a GameHost. Each test logs in as a guest and
 * clicks the hall's Local button through StartLocal. It then acts on the UI by path strings and on
 * App.Game's snakes directly, and asserts on both the game state and the texts shown.
 * SteerToCentre turns the player away from the walls before anything that must run for a while.
 * HeadOnto forces a collision by moving a head onto another snake's last body point, and
 * LiveRobots picks the robots that such a collision can kill. Each host is disposed by its using
 * declaration when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// The offline game (issue 7): the hall's "Local" button, play against robots, death, continue and back.
public class OfflineGameTests
{
    /// <summary>Logs in as a guest and clicks the hall's "Local" button.</summary>
    static GameHost StartLocal()
    {
        var host = GameHost.Start();
        // closeNotice: false leaves the notice as GuestInHall finds it before the Local button is
        // clicked.
        host.GuestInHall(closeNotice: false);
        host.Do("click Hall/BattleGroup/Local");
        return host;
    }

    /// <summary>Drags the joystick from the screen's centre towards the map's centre, away from the walls.</summary>
    static Vector3 SteerToCentre(GameHost host)
    {
        host.Until(() => host.Active("Joystack/Bg"));
        // The map's centre is the origin, so negating the head position and normalising gives the
        // direction from the head to the centre; e.g. a head at (30, 40) gives (-0.6, -0.8).
        Vector3 to = -App.Game.SelfSnake.HeadPos.normalized;
        host.Do("press Joystack/Bg");
        // The drag offset is that unit direction scaled by 300. FormattableString.Invariant writes
        // the numbers with a dot as the decimal point under any culture.
        host.Do(FormattableString.Invariant($"drag Joystack/Bg {to.x * 300} {to.y * 300}"));
        host.Do("release Joystack/Bg");
        return to;
    }

    /// <summary>Puts the head onto the middle of another snake's body.</summary>
    // Onto the other's tail end, as far as can be from its head, so that the other can't run into
    // the moved head first.
    static void HeadOnto(Snake snake, Snake other) =>
        snake.HeadPos = snake.SnakePoints[0].pos = other.SnakePoints[other.SnakePoints.Count - 1].pos;

    /// <summary>
    /// These are the robots a forced collision can kill: not the player's snake, still alive
    /// (DieTime below zero, since a death sets it above zero) and no longer spawn-protected.
    /// </summary>
    static Snake[] LiveRobots() => App.Game.Snakes.Where(s => s != App.Game.SelfSnake && s.DieTime < 0 && !s.Protected).ToArray();

    [Fact]
    public void LocalStartsTheGameWithTheSnakeRobotsFoodAndTheRankBoard()
    {
        using var host = StartLocal();

        var map = GameMapConfig.Dic[11];
        var self = App.Game.SelfSnake;
        Assert.Equal(EState.GAME, App.State.Current);
        Assert.Equal(App.Game.Player.NickName, self.Name);
        Assert.Equal((int)GlobalConfig.Dic[7].Value, self.Length);
        // MaxPlayer robots plus the player's own snake.
        Assert.Equal(map.MaxPlayer + 1, App.Game.Snakes.Count);
        // The food is spread evenly: InitResource over the 256-unit cells, plus one a cell.
        Assert.Equal((map.InitResource / ((map.Width / 256) * (map.Height / 256)) + 1) * (map.Width / 256) * (map.Height / 256), App.Game.Foos.Sum(f => f.Res));

        // The rank board is waited for, up to 5, before any HUD text is read.
        host.Until(() => host.Active("Game/RankBoard/ShowAll"), 5);
        Assert.True(host.Active("Joystack/Bg"));
        Assert.Equal("[" + map.Description + "]", host.Text("Game/Time/Mode"));
        // Rank0 is the top row, whoever holds it, so only its "#1" prefix and two spaces are
        // fixed.
        Assert.StartsWith("#1  ", host.Text("Game/RankBoard/ShowAll/Rank0/RankName"));
        Assert.Equal("#" + App.Game.SelfRank.Rank + "  " + self.Name, host.Text("Game/RankBoard/ShowAll/RankSelf/RankName"));
        // At the start of a game, the player's row shows the length with a (0/0) suffix.
        Assert.Equal(self.Length + "(0/0)", host.Text("Game/RankBoard/ShowAll/RankSelf/Length"));
        // Offline play shows no item slots.
        Assert.False(host.Active("Game/InstrumentList/Instruments"));
        // The snakes wear their skins, and the food in view has its sprite.
        host.Until(() => self.HeadNode.Obj && App.Game.Foos.Any(f => f.Obj && f.Obj.activeSelf), 5);
        var head = self.HeadNode.Obj;
        Assert.True(head.activeSelf);
        Assert.Equal(SkinConfig.Dic[self.SkinID].Head, head.GetComponent<SpriteRenderer>().sprite.name);
        var food = App.Game.Foos.First(f => f.Obj && f.Obj.activeSelf);
        Assert.Equal(food.Conf.Res_name, food.Obj.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TheJoystickSteersAndTheSpeedButtonBoostsAndDropsFoodFromTheTail()
    {
        using var host = StartLocal();
        var self = App.Game.SelfSnake;

        // Steered towards the centre so the second of turning and the boost below can't reach a
        // wall.
        Vector3 to = SteerToCentre(host);
        host.Run(1);
        // After one second, the heading must lie within about 8 degrees of the joystick direction
        // (a dot product of 0.99 is a cosine of about 8 degrees).
        Assert.True(Vector3.Dot(self.HeadDir, to) > 0.99f, self.HeadDir + " against " + to);

        Vector3 start = self.HeadPos;
        host.Run(0.5f);
        // Distance covered in half a second at normal speed, used as the yardstick for the boost.
        float normal = (self.HeadPos - start).magnitude;
        host.Do("press Game/InstrumentList/SpeedUp/SpeedController");
        Assert.True(self.SpdUp);
        start = self.HeadPos;
        var dropped = new List<Food>();
        // Thirty-three frames of boosting. In each frame the highest food ID is taken first, so
        // that food made during the frame can be told apart.
        for (int i = 0; i < 33; i++)
        {
            int lastID = App.Game.Foos.Max(f => f.FoodID);
            host.Run(GameHost.FrameTime);
            // After 15 boosted frames, the head must have gone more than 1.5 times the half-second
            // normal distance.
            if (i == 14) Assert.True((self.HeadPos - start).magnitude > 1.5f * normal);
            Vector3 tail = self.SnakePoints[self.SnakePoints.Count - 1].pos;
            // Only new food lying within 0.02 of the tail point after the frame counts as dropped
            // by the boost.
            dropped.AddRange(App.Game.Foos.Where(f => f.FoodID > lastID && (f.Pos - tail).magnitude < 0.02f));
        }
        // Over the 33 frames, exactly two pieces are dropped, each worth global setting 11.
        Assert.Equal(2, dropped.Count);
        Assert.All(dropped, f => Assert.Equal((int)GlobalConfig.Dic[11].Value, f.Res));
        host.Do("release Game/InstrumentList/SpeedUp/SpeedController");
        Assert.False(self.SpdUp);

        // Too short to boost.
        self.Length = (int)GlobalConfig.Dic[30].Value - 1;
        host.Do("press Game/InstrumentList/SpeedUp/SpeedController");
        Assert.False(self.SpdUp);
    }

    [Fact]
    public void EatingGrowsTheSnakeAndRobotsMoveEatAndDieDroppingFood()
    {
        using var host = StartLocal();
        var self = App.Game.SelfSnake;
        var scene = App.Game.LocalScene;
        int length = self.Length;
        // The food is placed 0.2 ahead along the heading, so the snake runs over it within the
        // half second below.
        Vector3 at = self.HeadPos + self.HeadDir * 0.2f;
        // Food worth 5, matching the growth checked below. It is then registered both with the
        // game and with the grid cell at its position.
        var wrap = scene.CreateFood(1, 5, at);
        App.Game.AddFood(wrap);
        scene.GetGrid(at).AddFood(wrap.Uid);
        // Each robot's starting head position, kept to check that every robot moved more than 0.5.
        var robots = App.Game.Snakes.Where(s => s != self).ToDictionary(s => s, s => s.HeadPos);

        host.Run(0.5f);
        Assert.Null(App.Game.GetFood(wrap.Uid));
        // The check uses >= rather than ==, since other food eaten in the half second also adds
        // length.
        Assert.True(self.Length >= length + 5, self.Length + " after " + length);
        Assert.All(robots, r => Assert.True((r.Key.HeadPos - r.Value).magnitude > 0.5f));

        // Once their spawn protection is over, a robot that runs into another dies and drops food.
        Assert.True(host.RunUntil(() => LiveRobots().Length >= 2, 5));
        // Some robot has grown past the player's starting length, so robots eat too.
        Assert.Contains(App.Game.Snakes, s => s != self && s.Length > length);
        var live = LiveRobots();
        var (victim, killer) = (live[0], live[1]);
        // The level settings are read before the death, because the drop count and worth checked
        // below come from them.
        var lv = victim.LvConf;
        // Food IDs above this one are the ones the death makes.
        int lastID = App.Game.Foos.Max(f => f.FoodID);
        HeadOnto(victim, killer);
        host.Run(GameHost.FrameTime);
        Assert.True(victim.DieTime > 0);
        // The death drops LostNum pieces of food, each worth LostExp of the victim's level.
        Assert.Equal(lv.LostNum, App.Game.Foos.Count(f => f.FoodID > lastID && f.Res == lv.LostExp));
        Assert.Contains(killer.Name, host.Text("Game/KillTips/Text"));
    }

    [Fact]
    public void HittingAnotherSnakeKillsThePlayerAndTheDeathScreenShowsTheResult()
    {
        using var host = StartLocal();
        var self = App.Game.SelfSnake;
        // Steered to the centre so that no wall kills the player while the protection runs out.
        SteerToCentre(host);
        Assert.True(host.RunUntil(() => !self.Protected && LiveRobots().Length > 0, 5));
        var robot = LiveRobots()[0];

        HeadOnto(self, robot);
        host.Until(() => host.Active("MatchAbort/Btns/BtnGoOn"), 3);

        // After a death the game clears SelfSnake. The local self still holds the old snake, so
        // its length can be read below.
        Assert.Null(App.Game.SelfSnake);
        Assert.Equal(self.Length.ToString(), host.Text("MatchAbort/Length/Text"));
        // The stored best length is at least this run's length, and the screen shows that stored
        // best, not this length.
        Assert.True(App.Game.AccountInfo.LocalMaxLength >= self.Length);
        Assert.Equal(App.Game.AccountInfo.LocalMaxLength.ToString(), host.Text("MatchAbort/MaxLength/Text"));
        // The coin award is the length divided by the map's LengthReward, with integer division;
        // e.g. 95 / 10 gives 9.
        Assert.Equal((self.Length / GameMapConfig.Dic[11].LengthReward).ToString(), host.Text("MatchAbort/AwardPerson/Money"));
        Assert.Contains(robot.Name, host.Text("MatchAbort/Desc"));
        Assert.Equal("00:03", host.Text("MatchAbort/Time/Text"));
    }

    [Fact]
    public void ContinuePutsANewSnakeIntoTheSameGameAndHallGoesBack()
    {
        using var host = StartLocal();
        var self = App.Game.SelfSnake;
        var scene = App.Game.LocalScene;
        // Off the map: the snake crashes.
        self.SnakePoints[0].pos = new Vector3(100, 0, 0);
        host.Until(() => host.Active("MatchAbort/Btns/BtnGoOn"), 3);
        // A death at the edge of the map shows client text 5 instead of a killer's name.
        Assert.Equal(ClientTextConfig.Dic[5].Value, host.Text("MatchAbort/Desc"));

        host.Do("click MatchAbort/Btns/BtnGoOn");
        var again = App.Game.SelfSnake;
        // Continue makes a new snake object that keeps the same ID and joins the same scene,
        // starting at the configured length.
        Assert.NotSame(self, again);
        Assert.Equal(self.SnakeID, again.SnakeID);
        Assert.Same(scene, App.Game.LocalScene);
        Assert.Equal((int)GlobalConfig.Dic[7].Value, again.Length);
        host.Run(1);
        // A second later, the death screen is gone.
        Assert.False(host.Active("MatchAbort"));
        Assert.Contains(again, App.Game.Snakes);

        // A second crash, this time to leave through the hall button.
        again.SnakePoints[0].pos = new Vector3(100, 0, 0);
        host.Until(() => host.Active("MatchAbort/Btns/BtnHall"), 3);
        host.Do("click MatchAbort/Btns/BtnHall");
        host.Until(() => host.Active("Hall/BattleGroup/Local"), 3);
        Assert.Equal(EState.HALL, App.State.Current);
        // Going back to the hall drops the local scene and every snake, and hides the game UI.
        Assert.Null(App.Game.LocalScene);
        Assert.Empty(App.Game.Snakes);
        Assert.False(host.Active("Game"));
    }

    [Fact]
    public void TheOfflineGamePlaysOnWhenTheHallLinkDrops()
    {
        using var host = StartLocal();
        SteerToCentre(host);
        var self = App.Game.SelfSnake;
        // The main server's end of the hall link is disposed in the middle of the game.
        host.Servers.Main.Dispose();
        Vector3 start = self.HeadPos;

        host.Run(2);

        Assert.False(App.RPC.IsConnected);
        // The client reports itself disconnected, yet the snake still moved more than 1 in two
        // seconds.
        Assert.True((self.HeadPos - start).magnitude > 1);
    }
}
