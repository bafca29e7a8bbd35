using UnityEngine;

public class Inventory : MonoBehaviour
{
	// One texture for each key object; StatsManager draws the held one under the pointer.
	public Texture[] keyObjects;
}
