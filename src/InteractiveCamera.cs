/*
 * Drives the main camera, which looks toward the origin from z = -8. A two-finger pinch zooms by
 * changing orthographicSize within 1 to 5. A three-finger drag pans, and panning slows as the
 * target nears a screen edge. Position and size are saved into SceneState and restored after the
 * first heart scene. reset goes back to the start position with size 3. Touch input is read in
 * FixedUpdate.
 */
using UnityEngine;

public class InteractiveCamera : MonoBehaviour, SceneStateCaching
{
	public Transform target;
	
	private float distance = 8.0f;
	private float minOrthoCameraSize = 1f;
	private float maxOrthoCameraSize = 5.0f;
	private float orthoZoomSpeed = 0.0125f;
	private float orthoPanSpeed = 0.025f;
	/// <summary>
	/// Pixel margin inside each screen edge; panning that moves the target further into this margin
	/// is slowed.
	/// </summary>
	private float panBuffer = 200f;
	private float panXMinLimit;
	private float panXMaxLimit;
	private float panYMinLimit;
	private float panYMaxLimit;
	private float absolutePanXMinLimit;
	private float absolutePanXMaxLimit;
	private float absolutePanYMinLimit;
	private float absolutePanYMaxLimit;
	private bool zoomBegan;
	private float orthoSizeBeforeZoom;
	private Vector2 xyBeforeZoom;

	void Start ()
	{
		transform.position = new Vector3(0,0,-distance);
		// From the second heart scene on, the saved camera state overrides the default position
		// just set.
		loadStateForNewScene();
		
		// Limits come from the screen size at Start. For example, 1920×1080 gives x limits of 200
		// to 1720 and y limits of 200 to 880.
		panXMinLimit = 0 + panBuffer;
		panXMaxLimit = Screen.width - panBuffer;
		panYMinLimit = 0 + panBuffer;
		panYMaxLimit = Screen.height - panBuffer;
		
		absolutePanXMinLimit = 0;
		absolutePanXMaxLimit = Screen.width;
		absolutePanYMinLimit = 0;
		absolutePanYMaxLimit = Screen.height;
		
		// The background colour is parsed from an HTML hex string.
		Color color = new Color();
		ColorUtility.TryParseHtmlString("#D5F1F6", out color);
		Camera cam = GetComponent<Camera>();
		cam.backgroundColor = color;
	}
	
	public void saveStateForNewScene ()
	{
		SceneState.Instance().cameraPosition = GetComponent<Camera>().transform.position;
		SceneState.Instance().cameraOrthoSize = GetComponent<Camera>().orthographicSize;
	}
	
	public void loadStateForNewScene ()
	{
		SceneState sceneState = SceneState.Instance();
		
		// The view is carried over only after the first heart scene.
		if (!sceneState.isFirstScene && !sceneState.isFirstHeartScene)
		{
			transform.position = sceneState.cameraPosition;
			GetComponent<Camera>().orthographicSize = sceneState.cameraOrthoSize;
		}
	}
	
	public void reset ()
	{
		transform.position = new Vector3(0,0,-distance);
		GetComponent<Camera>().orthographicSize = 3.0f;
	}

	void FixedUpdate ()
	{
		switch(Input.touchCount)
		{
		case 2:
			// Captures the camera position and size once per pinch; any other touch count clears
			// the flag so the next pinch captures fresh values.
			if(!zoomBegan)
			{
				xyBeforeZoom = transform.position;
				orthoSizeBeforeZoom = GetComponent<Camera>().orthographicSize;
				zoomBegan = true;
			}
			handleTouch(Input.GetTouch(0), Input.GetTouch(1));
			break;
		case 3:
			zoomBegan = false;
			handleTouch(Input.GetTouch(0), Input.GetTouch(1), Input.GetTouch(2));
			break;
		default:
			zoomBegan = false;
			break;
		}
	}
	
	void handleTouch (Touch touch1, Touch touch2)
	{
		if(touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
		{
			// Each finger's previous position is its current position minus this frame's movement.
			Vector2 prevTouchPos1 = touch1.position - touch1.deltaPosition;
			Vector2 prevTouchPos2 = touch2.position - touch2.deltaPosition;

			float curZoomMag = (touch1.position - touch2.position).magnitude;
			float prevZoomMag = (prevTouchPos1 - prevTouchPos2).magnitude;

			// Positive when the fingers spread apart, which lowers orthographicSize, so the view
			// zooms in.
			float zoomDelta = curZoomMag - prevZoomMag;

			performZoomWithDelta(zoomDelta);
		}
	}

	void performZoomWithDelta (float zoomDelta)
	{
		// For example, spreading by 40 px lowers the size by 40 × 0.0125 = 0.5, clamped to the
		// range 1 to 5.
		GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize - (zoomDelta * orthoZoomSpeed), minOrthoCameraSize, maxOrthoCameraSize);
		
		// The position is moved only for pinches that began above size 2.
		if(orthoSizeBeforeZoom > 2)
		{
			float dZoomBeforeMin = GetComponent<Camera>().orthographicSize - minOrthoCameraSize;
			float dZoomRangeMaxMin = orthoSizeBeforeZoom - minOrthoCameraSize;
		
			if(dZoomRangeMaxMin == 0)
				dZoomRangeMaxMin = -1;
				
			// The multiplier is the share of the zoom range used since the pinch began. Starting
			// at 5 and now at 3 gives 1 − 2/4 = 0.5, so the camera sits halfway between its start
			// xy and the origin. At size 1 it reaches the origin. Zooming out past the start gives
			// a negative multiplier, which is halved.
			float zoomOffsetMult = 1f - dZoomBeforeMin / dZoomRangeMaxMin;

			if(zoomOffsetMult < 0)
				zoomOffsetMult = zoomOffsetMult * 0.5f;
			
			Vector3 posOffset = xyBeforeZoom - xyBeforeZoom * zoomOffsetMult;
			// Keeps the current depth, because only x and y are scaled.
			posOffset.z = transform.position.z;
			transform.position = posOffset;
		}
	}

	void handleTouch (Touch touch1, Touch touch2, Touch touch3)
	{	
		if(touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved && touch3.phase == TouchPhase.Moved)
		{
			// Averages the three fingers' movement; the camera moves opposite to the drag.
			float xDelta = (touch1.deltaPosition.x + touch2.deltaPosition.x + touch3.deltaPosition.x) / 3f;
			float yDelta = (touch1.deltaPosition.y + touch2.deltaPosition.y + touch3.deltaPosition.y) / 3f;

			performPanWithDelta(new Vector3(-xDelta, -yDelta, 0));
		}
	}
	
	void performPanWithDelta (Vector3 deltaVector)
	{
		Vector3 panDeltaVector = new Vector3();
		float yPanMult = orthoPanSpeed;
		float xPanMult = orthoPanSpeed;
		
		// The target's screen position decides whether panning toward an edge is slowed.
		Vector3 worldToScreenPoint = GetComponent<Camera>().WorldToScreenPoint(target.position);
		
		// Going out of left edge boundry -- buffer
		if(worldToScreenPoint.x < panXMinLimit && Mathf.Sign(deltaVector.x) == 1f)
		{
			// For example, with the target at x = 100 and a 200 px margin, the speed becomes speed
			// × (1 − (−100/−200)) = 0.5 × speed. At x = 0 it falls to zero.
			xPanMult = orthoPanSpeed * (1 - ((worldToScreenPoint.x - panXMinLimit) / (absolutePanXMinLimit - panXMinLimit)));
		}
		// Going out of right edge boundry -- buffer
		else if(worldToScreenPoint.x > panXMaxLimit && Mathf.Sign(deltaVector.x) == -1f)
		{
			xPanMult = orthoPanSpeed * (1 - ((worldToScreenPoint.x - panXMaxLimit) / (absolutePanXMaxLimit - panXMaxLimit)));
		}
		
		// Going out of bottom edge boundry -- buffer
		if(worldToScreenPoint.y < panYMinLimit && Mathf.Sign(deltaVector.y) == 1f)
		{
			yPanMult = orthoPanSpeed * (1 - ((worldToScreenPoint.y - panYMinLimit) / (absolutePanYMinLimit - panYMinLimit)));
		}
		// Going out of top edge boundry -- buffer
		else if(worldToScreenPoint.y > panYMaxLimit && Mathf.Sign(deltaVector.y) == -1f)
		{
			yPanMult = orthoPanSpeed * (1 - ((worldToScreenPoint.y - panYMaxLimit) / (absolutePanYMaxLimit - panYMaxLimit)));
		}

		// Scaled by size/5, so a drag at size 1 moves the camera one fifth as far as at size 5.
		panDeltaVector.x = (deltaVector.x * xPanMult) * (GetComponent<Camera>().orthographicSize / maxOrthoCameraSize);
		panDeltaVector.y = (deltaVector.y * yPanMult) * (GetComponent<Camera>().orthographicSize / maxOrthoCameraSize);
		
		transform.Translate(panDeltaVector, Space.Self);
	}
}
