/*
 * Persistent player progress, held in one serializable SaveFile and exposed through a singleton.
 * Awake reads the newest readable save from the persistent data folder and subscribes to gameplay
 * events that increase lifetime counters. The unlock, collectable and tutorial methods then change
 * the in-memory SaveFile and raise static events. Nothing reaches disk until Save writes a new
 * timestamp-named file, and the selected world, level and premium flag are copied into the
 * SaveFile only at that point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

namespace LANNEREL
{
    public class GameData : Singleton<GameData>
    {
        /// <summary>
        /// When set, IsLevelUnlocked reports every level as unlocked without touching saved data.
        /// </summary>
        [Header("Debug controls")]
        public bool unlockAllLevels;
        
        public int deaths;
        public bool premium;

        public WorldDefinition selectedWorld;
        public int selectedLevel;


        private SaveFile saveFile;
        /// <summary>
        /// Fixed-name save file; if present, it is loaded instead of the timestamped files and
        /// deleted after the next successful Save.
        /// </summary>
        private string oldSaveFilePath;
        /// <summary>
        /// First level of the first world, which always counts as unlocked.
        /// </summary>
        private string firstLevelName;


        [System.Serializable]
        public class SaveFile
        {
            /// <summary>
            /// Progress per level, keyed by level id, which is the Level's name when called through
            /// IsLevelUnlocked(Level).
            /// </summary>
            public Dictionary<string, LevelData> data = new Dictionary<string, LevelData>();
            public List<string> completedTemples = new List<string>();

            public bool premium;

            public string selectedWorld;
            public int selectedLevel;

            /// <summary>
            /// High-water marks that only rise, except that latestLevel resets to 0 when a new
            /// world opens.
            /// </summary>
            public int latestWorld;
            public int latestLevel;
            
            public int collectableCount;

            public bool tutorialCompleted;

            public int totalBounces;
            public int totalSwings;
            public int totalSwitches;
            public int totalCrumbles;
            public int totalSlides;
        }

        [System.Serializable]
        public class LevelData
        {
            public bool checkpoint;
            public bool allCollected;
            public bool[] collectables;

            /// <summary>
            /// c sets checkpoint; allCollected starts false, and collectables stays null until
            /// UpdateCollectables assigns it.
            /// </summary>
            public LevelData(bool c)
            {
                checkpoint = c;
            }
        }

        public int TotalBounces { get { return saveFile.totalBounces; } }

        public int TotalSwings { get { return saveFile.totalSwings; } }

        public int TotalSwitches { get { return saveFile.totalSwitches; } }

        public int TotalCrumbles { get { return saveFile.totalCrumbles; } }

        public int TotalSlides { get { return saveFile.totalSlides; } }

        void Awake()
        {
            base.Awake();

            oldSaveFilePath = Application.persistentDataPath + "/saveFile.binary";
            // Must be set before any IsLevelUnlocked call, since that method compares against it.
            firstLevelName = WorldDefinition.GetAllDefinitions()[0].levels[0];

            Load();

            // These anonymous handlers are never removed in this class, and the counts reach disk
            // only when Save is next called.
            Player.e_PlayerBounced += delegate () { saveFile.totalBounces++; };
            Player.e_PlayerSwung += delegate () { saveFile.totalSwings++; };
            DoorButton.e_ButtonPressed += delegate() { saveFile.totalSwitches++; };
            CrumblingBlock.e_Crumble += delegate () { saveFile.totalCrumbles++; };
            PushBlock.e_Pushed += delegate () { saveFile.totalSlides++; };
        }

        string GetPath(string fileName)
        {
            // E.g. a file name of "123" becomes persistentDataPath/123.binary.
            return string.Format("{0}/{1}.binary", Application.persistentDataPath, fileName);
        }

        private void Load()
        {
            // Gets the names, without extension, of every file whose path contains ".binary",
            // including the fixed-name save.
            string[] saves = Directory.GetFiles(Application.persistentDataPath).Where(p => p.Contains(".binary")).Select(Path.GetFileNameWithoutExtension).ToArray();

            // With no saves at all, a fresh profile starts in world 0, level 0.
            if (saves.Length == 0)
            {
                Debug.Log("No file found at: " + oldSaveFilePath + " Creating a new save profile");
                saveFile = new SaveFile();

                selectedLevel = 0;
                selectedWorld = WorldDefinition.GetAllDefinitions()[0];
                return;
            }


            List<string> loadQueue = new List<string>();
            // If the fixed-name file is present, it is the only candidate; otherwise timestamped
            // files are tried newest first, by parsing their names as tick counts.
            if(File.Exists(oldSaveFilePath)) { loadQueue.Add(oldSaveFilePath); }
            else
            {
                saves = saves.OrderByDescending(long.Parse).ToArray();
                loadQueue.AddRange(saves.Select(GetPath));
            }
            
            foreach(string save in loadQueue)
            {
                FileStream file = null;
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    file = new FileStream(save, FileMode.Open);
                    saveFile = (SaveFile)bf.Deserialize(file);

                    selectedWorld = WorldDefinition.GetDefinition(saveFile.selectedWorld);
                    selectedLevel = saveFile.selectedLevel;
                    premium = saveFile.premium;

                    file.Close();
                    break;
                }
                catch(Exception e)
                {
                    Debug.LogWarning("Failed to load save file: " + e);
                    if (file != null)
                        file.Close();
                    // A failed file resets to a fresh profile in world 0 and the loop moves on to
                    // the next older file, so if every file fails, the fresh profile remains.
                    saveFile = new SaveFile();
                    selectedWorld = WorldDefinition.GetAllDefinitions()[0];
                }
            }

        }

        public void Save()
        {
            // Copies the live selection into the SaveFile before writing.
            saveFile.selectedLevel = selectedLevel;
            saveFile.selectedWorld = selectedWorld.name;
            saveFile.premium = premium;

            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;

            try
            {
                // Named by the current tick count so that the numeric ordering in Load puts the
                // newest file first.
                string latestFile = GetPath(DateTime.Now.Ticks.ToString());
                file = File.Create(latestFile);

                bf.Serialize(file, saveFile);
                file.Close();

                
                string[] saves = Directory.GetFiles(Application.persistentDataPath).Where(p => p.Contains(".binary")).Select(Path.GetFileNameWithoutExtension).ToArray();
                // After writing, either removes the fixed-name file or prunes timestamped files
                // down to the two newest, e.g. five files leave only the two highest tick counts.
                if(File.Exists(oldSaveFilePath))
                {
                    File.Delete(oldSaveFilePath);
                }
                else if(saves.Length > 2)
                {
                    saves = saves.OrderByDescending(long.Parse).ToArray();
                    for (int i = saves.Length-1; i >= 2; i--)
                    {
                        File.Delete(GetPath(saves[i]));
                    }
                }

            }
            catch (Exception e)
            {
                // Write or pruning errors are logged and the file handle closed; the in-memory
                // SaveFile is unchanged.
                Debug.Log("Failed to save file: " + e);
                if (file != null)
                    file.Close();
            }
        }

        public static event Action<string> e_levelUnlocked;

        public bool IsLevelUnlocked(string id)
        {
            if (unlockAllLevels)
            {
                return true;
            }

            LevelData levelData;
            if (saveFile.data.TryGetValue(id, out levelData))
            {
                // The first level is always open; any other level needs a LevelData whose
                // checkpoint flag is set.
                return id == firstLevelName || levelData.checkpoint;
            }

            return id == firstLevelName;
        }

        public bool IsLevelUnlocked(Level level)
        {
            return IsLevelUnlocked(level.name);
        }

        public void UnlockLevel(string id)
        {
            Debug.Log("unlock level");
            // id must name a level in selectedWorld, since its index there becomes selectedLevel
            // and may raise latestLevel.
            selectedLevel = selectedWorld.GetLevelIndex(id);
            if (selectedLevel > saveFile.latestLevel)
            {
                saveFile.latestLevel = selectedLevel;
            }

            // Sets the checkpoint flag on an existing entry, keeping its collectables, or adds a
            // new entry.
            if (saveFile.data.ContainsKey(id))
            {
                saveFile.data[id].checkpoint = true;
            }
            else
            {
                saveFile.data.Add(id, new LevelData(true));
            }

            if (e_levelUnlocked != null)
            {
                e_levelUnlocked(id);
            }
        }

        public bool UnlockNextWorld()
        {

            WorldDefinition[] worlds = WorldDefinition.GetAllDefinitions();
            int definitionIndex = Array.IndexOf(worlds, selectedWorld);


            // definitionIndex is the finished world's position; latestWorld keeps the highest
            // position seen.
            if (definitionIndex > saveFile.latestWorld)
            {
                saveFile.latestWorld = definitionIndex;
            }

            if(!saveFile.completedTemples.Contains(selectedWorld.name))
            {
                saveFile.completedTemples.Add(selectedWorld.name);
            }

            // The last world has no successor, so the caller gets false; e.g. with three worlds,
            // finishing index 1 moves to index 2 and returns true, while finishing index 2 returns
            // false.
            if (definitionIndex == worlds.Length - 1)
            {
                return false;
            }
            else
            {
                selectedWorld = worlds[definitionIndex + 1];
                selectedLevel = 0;
                // Reset before UnlockLevel so the high-water mark starts over for the new world
                // instead of keeping the previous world's level index.
                saveFile.latestLevel = 0;
                UnlockLevel(selectedWorld.levels[0]);
                return true;
            }
        }

        public bool IsTempleCompleted(WorldDefinition d)
        {
            if (saveFile.completedTemples.Contains(d.name))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public bool[] GetCollectables(string id)
        {
            LevelData levelData;
            if (saveFile.data.TryGetValue(id, out levelData))
            {
                // Returns null if the entry exists but UpdateCollectables was never called for it,
                // and also when no entry exists.
                return levelData.collectables;
            }
            return null;
        }

        public static event Action<string> e_collectedAll;

        public void UpdateCollectables(string id, bool[] newCollectables)
        {
            if (!saveFile.data.ContainsKey(id))
            {
                saveFile.data.Add(id, new LevelData(false));
            }

            // The array is stored by reference even if allCollected is already set; that flag is
            // never reset in this class, so the event fires only the first time.
            saveFile.data[id].collectables = newCollectables;
            if (saveFile.data[id].allCollected)
            {
                return;
            }

            // Any false entry stops here; an empty array counts as all collected.
            for (int i = 0; i < newCollectables.Length; i++)
            {
                if (!newCollectables[i])
                {
                    return;
                }
            }

            saveFile.data[id].allCollected = true;

            if(e_collectedAll != null)
            {
                e_collectedAll(id);
            }
        }

        public static event Action<int> e_updateCollectableCount;
        public void UpdateCollectableCount(int i)
        {
            // i is a delta and may be negative; listeners receive the new total.
            saveFile.collectableCount += i; 
            if(e_updateCollectableCount != null)
            {
                e_updateCollectableCount(saveFile.collectableCount);
            }
        }

        public int GetCollectableCount()
        {
            return saveFile.collectableCount;
        }


        public bool AllCollected(string id)
        {
            if (!saveFile.data.ContainsKey(id))
            {
                return false;
            }
            return saveFile.data[id].allCollected;
        }

        public bool IsCurrentLevelLatest()
        {
            // Any world earlier than latestWorld is never the latest; otherwise only the level
            // index is compared.
            if (selectedWorld.GetWorldIndex() < saveFile.latestWorld)
            {
                return false;
            }
            return selectedLevel == saveFile.latestLevel;
        }

        public bool IsTutorialCompleted()
        {
            return saveFile.tutorialCompleted;
        }

        public void SetTutorialCompleted()
        {
            // Like every change here, this is written to disk only on the next Save.
            saveFile.tutorialCompleted = true;
        }
    }
}
