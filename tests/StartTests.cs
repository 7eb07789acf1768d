using Xunit;

public class StartTests
{
    [Fact]
    public void EditorStartRunsLuaMainStartAndUpdate()
    {
        var lua = TestGame.startLua("started = false\nticks = 0\nfunction start() started = true end\nfunction update() ticks = ticks + 1 end");
        TestGame.frames(3);
        Assert.Equal(true, lua.DoString("return started")[0]);
        Assert.True((double)lua.DoString("return ticks")[0] >= 3);
    }
}
