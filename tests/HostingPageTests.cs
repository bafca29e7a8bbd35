/*
 * Checks that progress survives between starts through HostingPage. Each page gets its own empty
 * temp folder, and Game.Start wakes the UI with that page attached. Progress set before
 * Engine.Quit is what the next start from the same page reads back. A late SetSave message stands
 * in for a page that answers only after the first frame. The page's records of level names, score
 * and level are read directly from its fields.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HostingPageTests
{
	static HostingPage NewPage()
	{
		// A new Guid folder means no save exists at first and no two pages share one; the id "7"
		// names the file 7.xml.
		return new HostingPage(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), "7", "Player");
	}

	[Fact]
	public void ProgressMadeInOneStartIsRestoredByTheNextFromTheSamePage()
	{
		HostingPage page = NewPage();
		StatsManager stats = Game.Start(page);
		stats.crumbles = 30;
		stats.score = 50;
		stats.lifes = 2;
		stats.SetPreviousLevelName("Cocina");
		stats.SetCurrentLevelName("Sala");
		stats.AddToWindowsShownList("Intro");
		stats.AddToAnsweredQuestionsList("Question 1");
		stats.SetTakenStoreProductState(4, true);
		stats.SetTakenKeyObjectState(3, true);
		stats.AddToSolvedKeyLocksList(2);
		stats.SetTakenCrumblesStateFor("Kitchen", new[] { true, false });
		// The second start reads only the page's file, so everything set above must have reached
		// it by the end of Engine.Quit.
		Engine.Quit();

		stats = Game.Start(page);
		Assert.Equal("30/89", stats.crumblesText.text);
		Assert.Equal("50", stats.scoreText.text);
		Assert.Equal(new[] { true, true, false, false }, stats.lifeButtons.Select(life => life.gameObject.activeSelf));
		Assert.Equal("Cocina", stats.PreviousLevelName());
		Assert.Equal("Sala", stats.CurrentLevelName());
		Assert.True(stats.WindowsShownListContains("Intro"));
		Assert.True(stats.AnsweredQuestionsListContains("Question 1"));
		Assert.True(stats.TakenStoreProductState(4));
		Assert.True(stats.TakenKeyObjectState(3));
		Assert.True(stats.SolvedKeyLocksListContains(2));
		Assert.Equal(new[] { true, false }, stats.TakenCrumblesStatesFor("Kitchen"));

		// A page that answers after the first frame has drawn the defaults.
		string save = File.ReadAllText(page.SaveFile(page.id));
		// The new page's folder is empty, so this start draws the defaults. The zero-second frame
		// after SetSave is what redraws the labels from the saved text.
		stats = Game.Start(NewPage());
		GameObject.Find("_GameManager").SendMessage("SetSave", save);
		Engine.Frame(0);
		Assert.Equal("30/89", stats.crumblesText.text);
		Assert.Equal("50", stats.scoreText.text);
	}

	[Fact]
	public void APageWithNoSaveLeavesTheDefaultsAndTheFirstSaveGoesOutUnderItsId()
	{
		HostingPage page = NewPage();
		StatsManager stats = Game.Start(page);
		Assert.Equal("0/119", stats.crumblesText.text);
		Assert.Equal(4, stats.lifes);
		// 7.xml is already the folder's only file after Game.Start, though the page had no save to
		// send.
		Assert.Equal(page.SaveFile("7"), Assert.Single(Directory.GetFiles(page.folder)));
	}

	[Fact]
	public void LevelsKeepTheCurrentAndPreviousNamesThatThePageHearsWithTheScore()
	{
		HostingPage page = NewPage();
		StatsManager stats = Game.Start(page);
		Assert.Equal("Cocina", stats.CurrentLevelName());
		stats.SetPreviousLevelName(stats.CurrentLevelName());
		stats.SetCurrentLevelName("Sala");
		Assert.Equal("Sala", stats.CurrentLevelName());
		Assert.Equal("Cocina", stats.PreviousLevelName());
		Assert.Equal("Cocina", page.previousLevelName);
		Assert.Equal("Sala", page.currentLevelName);

		// Setting score is enough for the page's GameEnded to keep both values; the level comes
		// from Application.loadedLevel.
		Application.loadedLevel = 3;
		stats.score = 40;
		Assert.Equal(40, page.lastScore);
		Assert.Equal(3, page.lastLevel);
	}
}
