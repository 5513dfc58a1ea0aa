using System.IO;
using BrireLor;
using UnityEngine;
using Xunit;

// The stand-in's state is static: one class, so the tests run one at a time, each on a fresh
// scene and save folder, driven as the example drives the game.
public class MenuTests
{
    private readonly MenuManager menu = Host.Build(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

    private static void Press(params string[] inputs)
    {
        foreach (string input in inputs)
        {
            Host.Press(input);
        }
    }

    [Fact]
    public void StartMenuOpensAtLaunchAndSelectionWraps()
    {
        Press("");
        Assert.Contains("~ New Game ~", Host.Screen());
        Assert.Equal(0, Time.timeScale);
        Press("Up");
        Assert.Contains("~ Exit ~", Host.Screen());
        Press("Down", "Down");
        Assert.Contains("~ Load Game ~", Host.Screen());
    }

    [Fact]
    public void NewGameSpawnsThePlayerAtTheStart()
    {
        Press("A");
        var player = menu.SaveFileLoader.RuntimeManager.PlayerInstance.GetComponent<StatisticsManager>();
        Assert.Equal(106.97924f, player.transform.position.x);
        Assert.Equal(292.30295f, player.transform.position.z);
        Assert.True(player.Inventory.GetItemByID(3).active);
        Assert.Equal(new[] { 3 }, player.Stats.ActiveInventoryItemIDs);
        var calendar = menu.SaveFileLoader.RuntimeManager.Calendar;
        Assert.Equal((9, 30, 1, 1136), (calendar.Hour, calendar.Minute, calendar.Day, calendar.Year));
        Assert.False(menu.MenuContainer.active);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResumeAndBClosePauseMenu()
    {
        Press("A", "Start");
        Assert.Contains("~ Resume ~", Host.Screen());
        Assert.Equal(0, Time.timeScale);
        Press("A");
        Assert.False(menu.MenuContainer.active);
        Assert.Equal(1, Time.timeScale);
        Press("Start", "B");
        Assert.False(menu.MenuContainer.active);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ExitQuits()
    {
        Press("Up", "A");
        Assert.True(Application.HasQuit);
    }
}
