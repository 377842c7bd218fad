/*
 * Keeps up to three instantiated levels alive at once: the last checkpoint level, the current
 * level and the next level, placed end to end. Both load methods destroy every level first, then
 * instantiate prefabs from Resources by name and position the player. Checkpoint entry and restart
 * both snapshot the three slots with SetOldLevels, reassign them, then call DestroyOldLevels,
 * which destroys only snapshots that no slot still references.
 */
using UnityEngine;
using System;

namespace LANNEREL
{
    public class LevelLoader : Singleton<LevelLoader>
    {
        public Level lastCheckpoint;
        public Level currentLevel;
        public Level nextLevel;

        public static event Action e_RestartLevel;

        /// <summary>
        /// This relies on Level.Awake having stripped "(Clone)", so the instance name equals the
        /// resource name.
        /// </summary>
        public bool TutorialLoaded { get { return currentLevel != null && currentLevel.gameObject.name == "TUTORIAL"; } }

        private bool resetOnTransition;

        private Level oldLastCheckpoint;
        private Level oldCurrentLevel;
        private Level oldNextLevel;
        private LANNERELAnalytics _analytics;

        private void Awake()
        {
            base.Awake();

            CheckPoint.e_playerEntered += HandleCheckpointEnter;
            _analytics = LANNERELAnalytics.instance;
        }
        
        public void DestroyAllLevels()
        {
            // The player is unparented first so that destroying a level it sits under does not
            // also destroy the player.
            Player.Instance.transform.SetParent(null);
            if (lastCheckpoint)
                Destroy(lastCheckpoint.gameObject);
            if (currentLevel)
                Destroy(currentLevel.gameObject);
            if (nextLevel)
                Destroy(nextLevel.gameObject);
        }

        public void LoadFromGameData()
        {
            DestroyAllLevels();
            
            var world = GameData.instance.selectedWorld;
            GameCamera.instance.backgroundSprite.sprite = world.levelBackgroundSprite;

            // Both slots share one instance here, which DestroyOldLevels later accounts for by
            // comparing against every slot.
            lastCheckpoint = currentLevel = LoadLevel(world.levels[GameData.instance.selectedLevel]);

            // No next level is queued when the selected level is the world's last one.
            if (GameData.instance.selectedLevel + 1 < world.levels.Length)
            {
                nextLevel = LoadLevel(GameData.instance.selectedWorld.GetNextLevel(currentLevel.name));
                // This puts the next level's entrance on the current exit when the entrance is a
                // direct, unscaled child: with the exit at (10,0) and the entrance at local
                // (-2,0), the root goes to (12,0), so the entrance lands at (10,0).
                nextLevel.transform.position = currentLevel.exit.transform.position - nextLevel.entrance.transform.localPosition;
            }

            Camera.main.GetComponent<ImageEffect>().effectMaterial = world.imageEffectMaterial;
            Player.Instance.SetParticles(world.playerParticlesPrefab);

            SetStartPosition(currentLevel);
        }

        public void LoadTutorial()
        {
            DestroyAllLevels();
            lastCheckpoint = currentLevel = LoadLevel("TUTORIAL");
            SetStartPosition(currentLevel);
        }

        private void HandleCheckpointEnter(CheckPoint c, bool unlocked)
        {
            // Only the queued next level's checkpoint advances the chain; re-entering the current
            // level's checkpoint does nothing.
            if (c.thisLevel != nextLevel)
                return;

            SetOldLevels();

            _analytics.CompleteCurrentLevel(currentLevel.name);
            GameData.instance.deaths = 0;
            currentLevel = nextLevel; //set the newly approached level to current
            
            // This must follow the reassignment, because SetNextLevel looks up the level that
            // comes after currentLevel.
            SetNextLevel();
            
            // Without unlocking, lastCheckpoint stays behind, so a restart returns to the earlier
            // level.
            if (unlocked)
            {
                SetCurrentLevel();
            }
            DestroyOldLevels();
        }

        private void SetNextLevel()
        {
            string next = GameData.instance.selectedWorld.GetNextLevel(currentLevel.name);

            if (!string.IsNullOrEmpty(next))
            {
                // An already loaded instance with the right name is kept rather than loaded again,
                // as happens on a restart where the checkpoint level is also the current one.
                if (nextLevel != null && next == nextLevel.gameObject.name)
                    return;

                nextLevel = LoadLevel(next);
                nextLevel.transform.position = currentLevel.exit.transform.position - nextLevel.entrance.transform.localPosition;
            }
            else
            {
                nextLevel = null;
            }
        }

        public void SetCurrentLevel()
        {
            if (lastCheckpoint != currentLevel)
            {
                Destroy(lastCheckpoint.gameObject);
                lastCheckpoint = currentLevel;
            }
            if (!GameData.instance.IsLevelUnlocked(currentLevel.name))
                GameData.instance.UnlockLevel(currentLevel.name);
            
            Resources.UnloadUnusedAssets();
        }

        private Level LoadLevel(string levelName)
        {
            Level prefab = Resources.Load<Level>(levelName);
            if (!prefab)
            {
                Debug.Log( "Couldn't find a Level prefab called " + levelName + " in Resources folder");
                // A missing prefab gives null, and the log message is the only report.
                return null;
            }
            return Instantiate(prefab);
        }

        private void SetStartPosition(Level level)
        {
            if (level)
            {
                if (level.backgroundMusic)
                    SoundManager.instance.PlayBacking(level.backgroundMusic);

                if (level.checkPoint)
                {
                    level.checkPoint.SetPlayerPos(Player.Instance);
                }
            }
        }

        public void RestartLevel()
        {
            SetOldLevels();

            SetStartPosition(lastCheckpoint);
            currentLevel = lastCheckpoint;
            SetNextLevel();

            DestroyOldLevels();

            if (e_RestartLevel != null)
                e_RestartLevel();

        }

        private void SetOldLevels()
        {
            oldLastCheckpoint = lastCheckpoint;
            oldCurrentLevel = currentLevel;
            oldNextLevel = nextLevel;
        }

        private void DestroyOldLevels()
        {
            // Example: slots A, B, C (checkpoint, current, next). After entering C's checkpoint
            // unlocked, the slots are C, C, D: A and B are destroyed and C is kept. Without
            // unlocking, the slots are A, C, D: only B is destroyed.
            if (oldLastCheckpoint != null && oldLastCheckpoint != lastCheckpoint && oldLastCheckpoint != currentLevel && oldLastCheckpoint != nextLevel)
            {
                Destroy(oldLastCheckpoint.gameObject);
            }
            if (oldCurrentLevel != null && oldCurrentLevel != lastCheckpoint && oldCurrentLevel != currentLevel && oldCurrentLevel != nextLevel)
            {
                Destroy(oldCurrentLevel.gameObject);
            }
            if (oldNextLevel != null && oldNextLevel != lastCheckpoint && oldNextLevel != currentLevel && oldNextLevel != nextLevel)
            {
                Destroy(oldNextLevel.gameObject);
            }
        }

    }
}
