// The host's part, as Unity would do it: builds in code what the scene holds, then runs
// frames at 60 a second from commands on standard input, one a line (see README.md).
using System;
using System.Reflection;
using UnityEngine;

public static class Example
{
	/// <summary>
	/// Set by BuildScene and read by State and Run, so BuildScene has to run before either of them.
	/// </summary>
	public static ThatMainGame game;

	/// <summary>
	/// Adds a MeshFilter and a MeshRenderer, so scripts on the object that call
	/// GetComponent&lt;MeshFilter&gt;() find one; ThatTriangleParticle's Update does this.
	/// </summary>
	static GameObject Drawn( string name)
	{
		GameObject drawn = new GameObject( name);
		drawn.AddComponent<MeshFilter>();
		drawn.AddComponent<MeshRenderer>();
		return drawn;
	}

	static AudioClip[] Clips( string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for ( int i = 0; i < count; ++i)
		{
			// Each clip is named after its list and index, so Clips( "audioGG", 3) gives audioGG0,
			// audioGG1 and audioGG2.
			clips[i] = new AudioClip { name = name + i };
		}
		return clips;
	}

	// An empty world, the scene, and its first frame.
	public static ThatMainGame BuildScene()
	{
		Engine.Reset();
		GameObject cameraObject = new GameObject( "Main Camera");
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<ThatCameraInfo>().renderCamera = cameraObject;

		GameObject main = new GameObject( "ThatMainGame");
		// the HUD reads the taps before ThatMainGame's Update, as the script execution order says
		main.AddComponent<ThatHudManager>();
		game = main.AddComponent<ThatMainGame>();
		game.mainCameraGO = cameraObject;
		game.colors = new Color[] { new Color( 0.6f, 0.9f, 0.8f, 1f), new Color( 0.9f, 0.6f, 0.6f, 1f), new Color( 0.6f, 0.7f, 0.95f, 1f), new Color( 0.95f, 0.85f, 0.5f, 1f) };
		ThatLineManager line = main.AddComponent<ThatLineManager>();
		line.thatLineGO = Drawn( "ThatLine");
		line.thatLineHeadGO = Drawn( "ThatLineHead");
		Drawn( "ThatCombineMesh");
		main.AddComponent<ThatTriangleManager>();
		main.AddComponent<ThatMenuScript>();
		main.AddComponent<ThatDataManager>();
		ThatSoundManager sound = main.AddComponent<ThatSoundManager>();
		// GetFields() returns the public fields, and the type test keeps only single AudioClip
		// fields, giving each a clip named after its field; the AudioClip[] fields fail the test
		// and are filled just below.
		foreach ( FieldInfo field in typeof( ThatSoundManager).GetFields())
		{
			if ( field.FieldType == typeof( AudioClip))
			{
				field.SetValue( sound, new AudioClip { name = field.Name });
			}
		}
		sound.audioGG = Clips( "audioGG", 3);
		// Twenty entries are needed because FadeInBGM draws an index below 20 once the 20 songs
		// option is on.
		sound.audioSongs = Clips( "audioSongs", 20);
		game.thatTriangleParticle = Drawn( "ThatTriangleParticle").AddComponent<ThatTriangleParticle>();

		// One idle frame, with no button held, at the origin.
		Engine.Frame( false, Vector3.zero);
		return game;
	}

	public static string State()
	{
		// The screens are tested in this order and the first match wins; DEAD is returned only
		// when no test matches.
		string screen = game.InMenu() ? "MENU" : game.InScore() ? "SCORE" : game.InMode() ? "MODE" : game.InDifficulty() ? "DIFFICULTY"
			: game.InGame() ? "GAME" : game.InRate() ? "RATE" : game.InCredit() ? "CREDIT" : game.InShop() ? "SHOP" : "DEAD";
		ThatDataManager data = game.thatDataManager;
		return string.Format( "{0} line {1} time {2:F2} best {3:F2} mode {4} difficulty {5}",
			screen, game.thatLineManager.GetCurrentPosition(), data.currentTime, data.bestTime, data.currentMode, data.currentDifficulty);
	}

	static void Frames( string count, bool mouseHeld, params KeyCode[] keys)
	{
		// int.Parse throws on text that is not a number; a count of zero or less runs no frames.
		for ( int i = int.Parse( count); i > 0; --i)
		{
			Engine.Frame( mouseHeld, Vector3.zero, keys);
		}
	}

	// wait N, hold N, tap NAME, tap X Y, key K[+K...] N; then the state line
	public static string Run( string command)
	{
		// RemoveEmptyEntries means repeated spaces never produce empty words, so "wait  5" still
		// has two words.
		string[] words = command.Split( ' ', StringSplitOptions.RemoveEmptyEntries);
		if ( words.Length == 2 && words[0] == "wait")
		{
			Frames( words[1], false);
		}
		else if ( words.Length == 2 && words[0] == "hold")
		{
			Frames( words[1], true);
		}
		else if ( words.Length == 3 && words[0] == "key")
		{
			// "key Space+A 10" parses to KeyCode.Space and KeyCode.A, held for 10 idle frames;
			// Enum.Parse throws on a name KeyCode does not have.
			Frames( words[2], false, Array.ConvertAll( words[1].Split( '+'), Enum.Parse<KeyCode>));
		}
		else if ( words.Length == 3 && words[0] == "tap")
		{
			// X and Y are screen coordinates from the bottom left, as Input.mousePosition gives
			// them.
			Tap( new Vector3( float.Parse( words[1]), float.Parse( words[2]), 0f));
		}
		else if ( words.Length == 2 && words[0] == "tap")
		{
			// "tap MenuPlay" reads the public field rectMenuPlay from the HUD; GetField returns
			// null for a name that has no such field.
			Rect rect = ( Rect)typeof( ThatHudManager).GetField( "rect" + words[1]).GetValue( game.thatHudManager);
			// The tap goes to the centre of the button, with y flipped back from GUI coordinates:
			// for a screen 500 high, rect y 210 and height 80 give 500 - 210 - 40 = 250.
			Tap( new Vector3( rect.x + rect.width * 0.5f, Screen.height - rect.y - rect.height * 0.5f, 0f));
		}
		else
		{
			return "unknown command: " + command;
		}
		return State();
	}

	static void Tap( Vector3 point)
	{
		// A tap takes two frames, pressed at the point and then released, so game time moves on by
		// two frames.
		Engine.Frame( true, point);
		Engine.Frame( false, point);
	}

	static void Main()
	{
		BuildScene();
		Console.WriteLine( State());
		// Each line gets its state line back, until standard input ends.
		for ( string line = Console.ReadLine(); line != null; line = Console.ReadLine())
		{
			Console.WriteLine( Run( line));
		}
	}
}
