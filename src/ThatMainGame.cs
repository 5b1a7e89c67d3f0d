/*
 * Runs the whole game as a single state machine: Start wires the sibling manager components to
 * each other, sets up the ad and game-services SDKs and enters MENU, and Update then branches
 * every frame on currentGameState to read HUD button flags, drive the line, triangles and camera,
 * and move between states through SetState. SetState holds the per-state entry work, such as
 * resetting the run, recording and submitting a score on death, and choosing a camera pattern. A
 * death starts PlayDeathAudio, which may call ShowDeathAd to rotate interstitials across several
 * ad networks. Ad and reward callbacks feed back through hasReward and disableAllInputBecauseAds,
 * which Update and SetState read to lock input or resume a run.
 */
using System;
using UnityEngine;
using System.Collections;
using ChartboostSDK;

/// <summary>
/// Expects ThatLineManager, ThatTriangleManager, ThatMenuScript, ThatHudManager, ThatDataManager
/// and ThatSoundManager on the same GameObject, because Start fetches them with GetComponent.
/// </summary>
public class ThatMainGame : MonoBehaviour 
{
	/// <summary>
	/// Update dispatches on these values, and SetState runs their entry actions. DEAD counts as "in
	/// death" for the HUD only after its 0.8 second animation timer has run out.
	/// </summary>
	public enum GameState
	{
		SCORE, MENU, MODE, DIFFICULTY, GAME, DEAD, SHOP, RATE, CREDIT
	}

	/// <summary>
	/// Snapshot taken on entering DEAD. CurrentTime is what a rewarded continue resumes from, and
	/// ScoreToSubmit is the larger of the run time and the best time.
	/// </summary>
	public class SubmitScoreInfo
	{
		/// <summary>
		/// Set to true on each death.
		/// </summary>
		public bool HasScore;
		/// <summary>
		/// Copied back into currentTime when GAME is entered with hasReward set.
		/// </summary>
		public float CurrentTime;
		/// <summary>
		/// Example: a run of 12.5 with a best of 30 submits 30.
		/// </summary>
		public float ScoreToSubmit;
		/// <summary>
		/// Filled from GetLeaderBoardID at death, so it follows the mode or difficulty active at
		/// that moment.
		/// </summary>
		public string LeaderboardID = string.Empty;
	}

	/// <summary>
	/// Passed to AppLovin.SetSdkKey in Start, and only in builds outside the editor.
	/// </summary>
	public string AppLovin_Sdk_Key = string.Empty;

	/// <summary>
	/// Raised from outside this class. While DEAD without remove-ads, Update then runs ShowDeathAd
	/// once on the fallback path and clears the flag. In any other state it is cleared every frame.
	/// </summary>
	public static bool waterfallFromOgury;

	public GameObject mainCameraGO;
	public ThatTriangleManager thatTriangleManager;
	public ThatLineManager thatLineManager;
	public ThatCameraInfo thatCameraInfo;
	public ThatMenuScript thatMenuScript;
	public ThatHudManager thatHudManager;
	public ThatDataManager thatDataManager;
	public ThatSoundManager thatSoundManager;
	public ThatTriangleParticle thatTriangleParticle;

	/// <summary>
	/// Found by name in Start and handed by ref to UpdateCombinedMesh at the end of every Update.
	/// </summary>
	GameObject thatCombinedMesh;
	SubmitScoreInfo _SubmitScoreInfo = new SubmitScoreInfo();
	/// <summary>
	/// Starts as GAME rather than MENU, so the UpdateColors(true) in Start runs before
	/// SetState(MENU) and sees InMenu() as false.
	/// </summary>
	GameState currentGameState = GameState.GAME;

	/// <summary>
	/// Ad spacing counter. Each ShowDeathAd decrements it, and a shown ad sets it to 2. Traced from
	/// 0: death 1 shows an ad and leaves 1, death 2 shows nothing and leaves 0, and death 3 shows
	/// again.
	/// </summary>
	int DeathsTillRequest = 0;
	/// <summary>
	/// Moves to the next network only when an ad is actually shown, so a skipped death keeps the
	/// same slot.
	/// </summary>
	int adShowCounter = 0;
	/// <summary>
	/// Set to 1 when a Chartboost interstitial is shown. While it is above zero, DEAD ignores
	/// buttons, and the first tap only decrements it. Every close callback and every AppLovin hide
	/// event resets it to 0.
	/// </summary>
	int disableAllInputBecauseAds = 0;
	
	string appID = string.Empty;
	string zoneID = string.Empty;
	string deathZoneID = string.Empty;
	
	/// <summary>
	/// Static so other scripts can read them. IS_PROMOTION blocks death ads, and SHOWING_PROMOTION
	/// drives the promotion overlay fade in Update.
	/// </summary>
	public static bool IS_PROMOTION = false, SHOWING_PROMOTION = false, RESTORED_FAILED = false, IS_PROMOTION_GUI = false;
	public static float PROMOTION_ALPHA = 1f;
	
	string appVersion = string.Empty;
	/// <summary>
	/// Shared between the attract scroll in the menus (FakeMove) and the spawn point of the next
	/// run. SetState keeps only its x, zeroing y and z.
	/// </summary>
	Vector3 currentPosition = Vector3.zero;
	public Color[] colors;

	/// <summary>
	/// Starts at -1 and is passed back into ThatUtil.RandomIndex on each pick together with the
	/// palette size.
	/// </summary>
	int randomColorIndex = -1;
	float newGameStartTime = 0f;
	/// <summary>
	/// Counts down inside UpdateColors. Below zero it picks a new palette colour and restarts at 4
	/// to 6 seconds.
	/// </summary>
	float autoUpdateColorTimer = 5f;
	/// <summary>
	/// Set to 0.8 on death and counted down in DEAD. It ends slightly below zero because the
	/// decrement runs while the value is still at least 0.
	/// </summary>
	float fDeathAnimationTimer = 0f;
	/// <summary>
	/// Counts down during GAME. When it passes zero, RandomizePattern picks a new camera pattern
	/// and restarts it at 9 to 11 seconds. The value 20 applies only until the first call.
	/// </summary>
	public float fTimeTillRandomizePattern = 20f;
	/// <summary>
	/// Full-screen fade alpha. Every state change except DEAD sets it to 1, and Update fades it at
	/// 1.6 per second, so it reaches 0 after 0.625 seconds.
	/// </summary>
	public static float fFullScreenAlpha = 1f;
	/// <summary>
	/// Set on entering GAME and cleared in the first GAME frame with the button up, so a press held
	/// from the menu stays flagged until it is released.
	/// </summary>
	public bool startDisableInput = false;

	/// <summary>
	/// Holds last frame's button state. The menu voice and music toggles fire only on the first
	/// pressed frame, so holding the button does not flip them every frame.
	/// </summary>
	bool prevGetMouseDown = false;

	void ShowOguryInterstital()
	{
		// Creates a new handler object for each request.
		WHandlerImpl mAdHandlerImpl = new WHandlerImpl();
		WPresage.AdToServe("interstitial", mAdHandlerImpl);
	}

	/// <summary>
	/// Tops up both interstitial caches so a death ad can be ready. It does nothing in the editor
	/// or after remove-ads is bought, and it skips a network that already has an ad loaded.
	/// </summary>
	public void RequestInterstitial()
	{
		if(UnityEngine.Application.isEditor == false)
		{
			if(ThatDataManager.removeAdsPurchased == false)
			{
				if(AppLovin.HasPreloadedInterstitial() == false)
				{
					AppLovin.PreloadInterstitial();
				}
				if(ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.GameOver) == false)
				{
					ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.GameOver);
				}
			}
		}
	}

	float timerCheckForAd = 0f;
	public static bool isSaving = false;
	private static AndroidJavaClass ajc;


	/// <summary>
	/// Picks and shows one interstitial for a death. Then it re-requests ads and decrements
	/// DeathsTillRequest whether or not anything was shown.
	/// </summary>
	private void ShowDeathAd()
	{
		// Fallback pass, entered from Update. It tries AppLovin, then Chartboost, ignoring
		// DeathsTillRequest and leaving adShowCounter unchanged.
		if(waterfallFromOgury)
		{
			Debug.Log("Waterfalling From Ogury");

			if(AppLovin.HasPreloadedInterstitial())
			{
				AppLovin.ShowInterstitial();
				DeathsTillRequest = 2;
			}
			else if(ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.GameOver))
			{
				disableAllInputBecauseAds = 1;
				Chartboost.showInterstitial(CBLocation.GameOver);
				DeathsTillRequest = 2;
			}
		}
		else
		{
			// Rotates through three slots. Slot 0 is AppLovin with WPresage as fallback, slot 1 is
			// WPresage, and slot 2 is Chartboost with WPresage as fallback. For example,
			// adShowCounter 4 gives slot 1.
			int adType = adShowCounter % 3;
			
			if(adType == 0)
			{
				if(AppLovin.HasPreloadedInterstitial())
				{
					if(DeathsTillRequest <= 0)
					{
						AppLovin.ShowInterstitial();
						DeathsTillRequest = 2;
						adShowCounter++;
					}
				}
				else
				{
					if(DeathsTillRequest <= 0)
					{
						ShowOguryInterstital();
						adShowCounter++;
						DeathsTillRequest = 2;
					}
				}
			}
			
			// The nested if binds to this condition without braces, so slot 1 shows only when the
			// spacing counter allows it.
			if(adType == 1)
			if(DeathsTillRequest <= 0)
			{
				ShowOguryInterstital();
				adShowCounter++;
				DeathsTillRequest = 2;
			}
			
			if(adType == 2)
			{
				if(ChartboostSDK.Chartboost.hasInterstitial(CBLocation.GameOver))
				{
					if(DeathsTillRequest <= 0)
					{
						// Locks DEAD input until a Chartboost close callback or a tap clears it.
						disableAllInputBecauseAds = 1;
						Chartboost.showInterstitial(CBLocation.GameOver);
						DeathsTillRequest = 2;
						adShowCounter++;
					}
				}
				else
				{
					if(DeathsTillRequest <= 0)
					{
						ShowOguryInterstital();
						adShowCounter++;
						DeathsTillRequest = 2;
					}
				}
			}
		}

		// Runs after the show attempt, so the networks start loading the next ad right away.
		RequestInterstitial();	
		
		DeathsTillRequest --;
	}

	/// <summary>
	/// Turns the promotion on only when the current local date falls inside the window hard-coded
	/// below. In that case it grants any of the three store unlocks not yet owned. Otherwise
	/// IS_PROMOTION ends false.
	/// </summary>
	public static bool CheckForPromotion()
	{
		// Never changes, so StoreUnlocked is set to true on every call.
		bool managerActive = true;

		IS_PROMOTION = false;
		if(DateTime.Now.Year == 2014)
		{
			if(DateTime.Now.Month == 10)
			{
				int date = DateTime.Now.Day;
				int time = DateTime.Now.Hour;

				if(date == 15 || date == 16 || date == 17)
				{
					IS_PROMOTION_GUI = true;
					IS_PROMOTION = true;

					if(ThatDataManager.IAP_Is20SongUnlock == false)
					{
						ThatDataManager.PurchaseIs20SongUnlock();
						// The song unlock is switched on. The dash-line and reverse-colour unlocks
						// are granted but left switched off.
						ThatDataManager.SetIs20SongUnlock(true);
						ThatDataManager.Is20SongUnlock = true;
					}
					if(ThatDataManager.IAP_IsDashLine == false)
					{
						ThatDataManager.PurchaseIsDashLine();
						ThatDataManager.SetIsDashLine(false);
					}
					if(ThatDataManager.IAP_IsReverseColor == false)
					{
						ThatDataManager.PurchaseIsReverseColor();
						ThatDataManager.SetIsReverseColor(false);
					}
				}
			}
		}

		ThatDataManager.StoreUnlocked = managerActive;
		
		return IS_PROMOTION;
	}

	/// <summary>
	/// Runs the SDK setup first, then the cross-wiring of managers, and only after that their
	/// MyStart calls, state entry and login. Each MyStart runs once all references are assigned.
	/// </summary>
	void Start () 
	{
		if(UnityEngine.Application.isEditor == false)
		{
			// SetUnityAdListener gets this object's name, so AppLovin events arrive as strings in
			// onAppLovinEventReceived.
			AppLovin.SetSdkKey(AppLovin_Sdk_Key);
			AppLovin.SetUnityAdListener(gameObject.name);
			AppLovin.InitializeSdk();
			AppLovin.PreloadInterstitial();
			AppLovin.LoadRewardedInterstitial();
		}

		WPresage.Initialize();

		CheckForPromotion();

		GG.Init ();
		
		// SetMainGame returns the ThatCameraInfo component itself, so the same call both registers
		// this game and stores the reference.
		thatCameraInfo = mainCameraGO.GetComponent<ThatCameraInfo>().SetMainGame(this);
		thatLineManager = GetComponent<ThatLineManager>();
		thatTriangleManager = GetComponent<ThatTriangleManager>();
		thatMenuScript = GetComponent<ThatMenuScript>();	
		thatHudManager = GetComponent<ThatHudManager>();
		thatDataManager = GetComponent<ThatDataManager>();
		thatSoundManager = GetComponent<ThatSoundManager>();
		thatCombinedMesh = GameObject.Find("ThatCombineMesh");
		Application.targetFrameRate = 60;

		Screen.orientation = ScreenOrientation.LandscapeLeft;

		thatHudManager.thatMainGame = this;
		//------------------------------
		thatCameraInfo.thatDataManager = thatDataManager;
		thatCameraInfo.thatHudManager = thatHudManager;
		thatCameraInfo.thatSoundManager = thatSoundManager;
		thatHudManager.thatDataManager = thatDataManager;
		thatDataManager.thatSoundManager = thatSoundManager;
		thatHudManager.thatSoundManager = thatSoundManager;
		//------------------------------
		thatLineManager.lineColorTarget = new Color(0.1f, 0.1f, 0.1f, 1f);
		thatTriangleManager.topColorTarget = new Color(0.6f, 0.9f, 0.8f, 1f);
		thatTriangleManager.botColorTarget = new Color(0.6f, 0.9f, 0.8f, 1f);
		thatTriangleManager.wallColorTarget = new Color(0.1f, 0.4f, 0.35f, 1f);
		thatTriangleManager.collideColorTarget = new Color(0.9f, 0.9f, 0.0f, 1f);
		//------------------------------
		thatLineManager.lineColor = thatLineManager.lineColorTarget;
		thatTriangleManager.topColor = thatTriangleManager.topColorTarget;
		thatTriangleManager.botColor = thatTriangleManager.botColorTarget;
		thatTriangleManager.wallColor = thatTriangleManager.wallColorTarget;
		thatTriangleManager.collideColor = thatTriangleManager.collideColorTarget;
		//------------------------------
		thatMenuScript.MyStart();
		thatLineManager.MyStart();
		thatCameraInfo.MyStart();
		thatTriangleManager.MyStart();
		//------------------------------
		UpdateColors(true);
		//------------------------------
		SetState(GameState.MENU);
		//------------------------------
		thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
		
		GG.Login();

		RequestInterstitial();
	}

	/// <summary>
	/// Picks a new palette colour when T is held, when forced, or when the timer expires. Each call
	/// then moves the displayed colours toward their targets and repaints the HUD, camera
	/// background and particles. The caller decides how often it runs.
	/// </summary>
	void UpdateColors(bool forcedInput = false)
	{
		autoUpdateColorTimer -= Time.deltaTime;
		if(Input.GetKey(KeyCode.T) || forcedInput || autoUpdateColorTimer < 0f)
		{
			autoUpdateColorTimer = UnityEngine.Random.Range(4f, 6f);
			// An empty or null palette keeps the current targets, but the lerp and background code
			// below still run.
			if(colors != null && colors.Length > 0)
			{
				if(ThatDataManager.IsReverseColor == true)
				{
					randomColorIndex = ThatUtil.RandomIndex(randomColorIndex, colors.Length);
					Color color = colors[randomColorIndex];
					thatTriangleManager.topColorTarget = color;
					thatTriangleManager.botColorTarget = color;
					thatTriangleManager.wallColorTarget = color;
					// Color times a float scales alpha too, so alpha is set back to 1. Example:
					// (0.6, 0.9, 0.8, 1) × 0.15 gives (0.09, 0.135, 0.12, 0.15) before this line
					// fixes alpha.
					thatTriangleManager.wallColorTarget.a = 1f;
					// The line is placed 5% of the way from wall to bottom colour. With the
					// numbers above, red is 0.09 + 0.05 × (0.6 − 0.09) ≈ 0.1155.
					thatLineManager.lineColorTarget = Color.Lerp(thatTriangleManager.wallColorTarget, thatTriangleManager.botColorTarget, 0.05f);
				}
				else
				{
					randomColorIndex = ThatUtil.RandomIndex(randomColorIndex, colors.Length);
					Color color = colors[randomColorIndex];
					thatTriangleManager.topColorTarget = color;
					thatTriangleManager.botColorTarget = color;
					// Normal mode darkens the walls to 15% of the chosen colour. Reverse mode
					// above uses the full colour for the walls as well.
					thatTriangleManager.wallColorTarget = color * 0.15f;
					thatTriangleManager.wallColorTarget.a = 1f;
					thatLineManager.lineColorTarget = Color.Lerp(thatTriangleManager.wallColorTarget, thatTriangleManager.botColorTarget, 0.05f);
				}
			}
		}
		ThatUtil.LerpColor(ref thatLineManager.lineColor, thatLineManager.lineColorTarget, 1f);
		ThatUtil.LerpColor(ref thatTriangleManager.topColor, thatTriangleManager.topColorTarget, 1f);
		ThatUtil.LerpColor(ref thatTriangleManager.botColor, thatTriangleManager.botColorTarget, 1f);
		ThatUtil.LerpColor(ref thatTriangleManager.wallColor, thatTriangleManager.wallColorTarget, 1f);
		ThatUtil.LerpColor(ref thatTriangleManager.collideColor, thatTriangleManager.collideColorTarget, 1f);

		ThatHudManager.renderColor = thatTriangleManager.topColor;

		// Reverse mode darkens the background to 12% of the wall colour, and normal mode keeps
		// 80%. Any menu state shows plain white instead.
		if(ThatDataManager.IsReverseColor == true)
		{
			Color back = thatTriangleManager.wallColor * 0.12f;
			back.a = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = InMenu() ? Color.white : back;
		}
		else
		{
			Color back = thatTriangleManager.wallColor * 0.8f;
			back.a = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = InMenu() ? Color.white : back;
		}

		thatTriangleParticle.GetComponent<Renderer>().material.SetColor("_ThatColor", thatLineManager.lineColor);
	}

	/// <summary>
	/// Projects the world point to a screen pixel and casts the camera ray through it, so the hit
	/// is the nearest collider seen at that pixel. It returns true only for a TriangleAnimation
	/// whose IsWall() is true. On false, scriptOut is left unchanged.
	/// </summary>
	public bool CheckCollision(Vector3 positionToCheck, ref TriangleAnimation scriptOut)
	{
		Camera camera = mainCameraGO.GetComponent<Camera>();
		Vector3 screenPositionForTheUglyCollider = camera.WorldToScreenPoint(positionToCheck);
		Ray checkRay = camera.ScreenPointToRay(screenPositionForTheUglyCollider);

		RaycastHit hitInfo;
		if(Physics.Raycast(checkRay, out hitInfo))
		{
			TriangleAnimation triangleAnimation = hitInfo.collider.gameObject.GetComponent<TriangleAnimation>();
			if(triangleAnimation != null && triangleAnimation.IsWall())
			{
				scriptOut = triangleAnimation;
				return true;
			}
		}

		return false;
	}

	public bool PlayerIsAlive()
	{
		return(currentGameState == GameState.GAME);
	}

	public bool InMode()
	{
		return(currentGameState == GameState.MODE);
	}

	public bool InScore()
	{
		return(currentGameState == GameState.SCORE);
	}

	public bool InGame()
	{
		return(currentGameState == GameState.GAME);
	}

	public bool InRate()
	{
		return(currentGameState == GameState.RATE);
	}

	public bool InShop()
	{
		return(currentGameState == GameState.SHOP);
	}

	/// <summary>
	/// Stays false during the first 0.8 seconds after a death, even though the state is already
	/// DEAD.
	/// </summary>
	public bool InDeath()
	{
		return(currentGameState == GameState.DEAD && fDeathAnimationTimer <= 0f);
	}

	public bool InMenu()
	{
		return(currentGameState == GameState.MENU);
	}

	public bool InDifficulty()
	{
		return(currentGameState == GameState.DIFFICULTY);
	}

	public bool InCredit()
	{
		return currentGameState == GameState.CREDIT;
	}

	/// <summary>
	/// Fires the 30-second achievement at most once per run. The flag is cleared on each GAME
	/// entry. A best time of 30 or more unlocks it on the first GAME frame.
	/// </summary>
	public void UpdateAchievement()
	{
		if(InGame() == true && thatDataManager.unlockedAchievementAfter30Seconds == false)
		{
			if(thatDataManager.currentTime >= 30f || thatDataManager.bestTime >= 30f)
			{
				GG.UnlockAchievement(thatDataManager.GetAchievementID());
				thatDataManager.unlockedAchievementAfter30Seconds = true;
			}
		}
	}

	/// <summary>
	/// Draws a camera pattern different from the current one: 27% each for FanOut, FanInFanOut and
	/// FanIn, and 19% for LerpToNormal. It gives up after a bounded number of draws.
	/// </summary>
	public void RandomizePattern()
	{
		int maxIterator = 10;
		ThatCameraInfo.ThatPattern oldCameraPattern = thatCameraInfo.currentPattern;

		// Pre-decrement from 10 allows 9 draws. If all 9 repeat the old pattern, the old pattern
		// stays.
		while(--maxIterator > 0)
		{
			float patternSelector = UnityEngine.Random.Range(0f, 1f);
			if(patternSelector < 0.27f)
				thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanOut;
			else if(patternSelector < 0.54f)
				thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanInFanOut;
			else if(patternSelector < 0.81f)
				thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanIn;
			else
				thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.LerpToNormal;

			if(oldCameraPattern != thatCameraInfo.currentPattern)
			{
				break;
			}
		}
		
		fTimeTillRandomizePattern = UnityEngine.Random.Range(9f, 11f);
	}

	/// <summary>
	/// Runs the entry actions for newState. currentGameState is written only at the end, so cases
	/// can still read the previous state, as MENU does for DEAD.
	/// </summary>
	void SetState(GameState newState)
	{
		switch(newState)
		{
		case GameState.MENU:
			thatSoundManager.FadeOutBGM();
			fFullScreenAlpha = 1f;
			// After a death the menu scroll continues from where the line crashed, on x only.
			if(currentGameState == GameState.DEAD)
			{
				currentPosition = thatLineManager.GetCurrentPosition();
			}
			currentPosition.y = currentPosition.z = 0f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanIn;
			newGameStartTime = 0f;
			break;
		case GameState.SCORE:
			fFullScreenAlpha = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanOut;
			break;
		case GameState.SHOP:
			fFullScreenAlpha = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.LerpToNormal;
			break;
		case GameState.CREDIT:
			fFullScreenAlpha = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanInFanOut;
			break;
		case GameState.MODE:
			fFullScreenAlpha = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanOut;
			break;
		case GameState.RATE:
			fFullScreenAlpha = 1f;
			thatCameraInfo.renderCamera.GetComponent<Camera>().backgroundColor = Color.white;
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanOut;
			break;
		case GameState.DIFFICULTY:
			fFullScreenAlpha = 1f;
			thatDataManager.LoadBestTime();
			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.FanOut;
			newGameStartTime = 0f;
			break;
		case GameState.GAME:
			fFullScreenAlpha = 1f;
			// Difficulty and mode settings are applied before anything else in the run reads them.
			SetGameStats();
			UpdateColors(false);
			// Snaps the line colour so a new run does not start with a fade.
			thatLineManager.lineColor = thatLineManager.lineColorTarget;
			thatDataManager.CurrentTapCounter = 0;
			thatDataManager.unlockedAchievementAfter30Seconds = false;
			thatSoundManager.playedHighScore = false;
			thatHudManager.maxScoreWidth = 0f;
			thatSoundManager.FadeInBGM();
			startDisableInput = true;
			// Assigned early so the reset calls below already see GAME.
			currentGameState = GameState.GAME;
			// A rewarded continue keeps the time from the death snapshot. The flag is cleared so
			// the next run starts at 0.
			if(hasReward == true)
			{
				thatDataManager.currentTime = _SubmitScoreInfo.CurrentTime;
			}
			else
			{
				thatDataManager.currentTime = 0f;
			}
			hasReward = false;
			thatCameraInfo.Reset();
			thatTriangleManager.ResetInfo();
			thatLineManager.StartGame(currentPosition);
			RandomizePattern();
			thatTriangleParticle.ExplodeAt(currentPosition);
			thatSoundManager.Play(thatSoundManager.audioBegin, 1f, 1f);
			thatDataManager.LoadBestTime();
			break;
		case GameState.DEAD:
			thatHudManager.hideDeadSubmit = false;

			// Each death uses up one heart, and starting again from DEAD or DIFFICULTY requires
			// IAP.HasHeart().
			IAP.Instance().ConsumeHeart();

			_SubmitScoreInfo.LeaderboardID = thatDataManager.GetLeaderBoardID();
			_SubmitScoreInfo.CurrentTime = thatDataManager.currentTime;
			// Uses bestTime as it stood before the LoadBestTime and SaveBestTime calls below.
			_SubmitScoreInfo.ScoreToSubmit = Mathf.Max(thatDataManager.currentTime, thatDataManager.bestTime);
			_SubmitScoreInfo.HasScore = true;
			GG.SubmitScore(_SubmitScoreInfo.LeaderboardID, _SubmitScoreInfo.ScoreToSubmit);

			// Reads the run's tap count before it is zeroed a few lines below.
			GG.IncrementAchievement(thatDataManager.GetAchievementAliasTapTapTap(), thatDataManager.CurrentTapCounter); // 3 Taps Achievement
			GG.IncrementAchievement(thatDataManager.GetAchievementAliasCrash100(), 1); // 100 Deaths Achievement
			GG.IncrementAchievement(thatDataManager.GetAchievementAliasCrash1000(), 1); // 1000 Deaths Achievement
			
			thatTriangleParticle.ExplodeAt(thatLineManager.GetCurrentPosition());
			thatDataManager.CurrentTapCounter = 0;
			thatDataManager.LoadBestTime();
			thatDataManager.SaveBestTime(thatDataManager.currentTime);
			thatSoundManager.FadeOutBGM();
			thatCameraInfo.InitKillCam();
			currentGameState = GameState.DEAD;
			currentPosition = thatLineManager.GetCurrentPosition();
			currentPosition.y = currentPosition.z = 0f;
			// Also gates the continue tap in Update and InDeath().
			fDeathAnimationTimer = 0.8f;

			thatCameraInfo.currentPattern = ThatCameraInfo.ThatPattern.LerpToNormal;

			// Started by name, so the method name must stay in step with this string.
			StartCoroutine("PlayDeathAudio");
			break;
		}
		currentGameState = newState;
	}

	IEnumerator PlayDeathAudio()
	{
		// Plays a random clip from audioGG 0.2 seconds after the death, then waits a further 0.2
		// seconds before any ad.
		yield return new WaitForSeconds(0.2f);
		thatSoundManager.Play(thatSoundManager.audioGG[UnityEngine.Random.Range(0, thatSoundManager.audioGG.Length)], 1f, 1f);
		
		yield return new WaitForSeconds(0.2f);
		if(IS_PROMOTION == false)
		if(ThatDataManager.removeAdsPurchased == false)
		if(UnityEngine.Application.isEditor == false)
		{
			ShowDeathAd();
		}
	}

	/// <summary>
	/// Runs when ScreenshotManager reports that a save has finished. It clears isSaving and passes
	/// the file name to a static Java share method, creating the AndroidJavaClass on first use and
	/// reusing it afterwards.
	/// </summary>
	public static void donecallback(string fileName){
		isSaving = false;
		if(ajc == null){
			ajc = new AndroidJavaClass("com.example.justshare.UnityAndroidTool");
		}
		ajc.CallStatic("share",new object[]{"",fileName});
	}

	/// <summary>
	/// Ignored while a save is in progress. Removing the handler before adding it keeps exactly one
	/// donecallback subscription however often this runs.
	/// </summary>
	public void CallShare(){

		if(!isSaving){
			thatSoundManager.Play(thatSoundManager.cameraSnap, 1f, 1f);
			ScreenshotManager.ScreenshotFinishedSaving -= donecallback;
			ScreenshotManager.ScreenshotFinishedSaving += donecallback;
			
			isSaving = true;
			// Bumps a persistent screenshot counter on each save started.
			int img_cont = PlayerPrefs.GetInt("img_count",0);
			img_cont +=1;
			PlayerPrefs.SetInt("img_count",img_cont);
			StartCoroutine(ScreenshotManager.Save("ScreenShot" ,"Album",true));
		}
		
	}

	/// <summary>
	/// Set by the reward callbacks. It is read on GAME entry to resume the saved time and by the
	/// hide callbacks to restart the run.
	/// </summary>
	bool hasReward = false;
	/// <summary>
	/// Frame loop. It runs the shared timers and fades first, then the current state's handling,
	/// and finally the combined-mesh update and the button-state record. Most states give the heart
	/// button priority, then walk their other HUD buttons in a fixed order, and the first pressed
	/// one wins.
	/// </summary>
	void Update () 
	{
		if((currentGameState == GameState.DEAD) && (ThatDataManager.removeAdsPurchased == false))
		{
			if(waterfallFromOgury)
			{
				ShowDeathAd();
				
				waterfallFromOgury = false;
			}
		}
		else
			waterfallFromOgury = false;

		if(SHOWING_PROMOTION == true)
		{
			// Fades in at 2 per second, about half a second from 0. Once full, a tap dismisses the
			// overlay and blocks input for 0.3 seconds, and the overlay then fades out at 0.75 per
			// second.
			PROMOTION_ALPHA += 2f * Time.deltaTime;
			if(PROMOTION_ALPHA > 1f)
			{
				PROMOTION_ALPHA = 1f;
				if(Input.GetMouseButtonDown(0))
				{
					SHOWING_PROMOTION = false;
					ThatUtil.ignoreInputDuration = 0.3f;
				}
			}
		}
		else
		{
			PROMOTION_ALPHA = Mathf.Max(PROMOTION_ALPHA - Time.deltaTime * 0.75f, 0f);
		}

		timerCheckForAd -= Time.deltaTime;
		// Starts at 0, so this runs on the first frame. After that it repeats roughly every 1.9
		// seconds, from 2 down to the 0.1 threshold.
		if(timerCheckForAd <= 0.1f)
		{
			bool UsingHearts = false;
		
			IAP.Instance().SetIsUsingHearts(UsingHearts);

			timerCheckForAd = 2f;
		}

		// A shared input cooldown. Handlers set it, and checks elsewhere treat any value above 0
		// as "ignore input".
		ThatUtil.ignoreInputDuration -= Time.deltaTime;
		
		fFullScreenAlpha -= 1.6f * Time.deltaTime;
		fFullScreenAlpha = Mathf.Clamp(fFullScreenAlpha, 0f, 1f);

		if(Input.GetMouseButtonDown(0))
		{
			ThatUtil.ignoreInputTapDelay --;
		}
		
		// Purchase results are one-frame flags: a success plays the thank-you sound, and failures
		// and cancels are only cleared.
		if(IAP.Instance().thankYou == true)
		{
			thatSoundManager.Play(thatSoundManager.audioThankYou, 1f, 1f);
			IAP.Instance().thankYou = false;
		}

		if(IAP.Instance().failed == true)
		{
			IAP.Instance().failed = false;
		}

		if(IAP.Instance().canceled == true)
		{
			IAP.Instance().canceled = false;
		}

		if(currentGameState == GameState.MENU)
		{
			// Holding these four keys together in the menu wipes all PlayerPrefs.
			if (Input.GetKey (KeyCode.P) && Input.GetKey (KeyCode.O) && Input.GetKey (KeyCode.K) && Input.GetKey (KeyCode.E)) {
				PlayerPrefs.DeleteAll ();
			}

			// The menus keep scrolling the scene with FakeMove, using a different speed fraction
			// in each state.
			FakeMove(0.25f);
			if(thatHudManager.rectGlobalHeartPressed)
			{
				HeartPressed();
			}
			else if(thatHudManager.rectMenuScorePressed)
			{
				SetState(GameState.SCORE);
				thatSoundManager.Play(thatSoundManager.audioHighscore, 1f, 1f);
			}
			else if(thatHudManager.rectMenuPlayPressed)
			{
				SetState(GameState.MODE);
				thatSoundManager.Play(thatSoundManager.audioMode, 1f, 1f);
			}
			else if(thatHudManager.rectMenuStorePressed)
			{
				SetState(GameState.RATE);
			}
			else if(thatHudManager.rectMenuCreditPressed)
			{
				SetState(GameState.CREDIT);
				thatSoundManager.Play(thatSoundManager.audioMusic, 1f, 1f);
			}
			else if(thatHudManager.rectMenuVoicePressed == true && prevGetMouseDown == false)
			{
				ThatDataManager.EnableVoice = !ThatDataManager.EnableVoice;
			}
			else if(thatHudManager.rectMenuMusicPressed == true && prevGetMouseDown == false)
			{
				ThatDataManager.EnableMusic = !ThatDataManager.EnableMusic;
			}
		}
		else if(currentGameState == GameState.CREDIT)
		{
			FakeMove(0.1f);
			if(thatHudManager.rectGlobalHeartPressed)
			{
				HeartPressed();
			}
			else if(thatHudManager.rectCreditBackPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
				SetState(GameState.MENU);
			}
			else if(Input.GetMouseButtonDown(0) && ThatDataManager.StoreUnlocked)
			{
				thatHudManager.showCreditBonus = !thatHudManager.showCreditBonus;
			}
		}
		else if(currentGameState == GameState.RATE)
		{
			FakeMove(0.12f);

			// With the store unlocked, this screen acts as the shop. Each item starts a purchase
			// if it is not owned and otherwise toggles it. Without the store, it acts as a rate
			// prompt.
			if(ThatDataManager.StoreUnlocked)
			{
				if(thatHudManager.rectRateBackPressed)
				{
					thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
					SetState(GameState.MENU);
				}
				else if(thatHudManager.rectShop10SongPressed)
				{
					ThatUtil.ignoreInputDuration = 0.1f;
					if(ThatDataManager.IAP_Is20SongUnlock == false)
					{
						//Buy
						IAP.Instance().PurchaseIAP("unlock_10_songs");
					}
					else
					{
						//Toggle
						ThatDataManager.SetIs20SongUnlock(!ThatDataManager.Is20SongUnlock);
					}
				}
				else if(thatHudManager.rectShopReverseColorPressed)
				{
					ThatUtil.ignoreInputDuration = 0.1f;
					if(ThatDataManager.IAP_IsReverseColor == false)
					{
						//Buy
						IAP.Instance().PurchaseIAP("unlock_reverse_color");
					}
					else
					{
						//Toggle
						ThatDataManager.SetIsReverseColor(!ThatDataManager.IsReverseColor);
					}
					// Repaints right away so the reverse-colour choice shows without waiting for
					// the timer.
					UpdateColors(true);
				}
				else if(thatHudManager.rectShopSpikyLinePressed)
				{
					ThatUtil.ignoreInputDuration = 0.1f;
					if(ThatDataManager.IAP_IsDashLine == false)
					{
						//Buy
						IAP.Instance().PurchaseIAP("unlock_spiky_line");
					}
					else
					{
						//Toggle
						ThatDataManager.SetIsDashLine(!ThatDataManager.IsDashLine);
					}
				}
				else if(thatHudManager.rectShopRestorePurchases)
				{
					ThatMainGame.IS_PROMOTION_GUI = false;
					ThatUtil.ignoreInputDuration = 0.1f;
					IAP.Instance().RestorePurchases();
				}
			}
			else
			{
				if(thatHudManager.rectGlobalHeartPressed)
				{
					HeartPressed();
				}
				else if(thatHudManager.rectRateBackPressed)
				{
					thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
					SetState(GameState.MENU);
				}
				else if(thatHudManager.rectRateNoPressed)
				{
					thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
					SetState(GameState.MENU);
				}
				else if(thatHudManager.rectRateYesPressed)
				{
					thatSoundManager.Play(thatSoundManager.audioThankYou, 1f, 1f);
					ThatUtil.SetIgnoreInput(1f);
					SetState(GameState.MENU);
					StartCoroutine("GG_Rate");
				}
			}
		}
		else if(currentGameState == GameState.SCORE)
		{
			FakeMove(0.125f);
			if(thatHudManager.rectGlobalHeartPressed)
			{
				HeartPressed();
			}
			else if(thatHudManager.rectScoreMenuPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
				SetState(GameState.MENU);
			}
			else if(thatHudManager.rectScoreAchievementPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioAchievements, 1f, 1f);
				ThatUtil.SetIgnoreInput(0.8f);
				StartCoroutine("GG_ShowAchievements");
			}
			else if(thatHudManager.rectScoreLeaderboardPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioLeaderBoard, 1f, 1f);
				ThatUtil.SetIgnoreInput(0.8f);
				StartCoroutine("GG_ShowAllLeaderboards");
			}
			else if(thatHudManager.rectScoreLoginPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioSignIn, 1f, 1f);
				ThatUtil.SetIgnoreInput(0.58f);
				StartCoroutine("GG_Login");
			}
		}
		else if(currentGameState == GameState.MODE)
		{
			FakeMove(0.125f);
			if(thatHudManager.rectGlobalHeartPressed)
			{
				HeartPressed();
			}
			else if(thatHudManager.rectModeMenuPressed)
			{
				thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
				SetState(GameState.MENU);
			}
			else if(thatHudManager.rectModeTutorialPressed)
			{
				thatDataManager.SetMode(0);
				thatDataManager.SetDifficulty(0);
				ThatDataManager.IsTutorial = true;
				ThatDataManager.TutorialPhase5ElaspedTime = 0f;
				// Resets the tutorial phase machine that UpdateTutorial steps through. Tutorial
				// runs skip the difficulty screen.
				ThatLineManager.WallTouchState = 0;
				ThatDataManager.TutorialPhase = 0;
				SetState(GameState.GAME);
				thatSoundManager.Play(thatSoundManager.audioRandom, 1f, 1f);
			}
			else if(thatHudManager.rectModeRandomPressed)
			{
				thatDataManager.SetMode(0);
				SetState(GameState.DIFFICULTY);
				thatSoundManager.Play(thatSoundManager.audioRandom, 1f, 1f);
			}
			else if(thatHudManager.rectModeRotationPressed)
			{
				thatDataManager.SetMode(1);
				SetState(GameState.DIFFICULTY);
				thatSoundManager.Play(thatSoundManager.audioRotation, 1f, 1f);
			}
		}
		else if(currentGameState == GameState.DIFFICULTY)
		{
			// Cleared every frame here, so a normal run started from this screen never runs as a
			// tutorial.
			ThatDataManager.IsTutorial = false;
			FakeMove(0.125f);
			if(thatHudManager.rectGlobalHeartPressed)
			{
				HeartPressed();
			}
			else if(thatHudManager.rectDifficultyLeftPressed)
			{
			}
			else if(thatHudManager.rectDifficultyRightPressed)
			{
			}
			else if(thatHudManager.rectDifficultyModePressed)
			{
				thatSoundManager.Play(thatSoundManager.audioMode, 1f, 1f);
				SetState(GameState.MODE);
			}
			else if(Input.GetMouseButtonDown(0))
			{
				if(thatDataManager.isUnlocked == true)
				{
					if(IAP.Instance().HasHeart())
						SetState(GameState.GAME);
					else
					{
						// Need_More_Hearts sets the cooldown to 0.82, longer than its 0.8 second
						// wait, so repeated taps cannot start it twice.
						if(ThatUtil.ignoreInputDuration <= 0f)
						{
							StartCoroutine("Need_More_Hearts");
						}
					}
				}
				else
				{
					thatSoundManager.Play(thatSoundManager.audioLocked, 1f, 1f);
				}
			}
		}
		else if(currentGameState == GameState.GAME)
		{
			if(Input.GetMouseButton(0) == false)
			{
				startDisableInput = false;
			}

			if(Input.GetMouseButtonDown(0))
			{
				thatDataManager.CurrentTapCounter++;
			}

			UpdateAchievement();
			UpdateColors(false);
			
			// The line moves first, then the triangles and camera follow its new position, and the
			// collision test uses that same position.
			thatLineManager.GameUpdate();
			thatTriangleManager.SetCurrentLinePosition(thatLineManager.GetCurrentPosition());
			thatCameraInfo.SetPosition(thatLineManager.GetCurrentPosition());
			// The timer does not run in the tutorial until UpdateTutorial turns IsTutorial off.
			if(ThatDataManager.IsTutorial == false)
				thatDataManager.IncreaseTime(Time.deltaTime);

			thatCameraInfo.EndKillCam();
			
			if((fTimeTillRandomizePattern -= Time.deltaTime) < 0f)
			{
				RandomizePattern();
			}

			TriangleAnimation collisionScript = null;
			if(CheckCollision(thatLineManager.GetCurrentPosition(), ref collisionScript))
			{
				// Holding A prevents the collision from ending the run.
				if(!Input.GetKey(KeyCode.A))
					SetState(GameState.DEAD);
			}

			UpdateTutorial();
		}
		else if(currentGameState == GameState.DEAD)
		{
			if(fDeathAnimationTimer >= 0f)
			{
				fDeathAnimationTimer -= Time.deltaTime;
			}
			thatLineManager.DeadUpdate();
			thatTriangleManager.SetCurrentLinePosition(thatLineManager.GetCurrentPosition());
			thatCameraInfo.SetPosition(thatLineManager.GetCurrentPosition());
			thatCameraInfo.UpdateKillCam();
			
			bool doNotContinue = false;
			// True only for a fresh tap once the death panel offset is 0 and the death animation
			// is over. The checks below clear it during a cooldown, an ad lock or a screenshot
			// save.
			doNotContinue = doNotContinue || (Input.GetMouseButtonDown(0) && (thatHudManager.deathScreenOffset == 0f) && (fDeathAnimationTimer <= 0f));
			if(ThatUtil.ignoreInputDuration > 0f || disableAllInputBecauseAds > 0)
			{
				doNotContinue = false;
			} 
			if(isSaving)
			{
				doNotContinue = false;
			}

			if(disableAllInputBecauseAds > 0)
			{
				// While an ad lock is active, each tap only decrements it, and all buttons are
				// ignored.
				if(Input.GetMouseButtonDown(0))
				{
					disableAllInputBecauseAds--;
				}
			} 
			else 
			{
				if(thatHudManager.rectGlobalHeartPressed)
				{
					HeartPressed();
				}
				else if(thatHudManager.rectDeadMenuButtonPressed)
				{
					SetState(GameState.MENU);
					thatSoundManager.Play(thatSoundManager.audioDotWave, 1f, 1f);
				}
				else if(thatHudManager.rectDeadRemoveAdsButtonPressed)
				{
					ThatUtil.ignoreInputDuration = 0.5f;
					SmartIAP.Instance().Purchase(ThatDataManager.removeAdsSKU);
				}
				else if(thatHudManager.rectDeadSubmitHighscorePressed)
				{
					ThatUtil.ignoreInputDuration = 0.5f;
					thatHudManager.hideDeadSubmit = true;
					thatSoundManager.Play(thatSoundManager.submitHighScore, 1f, 1f);
					// Releases the ad lock before the rewarded video. Its reward and hide events
					// set hasReward and resume the run through SetState(GAME).
					disableAllInputBecauseAds = 0;
					AppLovin.ShowRewardedInterstitial();
					AppLovin.LoadRewardedInterstitial();
				}
				else if(thatHudManager.rectDeadRateButtonPressed)
				{
					ThatUtil.SetIgnoreInput(0.05f);
				}
				else if(thatHudManager.rectDeadPictureButtonPressed)
				{
					ThatUtil.SetIgnoreInput(0.05f);
					CallShare();
				}
				else if(doNotContinue)
				{
					if(IAP.Instance().HasHeart())
						SetState(GameState.GAME);
					else
					{
						if(ThatUtil.ignoreInputDuration <= 0f)
						{
							StartCoroutine("Need_More_Hearts");
						}
					}
				}
			}
		}
		
		thatTriangleManager.UpdateCombinedMesh( ref thatCombinedMesh);

		// Recorded last, so next frame's toggle checks compare against this frame.
		prevGetMouseDown = Input.GetMouseButton(0);
	}

	/// <summary>
	/// Steps the tutorial on the wall-touch state: 1, 2, 1, 2 moves it through phases 0 to 4. Phase
	/// 4 then counts time until TutorialPhase5Duration and ends the tutorial. It is called only
	/// from GAME.
	/// </summary>
	public void UpdateTutorial()
	{
		if(ThatDataManager.IsTutorial == true)
		{
			switch(ThatDataManager.TutorialPhase)
			{
			case 0:
				if(ThatLineManager.WallTouchState == 1)
				{
					ThatDataManager.TutorialPhase = 1;
				}
				break;
			case 1:
				if(ThatLineManager.WallTouchState == 2)
				{
					ThatDataManager.TutorialPhase = 2;
				}
				break;
			case 2:
				if(ThatLineManager.WallTouchState == 1)
				{
					ThatDataManager.TutorialPhase = 3;
				}
				break;
			case 3:
				if(ThatLineManager.WallTouchState == 2)
				{
					ThatDataManager.TutorialPhase = 4;
				}
				break;
			case 4:
				ThatDataManager.TutorialPhase5ElaspedTime += Time.deltaTime;
				if(ThatDataManager.TutorialPhase5ElaspedTime >= ThatDataManager.TutorialPhase5Duration)
				{
					ThatDataManager.IsTutorial = false;
				}
				break;
			}
		}
	}

	void HeartPressed()
	{
		thatSoundManager.Play(thatSoundManager.audioHearts, 1f, 1f);
		SetState(GameState.SHOP);
	}

	/// <summary>
	/// Moves the attract position along x at StartLineSpeed × √3 × amount per second. Example:
	/// speed 17 at 60 fps with amount 0.25 moves about 0.123 per frame.
	/// </summary>
	void FakeMove(float amount)
	{
		currentPosition += Vector3.right * ThatLineManager.StartLineSpeed * Time.deltaTime * Mathf.Sqrt(3f) * amount;
		thatTriangleManager.SetCurrentLinePosition(currentPosition);
		thatCameraInfo.SetPosition(currentPosition);
		thatCameraInfo.EndKillCam();
	}

	/// <summary>
	/// Applies the current mode and difficulty. Mode 1 turns on camera auto-spin, and mode 0 turns
	/// it off. Difficulties 0 to 5 raise the line speed from 17 to 24 and dMulti by 0.06 per level,
	/// shorten the camera timers and narrow the triangle pauses. Values outside these ranges leave
	/// the previous settings in place.
	/// </summary>
	void SetGameStats()
	{
		int currentMode = thatDataManager.currentMode;
		int currentDifficulty = thatDataManager.currentDifficulty;

		if(currentMode == 0)
		{
			ThatCameraInfo.enableAutoSpin = false;
		}
		else if(currentMode == 1)
		{
			ThatCameraInfo.enableAutoSpin = true;
		}

		if(currentDifficulty == 0)
		{
			thatTriangleManager.spikeBase = -3;
			thatTriangleManager.spikeTip = 2;
			thatTriangleManager.pauseMin = 1;
			thatTriangleManager.pauseMax = 4;
			ThatLineManager.StartLineSpeed = 17;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 3.2f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.4f;
			ThatCameraInfo.timeTillShake = 20f;
			ThatCameraInfo.timeTillSpin = 30f;
			ThatCameraInfo.dMulti = 1f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.1f, 0.2f);
		}
		
		if(currentDifficulty == 1)
		{
			thatTriangleManager.spikeBase = -2;
			thatTriangleManager.spikeTip = 2;
			thatTriangleManager.pauseMin = 1;
			thatTriangleManager.pauseMax = 4;
			ThatLineManager.StartLineSpeed = 18;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 3f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.4f;
			ThatCameraInfo.timeTillShake = 20f;
			ThatCameraInfo.timeTillSpin = 30f;
			ThatCameraInfo.dMulti = 1.06f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.1f, 0.2f);
		}
		
		if(currentDifficulty == 2)
		{
			thatTriangleManager.spikeBase = -2;
			thatTriangleManager.spikeTip = 3;
			thatTriangleManager.pauseMin = 1;
			thatTriangleManager.pauseMax = 3;
			ThatLineManager.StartLineSpeed = 19;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 2.8f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.5f;
			ThatCameraInfo.timeTillShake = 15f;
			ThatCameraInfo.timeTillSpin = 20f;
			ThatCameraInfo.dMulti = 1.12f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.1f, 0.2f);
		}
		
		if(currentDifficulty == 3)
		{
			thatTriangleManager.spikeBase = -2;
			thatTriangleManager.spikeTip = 3;
			thatTriangleManager.pauseMin = 0;
			thatTriangleManager.pauseMax = 3;
			ThatLineManager.StartLineSpeed = 21;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 2.6f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.4f;
			ThatCameraInfo.timeTillShake = 13f;
			ThatCameraInfo.timeTillSpin = 16f;
			ThatCameraInfo.dMulti = 1.18f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.1f, 0.3f);
		}
		
		if(currentDifficulty == 4)
		{
			thatTriangleManager.spikeBase = -2;
			thatTriangleManager.spikeTip = 3;
			thatTriangleManager.pauseMin = 0;
			thatTriangleManager.pauseMax = 2;
			ThatLineManager.StartLineSpeed = 22;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 2.4f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.4f;
			ThatCameraInfo.timeTillShake = 10f;
			ThatCameraInfo.timeTillSpin = 15f;
			ThatCameraInfo.dMulti = 1.24f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.2f, 0.4f);
		}

		if(currentDifficulty == 5)
		{
			thatTriangleManager.spikeBase = -1;
			thatTriangleManager.spikeTip = 3;
			thatTriangleManager.pauseMin = 0;
			thatTriangleManager.pauseMax = 2;
			ThatLineManager.StartLineSpeed = 24;	//How Fast

			ThatCameraInfo.switchCameraCooldownInit = 2.2f;
			ThatCameraInfo.switchCameraCooldownOffset = 0.4f;
			ThatCameraInfo.timeTillShake = 5f;
			ThatCameraInfo.timeTillSpin = 10f;
			ThatCameraInfo.dMulti = 1.30f;

			TriangleAnimation.midTurnRate = UnityEngine.Random.Range(0.4f, 0.9f);
		}
	}

	/// <summary>
	/// Plays the "need more hearts" sound, then opens the shop after 0.8 seconds.
	/// </summary>
	IEnumerator Need_More_Hearts()
	{
		ThatUtil.ignoreInputDuration = 0.82f;
		thatSoundManager.Play(thatSoundManager.audioNeedMoreHearts, 1f, 1f);
		yield return new WaitForSeconds(0.8f);
		SetState(GameState.SHOP);
	}

	/// <summary>
	/// The 0.8 second delays here and in GG_ShowAchievements match the input cooldowns set just
	/// before they start. Login uses 0.6 seconds against a 0.58 second cooldown.
	/// </summary>
	IEnumerator GG_ShowAllLeaderboards()
	{
		yield return new WaitForSeconds(0.8f);
		GG.ShowAllLeaderboards();
	}

	IEnumerator GG_ShowAchievements()
	{
		yield return new WaitForSeconds(0.8f);
		GG.ShowAchievements();
	}

	IEnumerator GG_Login()
	{
		yield return new WaitForSeconds(0.6f);
		GG.Login();
	}

	/// <summary>
	/// Opens the store listing 0.9 seconds after the rate confirmation. By then the state has
	/// already returned to MENU.
	/// </summary>
	IEnumerator GG_Rate()
	{
		yield return new WaitForSeconds(0.9f);
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.calvofen.wave");
	}

	/// <summary>
	/// Marks a rewarded continue. The restart itself happens in the close handler, so a continue
	/// works only if the reward arrives before the close.
	/// </summary>
	void OnVideoCloseOrWatchSuccess()
	{
		hasReward = true;
		Debug.Log("Sucess!");
	}

	/// <summary>
	/// These overloads exist only so each Chartboost event's delegate signature can bind to the
	/// same handler.
	/// </summary>
	void OnVideoCloseOrWatchSuccess(CBLocation loc, CBImpressionError e)
	{
		OnVideoCloseOrWatchSuccess();
	}
	
	void OnVideoCloseOrWatchSuccess(CBLocation loc, int e)
	{
		OnVideoCloseOrWatchSuccess();
	}
	
	void OnVideoCloseOrWatchSuccess(CBLocation loc)
	{
		OnVideoCloseOrWatchSuccess();
	}

	/// <summary>
	/// Closing, dismissing or failing to load a rewarded video restarts the run if a reward was
	/// granted. In every case it clears the ad input lock.
	/// </summary>
	void OnVideoCloseOrWatch()
	{
		if(hasReward == true)
		{
			SetState(GameState.GAME);
		}
		disableAllInputBecauseAds = 0;
		Debug.Log("Failed!");
	}

	void OnVideoCloseOrWatch(CBLocation loc, CBImpressionError e)
	{
		OnVideoCloseOrWatch();
	}
	
	void OnVideoCloseOrWatch(CBLocation loc, int e)
	{
		OnVideoCloseOrWatch();
	}
	
	void OnVideoCloseOrWatch(CBLocation loc)
	{
		OnVideoCloseOrWatch();
	}

	/// <summary>
	/// Clears the interstitial input lock on close, dismiss, failed load or click.
	/// </summary>
	void OnChartBoostCloseOrWatch()
	{
		disableAllInputBecauseAds = 0;
	}

	void OnChartBoostCloseOrWatch(CBLocation loc, CBImpressionError e)
	{
		OnChartBoostCloseOrWatch();
	}
	
	void OnChartBoostCloseOrWatch(CBLocation loc, int e)
	{
		OnChartBoostCloseOrWatch();
	}
	
	void OnChartBoostCloseOrWatch(CBLocation loc)
	{
		OnChartBoostCloseOrWatch();
	}

	/// <summary>
	/// Every += here is matched by a -= in OnDisable, so a disabled object gets no SDK callbacks
	/// and does not stay subscribed.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impression-related events
		Chartboost.didFailToLoadRewardedVideo += OnVideoCloseOrWatch;//(CBLocation location, CBImpressionError error) 
		Chartboost.didDismissRewardedVideo += OnVideoCloseOrWatch;//(CBLocation location) 
		Chartboost.didCloseRewardedVideo += OnVideoCloseOrWatch;//(CBLocation location) 
		Chartboost.didCompleteRewardedVideo += OnVideoCloseOrWatchSuccess;// (CBLocation location, int reward) 

		Chartboost.didFailToLoadInterstitial += OnChartBoostCloseOrWatch;//(CBLocation location, CBImpressionError error) 
		Chartboost.didDismissInterstitial += OnChartBoostCloseOrWatch;// : (CBLocation location) 
		Chartboost.didCloseInterstitial += OnChartBoostCloseOrWatch;// : (CBLocation location)
		Chartboost.didClickInterstitial += OnChartBoostCloseOrWatch;
	}

	void OnDisable()
	{
		Chartboost.didFailToLoadRewardedVideo -= OnVideoCloseOrWatch;//(CBLocation location, CBImpressionError error) 
		Chartboost.didDismissRewardedVideo -= OnVideoCloseOrWatch;//(CBLocation location) 
		Chartboost.didCloseRewardedVideo -= OnVideoCloseOrWatch;//(CBLocation location) 
		Chartboost.didCompleteRewardedVideo -= OnVideoCloseOrWatchSuccess;// (CBLocation location, int reward) 
		
		Chartboost.didFailToLoadInterstitial -= OnChartBoostCloseOrWatch;//(CBLocation location, CBImpressionError error) 
		Chartboost.didDismissInterstitial -= OnChartBoostCloseOrWatch;// : (CBLocation location) 
		Chartboost.didCloseInterstitial -= OnChartBoostCloseOrWatch;// : (CBLocation location)
		Chartboost.didClickInterstitial -= OnChartBoostCloseOrWatch;
	}

	/// <summary>
	/// Receives AppLovin events by name. Any reward outcome, including rejected or timed-out, sets
	/// hasReward and reloads the rewarded ad. A hide or failed load restarts the run if a reward
	/// was set and clears the ad lock.
	/// </summary>
	public void onAppLovinEventReceived(string _event)
	{
		switch(_event)
		{
		case "LOADED":
			break;
		case "DISPLAYED":
			break;
		case "LOADFAILED":
		case "HIDDEN":
		case "HIDDENREWARDED":
			if(hasReward == true)
			{
				SetState(GameState.GAME);
			}
			disableAllInputBecauseAds = 0;
			break;
		case "CLICKED":
			break;
		case "VIDEOBEGAN":
			break;
		case "VIDEOSTOPPED":
			break;
		case "REWARDAPPROVED":
		case "REWARDOVERQUOTA":
		case "REWARDREJECTED":
		case "REWARDTIMEOUT":
			hasReward = true;
			AppLovin.LoadRewardedInterstitial();
			break;
		}
	}
}
