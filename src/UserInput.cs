/*
 * Turns touches into an on-screen analog stick and two action buttons and feeds the result to
 * Roach's speed and rotation. Each Update walks the touches, tracking the finger that owns the
 * stick on the left half of the screen and the fingers on the jump and attack buttons on the right
 * half. It then rebuilds the drawing rectangles and computes the stick direction. OnGUI only draws
 * the rectangles computed there, so it relies on Update having run.
 */
using UnityEngine;

public class UserInput : MonoBehaviour {	 	

	public Texture acctionButton;
	public Texture arrowButton;

	[System.NonSerialized]
    public bool attack, jump;
	
	[System.NonSerialized]
	public float direction = -1;
	private	Rect jumpButtonRect ;
	private	Rect attackButtonRect ;
	private	Rect stickBaseRect ;
	private	Rect stickRect ;
	int halfButtonSize = 40;
	
	private int analogStickTouchFingerId = -1;	
	private int jumpButtonFingerId;
	private int attackButtonFingerId;
	
	
	
	private	Vector2 analogStickBasePosition = new Vector2(150, 150 ); 
	private	Vector2 analogStickPosition = new Vector2(150, 150 );
	
	void Awake(){
	}

	void Update(){
		GetTouchAnalogStickInput();
	}

	void OnGUI(){
		GUI.DrawTexture( stickBaseRect, arrowButton );
		GUI.DrawTexture( stickRect, arrowButton );
		GUI.DrawTexture( jumpButtonRect, acctionButton );
		GUI.DrawTexture( attackButtonRect, acctionButton );
	}

	/// <summary>
	/// Returns the heading of v1 seen from v2 in degrees from 0 to 360, measured from +z towards
	/// +x: (1,0,0) gives 90, (0,0,-1) gives 180 and (-1,0,0) gives 270.
	/// </summary>
	float GetYRotationFromVectors( Vector3 v1, Vector3 v2 )
	{
		float xDiff = v1.x - v2.x;
		float zDiff = v1.z - v2.z;
		float radians = Mathf.Atan2(xDiff, zDiff);		
		float angle = (radians/Mathf.PI) * 180;
		if (angle < 0) angle += 360;		
		return angle;
	}

	void GetTouchAnalogStickInput(){	
		foreach( Touch touch in Input.touches )
		{
			if (touch.phase == TouchPhase.Began )		
			{
				// A new touch on the left half recentres the stick base under the finger; on the
				// right half, touch y is flipped to GUI coordinates, whose origin is top-left,
				// before testing the button rectangles.
				if( touch.position.x < Screen.width/2 )
				{
					analogStickBasePosition = analogStickPosition = new Vector2(touch.position.x, touch.position.y);
					analogStickTouchFingerId = touch.fingerId;
				}
				else
				{
					Vector2 invertedPos = new Vector2(touch.position.x, Screen.height - touch.position.y);
					if( jumpButtonRect.Contains( invertedPos ) ) { this.jumpButtonFingerId = touch.fingerId; jump = true; }
					if( attackButtonRect.Contains( invertedPos ) ) { this.attackButtonFingerId = touch.fingerId; attack = true; }
				}
			}
			
			if (touch.phase == TouchPhase.Moved)
			{
				
						if( touch.fingerId == analogStickTouchFingerId)
						{				
							this.analogStickPosition = touch.position;	
							// The knob follows the finger but is held within 40 pixels of the base
							// on each axis.
							this.analogStickPosition = new Vector2(Mathf.Clamp(touch.position.x, analogStickBasePosition.x-halfButtonSize, analogStickBasePosition.x+halfButtonSize),
																Mathf.Clamp(touch.position.y, analogStickBasePosition.y-halfButtonSize, analogStickBasePosition.y+halfButtonSize));	
						}
				
				
			}
			
			if (( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) )
			{
				if( touch.fingerId == analogStickTouchFingerId)
				{
					this.analogStickPosition = this.analogStickBasePosition;					
					analogStickTouchFingerId = -1;
				}
				
				if( touch.fingerId == this.jumpButtonFingerId ) { jumpButtonFingerId = -1; jump = false; }
				if( touch.fingerId == this.attackButtonFingerId ) { attackButtonFingerId = -1; attack = false;	}
			}
			
		}
		
		// Rects are built in GUI coordinates with y flipped: the base is 160 px square around the
		// base point, the knob 80 px square around the knob point.
		stickBaseRect = new Rect( analogStickBasePosition.x - (halfButtonSize*2), Screen.height - ( analogStickBasePosition.y + (halfButtonSize*2) ), halfButtonSize*4,  halfButtonSize*4);
		stickRect = new Rect( analogStickPosition.x - halfButtonSize , Screen.height - ( analogStickPosition.y + halfButtonSize ), halfButtonSize*2, halfButtonSize*2);
		
		float jumpSize;
		float attackSize;
		// Pressed buttons grow: half-size is 60 px while held and 46 px otherwise.
		attackSize = (attack)?halfButtonSize*1.5f:halfButtonSize*1.15f;
		jumpSize = (jump)?halfButtonSize*1.5f:halfButtonSize*1.15f;
		
		attackButtonRect = new Rect( Screen.width - (halfButtonSize * 4) - attackSize, Screen.height - (halfButtonSize * 4.5f) - attackSize, attackSize*2, attackSize*2);	
		jumpButtonRect   = new Rect( Screen.width - (halfButtonSize * 4) - jumpSize, Screen.height - (halfButtonSize * 2) - jumpSize, jumpSize*2, jumpSize*2);	
		
		// Each axis is the knob offset divided by 40 px, so it lies between -1 and 1; a knob 20 px
		// right of the base gives x = 0.5 and a direction of 90.
		Vector2 inputDir = new Vector2(-(analogStickBasePosition.x - analogStickPosition.x)/halfButtonSize, -(analogStickBasePosition.y - analogStickPosition.y)/halfButtonSize);
		direction = this.GetYRotationFromVectors(new Vector3(inputDir.x, 0, inputDir.y), Vector3.zero);		
		// Stick x steers by adding to Roach.rotationSpeed each frame; holding jump lowers and
		// holding attack raises Roach.currentSpeed by one unit per second.
		Roach.rotationSpeed += Time.deltaTime*inputDir.x*0.75f;
		if (jump)
			Roach.currentSpeed -= Time.deltaTime;
		if (attack)
			Roach.currentSpeed += Time.deltaTime;

	}	
}
