// The start: does the engine's part for the game's scripts (builds what the UI prefab holds, wakes it and
// runs frames), then plays as the level scripts would and prints the HUD.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

HostingPage page = Application.page = new HostingPage(args.Length > 0 ? args[0] : "saves", "1", "Player");
string save = page.SaveFile(page.id);
Console.WriteLine("save: " + Path.GetFullPath(save) + (File.Exists(save) ? ", started from it" : ", none yet: started new"));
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

// The roach under the touch controls: the stick pushed right past its limit, the attack button held.
UserInput controls = Scene.LayRoach();
Engine.Frame(0.1f);
Input.touches = new[] { Scene.Touch(0, 150, 150, TouchPhase.Began), Scene.Touch(1, 640, 180, TouchPhase.Began) };
Engine.Frame(0.1f);
for (int frame = 0; frame < 10; frame++)
{
	Input.touches = new[] { Scene.Touch(0, 250, 160, TouchPhase.Moved), Scene.Touch(1, 640, 180, TouchPhase.Stationary) };
	Engine.Frame(0.1f);
}
Console.WriteLine("roach: direction " + controls.direction.ToString("0.0") + ", rotation speed " + Roach.rotationSpeed.ToString("0.00") + ", speed " + Roach.currentSpeed.ToString("0.00") + ", attack " + controls.attack);
foreach (var drawn in GUI.drawn)
	Console.WriteLine("drawn: " + drawn.image.name + " at " + drawn.position.x + "," + drawn.position.y + " size " + drawn.position.width + "x" + drawn.position.height);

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

	/// <summary>Lays the roach with its touch controls, blank textures for the stick and the buttons.</summary>
	public static UserInput LayRoach()
	{
		GameObject roach = new GameObject("Roach");
		roach.AddComponent<Roach>();
		UserInput controls = roach.AddComponent<UserInput>();
		controls.arrowButton = new Texture { name = "Arrow Button", width = 80, height = 80 };
		controls.acctionButton = new Texture { name = "Action Button", width = 80, height = 80 };
		UnityEngine.Object.Instantiate(roach);
		return controls;
	}

	public static Touch Touch(int fingerId, float x, float y, TouchPhase phase)
	{
		return new Touch { fingerId = fingerId, position = new Vector2(x, y), phase = phase };
	}

	/// <summary>Lays a key lock for the given key, hit where its screen rectangle holds the pointer.</summary>
	public static void LayKeyLock(int keyID, Rect screenRect)
	{
		GameObject keyLock = new GameObject("Key Lock " + keyID);
		keyLock.AddComponent<KeyLock>().keyID = keyID;
		keyLock.AddComponent<Collider>().screenRect = screenRect;
		UnityEngine.Object.Instantiate(keyLock);
	}
}
