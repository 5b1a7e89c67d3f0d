// Stand-ins for the ad SDKs (Chartboost, AppLovin, Ogury's WPresage), which are not rebuilt:
// no ad is ever available. Each call prints one line.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound }

	public class CBLocation
	{
		public static readonly CBLocation GameOver = new CBLocation();

		public override string ToString()
		{
			return "GameOver";
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo, didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissRewardedVideo, didCloseRewardedVideo, didDismissInterstitial, didCloseInterstitial, didClickInterstitial;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		/// <summary>
		/// Always false in this stub; the real SDK returns whether an interstitial is cached for
		/// that location.
		/// </summary>
		public static bool hasInterstitial( CBLocation location)
		{
			Debug.Log( "Chartboost.hasInterstitial(" + location + "): none");
			return false;
		}

		public static void cacheInterstitial( CBLocation location)
		{
			Debug.Log( "Chartboost.cacheInterstitial(" + location + "): none to load");
			if ( didFailToLoadInterstitial != null)
			{
				didFailToLoadInterstitial( location, CBImpressionError.NoAdFound);
			}
		}

		public static void showInterstitial( CBLocation location)
		{
			cacheInterstitial( location);
		}
	}
}

public static class AppLovin
{
	static string listener = string.Empty;

	public static void SetSdkKey( string key) { Debug.Log( "AppLovin.SetSdkKey(" + key + ")"); }
	public static void InitializeSdk() { Debug.Log( "AppLovin.InitializeSdk"); }
	public static void PreloadInterstitial() { Debug.Log( "AppLovin.PreloadInterstitial: none to load"); }
	public static void LoadRewardedInterstitial() { Debug.Log( "AppLovin.LoadRewardedInterstitial: none to load"); }

	public static void SetUnityAdListener( string gameObjectName)
	{
		Debug.Log( "AppLovin.SetUnityAdListener(" + gameObjectName + ")");
		listener = gameObjectName;
	}

	public static bool HasPreloadedInterstitial()
	{
		Debug.Log( "AppLovin.HasPreloadedInterstitial: none");
		return false;
	}

	public static void ShowInterstitial()
	{
		Debug.Log( "AppLovin.ShowInterstitial: none loaded");
	}

	// Nothing is loaded, so the listener hears LOADFAILED.
	public static void ShowRewardedInterstitial()
	{
		Debug.Log( "AppLovin.ShowRewardedInterstitial: LOADFAILED");
		GameObject listenerObject = GameObject.Find( listener);
		if ( listenerObject != null)
		{
			listenerObject.SendMessage( "onAppLovinEventReceived", "LOADFAILED");
		}
	}
}

public static class WPresage
{
	public interface IADHandler
	{
		void OnAdNotFound();
	}

	public static void Initialize()
	{
		Debug.Log( "WPresage.Initialize");
	}

	public static void AdToServe( string type, IADHandler handler)
	{
		Debug.Log( "WPresage.AdToServe(" + type + "): none found");
		handler.OnAdNotFound();
	}
}
