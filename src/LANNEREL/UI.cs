using System;
using UnityEngine;

namespace LANNEREL
{
    /// <summary>
    /// The game screen: signs in and loads the saved place at the start, answers a locked
    /// checkpoint through its panel, saves on each unlock and restarts after a death.
    /// </summary>
    public class UI : Singleton<UI>
    {
        public enum BaseState
        {
            game,
            ending
        }

        public GameObject gameScreen;
        public GameObject endingScreen;
        public GameObject transitionScreen;
        public GameObject checkpointPanel;

        CheckPoint checkPoint;
        float lastInterstitialTime;

        void Start()
        {
            GooglePlayManager.instance.Authenticate();
            LevelLoader.instance.LoadFromGameData();

            // After the level loader's own handler, so the chain has moved on before an answer
            // unlocks the checkpoint's level.
            CheckPoint.e_playerEntered += HandleCheckpointEnter;
            GameData.e_levelUnlocked += HandleLevelUnlocked;
        }

        void OnDestroy()
        {
            CheckPoint.e_playerEntered -= HandleCheckpointEnter;
            GameData.e_levelUnlocked -= HandleLevelUnlocked;
        }

        public void SetTransition(bool show, Action done = null)
        {
            transitionScreen.SetActive(show);

            if (done != null)
            {
                done();
            }
        }

        public void SetBaseState(BaseState state)
        {
            gameScreen.SetActive(state == BaseState.game);
            endingScreen.SetActive(state == BaseState.ending);
            transitionScreen.SetActive(false);
            checkpointPanel.SetActive(false);

            // The last world unlocks nothing, so its completed temple is saved here.
            if (state == BaseState.ending)
            {
                GameData.instance.Save();
            }
        }

        public void DeathReset()
        {
            LevelLoader.instance.RestartLevel();

            if (!GameData.instance.premium &&
                Time.time - lastInterstitialTime >= RemoteConfig.instance.GetInterstitialTimer())
            {
                // With no ad ready, ShowInterstitial asks for one and the timer stays run out.
                if (YumiManager.InterstitialReady)
                {
                    lastInterstitialTime = Time.time;
                }
                YumiManager.ShowInterstitial();
            }
        }

        void HandleLevelUnlocked(string id)
        {
            GameData.instance.Save();
        }

        void HandleCheckpointEnter(CheckPoint c, bool unlocked)
        {
            if (unlocked)
            {
                return;
            }

            // The tutorial is no level of a world: its checkpoint opens free and unlocks nothing.
            if (LevelLoader.instance.TutorialLoaded)
            {
                c.SetUnlocked(true);
                return;
            }

            checkPoint = c;

            // Premium unlocks checkpoints as they are reached, before the checkpoint would wait.
            if (GameData.instance.premium)
            {
                Unlock();
                return;
            }

            YumiManager.UpdateVideoStatus();
            checkpointPanel.SetActive(true);
        }

        bool EnoughCoins()
        {
            return GameData.instance.GetCollectableCount() >= checkPoint.GetValue();
        }

        /// <summary>
        /// The checkpoint panel's coins button.
        /// </summary>
        public void PayCoins()
        {
            bool enough = EnoughCoins();
            LANNERELAnalytics.instance.SendCheckpointInteraction(LANNERELAnalytics.CheckpointInteraction.coins, enough);

            if (enough)
            {
                GameData.instance.UpdateCollectableCount(-checkPoint.GetValue());
                Unlock();
            }

            CloseCheckpoint();
        }

        /// <summary>
        /// The checkpoint panel's free video button.
        /// </summary>
        public void WatchVideo()
        {
            LANNERELAnalytics.instance.SendCheckpointInteraction(LANNERELAnalytics.CheckpointInteraction.advert, EnoughCoins());

            YumiManager.ShowVideo().ThenDo(delegate ()
            {
                if (YumiManager.LastVideoSuccess)
                {
                    Unlock();
                }

                CloseCheckpoint();
            });
        }

        /// <summary>
        /// The checkpoint panel's close button.
        /// </summary>
        public void Dismiss()
        {
            LANNERELAnalytics.instance.SendCheckpointInteraction(LANNERELAnalytics.CheckpointInteraction.dismiss, EnoughCoins());
            CloseCheckpoint();
        }

        void Unlock()
        {
            checkPoint.SetUnlocked(true);
            LevelLoader.instance.SetCurrentLevel();
        }

        void CloseCheckpoint()
        {
            checkpointPanel.SetActive(false);
            checkPoint.waitingForPlayer = false;
        }
    }
}
