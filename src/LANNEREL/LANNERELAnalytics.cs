/*
 * Sends gameplay events to an analytics service. A session starts on Start, and the methods log
 * level passes, all-collectables completions and checkpoint choices, each with string-valued
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Analytics;

namespace LANNEREL
{
    public class LANNERELAnalytics : Singleton<LANNERELAnalytics>
    {
        /// <summary>
        /// Fixed tag attached to every allCoinsCollected event.
        /// </summary>
        static string buildType = "development";

        // Use this for initialization
        void Start()
        {
            FlurryAndroid.SetLogEnabled(true);
            Flurry.Instance.StartSession(string.Empty, "FLURRY_API_KEY");
            // The collected level's id is dropped; AllCoinsCollected reports the level currently
            // loaded instead.
            GameData.e_collectedAll += delegate (string id) { AllCoinsCollected(); };
        }

        public void CompleteCurrentLevel(string id)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("level id", id);

            // The returned status is only written to the console.
            EventRecordStatus status = Flurry.Instance.LogEvent("levelPass", param);

            Debug.Log("Logged flurry event levelPass: " + status);
        }

        public void AllCoinsCollected()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("levelName", LevelLoader.instance.currentLevel.name);
            // The values here are of mixed types and are turned into strings below, since LogEvent
            // receives a string dictionary.
            dictionary.Add("latestLevel", GameData.instance.IsCurrentLevelLatest());
            dictionary.Add("buildType", buildType);
            Debug.Log("Logged flurry event allCoinsCollected: " + Flurry.Instance.LogEvent("allCoinsCollected", dictionary.ToDictionary(p => p.Key, p => p.Value.ToString())));
        }

        /// <summary>
        /// Options recorded by SendCheckpointInteraction, which sends them by name.
        /// </summary>
        public enum CheckpointInteraction
        {
            advert,
            coins,
            dismiss
        }

        public void SendCheckpointInteraction(CheckpointInteraction i, bool enoughCoins)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("levelName", LevelLoader.instance.currentLevel.name);
            dictionary.Add("interactionType", i.ToString());
            // enoughCoins is sent as "True" or "False", via bool.ToString.
            dictionary.Add("enoughCoins", enoughCoins);
            Debug.Log("Logged flurry event checkpointInteraction: " + Flurry.Instance.LogEvent("checkpointInteraction", dictionary.ToDictionary(p => p.Key, p => p.Value.ToString())));
        }
    }
}
