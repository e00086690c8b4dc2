/*
 * Gives an object a velocity that is integrated by hand and moved through Controller2D instead of
 * a Rigidbody. Each physics step it adds gravity, zeroes or corrects the vertical speed from the
 * collision flags left by the previous Move, and then asks Controller2D to move by velocity times
 * delta time. Other scripts steer it through the setters and adders.
 */
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
[RequireComponent(typeof(RaycastController))]
public class PhysicsObject_Raycast : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance; each object scales it with its own multiplier.
	/// </summary>
	public static float gravity = -125;

	protected float			defaultGravityMultiplier;
	[SerializeField]
	protected float			currentGravityMultiplier = 1;

	protected Vector2		previousVelocity;
	protected Vector2       currentVelocity;

	protected RaycastController raycastCont;
	protected Controller2D cont2D;

	public float DefaultGravityMultiplier
	{
		get { return defaultGravityMultiplier; }
	}

	public float CurrentGravityMultiplier
	{
		get { return currentGravityMultiplier; }
	}

	public Vector2 PreviousVelocity
	{
		get { return previousVelocity; }
	}

	public Vector2 CurrentVelocity
	{
		get { return currentVelocity; }
	}

	protected virtual void Awake()
	{
		cont2D          = GetComponent<Controller2D>();
		raycastCont		= GetComponent<RaycastController>();
		// The serialized multiplier at Awake becomes the default that DefaultGravityMultiplier
		// reports.
		defaultGravityMultiplier = currentGravityMultiplier;
	}

	protected virtual void FixedUpdate()
	{
		currentVelocity.y		+= gravity * currentGravityMultiplier * Time.deltaTime;

		// These flags come from the previous step's Move, because RaycastController's collision
		// info is reset and refilled only inside Move.
		if (raycastCont.collisionsInfo.above || raycastCont.collisionsInfo.below)
		{
			if (raycastCont.collisionsInfo.slidingDownSlope)
			{
				// Adds back part of the gravity just applied, scaled by the slope normal's y: with
				// a normal y of 0.5, half of this step's gravity is undone.
				currentVelocity.y += raycastCont.collisionsInfo.slopeNormal.y * -(gravity * currentGravityMultiplier) * Time.deltaTime;

			}
			else
			{
				// Without this, fall speed would keep growing while standing on ground or pressing
				// into a ceiling.
				currentVelocity.y = 0;
			}
		}

		cont2D.Move(currentVelocity * Time.deltaTime);
	}

    public void SetGravityMultiplier(float newVal)
    {
        currentGravityMultiplier = newVal;
    }

    public void SetVelocity(Vector2 newVel)
    {
        currentVelocity = newVel;
    }

    public void SetVelocity(float newXVel, float newYVel)
    {
        // Only this overload records previousVelocity; the other setters and adders leave it
        // unchanged.
        previousVelocity = currentVelocity;

        currentVelocity.x = newXVel;
        currentVelocity.y = newYVel;
    }

    public void SetXVel(float newXVel)
    {
        currentVelocity.x = newXVel;
    }

    public void SetYVel(float newYVel)
    {
        currentVelocity.y = newYVel;
    }

    public void AddXVel(float velXToAdd)
    {
        currentVelocity.x += velXToAdd;
    }

    public void AddYVel(float velYToAdd)
    {
        currentVelocity.y += velYToAdd;
    }

    public float GetXVel()
    {
        return currentVelocity.x;
    }

    public float GetYVel()
    {
        return currentVelocity.y;
    }
}
