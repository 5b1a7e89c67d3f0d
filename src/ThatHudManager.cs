/*
 * Turns mouse taps into one pressed flag per button, once a frame. Awake lays the buttons out on a
 * 5 x 5 grid over the screen, and buttons on different screens share cells. Update gates each flag
 * on a fresh tap, on ThatUtil's input delays, and on which screen ThatMainGame reports, so one
 * cell sets different flags on different screens. The Program builds the HUD so that it runs
 * before ThatMainGame's Update. The HUD also handles the difficulty arrows itself and slides the
 * death screen in.
 */
using UnityEngine;

public class ThatHudManager : MonoBehaviour
{
	public static Color renderColor = Color.white;

	/// <summary>
	/// Update calls through this field and thatDataManager without checks, so both have to be
	/// assigned before the first frame.
	/// </summary>
	public ThatMainGame thatMainGame;
	public ThatDataManager thatDataManager;
	public ThatSoundManager thatSoundManager;
	/// <summary>
	/// Distance of the death screen from its resting place, in pixels; 0 means it has fully
	/// arrived.
	/// </summary>
	public float deathScreenOffset = 0f;
	public float maxScoreWidth = 0f;
	/// <summary>
	/// While true, the submit button on the death screen never reports a press.
	/// </summary>
	public bool hideDeadSubmit = false;
	public bool showCreditBonus = false;

	// buttons, in GUI coordinates (from the top left), laid out in Awake
	public Rect rectMenuScore, rectMenuPlay, rectMenuStore, rectMenuCredit, rectMenuVoice, rectMenuMusic;
	public Rect rectScoreMenu, rectScoreAchievement, rectScoreLeaderboard, rectScoreLogin;
	public Rect rectModeMenu, rectModeTutorial, rectModeRandom, rectModeRotation;
	public Rect rectDifficultyMode, rectDifficultyLeft, rectDifficultyRight;
	public Rect rectRateBack, rectShop10Song, rectShopReverseColor, rectShopSpikyLine, rectShopRestore, rectRateNo, rectRateYes;
	public Rect rectCreditBack;
	public Rect rectDeadMenuButton, rectDeadRemoveAdsButton, rectDeadSubmitHighscore, rectDeadRateButton, rectDeadPictureButton;

	// true in the frame in which a tap comes down on the button while its screen shows
	public bool rectMenuScorePressed, rectMenuPlayPressed, rectMenuStorePressed, rectMenuCreditPressed, rectMenuVoicePressed, rectMenuMusicPressed;
	public bool rectScoreMenuPressed, rectScoreAchievementPressed, rectScoreLeaderboardPressed, rectScoreLoginPressed;
	public bool rectModeMenuPressed, rectModeTutorialPressed, rectModeRandomPressed, rectModeRotationPressed;
	public bool rectDifficultyModePressed, rectDifficultyLeftPressed, rectDifficultyRightPressed;
	public bool rectRateBackPressed, rectShop10SongPressed, rectShopReverseColorPressed, rectShopSpikyLinePressed, rectShopRestorePurchases, rectRateNoPressed, rectRateYesPressed;
	public bool rectCreditBackPressed;
	public bool rectDeadMenuButtonPressed, rectDeadRemoveAdsButtonPressed, rectDeadSubmitHighscorePressed, rectDeadRateButtonPressed, rectDeadPictureButtonPressed;
	// the hearts shop is switched off (IAP.SetIsUsingHearts( false)) and has no screen
	public bool rectGlobalHeartPressed = false;

	// a cell of a 5 x 5 grid over the screen
	Rect Cell( int column, int row)
	{
		// On a 500 x 500 screen a cell is 100 wide, so Cell( 2, 2) is x 210, y 210, 80 x 80; a
		// margin of 10% is left on each side.
		float width = Screen.width / 5f;
		float height = Screen.height / 5f;
		// Screen.width and Screen.height are read when Awake runs, so the layout does not follow a
		// later change of screen size.
		return new Rect( column * width + width * 0.1f, row * height + height * 0.1f, width * 0.8f, height * 0.8f);
	}

	void Awake()
	{
		rectMenuPlay = Cell( 2, 2);
		rectMenuScore = Cell( 0, 4);
		rectMenuStore = Cell( 1, 4);
		rectMenuCredit = Cell( 2, 4);
		rectMenuVoice = Cell( 3, 4);
		rectMenuMusic = Cell( 4, 4);
		// Each back button sits in the top left cell; they can share it because only one screen's
		// flags are set at a time.
		rectScoreMenu = rectModeMenu = rectDifficultyMode = rectRateBack = rectCreditBack = rectDeadMenuButton = Cell( 0, 0);
		rectScoreAchievement = Cell( 1, 4);
		rectScoreLeaderboard = Cell( 2, 4);
		rectScoreLogin = Cell( 3, 4);
		// The shop buttons reuse the cells of the mode and difficulty buttons; the screen gates in
		// Update keep them apart.
		rectModeTutorial = rectDifficultyLeft = rectShop10Song = Cell( 1, 2);
		rectModeRandom = rectShopReverseColor = Cell( 2, 2);
		rectModeRotation = rectDifficultyRight = rectShopSpikyLine = Cell( 3, 2);
		rectShopRestore = rectDeadRemoveAdsButton = Cell( 4, 0);
		rectRateNo = rectDeadPictureButton = Cell( 1, 4);
		rectRateYes = rectDeadRateButton = Cell( 3, 4);
		rectDeadSubmitHighscore = Cell( 2, 4);
	}

	void Update()
	{
		// the death screen slides in after each run
		deathScreenOffset = thatMainGame.InGame() ? Screen.height : Mathf.MoveTowards( deathScreenOffset, 0f, Screen.height * 2.5f * Time.deltaTime);

		// A tap counts only in the frame the button goes down, and only while both ignore timers
		// are at zero or below.
		bool tap = Input.GetMouseButtonDown( 0) && ThatUtil.ignoreInputDuration <= 0f && ThatUtil.ignoreInputTapDelay <= 0;
		// The y axis is flipped into GUI coordinates, from the top, to match the rects laid out in
		// Awake.
		Vector3 point = new Vector3( Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f);
		bool menu = tap && thatMainGame.InMenu();
		bool score = tap && thatMainGame.InScore();
		bool mode = tap && thatMainGame.InMode();
		bool difficulty = tap && thatMainGame.InDifficulty();
		bool rate = tap && thatMainGame.InRate();
		bool credit = tap && thatMainGame.InCredit();
		bool death = tap && thatMainGame.InDeath();

		rectMenuScorePressed = menu && rectMenuScore.Contains( point);
		rectMenuPlayPressed = menu && rectMenuPlay.Contains( point);
		rectMenuStorePressed = menu && rectMenuStore.Contains( point);
		rectMenuCreditPressed = menu && rectMenuCredit.Contains( point);
		rectMenuVoicePressed = menu && rectMenuVoice.Contains( point);
		rectMenuMusicPressed = menu && rectMenuMusic.Contains( point);
		rectScoreMenuPressed = score && rectScoreMenu.Contains( point);
		rectScoreAchievementPressed = score && rectScoreAchievement.Contains( point);
		rectScoreLeaderboardPressed = score && rectScoreLeaderboard.Contains( point);
		rectScoreLoginPressed = score && rectScoreLogin.Contains( point);
		rectModeMenuPressed = mode && rectModeMenu.Contains( point);
		rectModeTutorialPressed = mode && rectModeTutorial.Contains( point);
		rectModeRandomPressed = mode && rectModeRandom.Contains( point);
		rectModeRotationPressed = mode && rectModeRotation.Contains( point);
		rectDifficultyModePressed = difficulty && rectDifficultyMode.Contains( point);
		rectDifficultyLeftPressed = difficulty && rectDifficultyLeft.Contains( point);
		rectDifficultyRightPressed = difficulty && rectDifficultyRight.Contains( point);
		rectRateBackPressed = rate && rectRateBack.Contains( point);
		// The shop flags are gated on InRate, so they can only be set while that screen shows.
		rectShop10SongPressed = rate && rectShop10Song.Contains( point);
		rectShopReverseColorPressed = rate && rectShopReverseColor.Contains( point);
		rectShopSpikyLinePressed = rate && rectShopSpikyLine.Contains( point);
		// This flag has no Pressed suffix, unlike the others, and commands must use this name.
		rectShopRestorePurchases = rate && rectShopRestore.Contains( point);
		rectRateNoPressed = rate && rectRateNo.Contains( point);
		rectRateYesPressed = rate && rectRateYes.Contains( point);
		rectCreditBackPressed = credit && rectCreditBack.Contains( point);
		rectDeadMenuButtonPressed = death && rectDeadMenuButton.Contains( point);
		rectDeadRemoveAdsButtonPressed = death && rectDeadRemoveAdsButton.Contains( point);
		// Besides the screen and the cell, this press also needs hideDeadSubmit to be false.
		rectDeadSubmitHighscorePressed = death && !hideDeadSubmit && rectDeadSubmitHighscore.Contains( point);
		rectDeadRateButtonPressed = death && rectDeadRateButton.Contains( point);
		rectDeadPictureButtonPressed = death && rectDeadPictureButton.Contains( point);

		// the difficulty arrows are the HUD's own
		if ( rectDifficultyLeftPressed)
		{
			// Clamped to 0 to 5. A press at either end still calls SetDifficulty, which reloads
			// the same best time.
			thatDataManager.SetDifficulty( Mathf.Max( thatDataManager.currentDifficulty - 1, 0));
		}
		if ( rectDifficultyRightPressed)
		{
			thatDataManager.SetDifficulty( Mathf.Min( thatDataManager.currentDifficulty + 1, 5));
		}
	}
}
