using UnityEngine;

public class KeyLock : MonoBehaviour
{
	// The id of the key object that opens this lock.
	public int keyID;

	/// <summary>
	/// Opens only for this lock's own key, which records the lock as solved; any other key changes
	/// nothing.
	/// </summary>
	public bool UseKeyWIthID(int id)
	{
		if (id != keyID)
			return false;

		StatsManager.Instance.AddToSolvedKeyLocksList(keyID);
		return true;
	}
}
