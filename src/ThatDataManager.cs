/*
 * Keeps a run's time, the best time for each mode and difficulty, and static flags for the
 * tutorial, the store and the options. Best times live in PlayerPrefs under a key built from the
 * mode and difficulty, so SetMode and SetDifficulty reload the best time and the unlock state.
 * IncreaseTime adds to the run's time and asks the sound manager for the high score sound once, as
 * soon as a saved best is passed. The purchase and option setters write their flags as 1 or 0, and
 * ThatMenuScript.MyStart reads the same keys back.
 */
using UnityEngine;

public class ThatDataManager : MonoBehaviour
{
	public static int TutorialPhase = 0;
	public static bool IsTutorial = false;
	public static float TutorialPhase5ElaspedTime = 0f;
	public static float TutorialPhase5Duration = 3f;

	public static string removeAdsSKU = "remove_ads";
	public static bool removeAdsPurchased = false;
	public static bool StoreUnlocked = false;
	public static bool EnableVoice = true;
	public static bool EnableMusic = true;

	// IAP_...: the item is owned; Is...: its option is on
	public static bool IAP_Is20SongUnlock = false;
	public static bool IAP_IsReverseColor = false;
	public static bool IAP_IsDashLine = false;
	public static bool Is20SongUnlock = false;
	public static bool IsReverseColor = false;
	public static bool IsDashLine = false;

	public float currentTime = 0f;
	public float bestTime = 0f;
	public int CurrentTapCounter = 0;
	public int currentMode = 0;
	public int currentDifficulty = 0;
	public bool unlockedAchievementAfter30Seconds = false;
	/// <summary>
	/// Recomputed by LoadBestTime.
	/// </summary>
	public bool isUnlocked = true;
	/// <summary>
	/// IncreaseTime uses this without a null check, so it has to be assigned before the first call.
	/// </summary>
	public ThatSoundManager thatSoundManager;

	public void SetMode( int mode)
	{
		currentMode = mode;
		LoadBestTime();
	}

	public void SetDifficulty( int difficulty)
	{
		currentDifficulty = difficulty;
		LoadBestTime();
	}

	string BestTimeKey( int difficulty)
	{
		// Mode 1 at difficulty 2 gives "BestTime_1_2". currentMode is read at call time, so keys
		// follow whichever mode was set last.
		return "BestTime_" + currentMode + "_" + difficulty;
	}

	// a difficulty opens once the one below it has lasted 30 seconds
	public void LoadBestTime()
	{
		// PlayerPrefs.GetFloat returns 0 for a missing key, so a pair that has never been played
		// has a best of 0.
		bestTime = PlayerPrefs.GetFloat( BestTimeKey( currentDifficulty));
		// Difficulty 2, for example, opens only if this mode's best at difficulty 1 is 30 or more;
		// difficulty 0 is always open.
		isUnlocked = currentDifficulty == 0 || PlayerPrefs.GetFloat( BestTimeKey( currentDifficulty - 1)) >= 30f;
	}

	public void SaveBestTime( float time)
	{
		// Takes the larger of the run and the stored value: with 42.5 stored, a run of 30 leaves
		// 42.5 in place.
		bestTime = Mathf.Max( time, PlayerPrefs.GetFloat( BestTimeKey( currentDifficulty)));
		PlayerPrefs.SetFloat( BestTimeKey( currentDifficulty), bestTime);
	}

	public void IncreaseTime( float deltaTime)
	{
		currentTime += deltaTime;
		// A best of 0 means nothing is saved yet, so a first run stays silent. playedHighScore is
		// set here, so the sound plays only once until something clears it.
		if ( bestTime > 0f && currentTime > bestTime && !thatSoundManager.playedHighScore)
		{
			thatSoundManager.playedHighScore = true;
			thatSoundManager.Play( thatSoundManager.audioHighscore, 1f, 1f);
		}
	}

	public string GetLeaderBoardID()
	{
		return "leaderboard_mode" + currentMode + "_difficulty" + currentDifficulty;
	}

	public string GetAchievementID()
	{
		return "achievement_30_seconds_mode" + currentMode + "_difficulty" + currentDifficulty;
	}

	public string GetAchievementAliasTapTapTap()
	{
		return "achievement_tap_tap_tap";
	}

	public string GetAchievementAliasCrash100()
	{
		return "achievement_crash_100";
	}

	public string GetAchievementAliasCrash1000()
	{
		return "achievement_crash_1000";
	}

	static bool Save( string key, bool value)
	{
		// Returns the value it stored, so each setter updates its static field and PlayerPrefs in
		// one line.
		PlayerPrefs.SetInt( key, value ? 1 : 0);
		return value;
	}

	/// <summary>
	/// Purchases only ever write true.
	/// </summary>
	public static void PurchaseIs20SongUnlock()
	{
		IAP_Is20SongUnlock = Save( "IAP_Is20SongUnlock", true);
	}

	public static void PurchaseIsReverseColor()
	{
		IAP_IsReverseColor = Save( "IAP_IsReverseColor", true);
	}

	public static void PurchaseIsDashLine()
	{
		IAP_IsDashLine = Save( "IAP_IsDashLine", true);
	}

	public static void SetIs20SongUnlock( bool value)
	{
		Is20SongUnlock = Save( "Is20SongUnlock", value);
	}

	public static void SetIsReverseColor( bool value)
	{
		IsReverseColor = Save( "IsReverseColor", value);
	}

	public static void SetIsDashLine( bool value)
	{
		IsDashLine = Save( "IsDashLine", value);
	}
}
