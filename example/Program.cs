// The start: does the engine's part for the game's scripts (builds what the UI prefab holds, wakes it and
// runs frames), then plays as the level scripts would and prints the HUD.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

HostingPage page = Application.page = new HostingPage(args.Length > 0 ? args[0] : "saves", "1", "Player");
Console.WriteLine("save: " + Path.GetFullPath(page.SaveFile(page.id)) + (File.Exists(page.SaveFile(page.id)) ? ", started from it" : ", none yet: started new"));
Scene.BuildUI();
Scene.LayKeyLock(0, new Rect(300, 200, 100, 100));
StatsManager stats = StatsManager.Instance;
Engine.Frame(0.1f);
Console.WriteLine("at start: crumbles " + stats.crumblesText.text + ", score " + stats.scoreText.text + ", level " + stats.CurrentLevelName());

stats.crumbles += 30;
stats.score += 100;
stats.lifes -= 1;
stats.time = Time.time;
stats.SetTakenKeyObjectState(0, true);
stats.currentKeyObject = 0;
Input.mousePosition = new Vector3(350, 250, 0);
Input.buttonDown = 0;
for (int frame = 0; frame < 20; frame++)
	Engine.Frame(0.1f);

Engine.Quit();

Console.WriteLine("after playing: crumbles " + stats.crumblesText.text + ", score " + stats.scoreText.text + ", timer " + stats.timerText.text);
Console.WriteLine("life icons shown: " + stats.lifeButtons.Count(life => life.gameObject.activeSelf) + " of 4, score particles playing: " + stats.ScoreParticles.isPlaying);
Console.WriteLine("beep played: " + AudioSource.lastPlayed?.name + ", key lock 0 solved: " + stats.SolvedKeyLocksListContains(0) + ", key in hand: " + stats.currentKeyObject);

/// <summary>What the UI prefab and the level hold, built as the engine would load them.</summary>
public static class Scene
{
	/// <summary>Builds the UI prefab, registers it as Prefabs/UI and Prefabs/UI Android, and the beeps.</summary>
	public static GameObject BuildUI()
	{
		GameObject manager = new GameObject("_GameManager");
		GameObject root = new GameObject("UI", manager);
		StatsManager stats = manager.AddComponent<StatsManager>();
		stats.crumblesText = Widget<UILabel>(root, "Crumbles");
		stats.scoreText = Widget<UILabel>(root, "Score");
		stats.timerText = Widget<UILabel>(root, "Timer");
		stats.ScoreParticles = manager.AddComponent<ParticleSystem>();
		stats.lifeButtons = Enumerable.Range(0, 4).Select(i => Widget<UISprite>(root, "Life " + i)).ToArray();
		stats.inventory = manager.AddComponent<Inventory>();
		stats.inventory.keyObjects = Enumerable.Range(0, 7).Select(i => new Texture { name = "Key " + i, width = 64, height = 32 }).ToArray();
		root.children.Add(stats.topBarCrumble = new GameObject("Top Bar Crumble"));
		root.children.Add(stats.topBarDart = new GameObject("Top Bar Dart"));

		Resources.registered["Prefabs/UI"] = Resources.registered["Prefabs/UI Android"] = root;
		Resources.registered["Sounds/OK Beep"] = new AudioClip { name = "OK Beep" };
		Resources.registered["Sounds/Wrong Beep"] = new AudioClip { name = "Wrong Beep" };
		return root;
	}

	static T Widget<T>(GameObject parent, string name) where T : Component, new()
	{
		GameObject widget = new GameObject(name);
		parent.children.Add(widget);
		return widget.AddComponent<T>();
	}

	/// <summary>Lays a key lock for the given key, hit where its screen rectangle holds the pointer.</summary>
	public static KeyLock LayKeyLock(int keyID, Rect screenRect)
	{
		GameObject keyLock = new GameObject("Key Lock " + keyID);
		keyLock.AddComponent<KeyLock>().keyID = keyID;
		keyLock.AddComponent<Collider>().screenRect = screenRect;
		UnityEngine.Object.Instantiate(keyLock);
		return keyLock.GetComponent<KeyLock>();
	}
}
