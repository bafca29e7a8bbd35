/*
 * Plays touches against the roach's controls. LayRoach also zeroes Roach's static speeds, which
 * Engine.Reset leaves alone. Each Frame call sets Input.touches and runs 0.1 seconds, so the drawn
 * stick and buttons, UserInput's flags and Roach's speeds can be read after each touch.
 */
using UnityEngine;
using Xunit;

public class UserInputTests
{
	static UserInput LayRoach()
	{
		Engine.Reset();
		Roach.rotationSpeed = Roach.currentSpeed = 0;
		UserInput controls = Scene.LayRoach();
		Engine.Frame(0.1f);
		return controls;
	}

	static void Frame(params Touch[] touches)
	{
		Input.touches = touches;
		Engine.Frame(0.1f);
	}

	[Fact]
	public void TheStickFollowsALeftHalfTouchWithinFortyPixelsAndTheHeadingAndTurnFollowTheKnob()
	{
		UserInput controls = LayRoach();
		Frame(Scene.Touch(0, 150, 100, TouchPhase.Began));
		Frame(Scene.Touch(0, 300, 300, TouchPhase.Moved));
		Texture arrow = controls.arrowButton, action = controls.acctionButton;
		// Touch 150,100 becomes GUI point 150,380, the centre of the 160-pixel base. The drag to
		// 300,300 stops the knob 40 pixels right and 40 up, which gives the expected 45 degrees.
		Assert.Equal(new[]
		{
			(new Rect(70, 300, 160, 160), arrow),
			(new Rect(150, 300, 80, 80), arrow),
			(new Rect(594, 354, 92, 92), action),
			(new Rect(594, 254, 92, 92), action),
		}, GUI.drawn);
		Assert.Equal(45, controls.direction, 3);
		Assert.Equal(0.075f, Roach.rotationSpeed, 3);

		Frame(Scene.Touch(0, 300, 300, TouchPhase.Ended));
		// After the touch ends, the knob is centred on the base again.
		Assert.Equal(new Rect(110, 340, 80, 80), GUI.drawn[1].position);
		Assert.Equal(0.075f, Roach.rotationSpeed, 3);
	}

	[Fact]
	public void ARightHalfTouchOnAButtonHoldsItsFlagAndChangesTheSpeedByFrameTime()
	{
		UserInput controls = LayRoach();
		Frame(Scene.Touch(1, 700, 450, TouchPhase.Began));
		Assert.False(controls.attack || controls.jump);

		// The session's first finger, 0, held on a button and moved does not drag the stick.
		Frame(Scene.Touch(0, 640, 180, TouchPhase.Began));
		Frame(Scene.Touch(0, 640, 180, TouchPhase.Moved));
		Assert.True(controls.attack);
		// 0.1 is added for each 0.1-second frame, over both the Began and the Moved frame.
		Assert.Equal(0.2f, Roach.currentSpeed, 3);
		Assert.Equal(0, Roach.rotationSpeed);
		Frame(Scene.Touch(0, 640, 180, TouchPhase.Ended));
		Assert.False(controls.attack);
		Assert.Equal(0.2f, Roach.currentSpeed, 3);

		Frame(Scene.Touch(3, 640, 80, TouchPhase.Began));
		Assert.True(controls.jump);
		Assert.Equal(0.1f, Roach.currentSpeed, 3);
		Frame(Scene.Touch(3, 640, 80, TouchPhase.Canceled));
		Assert.False(controls.jump);
	}
}
