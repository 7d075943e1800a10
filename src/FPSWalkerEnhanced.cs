/*
 * Moves a CharacterController on each physics step, using player axes or bot inputs. It handles
 * sliding on slopes, jumping, an airborne jetpack, gravity, decaying external pushes and getting
 * unstuck against walls. FixedUpdate builds moveDirection, calls Move, and keeps the CollidedBelow
 * flag as grounded for the next step; Update only toggles between walk and run speed. Jetpack
 * changes are broadcast with SendMessage, jumps go out through GameFacade's event controller, and
 * horizontal input drives MouseLook.skew.
 */
using UnityEngine;

/// <summary>
/// Attach this script as a parent to the player's camera for
/// WASD style movement. Includes ground detection.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FPSWalkerEnhanced : MonoBehaviour
{
	public float walkSpeed = 6.0f;
	public float runSpeed = 11.0f;
	public bool limitDiagonalSpeed = true;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public float fallingDamageThreshold = 10.0f;
	public float slideSpeed = 12.0f;
	public float airControlMultiply = 0.2f;
	/// <summary>
	/// This downward push is applied while grounded so the controller follows descending slopes
	/// instead of hopping off them.
	/// </summary>
	public float antiBumpFactor = .75f;
	/// <summary>
	/// This is the number of grounded physics steps with Jump released that must pass before
	/// another jump is allowed.
	/// </summary>
	public int antiBunnyHopFactor = 1;
	public bool toggleRun = false;
	public bool slideWhenOverSlopeLimit = false;
	public bool slideOnTaggedObjects = false;
	public bool airControl = false;
	private Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// This holds the raw local-space input, rewritten on every FixedUpdate.
	/// </summary>
	public Vector3 inputMoveDirection = Vector3.zero;
	public bool useJetpack = false;
	private bool jetpackActivated = false;
	public float jetpackSpeedHeight = 1f;
	public float jetpackSpeed = 2f;
	/// <summary>
	/// This holds the CollidedBelow flag from the previous Move, so the ground logic always uses
	/// the state from the last step.
	/// </summary>
	private bool grounded = false;
	private CharacterController controller;
	private Transform myTransform;
	private float speed;
	private RaycastHit hit;
	private float fallStartLevel;
	private bool falling;
	private float slideLimit;
	private float rayDistance;
	private Vector3 contactPoint;
	/// <summary>
	/// This is cleared while sliding, which turns off air control after sliding off a ledge.
	/// </summary>
	private bool playerControl = false;
	private int jumpTimer;
	public bool isBot = false;
	/// <summary>
	/// Bot inputs are used once per FixedUpdate and then zeroed, so a bot must set them again
	/// before every step.
	/// </summary>
	public float botInputX = 0;
	public float botInputY = 0;

	private bool isMoving = false;
	private bool isMovingForward = false;
	private bool isMovingBackward = false;

	public float speedMultiplier = 1f;

	Vector3 airMoveDirection = Vector3.zero;

   	/// <summary>
   	/// This is added to moveDirection on every step. Its y part is then cleared, and its horizontal
   	/// part is divided by 1.1.
   	/// </summary>
   	public Vector3 externalVelocity = Vector3.zero;
	
	public void ResetSpeed()
    {
        moveDirection = Vector3.zero;
        externalVelocity = Vector3.zero;
    }
	
    /// <summary>
    /// This keeps upward vertical speed but drops falling speed, along with all horizontal motion.
    /// </summary>
    public void ResetXZSpeed()
    {
        moveDirection.x = 0f;
        moveDirection.z = 0f;
        if (moveDirection.y < 0)
        {
            moveDirection.y = 0;
        }
        externalVelocity.x = 0f;
        externalVelocity.z = 0f;
    }

    public void AddExternalVelocity(Vector3 velocity)
    {
        externalVelocity += velocity;
    }

    void Start()
	{
		controller = GetComponent<CharacterController>();
		myTransform = transform;
		speed = walkSpeed;
		// This is how far the ground ray reaches from the centre; a height of 2 and a radius of
		// 0.5 give 1.5.
		rayDistance = controller.height * .5f + controller.radius;
		slideLimit = controller.slopeLimit - .1f;
		// Starting the timer at the factor allows the first jump straight away.
		jumpTimer = antiBunnyHopFactor;
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	public bool IsMoving()
	{
		return isMoving;
	}

	public bool IsMovingForward()
	{
		return isMoving && isMovingForward;
	}

	public bool IsMovingBackward()
	{
		return isMoving && isMovingBackward;
	}

	/// <summary>
	/// The jetpack enable, disable, activate and deactivate methods send their message only when
	/// the state actually changes.
	/// </summary>
	public void EnableJetpack()
	{
		if (!useJetpack)
		{
			useJetpack = true;
			gameObject.SendMessage("OnJetpackEnabled");
		}
	}

	public void DisableJetpack()
	{
		if (useJetpack)
		{
			useJetpack = false;
			gameObject.SendMessage("OnJetpackDisabled");
		}
	}

	public void ActivateJetpack()
	{
		if (!jetpackActivated)
		{
			jetpackActivated=true;
			gameObject.SendMessage("OnJetpackActivated");
		}
	}

	public void DeactivateJetpack()
	{
		if (jetpackActivated)
		{
			// Turning the jetpack off also throws away any pending external push.
			externalVelocity=Vector3.zero;
			jetpackActivated=false;
			gameObject.SendMessage("OnJetpackDeactivated");
		}
	}

	public bool IsJetpackActivated()
	{
		return jetpackActivated;
	}

    void FixedUpdate()
	{
		airMoveDirection = Vector3.zero;
		// Bot inputs skip speedMultiplier; player axes are scaled by it.
		float inputX = isBot ? botInputX :Input.GetAxis("Horizontal") * speedMultiplier;
		float inputY = isBot ? botInputY: Input.GetAxis("Vertical") * speedMultiplier;

		// The camera skew is three times stronger while the jetpack is firing.
		MouseLook.skew = -inputX*(jetpackActivated ? 3 : 1);

		botInputX = 0;botInputY=0;

		// If both horizontal and vertical are used simultaneously, limit speed (if allowed), so the total doesn't exceed normal move speed
		            
		inputMoveDirection = new Vector3(inputX, 0, inputY);
		
		// When both axes are pressed, each is scaled by about 1/sqrt(2): input (1,1) becomes
		// (0.7071, 0.7071), which has a length of about 1.
		float inputModifyFactor = (inputX != 0.0f && inputY != 0.0f && limitDiagonalSpeed) ? .7071f : 1.0f;

		if (grounded)
		{
			// Landing always switches off an active jetpack.
			DeactivateJetpack();
			bool sliding = false;
			// This casts down from the centre. If the ray misses, for example over an edge, the
			// cast is made again from just above the last contact point.
			if(Physics.Raycast(myTransform.position, -Vector3.up, out hit,  rayDistance))
			{
				if(Vector3.Angle(hit.normal, Vector3.up) > slideLimit)
					sliding = true;
			}
			else
			{
				Physics.Raycast(contactPoint + Vector3.up, -Vector3.up, out hit);
				if(Vector3.Angle(hit.normal, Vector3.up) > slideLimit)
					sliding = true;
			}
			
			// This checks for fall damage on the first grounded step. A start at y 30, a landing
			// at y 15 and a threshold of 10 report 15 units.
			if(falling)
			{
				falling = false;
				if(myTransform.position.y < fallStartLevel - fallingDamageThreshold)
					FallingDamageAlert (fallStartLevel - myTransform.position.y);
			}
			// Without toggleRun, the grounded speed is always runSpeed; walkSpeed is reached only
			// through the toggle in Update.
			if(!toggleRun)
				speed = runSpeed;
			// If sliding (and it's allowed), or if we're on an object tagged "Slide", get a vector pointing down the slope we're on
			if( (sliding && slideWhenOverSlopeLimit) || (slideOnTaggedObjects && hit.collider.tag == "Slide"))
			{
				// Flipping the normal's y and orthonormalising it against the normal gives a unit
				// vector down the slope, which is then scaled by slideSpeed.
				Vector3 hitNormal = hit.normal;
				moveDirection = new Vector3(hitNormal.x, -hitNormal.y, hitNormal.z);
				Vector3.OrthoNormalize (ref hitNormal, ref moveDirection);
				moveDirection *= slideSpeed;
				if (moveDirection.y > 0)
					moveDirection.y = 0;
				playerControl = false;
			}
			// Otherwise recalculate moveDirection directly from axes, adding a bit of -y to avoid bumping down inclines
			else
			{
				// The downward bump is multiplied by speed as well; an antiBumpFactor of 0.75 at
				// speed 11 gives y = -8.25.
				moveDirection = new Vector3(inputX * inputModifyFactor, -antiBumpFactor, inputY * inputModifyFactor);
				moveDirection = myTransform.TransformDirection(moveDirection) * speed;
				playerControl = true;
			}
			// Jump! But only if the jump button has been released and player has been grounded for a given number of frames
			if(!Input.GetButton("Jump"))
				jumpTimer++;
			else if(jumpTimer >= antiBunnyHopFactor)
			{
				// Jump works only after it has been released for antiBunnyHopFactor grounded
				// steps, so holding it down never jumps again on landing.
				GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_PLAYER_JUMP, transform.position));
				moveDirection.y = jumpSpeed;
				jumpTimer = 0;
			}
		}
		else
		{
			// In the air, the jetpack fires while Jump is held and stops when Jump is released or
			// the jetpack is disabled.
			if (useJetpack)
			{
				if (Input.GetButton("Jump") && !jetpackActivated)
					ActivateJetpack();

				if (jetpackActivated && !Input.GetButton("Jump"))
					DeactivateJetpack();
			}
			else
			if (jetpackActivated)
				DeactivateJetpack();

			if (jetpackActivated)
			{
				// Every jetpack component is multiplied by speed; the defaults at speed 11 rise at
				// 11 units per second.
				moveDirection = new Vector3(inputX * inputModifyFactor * jetpackSpeed, jetpackSpeedHeight, inputY * inputModifyFactor * jetpackSpeed);
				moveDirection = myTransform.TransformDirection(moveDirection) * speed;
				playerControl = true;

			}
			else
			{
				// If we stepped over a cliff or something, set the height at which we started falling
				if (!falling)
				{
					// The fall height is recorded only on the first airborne step without the
					// jetpack.
					falling = true;
					fallStartLevel = myTransform.position.y;
				}
				// Air control goes into a separate vector that is zeroed on each step and added
				// only at Move, so it never builds up in moveDirection.
				if(airControl && playerControl)	
				{					
					airMoveDirection.x = inputX * speed * inputModifyFactor * airControlMultiply;
					airMoveDirection.z = inputY * speed * inputModifyFactor * airControlMultiply;
					airMoveDirection = myTransform.TransformDirection(airMoveDirection);
				}
			}
		}

		// While the jetpack fires, gravity is skipped, so the vertical speed stays at the jetpack
		// value.
		if (!jetpackActivated)
			moveDirection.y -= gravity * Time.deltaTime;

		// Move the controller
		
		moveDirection += externalVelocity;
		 // Each push is applied vertically only once. Horizontally it decays by 1.1 on every step:
		 // 10 becomes 9.09, then 8.26.
		 externalVelocity.y = 0;
        externalVelocity /= 1.1f;

        isMoving = inputX != 0.0f || inputY != 0.0f;
        isMovingForward = inputY > 0.0f;
        isMovingBackward = inputY < 0.0f;
		
		RaycastHit sideHit;
		sideHit=new RaycastHit();
		// This sphere cast, one unit up and along the horizontal move, finds what blocks the
		// controller so the later step can check its layer.
		Physics.SphereCast(transform.position+Vector3.up*1,0.51f,new Vector3(moveDirection.x,0,moveDirection.z),out sideHit);
		
		Vector3 pos = transform.position;
		
		var controllerFlags =controller.Move((moveDirection+ airMoveDirection)* Time.deltaTime);
		
		// This flag decides which branch runs on the next FixedUpdate.
		grounded = (controllerFlags & CollisionFlags.CollidedBelow) != 0;
		
		// If the controller is grounded, pushing into a side, and did not move at all, and the
		// blocker is on the "Map" layer, it is lifted by 0.05 and moved again.
		if(isMoving && grounded && (controllerFlags&CollisionFlags.Sides) != 0 && pos==transform.position)
		{
			if(sideHit.collider!=null)
				if(sideHit.collider.gameObject.layer==LayerMask.NameToLayer("Map"))
				{
					transform.position+=Vector3.up*.05f;
					controller.Move((moveDirection+ airMoveDirection)* Time.deltaTime);
				}
		}

		// If the controller is grounded and touching no side or ceiling but moved less than 0.01,
		// it is shifted horizontally by setting the transform directly, which bypasses controller
		// collision.
		if(isMoving && grounded && (controllerFlags&CollisionFlags.Sides) == 0 && (controllerFlags&CollisionFlags.Above) == 0) // fix slope jump bug
		{
			if((pos-transform.position).magnitude<.01)
			{
				moveDirection = new Vector3(inputX * inputModifyFactor, -antiBumpFactor, inputY * inputModifyFactor);
				moveDirection = myTransform.TransformDirection(moveDirection) * speed;
				Debug.Log(moveDirection);

				transform.position += (new Vector3(moveDirection.x, 0, moveDirection.z)) * Time.deltaTime;
			}
		}

		// When it hits a ceiling, upward speeds are cleared so a jump or push does not keep
		// pressing against it.
		if ((controllerFlags & CollisionFlags.Above) != 0)
		{
			if (externalVelocity.y > 0)
				externalVelocity.y = 0;

			if (moveDirection.y > 0)
				moveDirection.y = 0;
		}
	}

	void Update()
	{
		// If toggleRun is enabled, the Run button switches between walking and running speed while grounded
		if(toggleRun && grounded && Input.GetButtonDown("Run"))
			 speed = (speed == walkSpeed ? runSpeed : walkSpeed);
	}

	/// <summary>
	/// This stores the contact point that the ground check uses as its fallback raycast origin.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		contactPoint = hit.point;
	}
	
	void OnDrawGizmos()
	{
			
	}

	/// <summary>
	/// This only prints the fall distance; no damage is applied here.
	/// </summary>
	void FallingDamageAlert (float fallDistance)
	{
		print ("Ouch! Fell " + fallDistance + " units!");   
	}
}
