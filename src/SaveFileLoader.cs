/*
 * Stores and restores game state as JSON file pairs in a folder under the application's persistent
 * data path. The .ssng file holds actor statistics and the in-game clock, and the .sngm file holds
 * the MetaData shown when choosing a save. GetSaveFilesMetaData reads every .sngm for listing, and
 * SaveGameFile fills ActiveSaveFile and ActiveSaveFileMeta from the player instance and the
 * calendar, then writes them out. LoadGameFile rebuilds actor instances from a species template
 * using the .ssng at ActiveSaveFileLocation, and RunNewGameSetup builds a fresh player from the
 * starting constants. Saving and loading share ActiveSaveFile, ActiveSaveFileMeta and
 * ActiveSaveFileLocation, so ActiveSaveFileLocation must be set, without extension, before
 * LoadGameFile runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace BrireLor 
{
    /// <summary>
    /// These are all of the properties that are displayed on the save game selection screen and stored in the 
    /// savegame meta data file (MetaData).
    /// </summary> 
    [System.Serializable]
    public class MetaData
    {
        /// <summary>
        /// Base64 text of a preview image; SaveGameFile never sets it, so it keeps whatever the
        /// JSON held, or null.
        /// </summary>
        public string PreviewImageBase64DataString;
        public string Title = "New Save Game";
        public string PlayerFullName = "Player Character";
        public int PlayerLevel = 1;
        public string PlayerActiveQuestFriendlyName = "None";
        /// <summary>
        /// SaveGameFile replaces both defaults with a space-separated "hh:mmAM dd/MM/yyyy" style
        /// value.
        /// </summary>
        public string LastPlayedOn = "12:00AM_01/01/2000";
        public string InGameDate = "9:30AM_01/01/1136";
        /// <summary>
        /// Five-digit zero-padded counter that joins PlayerFullName to form the file stem, e.g.
        /// "00003" when _00001 and _00002 already exist.
        /// </summary>
        public string FileNameSuffix = "00001";
    }

    /// <summary>
    /// The saved game itself (.ssng): the actors and the in-game clock.
    /// </summary>
    [System.Serializable]
    public class SaveFile
    {
        /// <summary>
        /// SaveGameFile stores only the current player's Statistics here, while LoadGameFile
        /// rebuilds one instance for each entry.
        /// </summary>
        public List<Statistics> Actors = new List<Statistics>();
        /// <summary>
        /// Calendar values taken at save time; LoadGameFile passes them to Calendar.SetDateTime in
        /// minute, hour, day, year order.
        /// </summary>
        public int Year;
        public int Day;
        public int Minute;
        public int Hour;
    }

    /// <summary>
    /// This is the main utility class that handles all of the file system management for game saves, the meta data retrieval
    /// from game files and all of the file IO. Saved games are written to persistentDataPath/DirectoryName/ as
    /// PlayerFullName_NNNNN.ssng with a matching .sngm meta data file.
    /// </summary>
    public class SaveFileLoader : MonoBehaviour
    {
        /// <summary>
        /// Folder under Application.persistentDataPath holding the .ssng/.sngm pairs; listing and
        /// saving create it if it is missing.
        /// </summary>
        public string DirectoryName = "SaveGameData";
        /// <summary>
        /// Reparented under the player instance by RunNewGameSetup and LoadGameFile, so it follows
        /// the player's transform.
        /// </summary>
        public GameObject PlayerTracker;

        /// <summary>
        /// World position and Euler rotation for the new-game player, applied only when the
        /// template has a PlayerAgent child.
        /// </summary>
        float StartingPositionX = 106.97924F;
        float StartingPositionY = 60.59519F;
        float StartingPositionZ = 292.30295F;
        float StartingRotationX = 7.244431F;
        float StartingRotationY = 291.97443F;
        float StartingRotationZ = 2.71987F;
        /// <summary>
        /// Parallel arrays: quantity i is the amount for ID i, so the quantities array must be at
        /// least as long as the IDs array.
        /// </summary>
        int[] StartingPlayerInventoryItemIDs = new int[] { 3 };
        int[] StartingPlayerInventoryItemQuantities = new int[] { 1 };
        int[] StartingPlayerActiveInventoryItemIDs = new int[] { 3 };
        /// <summary>
        /// Starting clock, passed to Calendar.SetDateTime as minute, hour, day, year; it matches
        /// the MetaData InGameDate default.
        /// </summary>
        int StartingMinute = 30;
        int StartingHour = 9;
        int StartingDay = 1;
        int StartingYear = 1136;
        public InstanceManager InstanceManager;
        public RuntimeManager RuntimeManager;
        /// <summary>
        /// SaveGameFile fills both objects, creating them if null, and for a new save also sets
        /// ActiveSaveFileLocation, which LoadGameFile then reads from.
        /// </summary>
        public SaveFile ActiveSaveFile;
        public MetaData ActiveSaveFileMeta;
        public string ActiveSaveFileLocation;

        /// <summary>
        /// Returns the MetaData of each .sngm in the save folder, in whatever order
        /// Directory.GetFiles yields. With saving true, a default MetaData is inserted at index 0,
        /// so the list is never empty and its first entry carries defaults such as "New Save Game".
        /// </summary>
        public MetaData[] GetSaveFilesMetaData(bool saving = false)
        {
            if(!Directory.Exists(Application.persistentDataPath + "/" + DirectoryName + "/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + DirectoryName + "/");
            }

            List<MetaData> OutputList = new List<MetaData>();

            foreach (var Save in Directory.GetFiles(Application.persistentDataPath + "/" + DirectoryName + "/"))
            {
                // Only meta files are parsed here; the matching .ssng files are skipped.
                if (Save.EndsWith(".sngm"))
                {
                    // load the data 
                    OutputList.Add(JsonUtility.FromJson<MetaData>(File.ReadAllText(Save)));

                }
            }
            if(saving)
            {
                OutputList.Insert(0, new MetaData());

            }
                return OutputList.ToArray();

        }

        /// <summary>
        /// An empty overwrittenFilePath creates a new numbered save pair. Otherwise that path,
        /// given without extension, gets only a fresh .ssng, and its .sngm stays as it was.
        /// </summary>
        public void SaveGameFile(string overwrittenFilePath="")
        {

            if (!Directory.Exists(Application.persistentDataPath + "/" + DirectoryName + "/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + DirectoryName + "/");
            }

            if (ActiveSaveFileMeta == null)
            {
                ActiveSaveFileMeta = new MetaData();
            }

            if (ActiveSaveFile == null)
            {
                ActiveSaveFile = new SaveFile();
            }

            string PlayerCharacterFullName = "";
            List<Statistics> ActorStats = new List<Statistics>();
            // Only instances whose ID equals CurrentPlayerInstanceID are stored. If none matches,
            // Actors ends up empty, the meta keeps its earlier player fields, and the name used in
            // the title stays empty.
            for (int ActorInstanceIterator=0; ActorInstanceIterator < InstanceManager.Instances.Length; ActorInstanceIterator++)
            {
                GameObject ActorInstance = InstanceManager.Instances[ActorInstanceIterator];
                if(InstanceManager.InstanceIDs[ActorInstanceIterator] == InstanceManager.CurrentPlayerInstanceID)
                {
                    StatisticsManager StatsManager = ActorInstance.GetComponent<StatisticsManager>();
                    ActorStats.Add(StatsManager.Stats);
                    PlayerCharacterFullName = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
                    ActiveSaveFileMeta.PlayerFullName = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
                    ActiveSaveFileMeta.PlayerLevel = StatsManager.Stats.Level;
                    ActiveSaveFileMeta.PlayerActiveQuestFriendlyName = "None";
                }
            }

            // Replaces the list as a whole, so actors from an earlier save or load do not carry
            // over.
            ActiveSaveFile.Actors = ActorStats;

            DateTime CurrentTime = DateTime.Now;
            // Uses a 12-hour clock with a two-digit hour: 14:07 gives "02:07PM", 12:30 gives
            // "12:30PM" and 00:15 gives "00:15AM"; day, month and year follow, with day and month
            // padded.
            ActiveSaveFileMeta.LastPlayedOn = string.Format("{0} {1}/{2}/{3}", CurrentTime.Hour < 12 ? CurrentTime.Hour.ToString("D2") + ":" + CurrentTime.Minute.ToString("D2") + "AM" : (CurrentTime.Hour - (CurrentTime.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + CurrentTime.Minute.ToString("D2") + "PM", CurrentTime.Day.ToString("D2"), CurrentTime.Month.ToString("D2"), CurrentTime.Year);

            // Same clock form for the in-game calendar, but the day is not padded, and the month
            // comes from Calendar because SaveFile has no month field.
            ActiveSaveFileMeta.InGameDate = string.Format("{0} {1}/{2}/{3}", RuntimeManager.Calendar.Hour < 12 ? RuntimeManager.Calendar.Hour.ToString("D2") + ":" + RuntimeManager.Calendar.Minute.ToString("D2") + "AM" : (RuntimeManager.Calendar.Hour - (RuntimeManager.Calendar.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + RuntimeManager.Calendar.Minute.ToString("D2") + "PM", RuntimeManager.Calendar.Day, RuntimeManager.Calendar.Month.ToString("D2"), RuntimeManager.Calendar.Year);

            ActiveSaveFile.Year = RuntimeManager.Calendar.Year;
            ActiveSaveFile.Day = RuntimeManager.Calendar.Day;
            ActiveSaveFile.Minute = RuntimeManager.Calendar.Minute;
            ActiveSaveFile.Hour = RuntimeManager.Calendar.Hour;

            if(!string.IsNullOrEmpty(overwrittenFilePath))
            {
                File.WriteAllText(overwrittenFilePath + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
            } else
            {
                // The file stem is the player's full name with its space, e.g.
                // ".../SaveGameData/Player Character".
                ActiveSaveFileLocation = Application.persistentDataPath + "/" + DirectoryName + "/" + ActiveSaveFileMeta.PlayerFullName;

                string FileNameSuffix = "00001";
                int NameIterator = 1;
                // Counts up from 1 until a free .ssng name is found: with _00001 and _00002
                // present, the loop stops at 3 and the suffix becomes "00003". Only .ssng files
                // are checked, and gaps are reused, so once _00001 is deleted the next save takes
                // that name.
                while (File.Exists(ActiveSaveFileLocation + "_" + FileNameSuffix + ".ssng"))
                {
                    NameIterator += 1;
                    FileNameSuffix = NameIterator.ToString("D5");

                }
                ActiveSaveFileLocation = ActiveSaveFileLocation + "_" + FileNameSuffix;
                ActiveSaveFileMeta.FileNameSuffix = FileNameSuffix;

                // The title uses the unpadded counter, e.g. "Player Character - Save Game 3".
                ActiveSaveFileMeta.Title = string.Format("{0} - Save Game {1}", PlayerCharacterFullName, NameIterator);

                // Both files share one stem, so PlayerFullName and FileNameSuffix in the meta are
                // enough to rebuild the .ssng path.
                File.WriteAllText(ActiveSaveFileLocation + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
                File.WriteAllText(ActiveSaveFileLocation + ".sngm", JsonUtility.ToJson(ActiveSaveFileMeta));
            }

        }
        /// <summary>
        /// Tears down the current instances and rebuilds them from ActiveSaveFileLocation +
        /// ".ssng". Volatile references stay off while instances are replaced and are turned back
        /// on only after the calendar is set and PopulateReferences has run.
        /// </summary>
        public void LoadGameFile()
        {

            RuntimeManager.SetVolatileReferencesActiveState(false);
            InstanceManager.ClearAndUnload();
            ActiveSaveFile = JsonUtility.FromJson<SaveFile>(File.ReadAllText(ActiveSaveFileLocation + ".ssng"));

            // Empty placeholder that the loop can test for and destroy the first time a template
            // clone replaces it.
            GameObject NewInstance = new GameObject();
            // Setup the save game actors first
            foreach (var ActorStats in ActiveSaveFile.Actors)
            {

                // Every child named HumanSpeciesKey is cloned, so the last match wins, and each
                // actor is built from the human template.
                for (int ReferenceIterator = 0; ReferenceIterator < InstanceManager.SpeciesDefinitionsContainer.transform.childCount; ReferenceIterator++)
                {
                    Transform refChild = InstanceManager.SpeciesDefinitionsContainer.transform.GetChild(ReferenceIterator);
                    if (refChild.gameObject.name == InstanceManager.HumanSpeciesKey)
                    {
                        // The empty placeholder, the one object here without stats, goes once a
                        // clone replaces it.
                        if (NewInstance.GetComponent<StatisticsManager>() == null)
                        {
                            // Unity's Destroy takes effect at the end of the frame; clones from
                            // earlier actors carry a StatisticsManager and so are kept.
                            Destroy(NewInstance);
                        }
                        NewInstance = Instantiate(refChild).gameObject;
                    }


                }

                // Makes sure the clone has a StatisticsManager and a Statistics object before the
                // lines below use StatsManager.Stats.
                if (NewInstance.GetComponent<StatisticsManager>() == null)
                {
                    NewInstance.AddComponent<StatisticsManager>();
                }
                StatisticsManager StatsManager = NewInstance.GetComponent<StatisticsManager>();
                if(StatsManager.Stats == null)
                {
                    StatsManager.Stats = new Statistics();
                }

                // Enables the clone in case the template is stored disabled.
                if (!NewInstance.active)
                {
                    NewInstance.active = true;
                }
                // For the player, the PlayerAgent child is enabled and PlayerTracker moves under
                // this instance; other actors keep that child as the template has it.
                if (ActorStats.IsPlayer)
                {
                    for (int SubActorIterator = 0; SubActorIterator < NewInstance.transform.childCount; SubActorIterator++)
                    {
                        if (NewInstance.transform.GetChild(SubActorIterator).name == "PlayerAgent")
                        {
                            NewInstance.transform.GetChild(SubActorIterator).gameObject.active = true;
                            PlayerTracker.transform.parent = NewInstance.transform;

                        }
                    }
                }

                // The saved stats replace the template's, and the saved location and Euler
                // rotation place the instance.
                StatsManager.Stats = ActorStats;
                NewInstance.transform.eulerAngles = new Vector3(ActorStats.RotationX, ActorStats.RotationY, ActorStats.RotationZ);
                NewInstance.transform.position = new Vector3(ActorStats.LocationX, ActorStats.LocationY, ActorStats.LocationZ);
                // process inventory items
                for (int InventoryItemIterator = 0; InventoryItemIterator < ActorStats.InventoryItemIDs.Count; InventoryItemIterator++)
                {
                    // Items go in through the inventory's selection fields: set the ID and amount,
                    // call AddItem, then reset the selection to 0. InventoryItemQuantities is read
                    // at the same index, so it must be at least as long as InventoryItemIDs.
                    StatsManager.Inventory.SelectedItemID = ActorStats.InventoryItemIDs[InventoryItemIterator];
                    StatsManager.Inventory.SelectedAmount = ActorStats.InventoryItemQuantities[InventoryItemIterator];
                    StatsManager.Inventory.AddItem();
                    StatsManager.Inventory.SelectedItemID = 0;
                    StatsManager.Inventory.SelectedAmount = 0;
                    StatsManager.Inventory.SelectedItemIndex = 0;
                }

                foreach (int ActiveItemID in ActorStats.ActiveInventoryItemIDs)
                {
                    // Only items with an Equipable component go to equipment slots.
                    if(StatsManager.Inventory.GetItemByID(ActiveItemID).GetComponent<Equipable>() != null)
                    {
                        StatsManager.Inventory.EquipmentManager.AddEquipmentToSlots(StatsManager.Inventory.GetItemByID(ActiveItemID));

                    }
                }
                // process active items
                StatsManager.Inventory.ApparrelManager.CurrentlyActiveIDs = ActorStats.ActiveInventoryItemIDs.ToArray();
                // Every saved active ID, equipable or not, becomes the apparel manager's active
                // set before it refreshes.
                StatsManager.Inventory.ApparrelManager.UpdateApparrel();
                


                // A fresh instance ID is generated and overwrites the saved one in Stats, which is
                // why the player ID is reassigned below.
                StatsManager.Stats.InstanceID = InstanceManager.GenerateInstanceID();
                NewInstance.name = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
                InstanceManager.AddInstance(StatsManager.Stats.InstanceID, NewInstance);

                if (ActorStats.IsPlayer)
                {
                    InstanceManager.CurrentPlayerInstanceID = StatsManager.Stats.InstanceID;
                    RuntimeManager.PlayerInstance = NewInstance;
                }


            }
            // The calendar is set after all actors exist; no month is passed, since SaveFile does
            // not store one.
            RuntimeManager.Calendar.SetDateTime(ActiveSaveFile.Minute, ActiveSaveFile.Hour, ActiveSaveFile.Day, ActiveSaveFile.Year);
            RuntimeManager.PopulateReferences();
            RuntimeManager.SetVolatileReferencesActiveState(true);

        }
        /// <summary>
        /// Builds the starting player from the human template and the Starting fields, registers it
        /// and starts the clock; unlike LoadGameFile, it does not call ClearAndUnload first.
        /// </summary>
        public void RunNewGameSetup()
        {
            ActiveSaveFile = new SaveFile();
            GameObject NewInstance = new GameObject();
            for (int ReferenceIterator = 0; ReferenceIterator < InstanceManager.SpeciesDefinitionsContainer.transform.childCount; ReferenceIterator++)
            {
                Transform refChild = InstanceManager.SpeciesDefinitionsContainer.transform.GetChild(ReferenceIterator);
                if (refChild.gameObject.name == InstanceManager.HumanSpeciesKey)
                {
                    // The empty placeholder goes once a clone replaces it.
                    Destroy(NewInstance);
                    NewInstance = Instantiate(refChild).gameObject;
                }
            }
            // The template must already carry a StatisticsManager; a default Statistics is set, so
            // the instance name below comes from its default first and last names.
            StatisticsManager StatsManager = NewInstance.GetComponent<StatisticsManager>();

            StatsManager.Stats = new Statistics();

            for (int SubActorIterator = 0; SubActorIterator < NewInstance.transform.childCount; SubActorIterator++)
            {
                Transform SubActor = NewInstance.transform.GetChild(SubActorIterator);
                if (SubActor.gameObject.name == "PlayerAgent")
                {
                    SubActor.gameObject.active = true;
                    PlayerTracker.transform.parent = NewInstance.transform;
                    // The starting position and rotation are applied only when a PlayerAgent child
                    // exists.
                    NewInstance.transform.position = new Vector3(StartingPositionX, StartingPositionY, StartingPositionZ);
                    NewInstance.transform.eulerAngles = new Vector3(StartingRotationX, StartingRotationY, StartingRotationZ);

                }
            }
            // Same selection-then-AddItem sequence as in LoadGameFile, fed by the parallel
            // starting arrays.
            for (int InventoryItemIterator = 0; InventoryItemIterator < StartingPlayerInventoryItemIDs.Length; InventoryItemIterator++)
            {
                StatsManager.Inventory.SelectedItemID = StartingPlayerInventoryItemIDs[InventoryItemIterator];
                StatsManager.Inventory.SelectedAmount = StartingPlayerInventoryItemQuantities[InventoryItemIterator];
                StatsManager.Inventory.AddItem();
                StatsManager.Inventory.SelectedItemID = 0;
                StatsManager.Inventory.SelectedAmount = 0;
                StatsManager.Inventory.SelectedItemIndex = 0;
            }

            foreach (int ActiveItemID in StartingPlayerActiveInventoryItemIDs)
            {
                if (StatsManager.Inventory.GetItemByID(ActiveItemID).GetComponent<Equipable>() != null)
                {
                    StatsManager.Inventory.EquipmentManager.AddEquipmentToSlots(StatsManager.Inventory.GetItemByID(ActiveItemID));

                }
            }
            StatsManager.Inventory.ApparrelManager.CurrentlyActiveIDs = StartingPlayerActiveInventoryItemIDs;
            StatsManager.Inventory.ApparrelManager.UpdateApparrel();

            StatsManager.Stats.InstanceID = InstanceManager.GenerateInstanceID();
            NewInstance.name = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
            InstanceManager.AddInstance(StatsManager.Stats.InstanceID, NewInstance);

            // This ID marks the new instance as the player for later saves, and IsPlayer for loads.
            InstanceManager.CurrentPlayerInstanceID = StatsManager.Stats.InstanceID;
            StatsManager.Stats.IsPlayer = true;
            RuntimeManager.PlayerInstance = NewInstance;
            NewInstance.active = true;

            // Here references are populated before the calendar is set, and volatile references
            // are turned on last, as in LoadGameFile.
            RuntimeManager.PopulateReferences();

            RuntimeManager.Calendar.SetDateTime(StartingMinute, StartingHour, StartingDay, StartingYear);

            RuntimeManager.SetVolatileReferencesActiveState(true);

        }
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
