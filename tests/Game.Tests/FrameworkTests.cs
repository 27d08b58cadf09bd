using System;
using Common.Net.Simple;
using Game;
using Xunit;

// The rules the jobs rest on (issue 2): the RPC wire packing, the UI registry's activation and the
// state machine's transitions.
public class FrameworkTests
{
    [Fact]
    public void PacketsPackArgumentsByRuntimeTypeAndReadBackInOrder()
    {
        var pck = PackUtil.CreatePacket(1, 10001, new object[] { "abc", null, "android", "1" });
        // The client's first login frame, as a server reads it after the length: seq, opcode, args;
        // the null argument is left out.
        Assert.Equal("01-00-11-27-03-00-61-62-63-07-00-61-6E-64-72-6F-69-64-01-00-31", BitConverter.ToString(pck.GetData()));

        var wrap = new Vector2Wrap { X = 7071, Y = -7071 };
        pck = PackUtil.CreatePacket(0, 11101, new object[] { 5, 6L, (short)7, true, 1.5f, "蛇", new[] { 3, 4 }, wrap });
        Assert.Equal((short)0, pck.GetShort());
        Assert.Equal((short)11101, pck.GetShort());
        Assert.Equal(5, PackUtil.Unpack(typeof(int), pck));
        Assert.Equal(6L, PackUtil.Unpack(typeof(long), pck));
        Assert.Equal((short)7, PackUtil.Unpack(typeof(short), pck));
        Assert.Equal(true, PackUtil.Unpack(typeof(bool), pck));
        Assert.Equal(1.5f, PackUtil.Unpack(typeof(float), pck));
        Assert.Equal("蛇", PackUtil.Unpack(typeof(string), pck));
        Assert.Equal(new[] { 3, 4 }, PackUtil.Unpack(typeof(int[]), pck));
        var back = (Vector2Wrap)PackUtil.Unpack(typeof(Vector2Wrap), pck);
        Assert.Equal((wrap.X, wrap.Y), (back.X, back.Y));
        Assert.True(pck.End());
        Assert.Throws<Exception>(() => PackUtil.Pack(pck, DateTime.Now));
    }

    [Fact]
    public void ScreensKeepTheStateAskedForWhileTheyLoad()
    {
        using var host = GameHost.Start();
        host.Until(() => App.State.Current == EState.LOGIN && App.UI.GetUI("Notice").Loaded);

        // Asked for and taken back before its prefab has loaded: it loads hidden.
        var hall = App.UI.Active("Hall");
        App.UI.DeActive("Hall");
        Assert.Null(hall.Obj);
        Assert.True(host.RunUntil(() => hall.Loaded));
        Assert.False(hall.Obj.activeSelf);

        // Shown, then everything but Login hidden (the notice shrinks away first).
        App.UI.Active("Notice");
        Assert.True(App.UI.GetUI("Notice").Obj.activeSelf);
        App.UI.DeActiveAll("Login");
        host.Run(0.5f);
        Assert.False(App.UI.GetUI("Notice").Obj.activeSelf);
        Assert.True(App.UI.GetUI("Login").Obj.activeSelf);
        Assert.Null(App.UI.Active("NoSuchScreen"));
    }
}
