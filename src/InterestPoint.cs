/*
 * Draws a labelled marker for one point on the model. Each LateUpdate, while in sight, it picks
 * the normal or enhanced texture and decides whether the label sits left or right. It also
 * computes the screen start and end of the leader line, then turns the icon quad to face the
 * camera. OnGUI draws a capped background strip and the title at the line's end. checkVisibility
 * marks the point out of sight when a collider lies between it and the camera.
 */
using System;
using UnityEngine;

[Serializable]
public class InterestPoint : MonoBehaviour
{
	private const int CapYOffset = 0;
	
	public GameObject textureQuad;
	
	public Texture normalPoi = null;
	
	public Texture enhancedPoi = null;
	
	public float lineScreenPercentage = 0.1f;
	
	public string title = string.Empty;
	
	private int CapWidth = 4;
	private int CapHeight = 32;
	
	public bool enhanced = false;
	
	public bool isOutOfSight = false;
	
	public Texture leftCap;
	public Texture rightCap;
	public Texture fill;
	
	public Vector3 startViewportVector;
	public Vector3 endViewportVector;
	public Vector3 startScreenVector;
	public Vector3 endScreenVector;

	/// <summary>
	/// +1 places the label to the right of the point and −1 to the left.
	/// </summary>
	private int sign;

	/// <summary>
	/// Shared by all instances; each instance's Start parses them again.
	/// </summary>
	private static Color textColor;
	private static Color backgroundColor;

	void Start ()
	{
		backgroundColor = new Color();
		ColorUtility.TryParseHtmlString("#D5F1F6CC", out backgroundColor);
		textColor = new Color();
		ColorUtility.TryParseHtmlString("#003139FF", out textColor);
	}

	void LateUpdate ()
	{
		if (!isOutOfSight)	{
			if (enhanced)		textureQuad.GetComponent<Renderer>().material.mainTexture = enhancedPoi;
			else				textureQuad.GetComponent<Renderer>().material.mainTexture = normalPoi;
			
			// Points on or right of their parent's x get right-side labels, unless camera rotation
			// flips them.
			sign = (transform.parent.position.x <= transform.position.x) ? 1 : -1;
			
			Vector3 eulerRot = Camera.main.transform.rotation.eulerAngles;
			float yRotationInDegrees = eulerRot.y;
			float zRotationInDegrees = Camera.main.transform.rotation.eulerAngles.z;
			
			// A camera yaw between 90 and 270, or a roll of 180 or more, mirrors screen x, so the
			// side is flipped.
			if (yRotationInDegrees > 90 && yRotationInDegrees < 270)
				sign *= -1;
			
			if (zRotationInDegrees >= 180)
				sign *= -1;
				
			startViewportVector = Camera.main.WorldToViewportPoint(transform.position);
			startScreenVector = Camera.main.ViewportToScreenPoint(startViewportVector);
			
		    float size = textureQuad.GetComponent<MeshRenderer>().material.mainTexture.width;
		    // For example, a 64 px texture at size 3 gives (32 × 0.75)/3 = 8 px, so the line
		    // starts 7 px out from the point.
		    float dPixels = ((size / 2) * 0.75f) / Camera.main.orthographicSize;
		    startScreenVector.x += sign * (dPixels - 1);

			// The line end lies lineScreenPercentage of the viewport width away on the label's
			// side.
			endViewportVector = startViewportVector + Vector3.right * sign * lineScreenPercentage;
			endScreenVector = Camera.main.ViewportToScreenPoint(endViewportVector);
		}

		// LookAt, then a 180° turn about X, makes the quad face the camera; this runs even while
		// out of sight.
		textureQuad.transform.LookAt(Camera.main.transform.position);
		textureQuad.transform.Rotate(180, 0, 0);
	}
	
	public void checkVisibility(Plane visibilityPlane = new Plane())
	{
		// Any collider crossed on the line from the camera to the point hides the marker.
		isOutOfSight = Physics.Linecast(Camera.main.transform.position, transform.position);
	}
	
	public void OnGUI ()
	{	
		if (!isOutOfSight)
		{
			// These values replace the field initialisers on every GUI pass.
			CapWidth = 8;
			CapHeight = 38;
			if (DisplayMetricsAndroid.ScaledDensity <= 2.0f)
			{
				GUI.skin.label.fontSize = 26;
			}
			else
			{
				GUI.skin.label.fontSize = 30;
			}
			
			Vector3 guiPosition = endScreenVector;
			guiPosition.x += sign * (CapWidth-1);
			
			Vector2 textSize = GUI.skin.label.CalcSize(new GUIContent(title));
			// Bold labels are measured with the bold markup, so the background matches their
			// width.
			if (enhanced)
			{
				textSize = GUI.skin.label.CalcSize(new GUIContent("<b>" + title + "</b>"));
			}
			// Left-side labels are shifted so the text ends at the line's end.
			if (sign == -1)
			{
				guiPosition.x -= textSize.x;
			}
			
			// GUI y runs down from the top while screen y runs up, so it is flipped and the label
			// is centred vertically.
			guiPosition.y = Camera.main.pixelHeight-guiPosition.y;
			guiPosition.y -= textSize.y/2;	

			// The background is drawn as left cap, fill and right cap, tinted with the background
			// colour.
			GUI.color = backgroundColor;
			
			Rect leftRect = new Rect(guiPosition.x - CapWidth, guiPosition.y, CapWidth, CapHeight);
			GUI.DrawTexture(leftRect, leftCap);
	
			Rect rightRect = new Rect(guiPosition.x + textSize.x, guiPosition.y, CapWidth, CapHeight);
			GUI.DrawTexture(rightRect, rightCap);
	
			Rect fillRect = new Rect(guiPosition.x, guiPosition.y, textSize.x, CapHeight);
			GUI.DrawTexture(fillRect, fill);
		
			GUI.color = textColor;
			
			if (enhanced)
			{
				GUI.Label(new Rect(guiPosition.x,guiPosition.y,textSize.x,textSize.y), "<b>" + title + "</b>");
			}
			else
			{
				GUI.Label(new Rect(guiPosition.x,guiPosition.y,textSize.x,textSize.y), title);
			}
		}
	}
}
