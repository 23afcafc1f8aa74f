global using static DraneRex.Tests.App;
using System.Diagnostics;
using Android.Runtime;
using Android.Widget;
using DraneRex.Droid.Activities;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xunit;

namespace DraneRex.Tests;

/// <summary>
/// The app installed afresh on the stand-in phone (a German-speaking user) and started once, as a
/// person would start it; the tests of the "App" collection share it.
/// </summary>
public class AppFixture
{
	public AppFixture()
	{
		Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("dranerex-home").FullName);
		Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
		AndroidHost.Locales = "de-DE";
		AndroidHost.Launch(typeof(MainActivity));
		Assert.True(AndroidHost.WaitUntil(() => AndroidHost.Screen().Contains("txtCourseTitle")));
	}
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>What the app's tests do alike on the stand-in phone.</summary>
public static class App
{
	public const string Canvas = "gameActivityCanvasView";

	public static string Text(string id, int row = 0) => ((TextView)AndroidHost.FindView(id, row)).Text;

	/// <summary>The app started afresh on its course list. A new start has no game under way, so
	/// one left by an earlier test (its screens torn down by Launch, not closed) is ended too.</summary>
	public static void CourseList()
	{
		AndroidHost.Launch(typeof(MainActivity));
		lock (LogicFrameController.lockLogicForMultiThreads)
		{
			GameState.DestroyGameLoop();
		}
	}

	/// <summary>From the course list (course 1) to the intro of the unit in that row of that chapter.</summary>
	public static void OpenUnit(int chapterRow, int unitRow)
	{
		CourseList();
		AndroidHost.Tap("txtCourseTitle", 2);
		AndroidHost.Tap("txtChapterTitle", chapterRow);
		AndroidHost.Tap("txtUnit", unitRow);
	}

	/// <summary>Start on a unit's intro: the game is on screen, past its gameplay tutorial unless that is kept.</summary>
	public static void StartGame(bool dismissTutorial = true)
	{
		AndroidHost.Tap("btnNext");
		Assert.True(AndroidHost.WaitUntil(() => GameState.CurrentGameLoop != null && AndroidHost.Screen().Contains("btn_pause_on_game_screen ")));
		if (dismissTutorial && AndroidHost.Screen().Contains("btn_gameplay_tutorial_ok "))
		{
			AndroidHost.Tap("btn_gameplay_tutorial_ok");
		}
	}

	/// <summary>Plays until the game shows its End button: a canvas tap while Next shows, otherwise
	/// the move given (null while there is none to make).</summary>
	public static void Play(Func<Action> move)
	{
		var loop = GameState.CurrentGameLoop;
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!loop.ShouldEndGameButtonBeShowing)
		{
			Assert.True(clock.ElapsedMilliseconds < 60000, "the game did not end");
			var next = loop.ShouldNextButtonBeShowing ? () => AndroidHost.Touch(Canvas, 540, 900) : move();
			if (next == null)
			{
				AndroidHost.Wait(20);
			}
			else
			{
				next();
			}
		}
	}

	/// <summary>End, tapped once the game shows it (games that end by themselves have none), goes on to
	/// the results screen.</summary>
	public static void EndGame()
	{
		var loop = GameState.CurrentGameLoop;
		Assert.True(AndroidHost.WaitUntil(() =>
		{
			if (loop?.ShouldEndGameButtonBeShowing == true)
			{
				AndroidHost.Touch(Canvas, 540, 900);
			}
			return AndroidHost.Screen().StartsWith("ProgressCompleteActivity");
		}));
	}

	/// <summary>Earlier units of the unit's chapter not done yet are marked done by the app's own
	/// test script, so that the unit is open whatever ran before.</summary>
	public static void CompleteEarlierUnits(int unitId)
	{
		var unit = MenuManager.GetUnit(unitId);
		var earlier = MenuManager.FullUnitList.Where(u => u.ChapterId == unit.ChapterId && u.UnitOrder < unit.UnitOrder && u.Score == 0).Select(u => u.UnitId).ToList();
		Task.Run(() => GameState.LogUnitsCompletedAsTestScript(earlier)).Wait();
		Task.Run(MenuManager.UpdateContentPlayableAndProgress).Wait();
	}

	public static List<T> Saved<T>(string table) where T : new() =>
		Task.Run(() => DatabaseManager.GetFromOpenDatabaseAsync<T>(DataBaseType.SAVE_DATA, $"SELECT * FROM {table}")).Result;

	public static List<int> SavedScores(int unitId) => Saved<UnitProgress>("PROGRESS").Where(p => p.UnitId == unitId).Select(p => p.Score).ToList();

	/// <summary>The app started afresh in a process of its own (the console host, built beside this
	/// assembly's project) with this HOME, like `am start` when an activity is named; every screen
	/// it printed for the commands.</summary>
	public static string FreshStart(string home, string activity, string commands)
	{
		string dir = AppContext.BaseDirectory, config = new DirectoryInfo(dir).Parent.Name;
		var start = new ProcessStartInfo("dotnet", new[] { Path.GetFullPath($"../../../../../stubs/AndroidHost/bin/{config}/net10.0/AndroidHost.dll", dir), activity })
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, Environment = { ["HOME"] = home }
		};
		using var host = Process.Start(start);
		host.StandardInput.Write(commands + "\nquit\n");
		string screens = host.StandardOutput.ReadToEnd();
		host.WaitForExit();
		return screens;
	}

	/// <summary>What the app sends out of itself (URLs, speech, sounds) while the action runs.</summary>
	public static string Out(Action action)
	{
		using var printed = new Printed();
		action();
		return printed.ToString();
	}

	/// <summary>A field of the object, declared by its class or a class it derives from.</summary>
	public static T Field<T>(object owner, string name)
	{
		for (var type = owner.GetType(); type != null; type = type.BaseType)
		{
			var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (field != null)
			{
				return (T)field.GetValue(owner);
			}
		}
		throw new MissingFieldException(name);
	}

	/// <summary>The visible sprites of a type on the current game's stage, drawn first first.</summary>
	public static List<T> Sprites<T>()
	{
		var found = new List<T>();
		lock (LogicFrameController.lockLogicForMultiThreads)
		{
			Walk(Field<ISprite>(GameState.CurrentGameLoop, "stage"), found);
		}
		return found;
	}

	static void Walk<T>(ISprite sprite, List<T> found)
	{
		if (sprite.IsVisible)
		{
			if (sprite is T t)
			{
				found.Add(t);
			}
			foreach (var child in sprite.Children.ToList())
			{
				Walk(child, found);
			}
		}
	}

	/// <summary>The visible cards that take touches now (those just marked wrong too), not those on the move.</summary>
	public static List<T> Choices<T>() where T : Card => Sprites<T>().Where(c => c.IsTouchable && (c.State == CardState.IDLE || c.State == CardState.INCORRECT)).ToList();

	/// <summary>The choices once there are some to choose from.</summary>
	public static List<T> ChoicesShown<T>() where T : Card
	{
		List<T> found = null;
		Assert.True(AndroidHost.WaitUntil(() => (found = Choices<T>()).Count > 1));
		return found;
	}

	/// <summary>Where the sprite is on the canvas now (canvas pixels are the canvas view's pixels).</summary>
	public static SpriteBounds Bounds(ISprite sprite)
	{
		lock (LogicFrameController.lockLogicForMultiThreads)
		{
			return sprite.GlobalBounds;
		}
	}

	/// <summary>Where the sprite is once it has come to rest: cards pop in and slide into place, and
	/// a person sees one still before dragging it. Still means unmoved over a frame of the game.</summary>
	public static SpriteBounds Still(ISprite sprite)
	{
		var (frame, place) = (-1, "");
		SpriteBounds now = null;
		Assert.True(AndroidHost.WaitUntil(() =>
		{
			int was = frame;
			string before = place;
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				(frame, now) = (LogicFrameController.LogicFrameCount, sprite.GlobalBounds);
			}
			place = $"{now.Left} {now.Top} {now.W} {now.H}";
			return frame > was && was >= 0 && place == before;
		}), "the sprite did not come to rest");
		return now;
	}

	/// <summary>A card dragged up from its place toward the falling line.</summary>
	public static void Shoot(ISprite card)
	{
		var b = Still(card);
		AndroidHost.Drag(Canvas, b.MidX, b.MidY, b.MidX, 1);
	}

	/// <summary>A card dragged onto another sprite: it hangs above the finger, so the finger ends
	/// half a card below the other's middle.</summary>
	public static void DropOn(ISprite card, ISprite onto)
	{
		SpriteBounds from = Still(card), to = Still(onto);
		AndroidHost.Drag(Canvas, from.MidX, from.MidY, to.MidX, to.MidY + from.H / 2);
	}
}

/// <summary>What the app sends out of itself (URLs, speech, sounds, shares) from now until disposed.</summary>
public sealed class Printed : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter printed = new StringWriter();

	public Printed() => Console.SetOut(TextWriter.Synchronized(printed));

	public override string ToString() => printed.ToString();

	public void Dispose() => Console.SetOut(console);
}
