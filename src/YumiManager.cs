using System;
using Assets;
using Assets.YumiUnityAdUtils;
using Promises;
using UnityEngine;

/// <summary>
/// Ad state is static and Start assigns the shared helper, so the static Show and Update methods
/// must not run before Start has run on an instance.
/// </summary>
public class YumiManager : MonoBehaviour, InterstitialAdCallbackListener, MediaAdCallbackListener
{
	// Test ad id, Don't use test ad id in release version!
	private const string TestId = "YOUR_TEST_AD_ID";
	// Release ad id, Don't use release ad id in debug version!
	private const string ReleaseId = "YOUR_RELEASE_AD_ID";
	// Main class to use YumiAdUtils
	private static YumiAdUtils _yumiAdUtils;
	/// <summary>
	/// Shared by both ad types: either close callback sets it, so closing one kind of ad also ends
	/// a wait started for the other.
	/// </summary>
	private static bool _endFlag = false;

	public static bool InterstitialReady { get; private set; }
	public static bool VideoReady { get; private set; }
	public static bool LastVideoSuccess { get; private set; }

	void Start()
	{
		// Debug builds always use the test id and release builds the release id.
		var id = (Debug.isDebugBuild) ? TestId : ReleaseId;
		_yumiAdUtils = new YumiAdUtils(id, "zw001", Application.version);

		// Set Activity of YumiAds, and check permission, sdk would auto excute 
		// requestLocation, requestBluetooth automatically when user has permission.
		// 您可以通过YumiAds.RequestLocation(); YumiAds.RequestBluetooth();
		// 自行执行两个功能。  
		_yumiAdUtils.CheckPermission();

		InitInterstitial();
		InitVideo();
	}

	/// <summary>
	/// Interstitial ad event callback.
	/// </summary>
	/// <param name="data">Error number</param>
	public void onInterstitialPreparedFailed(string data)
	{
		Debug.Log("onInterstitialPreparedFailed: " + data);
		InterstitialReady = false;
	}

	/// <summary>
	/// Interstitial ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onInterstitialPrepared(string data)
	{
		Debug.Log("onInterstitialPrepared: " + data);
		InterstitialReady = true;
	}

	/// <summary>
	/// Interstitial ad event callback.
	/// </summary>
	/// <param name="data">2, 3.(type number）</param>
	public void onInterstitialExposure(string data)
	{
		Debug.Log("onInterstitialExposure: " + data);
	}

	/// <summary>
	/// Interstitial ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onInterstitialClosed(string data)
	{
		Debug.Log("onInterstitialClosed: "+data);
		InterstitialReady = false;
		_endFlag = true;
	}

	/// <summary>
	/// Interstitial ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onInterstitialClicked(string data)
	{
		Debug.Log("onInterstitialClicked: " + data);
	}

	/// <summary>
	/// MediaAd ad event callback.
	/// </summary>
	/// <param name="data">Success? true:false</param>
	public void onMediaIncentived(string data)
	{
		Debug.Log("onMediaIncentived: " + data);
		LastVideoSuccess = true;
	}

	/// <summary>
	/// MediaAd ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onMediaExposure(string data)
	{
		Debug.Log("onMediaExposure: " + data);
	}

	/// <summary>
	/// MediaAd ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onMediaClosed(string data)
	{
		Debug.Log("onMediaClosed: " + data);
		VideoReady = false;
		_endFlag = true;
	}

	/// <summary>
	/// MediaAd ad event callback.
	/// </summary>
	/// <param name="data">nothing</param>
	public void onMediaClicked(string data)
	{
		Debug.Log("onMediaClicked: " + data);
	}

	/// <summary>
	/// IsMediaPrepared ad event callback.
	/// </summary>
	public void onIsMediaPrepared(string data)
	{
		Debug.Log("onIsMediaPrepared: " + data);
		bool isPrepared;
		// If parsing fails, isPrepared stays false, so unreadable data marks the video as not
		// ready.
		Boolean.TryParse(data, out isPrepared);
		VideoReady = isPrepared;
	}

	public void InitInterstitial()
	{
		_yumiAdUtils.InitInterstitialAd("YumiManager");
		_yumiAdUtils.RequestInterstitial();
	}

	public void InitVideo() {
		_yumiAdUtils.InitMedia("YumiManager");
		_yumiAdUtils.RequestMedia();
		LastVideoSuccess = false;
	}

	/// <summary>
	/// Show the Interstitial Ad.
	/// Note： 无论何时 你应该都通过 onInterstitialPrepared 回调
	/// 在ShowInterstitial()之前判定广告是否是可预用的
	/// 如果你仅仅调用 ShowInterstitial() 而不判定广告是否是是可预用的, 将会导致广告请求比较频繁，可能会影响到用户体验。
	/// </summary>
	public static IPromise ShowInterstitial() {
        // When nothing is loaded, this asks for a new ad and resolves at once; callers cannot tell
        // from the promise whether an ad was shown.
        if (!InterstitialReady) {
            Debug.Log("Interstitial not ready");
            _yumiAdUtils.RequestInterstitial();
            return Promise.Resolved(null);
        }
        _endFlag = false;
        _yumiAdUtils.ShowInterstitialAd();
        // Clear the flag before showing, then wait for the close callback and request the next ad
        // so a later call finds one ready.
        return CoroutineExtensions.WaitUntil(() => _endFlag).ThenDo(_yumiAdUtils.RequestInterstitial);
    }

    /// <summary>
    /// Show the MediaAd.
    /// Note： 无论何时 你应该都使用_yumiAdUtils.IsMediaPrepared("yes_you_can_get_a_return_value_from_java_as_a_string")
    /// 在ShowMedia()之前判定广告是否是可预用的, See IsMediaPrepared callback perior to show advertising
    /// 如果你仅仅调用 ShowMedia() 而不判定广告是否是是可预用的, 将会导致广告请求比较频繁，可能会影响到用户体验。
    /// </summary>
    public static IPromise ShowVideo() {
        // Cleared first so a reward from an earlier video never carries over; only
        // onMediaIncentived sets it true again.
        LastVideoSuccess = false;
        if (!VideoReady) {
            Debug.Log("Video not ready");
            _yumiAdUtils.RequestMedia();
            return Promise.Resolved(null);
        }
        _endFlag = false;
        _yumiAdUtils.ShowMedia();
        return CoroutineExtensions.WaitUntil(() => _endFlag).ThenDo(_yumiAdUtils.RequestMedia);
    }

    /// <summary>
    /// Update the status of the video.
    /// </summary>
    public static void UpdateVideoStatus() {
        // The answer arrives later through onIsMediaPrepared, which updates VideoReady.
        _yumiAdUtils.IsMediaPrepared("YumiManager");
    }

    /// <summary>
    /// Must be called at the Game Start. Easy to demo AD behavior.
    /// </summary>
    public void StartDebug()
	{
		// debug mode------------------------------
		_yumiAdUtils.StartDebugging();
	}
}
