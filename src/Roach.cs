using UnityEngine;

public class Roach : MonoBehaviour
{
	// Steered by UserInput: the stick turns the roach, the jump and attack buttons change its speed.
	public static float rotationSpeed;
	public static float currentSpeed;
}
