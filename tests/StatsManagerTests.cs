using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scripts and the engine stand-in keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	/// <summary>A new start: the engine forgets everything and the example builds the UI again.</summary>
	public static GameObject BuildUI()
	{
		Engine.Reset();
		// Engine.Reset does not reach StatsManager's private static _instance, so it is cleared
		// here. Without this, one start could be handed the previous start's manager.
		typeof(StatsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return Scene.BuildUI();
	}

	/// <summary>A new start, served by the given hosting page, up to the first frame, which draws the counters.</summary>
	public static StatsManager Start(HostingPage page = null)
	{
		BuildUI();
		// This is set after BuildUI because Engine.Reset nulls Application.page; with no page,
		// every ExternalCall goes nowhere.
		Application.page = page;
		StatsManager stats = StatsManager.Instance;
		// A zero-second frame moves no game time but runs Update and OnGUI, which is when the
		// labels first get their text.
		Engine.Frame(0);
		return stats;
	}
}

public class StatsManagerTests
{
	[Theory]
	[InlineData(RuntimePlatform.WindowsWebPlayer, "Prefabs/UI Android")]
	[InlineData(RuntimePlatform.Android, "Prefabs/UI")]
	public void StartWakesThePlatformsPrefabAndTheNextFrameDrawsTheCounters(RuntimePlatform platform, string otherPrefab)
	{
		GameObject ui = Game.BuildUI();
		// Only the platform's own prefab stays registered, so loading the other one fails the
		// assertions. The platform is set after BuildUI because Reset puts it back to
		// WindowsWebPlayer.
		Resources.registered.Remove(otherPrefab);
		Application.platform = platform;
		ui.GetComponentInChildren<ParticleSystem>().Play();

		StatsManager stats = StatsManager.Instance;
		Assert.Same(ui.GetComponentInChildren<StatsManager>(), stats);
		Assert.False(stats.ScoreParticles.isPlaying);
		Assert.Null(stats.crumblesText.text);

		Engine.Frame(0);
		Assert.Equal("0/119", stats.crumblesText.text);
		Assert.Equal("0", stats.scoreText.text);
		Assert.All(stats.lifeButtons, life => Assert.True(life.gameObject.activeSelf));
	}

	[Fact]
	public void HudLabelsIconsAndTopBarFollowTheCounters()
	{
		StatsManager stats = Game.Start();
		stats.crumbles = 30;
		// From the default 0/119, 30 crumbles leave 89 after the slash, and 200 leaves 0 rather
		// than a negative number.
		Assert.Equal("30/89", stats.crumblesText.text);
		stats.crumbles = 200;
		Assert.Equal("200/0", stats.crumblesText.text);
		stats.lifes = 2;
		Assert.Equal(new[] { true, true, false, false }, stats.lifeButtons.Select(life => life.gameObject.activeSelf));
		stats.time = 65;
		// 65 seconds gone of the 300 leaves 235, shown as 03:55; a negative time empties the
		// label.
		Assert.Equal("03:55", stats.timerText.text);
		stats.time = -1;
		Assert.Equal(string.Empty, stats.timerText.text);

		stats.CountDarts();
		stats.maxDarts = 5;
		// The label now shows maxDarts alone; CountCrumbles brings back the 200/0 text.
		Assert.Equal("5", stats.crumblesText.text);
		Assert.True(stats.topBarDart.activeSelf);
		Assert.False(stats.topBarCrumble.activeSelf);
		stats.CountCrumbles();
		Assert.Equal("200/0", stats.crumblesText.text);
		Assert.False(stats.topBarDart.activeSelf);
		Assert.True(stats.topBarCrumble.activeSelf);
	}

	[Fact]
	public void ScoreParticlesPlayOneAndAQuarterSecondsAfterAChangeOnly()
	{
		StatsManager stats = Game.Start();
		stats.score = 0;
		Engine.Frame(2);
		Assert.False(stats.ScoreParticles.isPlaying);

		stats.score = 10;
		Assert.Equal("10", stats.scoreText.text);
		Engine.Frame(1);
		Assert.False(stats.ScoreParticles.isPlaying);
		// Time.time reaches 3.3, which is 1.3 seconds after the change at 2 and past the 1.25 due;
		// the one-second frame alone stopped short.
		Engine.Frame(0.3f);
		Assert.True(stats.ScoreParticles.isPlaying);
	}

	[Fact]
	public void TimeLeftCountsDownWithGameTimeThatPauseStopsAndPlayResumes()
	{
		StatsManager stats = Game.Start();
		Engine.Frame(10);
		Assert.Equal(290, stats.timeLeft);

		stats.score = 5;
		stats.Pause();
		Engine.Frame(5);
		Assert.Equal(290, stats.timeLeft);
		Assert.False(stats.ScoreParticles.isPlaying);

		stats.Play();
		Engine.Frame(1.5f);
		// After Play, game time runs from 10 to 11.5, leaving 288 of 300, and the particles due at
		// 11.25 have started.
		Assert.Equal(288, stats.timeLeft);
		Assert.True(stats.ScoreParticles.isPlaying);
	}

	[Fact]
	public void ProgressRecordsKeepEachEntryOnce()
	{
		StatsManager stats = Game.Start();
		stats.AddToWindowsShownList("Intro");
		stats.AddToWindowsShownList("Intro");
		stats.AddToAnsweredQuestionsList("Question 1");
		stats.AddToAnsweredQuestionsList("Question 1");
		Assert.Equal(new[] { "Intro" }, stats.gameProgress.windowsShown);
		Assert.Equal(new[] { "Question 1" }, stats.gameProgress.answeredQuestions);
		Assert.True(stats.WindowsShownListContains("Intro"));
		Assert.False(stats.AnsweredQuestionsListContains("Intro"));

		// An index of -1 is taken without throwing; 0 and 4 are not enough until 14 is added.
		stats.SetTakenStoreProductState(-1, true);
		stats.SetTakenStoreProductState(0, true);
		stats.SetTakenStoreProductState(4, true);
		Assert.False(stats.EnoughStoreProductsTaken());
		stats.SetTakenStoreProductState(14, true);
		Assert.True(stats.EnoughStoreProductsTaken());
		Assert.True(stats.TakenStoreProductState(14));

		stats.SetTakenKeyObjectState(3, true);
		Assert.True(stats.TakenKeyObjectState(3));
		Assert.False(stats.TakenKeyObjectState(2));
		stats.AddToSolvedKeyLocksList(2);
		stats.AddToSolvedKeyLocksList(2);
		Assert.Equal(new[] { 2 }, stats.gameProgress.solvedKeyLocks);

		Assert.Null(stats.TakenCrumblesStatesFor("Kitchen"));
		stats.SetTakenCrumblesStateFor("Kitchen", new[] { true, false });
		stats.SetTakenCrumblesStateFor("Hall", new[] { true });
		// Storing a level's states again replaces its array without touching other levels, while
		// an unknown level gives null.
		stats.SetTakenCrumblesStateFor("Kitchen", new[] { false, true });
		Assert.Equal(new[] { false, true }, stats.TakenCrumblesStatesFor("Kitchen"));
		Assert.Equal(new[] { true }, stats.TakenCrumblesStatesFor("Hall"));
	}

	[Fact]
	public void ResetInventoryTakesEverythingAndResetGameProgressRestoresTheDefaults()
	{
		StatsManager stats = Game.Start();
		stats.ResetInventory();
		Assert.All(stats.gameProgress.takenStoreProducts, Assert.True);
		Assert.All(stats.gameProgress.takenKeyObjects, Assert.True);

		stats.crumbles = 30;
		stats.lifes = 1;
		stats.AddToWindowsShownList("Intro");
		stats.SetCurrentLevelName("Sala");
		stats.ResetGameProgress();
		Assert.Equal(0, stats.crumbles);
		Assert.Equal(4, stats.lifes);
		Assert.Empty(stats.gameProgress.windowsShown);
		Assert.Equal("Cocina", stats.CurrentLevelName());
		Assert.All(stats.gameProgress.takenStoreProducts, Assert.False);
		Assert.All(stats.gameProgress.takenKeyObjects, Assert.False);
	}

	[Fact]
	public void HeldKeyFollowsThePointerAndOnlyItsOwnLockTakesIt()
	{
		StatsManager stats = Game.Start();
		Scene.LayKeyLock(2, new Rect(300, 200, 100, 100));
		stats.currentKeyObject = 1;
		Input.mousePosition = new Vector3(350, 250, 0);
		Engine.Frame(0.1f);
		// The mouse at 350,250 is GUI point 350,230 on the 480-pixel screen. The 64x32 key is
		// drawn centred there, 32 left and 16 up, at 318,214.
		Assert.Equal((new Rect(318, 214, 64, 32), stats.inventory.keyObjects[1]), Assert.Single(GUI.drawn));

		// The click ray starts at screen point 350,250 inside lock 2's rectangle, but key 1 does
		// not open it, so the key stays in hand.
		Input.buttonDown = 0;
		Engine.Frame(0.1f);
		Assert.Equal("Wrong Beep", AudioSource.lastPlayed.name);
		Assert.Equal(1, stats.currentKeyObject);

		AudioSource.lastPlayed = null;
		Input.mousePosition = new Vector3(10, 10, 0);
		Input.buttonDown = 0;
		Engine.Frame(0.1f);
		Assert.Null(AudioSource.lastPlayed);
		Assert.Equal(1, stats.currentKeyObject);

		stats.currentKeyObject = 2;
		Input.mousePosition = new Vector3(350, 250, 0);
		Input.buttonDown = 0;
		Engine.Frame(0.1f);
		Assert.Equal("OK Beep", AudioSource.lastPlayed.name);
		// The right key empties the hand (-1), solves the lock, and leaves nothing drawn under the
		// pointer.
		Assert.Equal(-1, stats.currentKeyObject);
		Assert.Equal(new[] { 2 }, stats.gameProgress.solvedKeyLocks);
		Assert.Empty(GUI.drawn);
	}
}
