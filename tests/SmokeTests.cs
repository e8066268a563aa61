using HitBall;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void StartShowsMainScreen()
    {
        string s = Show();
        Assert.Contains("MainUI [com]", s);
        Assert.Equal(500ul, ulong.Parse(PlayerData.me.gold.ToString()));
    }

    [Fact]
    public void MergeTwoTanks()
    {
        Do("drag Main/MainUI/place/tanks/TankCell#0/tank Main/MainUI/place/tanks/TankCell#1/tank", "wait 1");
        Assert.Equal(2, PlayerData.me.GetTankByPlaneId(2).tankId);
    }
}
