// Stand-in for the Yumi ads SDK (an ad service): a request prepares an ad; showing a prepared one
// exposes it, and it is closed on the next frame, a video granting its reward as it closes. Every
// answer goes, as the SDK's does, to a callback method of the GameObject named at init.
using System.Collections;
using UnityEngine;

namespace Assets.YumiUnityAdUtils
{
    public interface InterstitialAdCallbackListener
    {
        void onInterstitialPrepared(string data);
        void onInterstitialPreparedFailed(string data);
        void onInterstitialExposure(string data);
        void onInterstitialClicked(string data);
        void onInterstitialClosed(string data);
    }

    public interface MediaAdCallbackListener
    {
        void onMediaIncentived(string data);
        void onMediaExposure(string data);
        void onMediaClosed(string data);
        void onMediaClicked(string data);
    }

    public class YumiAdUtils
    {
        string interstitialListener;
        string mediaListener;
        bool interstitialPrepared;
        bool mediaPrepared;

        public YumiAdUtils(string placementId, string channelId, string versionId)
        {
        }

        public void CheckPermission()
        {
        }

        public void StartDebugging()
        {
        }

        public void InitInterstitialAd(string gameObjectName) { interstitialListener = gameObjectName; }

        public void RequestInterstitial()
        {
            interstitialPrepared = true;
            Answer(interstitialListener, "onInterstitialPrepared", "");
        }

        public void ShowInterstitialAd()
        {
            if (interstitialPrepared)
            {
                interstitialPrepared = false;
                Answer(interstitialListener, "onInterstitialExposure", "2");
                Close(interstitialListener, "onInterstitialClosed");
            }
        }

        public void InitMedia(string gameObjectName) { mediaListener = gameObjectName; }

        public void RequestMedia() { mediaPrepared = true; }

        public void IsMediaPrepared(string gameObjectName) { Answer(gameObjectName, "onIsMediaPrepared", mediaPrepared ? "True" : "False"); }

        public void ShowMedia()
        {
            if (mediaPrepared)
            {
                mediaPrepared = false;
                Answer(mediaListener, "onMediaExposure", "");
                Close(mediaListener, "onMediaIncentived", "onMediaClosed");
            }
        }

        class AdScreen : MonoBehaviour
        {
            public IEnumerator Closing(string gameObjectName, string[] methods)
            {
                yield return null;
                foreach (string method in methods)
                {
                    Answer(gameObjectName, method, method == "onMediaIncentived" ? "true" : "");
                }
                Destroy(gameObject);
            }
        }

        static void Close(string gameObjectName, params string[] methods)
        {
            var screen = new GameObject("Ad").AddComponent<AdScreen>();
            screen.StartCoroutine(screen.Closing(gameObjectName, methods));
        }

        static void Answer(string gameObjectName, string method, string data)
        {
            GameObject listener = GameObject.Find(gameObjectName);
            if (listener)
            {
                listener.SendMessage(method, data);
            }
        }
    }
}
