using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void M1_FirstRunWritesDefaultsAndShowsThem()
    {
        MainMenu menu = Menu();

        Assert.Equal("Player Name", PlayerPrefs.GetString("Player Name"));
        Assert.Equal("192.168.0.129", PlayerPrefs.GetString("JoinByIpIP"));
        Assert.Equal(3, PlayerPrefs.GetInt("serverFlagCapLimit"));
        Assert.Equal("DM", PlayerPrefs.GetString("dropdownGameMode"));
        Assert.Equal("Round Time: 7 Minutes", menu.textRoundTime.text);
    }
}
