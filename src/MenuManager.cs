/*
 * Runs a gamepad-driven start and pause menu that freezes game time while open and sends choices
 * to new game, save, load, settings and quit. Each frame Update reads the pause, confirm, reject
 * and d-pad inputs and compares them with the values kept from the previous frame, so only a fresh
 * press or a move from rest acts. Confirm dispatches on the selected index to the Open methods,
 * which set the submenu flags that the next Update uses to show or hide containers. The save/load
 * list is rebuilt from SaveFileLoader metadata on each opening, and SaveGame and LoadGame build
 * file paths from the selected entry before ResumeGame clears the menu state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrireLor
{
    public class MenuManager : MonoBehaviour
    {
        // Menu Control /////////////////////////////////////////////////////////////////////

        [SerializeField] private string pauseGamepadInput = "Start";
        [SerializeField] private string menuVerticalGamepadInput = "D-Pad Vertical";
        [SerializeField] private string menuHorizontalGamepadInput = "D-Pad Horizontal";
        [SerializeField] private string menuConfirmGamepadInput = "A";
        [SerializeField] private string menuRejectGamepadInput = "B";
        /// <summary>
        /// The old fields hold the previous frame's input, which turns held buttons and axes into
        /// single edge events.
        /// </summary>
        private bool oldConfirmState;
        private bool oldRejectState;
        private float oldVerticalState;
        private float oldHorizontalState;
        /// <summary>
        /// selectedIndex counts children of the visible options container, while
        /// subMenuSelectedIndex counts entries of SavedGames.
        /// </summary>
        private int selectedIndex;
        private int subMenuSelectedIndex;


        // UI elements //////////////////////////////////////////////////////////////////////

        [SerializeField] private bool menuOpen = true;
        [SerializeField] private Color activeColor = Color.white;
        [SerializeField] private Color inactiveColor = Color.grey;
        private int activeFontSize;
        private int inactiveFontSize;


        // Component references ////////////////////////////////////////////////////////////

        public SaveFileLoader SaveFileLoader;
        public GameObject MenuContainer;
        public GameObject PauseMenuOptions;
        public GameObject StartMenuOptions;
        public GameObject SettingsSubMenuOptions;
        public GameObject SaveLoadContainer;
        public GameObject SaveLoadListDisplay;
        public GameObject SaveLoadMetaDataTextDisplay;
        public GameObject SaveLoadMetaDataImageDisplay;


        // Submenus /////////////////////////////////////////////////////////////////////////

        private bool startMenu = true;
        private bool saveLoadSubmenuOpen;
        private bool settingsSubmenuOpen;
        private bool saveLoadSubmenuInSavingMode;
        /// <summary>
        /// Filled by InitializeSaveLoadSubmenu for the current mode; in saving mode SaveGame treats
        /// index 0 as a new save and passes it an empty path.
        /// </summary>
        public MetaData[] SavedGames;


        // Start is called before the first frame update
        void Start()
        {
             
        }

        // Update is called once per frame
        void Update()
        {
            // This test uses the held button state rather than a press edge, and it is the only
            // way to reopen the menu once it is closed.
            if(!menuOpen && Input.GetButton(pauseGamepadInput))
            {
                menuOpen = true;
            }

            // Visibility is copied from the flags every frame, so a flag changed by a menu action
            // shows on the next frame.
            MenuContainer.active = menuOpen;
            SaveLoadContainer.active = saveLoadSubmenuOpen;
            SettingsSubMenuOptions.active = settingsSubmenuOpen;

            if (menuOpen)
            {
                // A time scale of zero stops time-scaled gameplay while the menu is up; ResumeGame
                // and StartNewGame set it back to 1.
                Time.timeScale = 0;

                GameObject menuOptions = startMenu ? StartMenuOptions : PauseMenuOptions;

                StartMenuOptions.active = startMenu;
                PauseMenuOptions.active = !startMenu;

                // Every option is relabelled each frame. For example, with children Resume and
                // Save and selectedIndex 1, they read "Resume" in inactiveColor and "~ Save ~" in
                // activeColor.
                for (int i = 0; i < menuOptions.transform.childCount; i++)
                {
                    var menuChild = menuOptions.transform.GetChild(i);
                    menuChild.GetComponent<Text>().text = (selectedIndex == i) ? "~ " + menuChild.name + " ~" : menuChild.name;
                    menuChild.GetComponent<Text>().color = (selectedIndex == i) ? activeColor : inactiveColor;
                    menuChild.GetComponent<Text>().fontSize = (selectedIndex == i) ? activeFontSize : inactiveFontSize;
                }

                bool confirmState = Input.GetButton(menuConfirmGamepadInput);
                bool rejectState = Input.GetButton(menuRejectGamepadInput);
                float verticalState = Input.GetAxis(menuVerticalGamepadInput);
                float horizontalState = Input.GetAxis(menuHorizontalGamepadInput);

                // A negative vertical axis coming from rest moves down one entry and wraps from
                // the last entry to the first, so with 5 options index 4 becomes 0.
                if (oldVerticalState == 0 && verticalState < 0)
                {
                    if (saveLoadSubmenuOpen)
                    {
                        // In saving mode a one-entry list holds only the new-save slot, so there
                        // is nowhere to move; in loading mode any entry allows movement.
                        if (SavedGames.Length > (saveLoadSubmenuInSavingMode ? 1 : 0))
                        {
                            // The last entry is SavedGames.Length - 1 in both modes: in saving mode the
                            // new slot is already in the array.
                            if (subMenuSelectedIndex == (saveLoadSubmenuOpen ? SavedGames.Length - 1 : SettingsSubMenuOptions.transform.childCount - 1))
                            {
                                subMenuSelectedIndex = 0;
                            }
                            else
                            {
                                subMenuSelectedIndex++;
                            }

                            // Only the metadata text is refreshed here; the list rows keep the
                            // highlight drawn when the submenu opened.
                            UpdateSaveLoadMetaDataTextDisplay();
                        }
                    }
                    else
                    {
                        if (selectedIndex == menuOptions.transform.childCount - 1)
                        {
                            selectedIndex = 0;
                        }
                        else
                        {
                            selectedIndex++;
                        }
                    }
                }
                // A positive axis moves up and wraps from the first entry to the last, so with 3
                // saves index 0 becomes 2.
                if (oldVerticalState == 0 && verticalState > 0)
                {
                    if (saveLoadSubmenuOpen)
                    {
                        if (SavedGames.Length > (saveLoadSubmenuInSavingMode ? 1 : 0))
                        {
                            if (subMenuSelectedIndex == 0)
                            {
                                subMenuSelectedIndex = saveLoadSubmenuOpen ? SavedGames.Length - 1 : SettingsSubMenuOptions.transform.childCount - 1;
                            }
                            else
                            {
                                subMenuSelectedIndex--;
                            }

                            UpdateSaveLoadMetaDataTextDisplay();
                        }
                    }
                    else
                    {
                        if (selectedIndex == 0)
                        {
                            selectedIndex = menuOptions.transform.childCount - 1;
                        }
                        else
                        {
                            selectedIndex--;
                        }
                    }
                }
                // A confirm press and a rightward d-pad flick from rest both activate the
                // selection.
                if ((!oldConfirmState && confirmState) || (oldHorizontalState == 0 && horizontalState > 0))
                {
                    if (!saveLoadSubmenuOpen && !settingsSubmenuOpen)
                    {
                        if (startMenu)
                        {
                            // Start menu mapping; an index with no case here does nothing.
                            switch (selectedIndex)
                            {
                                case 0:
                                    StartNewGame();
                                    break;
                                case 1:
                                    OpenLoadingSubmenu();
                                    break;
                                case 3:
                                    OpenSettingsSubmenu();
                                    break;
                                case 4:
                                    ExitGame();
                                    break;
                            }
                        }
                        else
                        {
                            // Pause menu mapping, one case per option index from 0 to 4.
                            switch (selectedIndex)
                            {
                                case 0:
                                    ResumeGame();
                                    break;
                                case 1:
                                    OpenSavingSubmenu();
                                    break;
                                case 2:
                                    OpenLoadingSubmenu();
                                    break;
                                case 3:
                                    OpenSettingsSubmenu();
                                    break;
                                case 4:
                                    ExitGame();
                                    break;
                            }
                        }
                    }
                    else if (saveLoadSubmenuOpen)
                    {
                        // Saving writes either a new save or over the selected entry; loading
                        // needs at least one entry to index into.
                        if (saveLoadSubmenuInSavingMode)
                        {
                            SaveGame();
                        }
                        // With no saves there is nothing to load.
                        else if (SavedGames.Length > 0)
                        {
                            LoadGame();
                        }
                    }
                }
                // On the main list, reject resumes play; inside a submenu it only closes it,
                // leaving selectedIndex as it was.
                if (rejectState && !oldRejectState)
                {
                    if (!saveLoadSubmenuOpen && !settingsSubmenuOpen)
                    {
                        ResumeGame();
                    }
                    else
                    {
                        saveLoadSubmenuOpen = false;
                        settingsSubmenuOpen = false;
                    }
                }

                // Stored only while the menu is open, so after closing, the values from the last
                // menu frame stay in place until it reopens.
                oldConfirmState = confirmState;
                oldRejectState = rejectState;
                oldHorizontalState = horizontalState;
                oldVerticalState = verticalState;
            }
            else
            {
                // With the menu closed both option lists are hidden, whichever one was active.
                StartMenuOptions.active = false;
                PauseMenuOptions.active = false;
            }
        }

        /// <summary>
        /// Builds persistentDataPath/DirectoryName/PlayerFullName_FileNameSuffix from the selected
        /// entry, hands it to SaveFileLoader, loads, closes the menu and shows a notification.
        /// </summary>
        private void LoadGame()
        {
            // The path is built from the selected entry before ResumeGame resets
            // subMenuSelectedIndex to 0. Forward slashes work as separators on every platform.
            var path = Application.persistentDataPath + "/" + SaveFileLoader.DirectoryName + "/" + SavedGames[this.subMenuSelectedIndex].PlayerFullName + "_" + SavedGames[this.subMenuSelectedIndex].FileNameSuffix;
            
            this.SaveFileLoader.ActiveSaveFileLocation = path;
            this.SaveFileLoader.LoadGameFile();
            // A loaded game leaves the start menu behind, as a new game does.
            startMenu = false;

            ResumeGame();

            // The notification component is searched for among the children of the player instance
            // held by SaveFileLoader's RuntimeManager.
            SaveFileLoader.RuntimeManager.PlayerInstance.GetComponentInChildren<NotificationManager>().Notify("Game Loaded!", "", false, false);
        }

        private void SaveGame()
        {
            // Index 0 is passed with an empty path; any other index names the selected entry's
            // file, built the same way as in LoadGame.
            if (subMenuSelectedIndex == 0)
            {
                this.SaveFileLoader.SaveGameFile("");
            }
            else
            {
                var path = Application.persistentDataPath + "/" + SaveFileLoader.DirectoryName + "/" + SavedGames[this.subMenuSelectedIndex].PlayerFullName + "_" + SavedGames[this.subMenuSelectedIndex].FileNameSuffix;
                this.SaveFileLoader.SaveGameFile(path);
            }

            // Resuming clears the submenu flags and indexes, so the next opening starts fresh at
            // the first option.
            ResumeGame();

            SaveFileLoader.RuntimeManager.PlayerInstance.GetComponentInChildren<NotificationManager>().Notify("Game Saved!", "", false, false);
        }

        private void UpdateSaveLoadMetaDataTextDisplay()
        {
            // Guards against a null or empty list by showing a new MetaData with its default field
            // values.
            var selectedSave = (SavedGames != null && SavedGames.Length != 0) ? SavedGames[subMenuSelectedIndex] : new MetaData();

            // Five lines in order: player name, level, active quest, in-game date and last played
            // time.
            SaveLoadMetaDataTextDisplay.GetComponent<Text>().text = $"{selectedSave.PlayerFullName}\n" +
                                                              $"{selectedSave.PlayerLevel}\n" +
                                                              $"{selectedSave.PlayerActiveQuestFriendlyName}\n" +
                                                              $"{selectedSave.InGameDate}\n" +
                                                              $"{selectedSave.LastPlayedOn}";
        }

        /// <summary>
        /// Closes every menu layer and restores time before new-game setup runs; unlike ResumeGame,
        /// it leaves selectedIndex unchanged.
        /// </summary>
        private void StartNewGame()
        {
            startMenu = false;
            menuOpen = false;
            saveLoadSubmenuOpen = false;
            settingsSubmenuOpen = false;
            Time.timeScale = 1;
            SaveFileLoader.RunNewGameSetup();
        }

        /// <summary>
        /// Resets all menu and submenu state, so the next opening starts at option 0 with no
        /// submenu visible.
        /// </summary>
        private void ResumeGame()
        {
            menuOpen = false;
            saveLoadSubmenuOpen = false;
            saveLoadSubmenuInSavingMode = false;
            settingsSubmenuOpen = false;
            selectedIndex = 0;
            subMenuSelectedIndex = 0;
            Time.timeScale = 1;
        }

        /// <summary>
        /// The first child of SaveLoadListDisplay is a template. It is cloned once for each save
        /// and then hidden. The list is rebuilt on every opening, for the mode it opens in.
        /// </summary>
        private void InitializeSaveLoadSubmenu()
        {
            // The mode flag is set by the caller first, since the metadata is fetched for saving
            // or loading accordingly.
            SavedGames = SaveFileLoader.GetSaveFilesMetaData(saveLoadSubmenuInSavingMode);

            // Kept as the clone source for every row and hidden once cloning begins.
            var savedGameEntry = SaveLoadListDisplay.transform.GetChild(0).gameObject;
            // The rows of the last opening go; the template stays.
            for (int i = 1; i < SaveLoadListDisplay.transform.childCount; i++)
            {
                // Destroy is deferred until the end of the frame, so the children do not shift
                // while this loop walks them.
                Destroy(SaveLoadListDisplay.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < SavedGames.Length; i++)
            {
                // Vertical gap in pixels between rows.
                const int lineSpacing = 4;
                var save = SavedGames[i];

                var saveEntry = Instantiate(savedGameEntry);
                Text textComp = saveEntry.GetComponent<Text>();
                RectTransform rectTransformComp = saveEntry.GetComponent<RectTransform>();

                savedGameEntry.active = false;
                saveEntry.active = true;
                // The row matching subMenuSelectedIndex, which is 0 at opening, gets dashes and
                // activeColor; underscores in the title are shown as spaces.
                if (i == subMenuSelectedIndex)
                {
                    textComp.text = $"- {save.Title.Replace("_", " ")} -";
                    textComp.color = activeColor;
                }
                else
                {
                    textComp.text = $"{save.Title.Replace("_", " ")}";
                    textComp.color = inactiveColor;
                }
                // Reparenting can change the clone's scale, so it is reset to one afterwards.
                textComp.transform.parent = SaveLoadListDisplay.transform;
                textComp.transform.localScale = Vector3.one;
                // Row i is placed (fontSize + 4) * (i + 1) below the top; with a font size of 20,
                // row 0 spans y -24 to 0 and row 1 spans -48 to -24.
                rectTransformComp.position = new Vector2(-300, (textComp.fontSize + lineSpacing) * -(i + 1));
                rectTransformComp.offsetMin = new Vector2(-300, (textComp.fontSize + lineSpacing) * -(i + 1));
                rectTransformComp.offsetMax = new Vector2(0, (textComp.fontSize + lineSpacing) * -i);
                // Each row is 250 wide and one font size plus the gap tall.
                rectTransformComp.sizeDelta = new Vector2(250, (textComp.fontSize + lineSpacing));
            }

            // Fills the metadata text for the initial selection at index 0.
            UpdateSaveLoadMetaDataTextDisplay();
        }

        private void OpenLoadingSubmenu()
        {
            // Each opening starts at index 0. The mode and index are set first, since the list is
            // built for that mode with that row highlighted.
            saveLoadSubmenuInSavingMode = false;
            saveLoadSubmenuOpen = true;
            subMenuSelectedIndex = 0;

            this.InitializeSaveLoadSubmenu();
        }

        private void OpenSavingSubmenu()
        {
            saveLoadSubmenuInSavingMode = true;
            saveLoadSubmenuOpen = true;
            subMenuSelectedIndex = 0;

            this.InitializeSaveLoadSubmenu();
        }

        /// <summary>
        /// Only raises the flag and resets the index; unlike the save/load submenu, nothing is
        /// built here.
        /// </summary>
        private void OpenSettingsSubmenu()
        {
            settingsSubmenuOpen = true;
            subMenuSelectedIndex = 0;
        }

        private void ExitGame()
        {
            startMenu = false;

            // Application.Quit is ignored when running inside the Unity editor, so there the menu
            // stays up with startMenu cleared.
            Application.Quit();
        }
    }
}
