/*
 * Keeps the player's game progress in one persistent UI component, mirrors it onto labels and life
 * icons, and syncs it with the hosting web page. Property setters and list adders change the
 * GameProgress object, update the matching label and call SaveGameProgress, which serializes the
 * whole object to UTF-8 XML and passes it with the id to the page. On Awake the component
 * registers itself as the shared instance and asks the page for its initial info, naming SetSave,
 * SetID and SetUser as the receivers. SetSave, given a non-empty save, replaces the progress and
 * schedules UpdateGUI to redraw. While a key object is held, OnGUI draws it at the mouse and
 * Update tries it on a clicked KeyLock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System;

public class StatsManager : MonoBehaviour 
{
	private const bool SERVER_VERSION = true;

	/// <summary>
	/// Everything persisted for a player; XmlSerializer writes its public fields, so a new field
	/// here becomes part of the saved string. crumbleSpawnerNames and collectedCrumbles are
	/// parallel lists: the entry at index i of one belongs with index i of the other.
	/// </summary>
	public class GameProgress
	{	
		public int crumbles, crumblesLeft, lifes = 4, score;
		public int maxCrunbles = 119;
		public string previousLevelName, currentLevelName = "Cocina";
		public bool[] takenStoreProducts = new bool[15];
		public bool[] takenKeyObjects = new bool[7];
		public List<int> solvedKeyLocks = new List<int>();
		public List<string> windowsShown = new List<string>();
		public List<string> answeredQuestions = new List<string>();
		public List<bool[]> collectibleSpawners = new List<bool[]>();
		public List<string> crumbleSpawnerNames = new List<string>();
		public List<bool[]> collectedCrumbles   = new List<bool[]>(); 

		public Dificult currentDificult;
	}

	private string UTF8ByteArrayToString(byte[] characters) 
	{
		UTF8Encoding encoding  = new UTF8Encoding();
		return encoding.GetString(characters);
	}
	
	private byte[] StringToUTF8ByteArray(string pXmlString) 
	{
		UTF8Encoding encoding = new UTF8Encoding();
		return encoding.GetBytes(pXmlString);
	}
	
	/// <summary>
	/// Writes the object as XML into a memory buffer with a serializer built for GameProgress, so
	/// only GameProgress instances fit, and returns the UTF-8 bytes as a string.
	/// </summary>
	private  string  SerializeObject(object pObject) 
	{
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xs = new XmlSerializer(typeof(GameProgress));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		xs.Serialize(xmlTextWriter, pObject);
		return UTF8ByteArrayToString(memoryStream.ToArray());
	}
	
	/// <summary>
	/// Inverse of SerializeObject: re-encodes the string as UTF-8 and reads a GameProgress back;
	/// XML that does not match the type makes Deserialize throw.
	/// </summary>
	private object DeserializeObject(string pXmlizedString) 
	{
		XmlSerializer xs = new XmlSerializer(typeof(GameProgress));
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		return xs.Deserialize(memoryStream);
	}

	public enum Dificult
	{
		Medio,
		Facil,
		Dificil
	}

    public UILabel crumblesText;
    public UILabel scoreText;
    public UILabel timerText;
	
	public ParticleSystem ScoreParticles;
    
    public UISprite[] lifeButtons;

    [HideInInspector]
    public bool outOfCrumbles = false;

    private float startTime;

	[NonSerialized]
    public int darts = 0;
    [NonSerialized]
    public int ballons = 0;
    [NonSerialized]
    public int toboganCrumbles = 0;
	[NonSerialized]
    public int currentKeyObject = -1;

    private static StatsManager _instance;

	public GameProgress gameProgress = new GameProgress();

	private string id = string.Empty;

	#region Save Data
	
	/// <summary>
	/// Sends the id and the full serialized progress to the page's SaveInfo function, then reports
	/// the score; most setters below call this, so each change triggers a full save.
	/// </summary>
	private void SaveGameProgress()
	{
		Application.ExternalCall("SaveInfo", id, StateToString());
		SaveScore();
	}
	
	private void RestoreGameProgress()
	{
		// Passes the names of SetSave, SetID and SetUser on this component so the page's
		// GetInitialInfo can reply through them.
		Application.ExternalCall("GetInitialInfo", "_GameManager", "SetSave", "SetID", "SetUser");
	}

    /// <summary>
    /// Lazy accessor: if no instance has registered through Awake yet, instantiates the Android or
    /// the default UI prefab from Resources and takes the StatsManager found in its children.
    /// </summary>
    public static StatsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go;

				if(Application.platform == RuntimePlatform.Android)
                	go = Instantiate(Resources.Load("Prefabs/UI Android")) as GameObject;
				else
					go = Instantiate(Resources.Load("Prefabs/UI")) as GameObject;
                _instance = go.GetComponentInChildren<StatsManager>();

            }
            return _instance;
        }
    }

    public void SaveScore()
    {
		// Only the score and the loaded level index vary; the other arguments are fixed at zero.
		Application.ExternalCall("GameEnded", 0, 0, gameProgress.score, Application.loadedLevel, 0);
    }
    public void SetCurrentLevelName(string name)
    {
		gameProgress.currentLevelName = name;
        SaveGameProgress();
		// The save runs first, so the stored progress already holds the new level name when the
		// page is told of the scene change.
		Application.ExternalCall("SceneChanged", id, gameProgress.previousLevelName, gameProgress.currentLevelName);
    }

    /// <summary>
    /// Replaces the whole progress with defaults, clears both taken arrays and wipes all
    /// PlayerPrefs; unlike the setters it sends no save to the page.
    /// </summary>
    public void ResetGameProgress()
    {
		gameProgress = new GameProgress();

		for (int i = 0; i < Instance.gameProgress.takenStoreProducts.Length; i++)
		{
			gameProgress.takenStoreProducts[i] = false;
		}

		for (int i = 0; i < Instance.gameProgress.takenKeyObjects.Length; i++)
		{
			gameProgress.takenKeyObjects[i] = false;
		}
		
		PlayerPrefs.DeleteAll();
    }
	
	/// <summary>
	/// Marks every store product and key object as taken, without saving.
	/// </summary>
	public void ResetInventory()
	{
		for (int i = 0; i < Instance.gameProgress.takenStoreProducts.Length; i++)
		{
			gameProgress.takenStoreProducts[i] = true;
		}
		
		for (int i = 0; i < Instance.gameProgress.takenKeyObjects.Length; i++)
		{
			gameProgress.takenKeyObjects[i] = true;
		}
	}

    public string CurrentLevelName()
    {
        return gameProgress.currentLevelName;
    }

    public void SetPreviousLevelName(string name)
    {
		gameProgress.previousLevelName = name;
        SaveGameProgress();
    }

    public string PreviousLevelName()
    {
		return gameProgress.previousLevelName;
    }

    /// <summary>
    /// The setter shows one icon per remaining life: with lifes = 2, icons 0 and 1 are active and 2
    /// and 3 hidden; lifeButtons needs at least four entries, and values above four still show all
    /// four.
    /// </summary>
    public int lifes
    {
        set {

            gameProgress.lifes = value;

            for (int i = 0; i < 4; i++)
            {
                if (gameProgress.lifes > i)
                {
                    lifeButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    lifeButtons[i].gameObject.SetActive(false);
                }
            }
            SaveGameProgress();        
        }

        get { 
			return gameProgress.lifes; 
		}
    }

    public int crumbles
    {
        get { 
			return gameProgress.crumbles; 
		}
        set { 
			gameProgress.crumbles = value;
			
			// Remaining crumbles never go below zero: with 30 collected out of 119 the label reads
			// 30/89, and with 125 it reads 125/0.
			gameProgress.crumblesLeft = gameProgress.maxCrunbles - value;

			if (gameProgress.crumblesLeft < 0)
				gameProgress.crumblesLeft = 0;

			crumblesText.text = gameProgress.crumbles + "/" + gameProgress.crumblesLeft;

            SaveGameProgress();
        }
    }

	public int score
	{
		get { 
			return gameProgress.score; 
		}
		set { 
			// Particles play 1.25 s later through AddScore only when the value actually changes,
			// so re-assigning the same score, as UpdateGUI does, just refreshes the label and
			// saves.
			if (gameProgress.score != value)
			{
				Invoke("AddScore", 1.25f);
			}

			gameProgress.score = value;
			scoreText.text = gameProgress.score + string.Empty;
			
			SaveGameProgress();
		}
	}

	void AddScore()
	{
		ScoreParticles.Play();
	}

    /// <summary>
    /// Write-only: value is elapsed seconds counted against a 300 s limit, so 75 gives 225 s shown
    /// as 03:45; any negative value blanks the timer.
    /// </summary>
    public float time
    {        
        set
        {
            if (value >= 0)
            {
                int diff = (int)(300 - value);
                int mins = diff / 60;
                int secs = diff % 60;

                timerText.text = mins.ToString().PadLeft(2, '0') + ":" + secs.ToString().PadLeft(2, '0');
            }
            else
            {
                timerText.text = string.Empty;
            }
        }
    }
	
	public void AddToWindowsShownList(string windowName)
	{		
        if (!gameProgress.windowsShown.Contains(windowName))
        {
			gameProgress.windowsShown.Add(windowName);
			SaveGameProgress();
        }
	}
	
	public bool WindowsShownListContains(string windowName)
	{
		return gameProgress.windowsShown.Contains(windowName);
    }
	
	public void AddToAnsweredQuestionsList(string windowName)
	{		
        if (!gameProgress.answeredQuestions.Contains(windowName))
        {
			gameProgress.answeredQuestions.Add(windowName);
			SaveGameProgress();
        }
	}
	
	public bool AnsweredQuestionsListContains(string windowName)
	{
		return gameProgress.answeredQuestions.Contains(windowName);
    }
	
	public bool TakenStoreProductState(int index)
	{
		return gameProgress.takenStoreProducts[index];
	}
	
	/// <summary>
	/// An index of -1 is ignored; any other index must fall within the 15-entry array.
	/// </summary>
	public void SetTakenStoreProductState(int index, bool takenState)
	{
		if (index == -1)
			return;
		
		gameProgress.takenStoreProducts[index] = takenState;
		SaveGameProgress();
	}
	
	public bool EnoughStoreProductsTaken()
	{
		int count = 0;
		for (int i = 0; i < gameProgress.takenStoreProducts.Length; i++)
        {
            if (gameProgress.takenStoreProducts[i])
				count++;
		}
		
		// True once at least three products are taken.
		return count > 2;
	}
	
	public bool TakenKeyObjectState(int index)
	{
		return gameProgress.takenKeyObjects[index];
	}
	
	public void SetTakenKeyObjectState(int index, bool takenState)
	{
		gameProgress.takenKeyObjects[index] = takenState;
		SaveGameProgress();
	}
	
	public void AddToSolvedKeyLocksList(int index)
	{		
        if (!gameProgress.solvedKeyLocks.Contains(index))
        {
			gameProgress.solvedKeyLocks.Add(index);
			SaveGameProgress();
        }
	}
	
	public bool SolvedKeyLocksListContains(int index)
	{
		return gameProgress.solvedKeyLocks.Contains(index);
    }

	/// <summary>
	/// Overwrites the state of a known spawner at its index in the parallel lists, or appends a new
	/// pair; unlike the other setters it does not save, so the change travels with the next full
	/// save.
	/// </summary>
	public void SetTakenCrumblesStateFor(string spawnerName, bool[] takenCrublesState)
	{
		if (gameProgress.crumbleSpawnerNames.Contains(spawnerName))
			gameProgress.collectedCrumbles[gameProgress.crumbleSpawnerNames.IndexOf(spawnerName)] = takenCrublesState;
		else
		{
			gameProgress.crumbleSpawnerNames.Add(spawnerName);
			gameProgress.collectedCrumbles.Add(takenCrublesState);
		}
	}
	
	/// <summary>
	/// Returns the stored array itself, or null for a spawner never recorded.
	/// </summary>
	public bool[] TakenCrumblesStatesFor(string spawnerName)
	{
		if (gameProgress.crumbleSpawnerNames.Contains(spawnerName))
		{
			return gameProgress.collectedCrumbles[gameProgress.crumbleSpawnerNames.IndexOf(spawnerName)];
		}
		
		return null;
	}
	#endregion

    /// <summary>
    /// Reuses the crumbles label to display the dart count.
    /// </summary>
    public int maxDarts
    {
        set
        {
            crumblesText.text = value + string.Empty;
        }
    }

    public int timeLeft
    {
        get
        {
            // Counts down from 300 s since Awake: 40 s after Awake it returns 260, and it goes
            // negative once the time is up.
            return (int)(300 - (Time.time - startTime));
        }
    }

    public Inventory inventory;

    public GameObject topBarCrumble;
    public GameObject topBarDart;

    public static string nextLevelName;
    public static Dificult GameDificult;

    List<string> debugStrings = new List<string>();
    public void CountDarts()
    {
        topBarDart.SetActive(true);
        topBarCrumble.SetActive(false);
    }

    public void CountCrumbles()
    {
        topBarDart.SetActive(false);
        topBarCrumble.SetActive(true);
        // Self-assignment runs the crumbles setter, which redraws the count label and saves.
        crumbles = crumbles;
    }

	static AudioClip okBeep;
	static AudioClip wrongBeep;
	
	Vector2 scroll = new Vector2();
	void OnGUI()
	{
		GUI.color = Color.white;
		// A held key object is drawn centred on the cursor at its texture's own size.
		if (currentKeyObject > -1)
		{		
			Vector2 pos = Event.current.mousePosition;
			
			float w = inventory.keyObjects[currentKeyObject].width;
			float h = inventory.keyObjects[currentKeyObject].height;
			Rect r = new Rect(pos.x-w/2f, pos.y-h/2f, w, h);
			
			GUI.color = Color.white;
			GUI.DrawTexture(r,inventory.keyObjects[currentKeyObject]);
		}
    }



    #region Save Game Progress
    void RestoreStateFromString(string gameProgressString)
    {
        // Replaces the whole progress object; labels are refreshed separately through UpdateGUI.
        gameProgress = (GameProgress)DeserializeObject(gameProgressString);
    }

    string StateToString()
    {
        return SerializeObject(gameProgress);
    }
    #endregion

    public void Play()
    {
        Time.timeScale = 1;
    }

    public void Pause()
    {
        Time.timeScale = 0;
    }

	#region Communicate with Server
	public void SetSave(string saved)
	{
		// An empty save keeps the current defaults; the label refresh is deferred through Invoke
		// rather than done inline.
		if (saved.Length != 0)
		{
			RestoreStateFromString(saved);
			Invoke("UpdateGUI", 0.0f);
		}
	}

	public void SetID(string id)
	{
		this.id = id;
	}

	public void SetUser(string user)
	{
	}
	#endregion

    /// <summary>
    /// Registering here makes Instance return this object instead of instantiating a prefab;
    /// DontDestroyOnLoad keeps progress alive across scene changes, and the beep clips are static
    /// and loaded only while still null.
    /// </summary>
    void Awake()
    {
        ScoreParticles.Stop();
    	_instance = this;
    	DontDestroyOnLoad(gameObject);
    	startTime = Time.time;
        RestoreGameProgress();
		Invoke("UpdateGUI", 0.0f);
		
		if (okBeep == null)
			okBeep = Resources.Load("Sounds/OK Beep", typeof(AudioClip)) as AudioClip;
		
		if (wrongBeep == null)
			wrongBeep = Resources.Load("Sounds/Wrong Beep", typeof(AudioClip)) as AudioClip;

		Debug.Log(nextLevelName);
	}

    void UpdateGUI()
    {
        // Assigning each value to its own property runs the setters, so labels, life icons and the
        // save are all brought up to date.
        crumbles = gameProgress.crumbles;
        lifes = gameProgress.lifes;
		score = gameProgress.score;
    }

    void OnApplicationQuit()
    {
        SaveGameProgress();
    }
    void Update()
    {
		// Only while a key object is held: a left click casts a ray up to 100 units from the main
		// camera and tries the key on a KeyLock it hits; success drops the key and plays the OK
		// beep, failure plays the wrong beep and keeps the key.
		if (Input.GetMouseButtonDown(0) && currentKeyObject > -1)
		{
			Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if (Physics.Raycast(r, out hit, 100))
			{	
				KeyLock kl = hit.collider.gameObject.GetComponent<KeyLock>();
				if (kl != null)
				{
					if (kl.UseKeyWIthID(currentKeyObject))
					{
						currentKeyObject = -1;
						AudioSource.PlayClipAtPoint(okBeep, Vector3.zero);
					}
					else
						AudioSource.PlayClipAtPoint(wrongBeep, Vector3.zero);
				}
			}
		}
    }
}
