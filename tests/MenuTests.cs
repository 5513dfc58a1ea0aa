/*
 * Drives the game through Host.Press as a player would, then checks the menus, time scale, spawned
 * player, calendar and the save files written to disk. xUnit creates a new instance for each test,
 * so the field initializer gives every test its own MenuManager at the start menu. The button
 * sequences depend on the menu order set in Host.Build. Screen text is read through Host.Screen or
 * from the details label.
 */
using System.IO;
using System.Linq;
using BrireLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is static: one class, so the tests run one at a time, each on a fresh
// scene and save folder, driven as the example drives the game.
public class MenuTests
{
    /// <summary>
    /// A random folder under the temp path, so saves from earlier tests never show up.
    /// </summary>
    private readonly MenuManager menu = Host.Build(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

    /// <summary>
    /// Save files are written to the SaveGameData subfolder of the save path.
    /// </summary>
    private static string SaveFolder => Path.Combine(Application.persistentDataPath, "SaveGameData");

    private static void Press(params string[] inputs)
    {
        foreach (string input in inputs)
        {
            Host.Press(input);
        }
    }

    // From the game: pause, Save Game, then the "New Save Game" row.
    private static void SaveToNewSlot()
    {
        Press("Start", "Down", "A", "A");
    }

    private string Details()
    {
        return menu.SaveLoadMetaDataTextDisplay.GetComponent<Text>().text;
    }

    [Fact]
    public void StartMenuOpensAtLaunchAndSelectionWraps()
    {
        Press("");
        Assert.Contains("~ New Game ~", Host.Screen());
        // Time stands still while a menu is open; starting or resuming sets the scale back to 1.
        Assert.Equal(0, Time.timeScale);
        // Up from New Game wraps to Exit. Down once wraps back to New Game, and Down again reaches
        // Load Game.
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
        // A new game places the player at this fixed spot, wearing item 3.
        Assert.Equal(106.97924f, player.transform.position.x);
        Assert.Equal(292.30295f, player.transform.position.z);
        Assert.True(player.Inventory.GetItemByID(3).active);
        Assert.Equal(new[] { 3 }, player.Stats.ActiveInventoryItemIDs);
        var calendar = menu.SaveFileLoader.RuntimeManager.Calendar;
        // A new game sets the clock to 9:30 on day 1 of year 1136.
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
        // Up wraps from New Game to Exit, and A quits.
        Press("Up", "A");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void SavingToNewSlotsNumbersTheFiles()
    {
        Press("A");
        SaveToNewSlot();
        SaveToNewSlot();
        Assert.Contains("Game Saved!", Host.Screen());
        foreach (int number in new[] { 1, 2 })
        {
            // The name is first and last name, an underscore and a five-digit suffix, giving for
            // example Player Character_00001.sngm for the metadata and .ssng for the save.
            string path = Path.Combine(SaveFolder, "Player Character_0000" + number);
            var meta = JsonUtility.FromJson<MetaData>(File.ReadAllText(path + ".sngm"));
            Assert.Equal("Player Character - Save Game " + number, meta.Title);
            Assert.Equal("0000" + number, meta.FileNameSuffix);
            Assert.True(File.Exists(path + ".ssng"));
        }
    }

    [Fact]
    public void OverwritingReplacesOnlyThatSave()
    {
        Press("A");
        SaveToNewSlot();
        SaveToNewSlot();
        var before = Directory.GetFiles(SaveFolder).ToDictionary(path => path, File.ReadAllText);
        // The year changes after both saves, so only the overwritten file can differ.
        menu.SaveFileLoader.RuntimeManager.Calendar.Year = 1200;
        // Pause, Save Game, then Down from the New Save Game row to the first saved row, which A
        // overwrites.
        Press("Start", "Down", "A", "Down", "A");
        string overwritten = Path.Combine(SaveFolder, "Player Character_" + menu.SavedGames[1].FileNameSuffix + ".ssng");
        var after = Directory.GetFiles(SaveFolder).ToDictionary(path => path, File.ReadAllText);
        // The same files exist, so overwriting adds none.
        Assert.Equal(before.Keys.OrderBy(path => path), after.Keys.OrderBy(path => path));
        Assert.Equal(new[] { overwritten }, after.Keys.Where(path => after[path] != before[path]));
        Assert.Equal(1200, JsonUtility.FromJson<SaveFile>(after[overwritten]).Year);
    }

    [Fact]
    public void SavedGamesListShowsDetailsAndWraps()
    {
        Press("Down", "A");
        // With no saves, the details still show a full entry, including the new-game date
        // 9:30AM_01/01/1136.
        Assert.Equal("Player Character\n1\nNone\n9:30AM_01/01/1136\n12:00AM_01/01/2000", Details());
        // Confirming the empty list loads nothing and throws nothing.
        var stderr = System.Console.Error;
        var errors = new StringWriter();
        // Standard error is captured to show that confirming on an empty list writes no error.
        System.Console.SetError(errors);
        Press("A");
        System.Console.SetError(stderr);
        Assert.Equal("", errors.ToString());
        Assert.True(menu.SaveLoadContainer.active);
        // B leaves the list, Up moves from Load Game to New Game, and A starts a game.
        Press("B", "Up", "A");
        SaveToNewSlot();
        // The hour changes between the two saves so their dates differ.
        menu.SaveFileLoader.RuntimeManager.Calendar.Hour = 15;
        SaveToNewSlot();

        Press("Start", "Down", "A");
        Assert.Contains("- New Save Game -\nPlayer Character - Save Game ", Host.Screen());
        Press("Down");
        Assert.Contains(menu.SavedGames[1].InGameDate, Details());
        Press("Down", "Down");
        Assert.Contains("9:30AM_01/01/1136", Details());

        // B closes the save list and Down moves from Save Game to Load Game. The load list has no
        // New Save Game row.
        Press("B", "Down", "A");
        Assert.DoesNotContain("New Save Game", Host.Screen());
        Assert.Contains("Save Game 1", Host.Screen());
        Assert.Contains("Save Game 2", Host.Screen());
        Press("Down");
        Assert.Contains(menu.SavedGames[1].InGameDate, Details());
    }

    [Fact]
    public void LoadingRestoresTheSaveFromPauseAndStartMenus()
    {
        Press("A");
        menu.SaveFileLoader.RuntimeManager.PlayerInstance.transform.position = new Vector3(1, 2, 3);
        SaveToNewSlot();
        // Position and clock are changed after saving, so the checks can only pass if loading
        // restores them.
        menu.SaveFileLoader.RuntimeManager.PlayerInstance.transform.position = new Vector3(7, 8, 9);
        menu.SaveFileLoader.RuntimeManager.Calendar.SetDateTime(0, 20, 5, 1140);
        // In the pause menu, Down twice reaches Load Game; A opens the list and A loads its only
        // save.
        Press("Start", "Down", "Down", "A", "A");
        AssertLoaded(menu);

        // A rebuilt scene on the same folder acts as a restart, loading through the start menu
        // instead.
        var restarted = Host.Build(Application.persistentDataPath);
        Press("Down", "A", "A");
        AssertLoaded(restarted);
        SaveToNewSlot();
        // The first save already exists, so the next new save gets the suffix 00002.
        var saved = JsonUtility.FromJson<SaveFile>(File.ReadAllText(Path.Combine(SaveFolder, "Player Character_00002.ssng")));
        Assert.True(saved.Actors.Single().IsPlayer);
        // Y is 2, so the loaded position was copied back into Stats and saved again.
        Assert.Equal(2, saved.Actors.Single().LocationY);
    }

    private static void AssertLoaded(MenuManager loaded)
    {
        var runtime = loaded.SaveFileLoader.RuntimeManager;
        // Exactly one actor remains, so the actors from before the load are gone.
        var player = Assert.Single(Object.FindObjectsOfType<StatisticsManager>());
        Assert.Same(runtime.PlayerInstance, player.gameObject);
        Assert.Equal((1f, 2f, 3f), (player.transform.position.x, player.transform.position.y, player.transform.position.z));
        Assert.True(player.Inventory.GetItemByID(3).active);
        // Loading keeps the quantity at 1 rather than adding the saved amount to a fresh copy.
        Assert.Equal(new[] { 1 }, player.Stats.InventoryItemQuantities);
        Assert.Same(player.transform, loaded.SaveFileLoader.PlayerTracker.transform.parent);
        Assert.Equal((9, 30, 1, 1136), (runtime.Calendar.Hour, runtime.Calendar.Minute, runtime.Calendar.Day, runtime.Calendar.Year));
        Assert.Contains("Game Loaded!", Host.Screen());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SettingsOpensAndBGoesBack()
    {
        // Up twice from New Game goes to Exit, then Settings.
        Press("Up", "Up", "A");
        Assert.True(menu.SettingsSubMenuOptions.active);
        Press("B");
        Assert.False(menu.SettingsSubMenuOptions.active);
        // B leaves the selection on Settings. Up three times goes to Save Game, Load Game, then
        // New Game, and A starts a game. In the pause menu, Up twice wraps from Resume to
        // Settings; A and B open and close it, then Up three times reaches Resume and A resumes.
        Press("Up", "Up", "Up", "A", "Start", "Up", "Up", "A", "B", "Up", "Up", "Up", "A");
        Assert.NotNull(menu.SaveFileLoader.RuntimeManager.PlayerInstance);
        Assert.False(menu.MenuContainer.active);
        Assert.Equal(1, Time.timeScale);
    }
}
