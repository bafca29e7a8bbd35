// A plain stand-in for the web page that hosts the game and its server: it serves one player (an id and
// a user it is given) and keeps that player's save as a file in a folder it is given. It answers only
// the calls that the game makes through Application.ExternalCall.
using System.IO;
using UnityEngine;

public class HostingPage
{
	public readonly string folder, id, user;
	public int lastScore, lastLevel;
	public string previousLevelName, currentLevelName;

	public HostingPage(string folder, string id, string user)
	{
		this.folder = folder;
		this.id = id;
		this.user = user;
	}

	/// <summary>The file that keeps the save made under the given id.</summary>
	public string SaveFile(string id)
	{
		return Path.Combine(folder, id + ".xml");
	}

	/// <summary>Sends the player's save ("" when there is none), id and user to the named object's methods.</summary>
	public void GetInitialInfo(string objectName, string saveMethod, string idMethod, string userMethod)
	{
		GameObject receiver = GameObject.Find(objectName);
		receiver.SendMessage(saveMethod, File.Exists(SaveFile(id)) ? File.ReadAllText(SaveFile(id)) : string.Empty);
		receiver.SendMessage(idMethod, id);
		receiver.SendMessage(userMethod, user);
	}

	public void SaveInfo(string id, string xml)
	{
		Directory.CreateDirectory(folder);
		File.WriteAllText(SaveFile(id), xml);
	}

	public void GameEnded(int unused1, int unused2, int score, int level, int unused3)
	{
		lastScore = score;
		lastLevel = level;
	}

	public void SceneChanged(string id, string previousLevelName, string currentLevelName)
	{
		this.previousLevelName = previousLevelName;
		this.currentLevelName = currentLevelName;
	}
}
