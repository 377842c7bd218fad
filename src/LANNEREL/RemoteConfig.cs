/*
 * Singleton returning fixed settings: an interstitial timer of 60 and a checkpoint cost of 15.
 */
using UnityEngine;

namespace LANNEREL
{
    public class RemoteConfig : Singleton<RemoteConfig>
    {
        public bool synced { get; private set; }

        public int GetInterstitialTimer()
        {
            return 60;
        }

        public int GetCheckpointCost()
        {
            return 15;
        }
    }
}
