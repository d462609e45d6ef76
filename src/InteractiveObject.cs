/*
 * Rotates the model from touch input. A one-finger drag turns it about world X and Y, at a rate
 * scaled by screen size, density and a factor picked by DPI. A fast enough release starts a short
 * deceleration. A two-finger twist turns it about world Z. reset can animate back to the start
 * rotation. After each step it asks ModelSlice to update the slice and IOSCommunicator to refresh
 * interest points. Rotation is saved to SceneState and restored after the first heart scene.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour, SceneStateCaching
{
	private ModelSlice sliceScript;
	private bool isRotatingToSlicePoint = false;
	private Quaternion preAnimateRotation;
	private Quaternion postAnimateRotation;
	/// <summary>
	/// Progress from 0 to 1, shared by the animation and the deceleration; each resets it when it
	/// starts.
	/// </summary>
	private float time;
	private Vector2 velocity;
	private bool isUserRotating;
	private bool isDecelerating;
	/// <summary>
	/// Captured before saved state is applied, so reset returns to the scene's authored rotation.
	/// </summary>
	private Quaternion initialRotation;
	
	private IOSCommunicator iosCommunicator;
	private float turnAngleDelta;
	private Vector2 velocityAtStart;

	void Start ()
	{
		sliceScript = GetComponent<ModelSlice>();
		iosCommunicator = GameObject.FindGameObjectWithTag("IOSCommunicator").GetComponent<IOSCommunicator>();
		
		initialRotation = transform.rotation;
		
		loadStateForNewScene();
	}
	
	public void saveStateForNewScene ()
	{
		SceneState.Instance().objectRotation = transform.rotation;
	}
	
	public void loadStateForNewScene ()
	{
		SceneState sceneState = SceneState.Instance();
		
		if (!sceneState.isFirstScene && !sceneState.isFirstHeartScene)
		{
			transform.rotation = sceneState.objectRotation;
		}
	}
	
	public void reset (bool animated)
	{
		if (animated)
		{
			animateToRotation(initialRotation);
		}
		else
		{
			transform.rotation = initialRotation;
		}
	}
	
	public void animateToRotation (Quaternion newRotation)
	{
		preAnimateRotation = transform.rotation;
		postAnimateRotation = newRotation;
		time = 0;
		isRotatingToSlicePoint = true;
	}
	
	void beginDeceleration ()
	{
		time = 0;
		isDecelerating = true;
		isUserRotating = false;
	}
	
	void endDeceleration ()
	{
		isDecelerating = false;
		// Also runs on every touch Began, which sets isUserRotating and so enables the fling check
		// on release.
		isUserRotating = true;
	}
	
	void Update ()
	{
		if (isRotatingToSlicePoint)
		{
			// Time advances 1.25 per second, so the animation takes about 0.8 s.
			float delta = sampleSmoothCurve(time);
	    	transform.rotation = Quaternion.Slerp(preAnimateRotation, postAnimateRotation, delta);
			sliceScript.updateSliceRotation();
			iosCommunicator.updatePOIsFromModelRotate();
	    	
	    	if (time >= 1f)
			{
				isRotatingToSlicePoint = false;
			}
			else
			{
	    		time += Time.smoothDeltaTime * 1.25f;	
			}	
		}
		else if (isDecelerating)
		{
			// Time advances 4 per second, about 0.25 s in all. At time 0.5 the curve gives 0.75,
			// so velocity is 25% of its release value.
			float delta = sampleParabolicCurve(time);
			velocity = Vector2.Lerp(velocityAtStart, Vector2.zero, delta);
			this.performRotate();
	    	
	    	if (time >= 1f)
			{
				endDeceleration();
			}
			else
			{
				time += Time.smoothDeltaTime * 4f;
			}	
		}
	}
	
	// Parabolic function f(x)=−x^2+2x
	float sampleParabolicCurve (float x)
	{
	   // Rises from 0 to 1 with the steepest slope at the start, so the fling slows fastest at
	   // first.
	   return -Mathf.Pow(x, 2) + 2*x;
	}
	
	float sampleSmoothCurve (float x)
	{
	   // Eases in and out with a value of 0.5 at the midpoint. For example, x = 0.25 gives 0.0625
	   // / (0.0625 + 0.5625) = 0.1.
	   return Mathf.Pow(x, 2)/(Mathf.Pow(x, 2)+Mathf.Pow(1-x, 2));
	}
	
	void LateUpdate ()
	{
		// Runs in LateUpdate; touch counts other than 1 or 2 are ignored.
		switch(Input.touchCount)
		{
		case 1:
			handleTouch(Input.GetTouch(0));
			break;
		case 2:
			handleTouch(Input.GetTouch(0), Input.GetTouch(1));
			break;
		}
	}
	
	void handleTouch (Touch touch)
	{
		switch(touch.phase)
		{
		// A new touch stops any rotation animation or fling.
		case TouchPhase.Began:
			isRotatingToSlicePoint = false;
			endDeceleration();
			break;
		case TouchPhase.Moved:
			float multFactor = 0;
			int screenHeight = Screen.height;
			int screenWidth = Screen.width;

			float screenDensity = DisplayMetricsAndroid.Density;

			// Each listed DPI value picks its own multiplier; any other value uses 150.
			switch(DisplayMetricsAndroid.DensityDPI)
			{
			case 120:
				multFactor = 1200;
				break;
			case 160:
				multFactor = 1000;
				break;
			case 240:
				multFactor = 700;
				break;
			case 320:
				multFactor = 500;
				break;
			case 400:
				multFactor = 350;
				break;
			case 480:
				multFactor = 200;
				break;
			case 640:
				multFactor = 100;
				break;
			case 213:
				multFactor = 400;
				break;
			default:
				multFactor = 150;
				break;
			}

			// For example, a 20 px drag on a 1080 px wide screen with density 3 and DPI 480 gives
			// 20/1080 × 3 × 200 ≈ 11.1 degrees this frame.
			velocity = new Vector2((touch.deltaPosition.x / screenWidth * screenDensity), (touch.deltaPosition.y / screenHeight * screenDensity)) * multFactor;

			performRotate();
			break;
		case TouchPhase.Ended:
			// A fling starts only if either velocity component reaches 6 or more in size.
			if(isUserRotating && (velocity.x >= 6 || velocity.x <= -6 || velocity.y >= 6 || velocity.y <= -6))
			{
				velocityAtStart = velocity;
				beginDeceleration();
			}
			break;
		}
	}

	void handleTouch (Touch touch1, Touch touch2)
	{
		float currentTouchAngle = Angle(touch1.position, touch2.position);
		float prevTouchAngle = Angle(touch1.position - touch1.deltaPosition, touch2.position - touch2.deltaPosition);
		
		// DeltaAngle gives the signed shortest difference, from −180 to 180, so crossing the 0/360
		// boundary does not jump.
		turnAngleDelta = Mathf.DeltaAngle(prevTouchAngle, currentTouchAngle);
		
		if(Mathf.Abs(turnAngleDelta) > 0)
		{
			// The twist is amplified by a fixed factor before being applied about world Z.
			turnAngleDelta *= 1.5707964f;
			Vector3 rotationVector = new Vector3(0, 0, turnAngleDelta);
			transform.Rotate(rotationVector, Space.World);
			sliceScript.updateSliceRotation();
			iosCommunicator.updatePOIsFromModelRotate();
		}
	}

	private static float Angle (Vector2 pos1, Vector2 pos2)
	{
	    // Returns the angle from +x to the vector pos1→pos2, from 0 to 360. Here cross.z equals
	    // −from.y, so a downward vector such as (0, −1) gives 360 − 90 = 270.
	    Vector2 from = pos2 - pos1;
	    Vector3 to = new Vector2(1,0);
	 
	    float result = Vector2.Angle(from, to );
	    Vector3 cross = Vector3.Cross(from, to);
	 
	    if(cross.z > 0)
	    {
	        result = 360f - result;
	    }
	    
	    return result;
	}

	void performRotate ()
	{
		// velocity.y turns the model about world X and −velocity.x about world Y, in degrees per
		// call.
		transform.Rotate(new Vector3(velocity.y, -velocity.x), Space.World);
		sliceScript.updateSliceRotation();
		iosCommunicator.updatePOIsFromModelRotate();
	}
}
