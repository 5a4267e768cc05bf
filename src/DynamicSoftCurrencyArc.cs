/*
 * Lays soft-currency pickups along a half-ellipse the size of one player jump. Awake marks the
 * currency as soft and runs Setup, which takes speed, jump height and jump duration either from
 * the game's speed and player config or from the override fields. Initialize relies on those
 * values: CalculatePositions and GetPositiveCircumference turn them into offsetPositions, and
 * Initialize spawns one pickup per entry. UpdateLine clears the lists and child objects, then runs
 * Setup and Initialize again.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using System;

public class DynamicSoftCurrencyArc : SoftCurrencyLine
{
	/// <summary>
	/// The value acts as a sign in originZOffset. START (1) places the arc over z 0 to totalLength
	/// from the object, END (-1) places it over -totalLength to 0, and MIDDLE centers it on the
	/// object.
	/// </summary>
	public enum Origin
	{
		START = 1,
		MIDDLE = 0,
		END = -1
	}

	public enum SettingsOverride
	{
		NONE,
		DENSITY,
		ALL
	}

	/// <summary>
	/// Determines which of the override parameters below are used instead of the game settings.
	/// </summary>
	public SettingsOverride settingsOverride;

	public Origin origin;

	private float currentJumpDuration;
	private float currentJumpHeight;
	private float currentSpeed;
	public float totalLength;
	public float originZOffset;

	public float overridePlayerSpeed = 2f;
	public float overridePlayerJumpDuration = 0.8f;
	public float overridePlayerJumpHeight = 0.4f;
	public float currencyPerUnit = 10f;
	public BounceType bounceType = BounceType.BOUNCE_REGULAR;

	public List<Vector3> offsetPositions;


	void Awake ()
	{
		currencyType = CurrencyType.CURRENCY_SOFT;
		
		Setup();
	}

	public override void Initialize ()
	{
		CalculatePositions();

		foreach(Vector3 offsetPosition in offsetPositions)
		{
			AddSoftCurrencyObject(offsetPosition);
		}
	}

	private void Setup()
	{
		if (Application.isPlaying)
		{
			switch(settingsOverride)
			{
			case SettingsOverride.NONE:

				// player values
				currentSpeed = GameRuntimeData.GetFinalLevelSpeed();

				// A non-positive config density keeps this component's own currencyPerUnit.
				if (GameManager.gameConfig.levelConfig.softCurrencyPerUnit > 0f)
					currencyPerUnit = GameManager.gameConfig.levelConfig.softCurrencyPerUnit;
				
				SetJumpValues();
				break;

			// Works like NONE, except that currencyPerUnit always comes from this component.
			case SettingsOverride.DENSITY:

				currentSpeed = GameRuntimeData.GetFinalLevelSpeed();

				SetJumpValues();
				break;

			case SettingsOverride.ALL:

				currentSpeed = overridePlayerSpeed;
				currentJumpHeight = overridePlayerJumpHeight;
				currentJumpDuration = overridePlayerJumpDuration;
				break;
			}
		}
		else
		{
			// Outside play mode the override fields are used whatever settingsOverride says.
			currentSpeed = overridePlayerSpeed;
			currentJumpHeight = overridePlayerJumpHeight;
			currentJumpDuration = overridePlayerJumpDuration;
		}
	}

	private void CalculatePositions()
	{
		// Rereads the level speed so that a change since Setup is picked up; ALL keeps the
		// override speed.
		if (Application.isPlaying && settingsOverride != SettingsOverride.ALL)
		{
			currentSpeed = GameRuntimeData.GetFinalLevelSpeed();
		}

		// length of one jump
		totalLength = currentSpeed * currentJumpDuration;

		// A zero speed or duration falls back to one unit so the arc keeps some width.
		if (totalLength == 0f)
		{
			totalLength = 1f;
		}

		// With length 1.6 and START this is +0.8, so the arc's end at angle pi lands on the
		// object's own z.
		originZOffset = totalLength * 0.5f * (int)origin;

		GetPositiveCircumference(totalLength * 0.5f, currentJumpHeight, currencyPerUnit);
	}

	private void SetJumpValues()
	{
		switch (bounceType)
		{
		case BounceType.BOUNCE_SHORT:
			currentJumpHeight = GameManager.playerConfig.shortBounceHeight;
			currentJumpDuration = GameManager.playerConfig.shortBounceDuration;
			break;
		case BounceType.BOUNCE_PIG:
			currentJumpHeight = GameManager.playerConfig.pigBounceHeight;
			currentJumpDuration = GameManager.playerConfig.pigBounceDuration;
			break;
		case BounceType.BOUNCE_REGULAR:
			currentJumpHeight = GameManager.playerConfig.defaultJumpHeight;
			currentJumpDuration = GameManager.playerConfig.defaultJumpDuration;
			break;
		case BounceType.BOUNCE_MUSHROOM:
			currentJumpHeight = GameManager.playerConfig.mushroomBounceHeight;
			currentJumpDuration = GameManager.playerConfig.mushroomBounceDuration;
			break;
		case BounceType.BOUNCE_JACK_IN_THE_BOX:
			currentJumpHeight = GameManager.playerConfig.jackInTheBoxBounceHeight;
			currentJumpDuration = GameManager.playerConfig.jackInTheBoxBounceDuration;
			break;
		case BounceType.BOUNCE_WATERMILL:
			currentJumpHeight = GameManager.playerConfig.watermillBounceHeight;
			currentJumpDuration = GameManager.playerConfig.watermillBounceDuration;
			break;
		default:
			currentJumpHeight = GameManager.playerConfig.defaultJumpHeight;
			currentJumpDuration = GameManager.playerConfig.defaultJumpDuration;
			break;
		}
	}

	public override void UpdateLine()
	{
		offsets.Clear();
		spawnedObjects.Clear();

		offsetPositions.Clear();

		// destroy all children

		for(int i = transform.childCount - 1; i >= 0; i--)
		{
			// Edit mode cannot use Destroy, so DestroyImmediate removes each child at once.
			// Counting down from the last index keeps the remaining indices valid as children
			// disappear.
			if (!Application.isPlaying)
			{
				DestroyImmediate(transform.GetChild(i).gameObject);
			}
			else
			{
				Destroy(transform.GetChild(i).gameObject);
			}
		}


		// get properties, calculate again, and re-initialize
		Setup();
		// Setup comes first so the rebuilt arc uses fresh speed and jump values.
		Initialize();
	}

	/// <summary>
	/// Rough approximation: perimeter of the full ellipse is about pi(x+y), and half of it is
	/// about (x+y) times 1.5708 as written. Example: x 0.8, y 0.4, density 10 gives 1.885 units
	/// and 18 steps, so 19 points with both ends.
	/// </summary>
	public void GetPositiveCircumference(float x, float y, float pointDensity)
	{
		float halfPerimeter = (x + y) * 0.5708f + (x + y);
		float currentAngle = 0;
		// The product is truncated. If it comes out 0, the angle step below is infinite and only
		// the first point is added.
		int totalPoints = (int)(halfPerimeter * pointDensity);

		float angleStep = (float)(Math.PI) / (totalPoints);
		offsetPositions.Clear();

		// The tolerance lets a final angle that float summing leaves just off pi still add the far
		// end point.
		while (currentAngle < (float)(Math.PI) || Mathf.Approximately(currentAngle, (float)Math.PI))
		{
			float z = (x * Mathf.Cos(currentAngle)) + originZOffset;
			float yy = (y * Mathf.Sin(currentAngle));
			
			// Positions are stored in world space from the object's position at this call, along
			// world Y and Z. Rotation is ignored, and later moves are not followed until the next
			// rebuild.
			Vector3 location = this.transform.position + new Vector3(0, yy, z);
			offsetPositions.Add(location);
			
			currentAngle += angleStep;
		}
	}

	protected override void OnDrawGizmos ()
	{
		base.OnDrawGizmos ();
		
		foreach (Vector3 pos in offsetPositions)
		{
			Gizmos.DrawSphere(pos, 0.02f);
		}
	}
}
