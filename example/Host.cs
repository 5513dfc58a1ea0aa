// The host's part of the Unity engine: builds the scene's objects in code, feeds each input line
// as one press, runs frames and prints the screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BrireLor;

public static class Host
{
    public static void Main(string[] args)
    {
        // The first argument, when given, is the save folder; otherwise it is SaveData under the
        // working directory.
        Build(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "SaveData"));
        // An idle frame before any input lets the start menu open and prints the first screen.
        Press("");
        string line;
        // Each line from standard input becomes one Press. The loop stops at end of input or once
        // the game has called Application.Quit.
        while (!Application.HasQuit && (line = System.Console.ReadLine()) != null)
        {
            Press(line.Trim());
        }
    }

    /// <summary>
    /// Wires the menu, the save loader and the human species template by hand, setting each field
    /// the components read, and returns the menu. Application.Reset empties the scene first, so
    /// calling this again starts over on the given folder.
    /// </summary>
    public static MenuManager Build(string persistentDataPath)
    {
        Application.Reset(persistentDataPath);
        var menu = new GameObject("Canvas").AddComponent<MenuManager>();
        menu.MenuContainer = Child("MenuContainer", menu.gameObject);
        // The entry order sets which presses pick what: from New Game, Up wraps to Exit, and in
        // the pause menu Start, Down, A picks Save Game.
        menu.StartMenuOptions = Options("StartMenuOptions", menu.MenuContainer, "New Game", "Load Game", "Save Game", "Settings", "Exit");
        menu.PauseMenuOptions = Options("PauseMenuOptions", menu.MenuContainer, "Resume", "Save Game", "Load Game", "Settings", "Exit");
        // Settings is a single label whose object serves as the whole submenu.
        menu.SettingsSubMenuOptions = Label("Settings", menu.MenuContainer).gameObject;
        menu.SaveLoadContainer = Child("SaveLoadContainer", menu.gameObject);
        menu.SaveLoadListDisplay = Child("SaveLoadListDisplay", menu.SaveLoadContainer);
        // Screen leaves out empty texts, so this blank label prints nothing until its text is set.
        Label("", menu.SaveLoadListDisplay);
        menu.SaveLoadMetaDataTextDisplay = Label("", menu.SaveLoadContainer).gameObject;
        menu.SaveLoadMetaDataImageDisplay = Child("Preview", menu.SaveLoadContainer);

        var world = new GameObject("World");
        menu.SaveFileLoader = world.AddComponent<SaveFileLoader>();
        var instances = menu.SaveFileLoader.InstanceManager = world.AddComponent<InstanceManager>();
        menu.SaveFileLoader.RuntimeManager = world.AddComponent<RuntimeManager>();
        // The camera starts inactive; as a volatile reference it is parented to the player by
        // PopulateReferences.
        menu.SaveFileLoader.RuntimeManager.VolatileReferences = new[] { Child("PlayerCamera", world, false) };
        menu.SaveFileLoader.PlayerTracker = Child("PlayerTracker", world);
        instances.SpeciesDefinitionsContainer = Child("Species", world);

        // Blank item templates 0 to 3; item 3 can be equipped.
        var items = Child("Items", world, false);
        // An item's ID is its index, so the template for ID n sits at index n, 0 through 3, under
        // the inactive Items parent.
        var itemDefinitions = Enumerable.Range(0, 4).Select(id => Child("Item " + id, items)).ToArray();
        itemDefinitions[3].AddComponent<Equipable>();

        // The species template is named by HumanSpeciesKey, placed under the Species container and
        // made inactive.
        var human = Child(instances.HumanSpeciesKey, instances.SpeciesDefinitionsContainer, false);
        var stats = human.AddComponent<StatisticsManager>();
        stats.Inventory = human.AddComponent<Inventory>();
        stats.Inventory.ItemDefinitions = itemDefinitions;
        stats.Inventory.EquipmentManager = human.AddComponent<EquipmentManager>();
        stats.Inventory.ApparrelManager = human.AddComponent<ApparrelManager>();
        // NotificationManager writes its notices into the Text on this PlayerAgent object.
        Label("", Child("PlayerAgent", human, false)).gameObject.AddComponent<NotificationManager>();
        return menu;
    }

    // One line of input: a button or d-pad direction held for one frame and released on the next,
    // or an idle frame for an empty line. Then the screen is printed.
    public static void Press(string input)
    {
        // Up and Right give +1; Down and Left give -1.
        if (input == "Up" || input == "Down")
        {
            Input.Axes["D-Pad Vertical"] = input == "Up" ? 1 : -1;
        }
        else if (input == "Left" || input == "Right")
        {
            Input.Axes["D-Pad Horizontal"] = input == "Right" ? 1 : -1;
        }
        else if (input != "")
        {
            // Any other line is a button name, such as A, B or Start.
            Input.Buttons.Add(input);
        }
        Application.RunFrame();
        // A real press gets a second frame with nothing held, so it lasts exactly one frame and
        // the next line starts from a released pad. Once Quit has been called, no further frame
        // runs.
        if (input != "" && !Application.HasQuit)
        {
            Input.Buttons.Clear();
            Input.Axes.Clear();
            Application.RunFrame();
        }
        System.Console.WriteLine(Screen());
    }

    // The time and date, the text of every active Text, then each active actor with its position and items.
    public static string Screen()
    {
        // The first RuntimeManager found supplies the clock; with none, the index throws.
        var calendar = Object.FindObjectsOfType<RuntimeManager>()[0].Calendar;
        // Hour and minute are padded to two digits while day, month and year are not, so 9:30 on
        // day 1 of month 1 of 1136 prints as 09:30 1/1/1136.
        var lines = new List<string> { $"> time scale {Time.timeScale}, {calendar.Hour:D2}:{calendar.Minute:D2} {calendar.Day}/{calendar.Month}/{calendar.Year}" };
        lines.AddRange(Object.FindObjectsOfType<Text>().Select(text => text.text).Where(text => text != ""));
        foreach (StatisticsManager actor in Object.FindObjectsOfType<StatisticsManager>())
        {
            var p = actor.transform.position;
            lines.Add($"> {actor.name} at ({p.x}, {p.y}, {p.z}), holding [{string.Join(", ", actor.Stats.InventoryItemIDs)}], wearing [{string.Join(", ", actor.Stats.ActiveInventoryItemIDs)}]");
        }
        return string.Join("\n", lines) + "\n";
    }

    private static GameObject Child(string name, GameObject parent, bool active = true)
    {
        // The active flag is set before the object is parented.
        var child = new GameObject(name) { active = active };
        child.transform.parent = parent.transform;
        return child;
    }

    private static Text Label(string name, GameObject parent)
    {
        var label = Child(name, parent).AddComponent<Text>();
        // The label's text is its name, so Options shows one row per entry in the given order.
        label.text = name;
        return label;
    }

    private static GameObject Options(string name, GameObject parent, params string[] entries)
    {
        var options = Child(name, parent);
        foreach (string entry in entries)
        {
            Label(entry, options);
        }
        return options;
    }
}
