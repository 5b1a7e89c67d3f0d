// Stand-in for GG, the game's Google Play games service: sign-in is not rebuilt and nobody
// is signed in. Each call prints itself with its arguments.
using UnityEngine;

public static class GG
{
	public static void Init() { Debug.Log( "GG.Init"); }
	public static void Login() { Debug.Log( "GG.Login: nobody signed in"); }
	public static void ShowAllLeaderboards() { Debug.Log( "GG.ShowAllLeaderboards"); }
	public static void ShowAchievements() { Debug.Log( "GG.ShowAchievements"); }
	public static void UnlockAchievement( string id) { Debug.Log( "GG.UnlockAchievement(" + id + ")"); }
	public static void IncrementAchievement( string id, int steps) { Debug.Log( "GG.IncrementAchievement(" + id + ", " + steps + ")"); }
	public static void SubmitScore( string leaderboardID, float score) { Debug.Log( "GG.SubmitScore(" + leaderboardID + ", " + score.ToString( "F2") + ")"); }
}
