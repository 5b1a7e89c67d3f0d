/*
 * Drives the game through scripted player input and checks the screens, the saved data and the
 * calls it prints. Each test starts from a scene built in the constructor, after saved preferences
 * are wiped, voice and music are on, the tutorial is off, no input is ignored and each frame is
 * 1/60 s, with console output captured into one shared log. Run feeds command strings in order and
 * returns the last state string, whose leading word the tests read as the current screen, while
 * Said drains the log so each check sees only output since the previous drain. Tests change static
 * flags and PlayerPrefs, so parallel test runs are disabled for the assembly.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true)]

// What a player does, played through the example's scene and its commands.
public class GameTests
{
	/// <summary>
	/// Console output is redirected here in the constructor, and Said both reads and clears it.
	/// </summary>
	StringWriter log = new StringWriter();
	/// <summary>
	/// Some tests rebuild the scene partway through and reassign this field, so later lookups reach
	/// the new scene.
	/// </summary>
	ThatMainGame game;

	public GameTests()
	{
		// Saved best times and purchases are wiped before the scene is built, so it loads nothing
		// left by an earlier test.
		PlayerPrefs.DeleteAll();
		ThatDataManager.EnableVoice = ThatDataManager.EnableMusic = true;
		ThatDataManager.IsTutorial = false;
		// With a zero duration, taps right after a screen change are not swallowed; one test
		// raises it on purpose.
		ThatUtil.ignoreInputDuration = 0f;
		// At 1/60 s per frame, a wait or hold of N frames is N/60 seconds: hold 20 plus wait 20
		// comes to about 0.67 s, inside the range checked in the holding test.
		Time.deltaTime = 1f / 60f;
		// The redirect comes before the scene is built, so the startup output is in the log for
		// the first test.
		Console.SetOut( log);
		game = Example.BuildScene();
	}

	string Run( params string[] commands)
	{
		// With no commands, the current state comes back unchanged.
		string state = Example.State();
		foreach ( string command in commands)
		{
			state = Example.Run( command);
		}
		return state;
	}

	// what the stand-ins and the game printed since the last call
	string Said()
	{
		string said = log.ToString();
		// Clearing the builder empties the writer, so the next call returns only newer text.
		log.GetStringBuilder().Clear();
		return said;
	}

	string Play( string mode = "ModeRandom")
	{
		// From the difficulty screen, the tap at 640 360 is what starts play.
		return Run( "tap MenuPlay", "tap " + mode, "tap 640 360");
	}

	void Die()
	{
		Assert.StartsWith( "GAME", Play());
		// Holding for 900 frames (15 s) is expected to end on the death screen.
		Assert.StartsWith( "DEAD", Run( "hold 900"));
		// One more second passes before callers tap buttons on the death screen.
		Run( "wait 60");
	}

	[Fact]
	public void StartShowsTheMenuWithItsServices()
	{
		// The screen is checked before Said, so the startup output is still in the log.
		Assert.StartsWith( "MENU", Example.State());
		string said = Said();
		Assert.Contains( "sound audioDotWave", said);
		Assert.Contains( "GG.Init", said);
		Assert.Contains( "GG.Login", said);
	}

	[Fact]
	public void MenuButtonsOpenTheirScreensAndBackButtonsReturn()
	{
		Assert.StartsWith( "SCORE", Run( "tap MenuScore"));
		Assert.StartsWith( "MENU", Run( "tap ScoreMenu"));
		Assert.StartsWith( "MODE", Run( "tap MenuPlay"));
		Assert.StartsWith( "MENU", Run( "tap ModeMenu"));
		Assert.StartsWith( "RATE", Run( "tap MenuStore"));
		Assert.StartsWith( "MENU", Run( "tap RateBack"));
		Assert.StartsWith( "CREDIT", Run( "tap MenuCredit"));
		Assert.StartsWith( "MENU", Run( "tap CreditBack"));

		Run( "tap MenuVoice");
		Assert.False( ThatDataManager.EnableVoice);
		// The log is drained here, so the check below sees only sounds made while voice is off.
		Said();
		Run( "tap MenuScore", "tap ScoreMenu");
		Assert.DoesNotContain( "sound", Said());
		Run( "tap MenuVoice", "tap MenuMusic");
		Assert.True( ThatDataManager.EnableVoice);
		Assert.False( ThatDataManager.EnableMusic);
		Run( "tap MenuMusic");
		Assert.True( ThatDataManager.EnableMusic);
	}

	[Fact]
	public void TapsOutsideButtonsOfOtherScreensOrWhileIgnoredDoNothing()
	{
		Assert.StartsWith( "MENU", Run( "tap 5 5", "tap ScoreMenu"));
		// Input is ignored for one second: the next tap is dropped, and the same tap works after
		// 60 frames.
		ThatUtil.SetIgnoreInput( 1f);
		Assert.StartsWith( "MENU", Run( "tap MenuPlay"));
		Assert.StartsWith( "MODE", Run( "wait 60", "tap MenuPlay"));
	}

	[Fact]
	public void PokeKeysClearTheSavedBestTimes()
	{
		game.thatDataManager.SaveBestTime( 12f);
		// The four keys are pressed together for a single frame.
		Run( "key P+O+K+E 1");
		game.thatDataManager.LoadBestTime();
		Assert.Equal( 0f, game.thatDataManager.bestTime);
	}

	[Fact]
	public void ScoreButtonsCallThePlayServiceAfterTheDelay()
	{
		Run( "tap MenuScore", "tap ScoreAchievement");
		// Checked right after the tap, the call has not happened yet; the waits that follow cover
		// the delay.
		Assert.DoesNotContain( "GG.ShowAchievements", Said());
		Run( "wait 60", "tap ScoreLeaderboard", "wait 60", "tap ScoreLogin", "wait 60");
		string said = Said();
		Assert.Contains( "GG.ShowAchievements", said);
		Assert.Contains( "GG.ShowAllLeaderboards", said);
		Assert.Contains( "GG.Login", said);
	}

	[Fact]
	public void ModesLeadToTheDifficultyOrStraightToTheTutorial()
	{
		Assert.StartsWith( "DIFFICULTY", Run( "tap MenuPlay", "tap ModeRandom"));
		// DifficultyMode returns to mode selection while the state still ends with mode 0, and
		// picking rotation then sets mode 1.
		Assert.EndsWith( "mode 0 difficulty 0", Run( "tap DifficultyMode"));
		Assert.EndsWith( "mode 1 difficulty 0", Run( "tap ModeRotation"));
		Assert.StartsWith( "GAME", Run( "tap DifficultyMode", "tap ModeTutorial"));
		Assert.True( ThatDataManager.IsTutorial);
	}

	[Fact]
	public void DifficultyStepsWithinItsEndsAndOpensAtThirtySecondsBelow()
	{
		Run( "tap MenuPlay", "tap ModeRandom");
		// Left at 0 stays at 0; six Rights stop at 5; four Lefts from 5 reach 1.
		Assert.EndsWith( "difficulty 0", Run( "tap DifficultyLeft"));
		Assert.EndsWith( "difficulty 5", Run( "tap DifficultyRight", "tap DifficultyRight", "tap DifficultyRight", "tap DifficultyRight", "tap DifficultyRight", "tap DifficultyRight"));
		Assert.EndsWith( "difficulty 1", Run( "tap DifficultyLeft", "tap DifficultyLeft", "tap DifficultyLeft", "tap DifficultyLeft"));
		Said();
		// At difficulty 1 with no best time, the start tap only plays the locked sound and the
		// screen stays.
		Assert.StartsWith( "DIFFICULTY", Run( "tap 640 360"));
		Assert.Contains( "sound audioLocked", Said());

		game.thatDataManager.SetDifficulty( 0);
		// A 30 s best time at difficulty 0 is what lets difficulty 1 start.
		game.thatDataManager.SaveBestTime( 30f);
		Assert.StartsWith( "GAME", Run( "tap DifficultyRight", "tap 640 360"));
	}

	[Fact]
	public void HoldingRaisesTheLineAndReleasingLowersItWhileTimeCounts()
	{
		Play();
		Vector3 start = game.thatLineManager.GetCurrentPosition();
		Run( "hold 20");
		Vector3 held = game.thatLineManager.GetCurrentPosition();
		Run( "wait 20");
		Vector3 released = game.thatLineManager.GetCurrentPosition();
		// Holding moves the line up and forward; releasing moves it down but still forward.
		Assert.True( held.y > start.y && held.x > start.x);
		Assert.True( released.y < held.y && released.x > held.x);
		// Forty frames at 1/60 s is about 0.667 s of counted time.
		Assert.InRange( game.thatDataManager.currentTime, 0.6f, 0.75f);

		// a long frame carries the line past the top: it stops on the bound and slides along it
		game = Example.BuildScene();
		Play();
		Time.deltaTime = 0.32f;
		Run( "hold 3");
		// Three held frames of 0.32 s push past the top, and y rests exactly on the 3.75 bound.
		Assert.Equal( 3.75f, game.thatLineManager.GetCurrentPosition().y);
	}

	[Fact]
	public void ThirtySecondsUnlockTheAchievement()
	{
		Play();
		// Key A kept the game alive in the steering test, and 1850 frames is about 30.8 s, past
		// thirty seconds.
		Run( "key A 1850");
		Assert.Contains( "GG.UnlockAchievement(achievement_30_seconds_mode0_difficulty0)", Said());
	}

	[Fact]
	public void CrashSubmitsTheScoreAndKeepsTheLargerBestTime()
	{
		Die();
		float time = game.thatDataManager.currentTime;
		string said = Said();
		// The score is written with two decimals under the mode 0, difficulty 0 leaderboard.
		Assert.Contains( "GG.SubmitScore(leaderboard_mode0_difficulty0, " + time.ToString( "F2") + ")", said);
		Assert.Contains( "GG.IncrementAchievement(achievement_crash_100, 1)", said);
		Assert.Equal( time, PlayerPrefs.GetFloat( "BestTime_0_0"));

		game.thatDataManager.SaveBestTime( time - 1f);
		// A lower time leaves the stored best unchanged.
		Assert.Equal( time, PlayerPrefs.GetFloat( "BestTime_0_0"));
	}

	[Fact]
	public void RotationModeTurnsTheCamera()
	{
		Play( "ModeRotation");
		Run( "key A 240");
		Vector3 right = game.mainCameraGO.transform.rotation * Vector3.right;
		// A right vector with x below 0.9 means the camera turned by more than about 26 degrees.
		Assert.True( right.x < 0.9f);
	}

	[Fact]
	public void TutorialStepsThroughItsPhasesWithoutCountingTime()
	{
		Run( "tap MenuPlay", "tap ModeTutorial");
		Run( "hold 60");
		Assert.Equal( 1, ThatDataManager.TutorialPhase);
		Run( "wait 60", "hold 60", "wait 60");
		Assert.Equal( 4, ThatDataManager.TutorialPhase);
		// Time does not count while the tutorial phases run.
		Assert.Equal( 0f, game.thatDataManager.currentTime);
		Run( "wait 200");
		Assert.False( ThatDataManager.IsTutorial);
		Assert.True( game.thatDataManager.currentTime > 0f);
	}

	[Fact]
	public void DeathScreenButtonsAndDeathAds()
	{
		Die();
		string said = Said();
		int ogury = said.IndexOf( "WPresage.AdToServe");
		Assert.True( ogury >= 0);
		// The first ad request must come before the fallback interstitial check, which is looked
		// for after the waterfall message.
		Assert.True( said.IndexOf( "Chartboost.hasInterstitial", said.IndexOf( "Waterfalling From Ogury")) > ogury);

		Assert.StartsWith( "DEAD", Run( "tap DeadPictureButton", "wait 5"));
		Assert.Contains( "UnityAndroidTool.share(, Album/ScreenShot_1.png)", Said());
		Assert.StartsWith( "DEAD", Run( "tap DeadSubmitHighscore"));
		Assert.Contains( "LOADFAILED", Said());
		Assert.StartsWith( "DEAD", Run( "wait 40", "tap DeadRemoveAdsButton"));
		Assert.Contains( "SmartIAP.Purchase(remove_ads)", Said());
		// The tap only requests the purchase, so the flag stays false.
		Assert.False( ThatDataManager.removeAdsPurchased);
		Assert.StartsWith( "GAME", Run( "wait 40", "tap 640 360"));
		Assert.StartsWith( "DEAD", Run( "hold 900"));
		Assert.StartsWith( "MENU", Run( "wait 60", "tap DeadMenuButton"));
	}

	[Fact]
	public void StoreItemsSwitchOnlyOnceOwnedAndAreKept()
	{
		Run( "tap MenuStore", "tap Shop10Song", "wait 10", "tap ShopReverseColor", "wait 10", "tap ShopSpikyLine", "wait 10", "tap ShopRestore");
		string said = Said();
		Assert.Contains( "IAP.PurchaseIAP(unlock_10_songs)", said);
		Assert.Contains( "IAP.RestorePurchases", said);
		// Before an item is owned, tapping only requests the purchase, and neither the owned flags
		// nor the switch flags change.
		Assert.False( ThatDataManager.IAP_Is20SongUnlock || ThatDataManager.IAP_IsReverseColor || ThatDataManager.IAP_IsDashLine);
		Assert.False( ThatDataManager.Is20SongUnlock || ThatDataManager.IsReverseColor || ThatDataManager.IsDashLine);

		ThatDataManager.PurchaseIs20SongUnlock();
		ThatDataManager.PurchaseIsReverseColor();
		ThatDataManager.PurchaseIsDashLine();
		Run( "wait 10", "tap Shop10Song", "wait 10", "tap ShopReverseColor", "wait 10", "tap ShopSpikyLine");
		Assert.True( ThatDataManager.Is20SongUnlock && ThatDataManager.IsReverseColor && ThatDataManager.IsDashLine);

		// One switch flag and one owned flag are cleared, and rebuilding the scene is expected to
		// restore both from saved preferences.
		ThatDataManager.Is20SongUnlock = ThatDataManager.IAP_IsDashLine = false;
		game = Example.BuildScene();
		Assert.True( ThatDataManager.Is20SongUnlock && ThatDataManager.IAP_IsDashLine && ThatDataManager.IsDashLine);
	}

	[Fact]
	public void TwentySongsOnlyWithTheItem()
	{
		Said();
		for ( int item = 0; item < 2; ++item)
		{
			bool late = false;
			for ( int i = 0; i < 40; ++i)
			{
				game.thatSoundManager.FadeInBGM();
				// Each FadeInBGM prints one line whose number is the song picked; over 40 draws,
				// any number of 10 or more counts as late.
				late |= int.Parse( Said().Trim().Replace( "music audioSongs", "")) >= 10;
			}
			// Without the item no song from 10 up may play; with it, at least one must.
			Assert.Equal( item == 1, late);
			ThatDataManager.PurchaseIs20SongUnlock();
			ThatDataManager.SetIs20SongUnlock( true);
		}
	}

	[Fact]
	public void CreditBonusToggles()
	{
		Run( "tap MenuCredit", "tap 640 360");
		Assert.True( game.thatHudManager.showCreditBonus);
		Run( "tap 640 360");
		Assert.False( game.thatHudManager.showCreditBonus);
		Assert.StartsWith( "MENU", Run( "tap CreditBack"));
	}

	[Fact]
	public void TestKeysSteerSlowAndRecolour()
	{
		Play();
		// Key A held for 900 frames keeps the game running, while holding for 900 frames ends it.
		Assert.StartsWith( "GAME", Run( "key A 900"));
		Assert.StartsWith( "DEAD", Run( "hold 900"));

		game = Example.BuildScene();
		Play();
		float x = game.thatLineManager.GetCurrentPosition().x;
		Run( "key E 60");
		float slow = game.thatLineManager.GetCurrentPosition().x - x;
		Run( "wait 60");
		// The distance covered in the 60 frames after key E must be more than twice the distance
		// covered while it was held.
		Assert.True( game.thatLineManager.GetCurrentPosition().x - x - slow > slow * 2f);

		Color before = game.thatTriangleManager.topColorTarget;
		Run( "key T 1");
		Assert.NotEqual( before, game.thatTriangleManager.topColorTarget);
	}

	[Fact]
	public void SpikesKeepToTheirRowsAndKillOnlyInsideAWall()
	{
		Play();
		// Three hundred frames give spikes time to appear ahead of the line.
		Run( "wait 300");
		ThatTriangleManager field = game.thatTriangleManager;
		float x0 = game.thatLineManager.GetCurrentPosition().x;
		int walls = 0;
		float lastWallX = float.MinValue;
		// The probe scans 15 units ahead in steps of 0.05.
		for ( float x = x0; x < x0 + 15f; x += 0.05f)
		{
			TriangleAnimation wall = null;
			// difficulty 0: spikes of at most spikeTip = 2 rows of 0.8 from the edges at 4
			Assert.False( game.CheckCollision( new Vector3( x, 2.35f, 0f), ref wall));
			Assert.False( game.CheckCollision( new Vector3( x, -2.35f, 0f), ref wall));
			Assert.False( game.CheckCollision( new Vector3( x, 3.2f, 0f), ref wall));
			// At 3.75, the top bound, only a top wall should register a hit.
			if ( game.CheckCollision( new Vector3( x, 3.75f, 0f), ref wall))
			{
				Assert.True( wall.IsWall() && wall.IsTop);
				// pauseMin = 1: a column of 0.92 at least between two spikes
				Assert.True( x - lastWallX < 0.06f || x - lastWallX > 0.9f);
				lastWallX = x;
				++walls;
			}
		}
		Assert.True( walls > 0);
	}
}
