/*
 * Links the host app's native activity with the heart scene. On a load that is not the first
 * scene, Start finds the model and camera components, asks the slice controller for this defect
 * and model's slice planes, and sends slice titles, the default slice, video URLs and the summary
 * HTML to the current Android activity. It then restores the saved slice unless this is the first
 * heart scene. The host calls the public methods by name to load, unload or slice scenes and to
 * toggle interest points. loadScene saves camera, object and slice state into the SceneState
 * singleton, and each component's Start reads it back in the next scene.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

[Serializable]
public class IOSCommunicator : MonoBehaviour, SceneStateCaching
{
	[DllImport ("IOSCommunicator", EntryPoint = "SetSceneData")]
	private static extern void SetSceneData (string[] sliceTitles, int sliceCount, string defaultSlice, string[] videoURLs, int videoCount, string description);
	
	public DefectType defectType;
	public ModelType modelType;
	public List<SlicePlane> slicePlanes;
	public SliceController sliceController;
	public TextAsset summaryHTMLAsset = null;
	public string[] videoURLs;
	
	/// <summary>
	/// The slice whose interest points are shown and updated; null until a saved slice is restored
	/// or the host picks one.
	/// </summary>
	private SlicePlane currentSlice = null;
	/// <summary>
	/// Filled in while sending scene info, so it stays null until Start has run in a scene other
	/// than the first.
	/// </summary>
	private SlicePlane defaultSlice = null;
	private bool interestPointsEnabled = true;
	
	private ModelSlice modelSlice;
	private InteractiveObject interactiveObject;
	private InteractiveCamera interactiveCamera;
	
	// Called at level load only
	void Start ()
	{
		SceneState sceneState = SceneState.Instance();
		
		// Only call once at level load -- default scene
		if (!sceneState.isFirstScene)
		{
			// These lookups need an object tagged BaseModel and a main camera with
			// InteractiveCamera. In the first scene they stay null, and loadScene and
			// updatePOIsFromModelRotate check for that.
			modelSlice = GameObject.FindWithTag("BaseModel").GetComponent<ModelSlice>();
			interactiveCamera = Camera.main.GetComponent<InteractiveCamera>();
			interactiveObject = GameObject.FindWithTag("BaseModel").GetComponent<InteractiveObject>();
			// Replaces any Inspector-assigned list; loadStateForNewScene below looks slices up in
			// this list, so it must run after this line.
			slicePlanes = sliceController.sceneSlicePlanes(defectType, modelType, modelSlice.transform);
			
			Debug.Log("**************************************** Calling send scene specific to iOS.");
			sendSceneSpecificInfoToIOS ();
			
			// In the event of going back to the beginning, do not load state -- since default should apply
			if (!sceneState.isFirstHeartScene)
			{
				loadStateForNewScene();
			}
		}
	}
	
	private void sendSceneSpecificInfoToIOS ()
	{
		// When there are no slice planes, null titles, a zero count and a null default name are
		// sent.
		string[] sliceTitles = null;
		int sliceCount = 0;
		string defaultSliceName = null;
		
		if(slicePlanes != null)
		{
			sliceCount = slicePlanes.Count;
			sliceTitles = new string[sliceCount];
			
			
			// Read all slice titles
			for(int i = 0; i < slicePlanes.Count; i++)
			{
				sliceTitles[i] = slicePlanes[i].title;
				// If several planes are marked default, the last one in the list wins.
				if(slicePlanes[i].isDefault)
				{
					defaultSlice = slicePlanes[i];
					defaultSliceName = defaultSlice.title;
				}
			}
		}
		
		int videoCount = 0;
		
		if(videoURLs != null)
			videoCount = videoURLs.Length;
		
		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		Debug.Log("**************************************** Calling SetSceneData...");
		// The summary HTML text is sent as the description, so summaryHTMLAsset has to be assigned
		// on this component.
		activity.Call("SetSceneData", sliceTitles, sliceCount, defaultSliceName, videoURLs, videoCount, summaryHTMLAsset.text);
	}
	
	public void loadStateForNewScene ()
	{
		// Restored first because the later call that re-shows interest points reads this flag.
		interestPointsEnabled = SceneState.Instance().interestPointsEnabled;
		
		string sliceName = SceneState.Instance().savedSliceName;
		if (sliceName != null)
		{
			// Hides the previous slice's points before switching; a saved name with no matching
			// plane leaves them hidden and currentSlice unchanged.
			setInterestPointsActive(false);
			
			SlicePlane slicePlane = slicePlaneWithName(sliceName);
			if (slicePlane != null)
			{
				currentSlice = slicePlane;
				setInterestPointsActive(interestPointsEnabled);
				
				if (slicePlane.isNoSlice)
				{
					modelSlice.reset();
				}
				else
				{
					// Passes false as the second argument, where a host-driven slice passes true.
					modelSlice.sliceModelWithPlane(new Plane(slicePlane.normal, slicePlane.distance), false);
				}
				updatePOIsFromModelRotate();
			}
		}
	}
		
	public void saveStateForNewScene ()
	{
		SceneState.Instance().interestPointsEnabled = interestPointsEnabled;
		
		// With no current slice, the name saved by an earlier scene is left in the singleton.
		if (currentSlice != null)
		{
			SceneState.Instance().savedSliceName = currentSlice.title;
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("**************************************** Pressing back button!");
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			activity.Call("closeActivity");
		}
	}
	
	/// <summary>
	/// Returns the slice's own list, not a copy, or null when points are toggled off or no slice is
	/// chosen.
	/// </summary>
	public List<GameObject> getCurrentInterstPoints ()
	{
		if (interestPointsEnabled && currentSlice != null)
		{
			return currentSlice.interestPoints;
		}
		else
		{
			return null;
		}
	}
	
	public void updatePOIsFromModelRotate ()
	{
		if (modelSlice != null && currentSlice != null)
		{
			Debug.Log("**************************************** updatePOIsFromModelRotate");
			// Rechecks which of the current slice's points are visible against the model's current
			// slice plane.
			currentSlice.updateVisibility(modelSlice.slicePlane);
		}
	}
	
	/// <summary>
	/// Returns the first plane whose title equals the name, or null if none matches.
	/// </summary>
	private SlicePlane slicePlaneWithName (string name)
	{
		foreach (SlicePlane item in slicePlanes)
		{
			if (item.title == name) return item;
		}
		return null;
	}
	
	private void setInterestPointsActive (bool active)
	{
		Debug.Log("**************************************** setInterestPointsActive: "+active);
		if (currentSlice != null && currentSlice.interestPoints != null && currentSlice.interestPoints.Count > 0)
		{
			foreach (GameObject item in currentSlice.interestPoints)
			{
				item.SetActive(active);
			}
		}
	}
	
	/* CALLED FROM IOS -- LOAD SCENE */
	public void loadScene (string sceneName)
	{
		// Scenes move through three stages. After the first scene, the next load is marked as the
		// first heart scene, so its Start sends scene info but restores nothing. A further
		// loadScene clears the flag, so every scene after that restores the saved camera, rotation
		// and slice.
		if (SceneState.Instance().isFirstScene)
		{
			SceneState.Instance().isFirstScene = false;
			SceneState.Instance().isFirstHeartScene = true;
		}
		else if (SceneState.Instance().isFirstHeartScene)
		{
			SceneState.Instance().isFirstHeartScene = false;
		}
		
		// Save state to singleton, to be retrieved by new scene's objects
		if (interactiveCamera != null && interactiveObject != null)
		{
			interactiveCamera.saveStateForNewScene();
			interactiveObject.saveStateForNewScene();
			saveStateForNewScene();
		}
		
		Application.LoadLevel(sceneName);
	}
	
	/* CALLED FROM IOS -- UNLOAD SCENE */
	public void unloadScene (string sceneName)
	{
		// Hides points, then puts the singleton back to first-scene defaults so the next load
		// starts without carried-over state.
		setInterestPointsActive(false);
		
		// Reset state
		SceneState.Instance().isFirstScene = true;
		SceneState.Instance().isFirstHeartScene = false;
		SceneState.Instance().interestPointsEnabled = true;
		SceneState.Instance().savedSliceName = null;
		
		Application.UnloadLevel(sceneName);
	}
	
	/* CALLED FROM IOS -- SLICE */
	public void slice (string sliceName)
	{
		// Names that match no plane are ignored.
		SlicePlane slicePlane = slicePlaneWithName(sliceName);
		if (slicePlane != null)
		{
			setInterestPointsActive(false);
			currentSlice = slicePlane;
			
			if (slicePlane.isNoSlice)
			{
				modelSlice.reset();
				// The no-slice plane also animates the model back to its starting rotation.
				interactiveObject.reset(true);
			}
			else
			{
				modelSlice.sliceModelWithPlane(new Plane(slicePlane.normal, slicePlane.distance), true);
			}
			
			// Re-shows the new slice's points only if the user has not toggled them off.
			setInterestPointsActive(interestPointsEnabled);
			updatePOIsFromModelRotate();
		}
	}
	
	/* CALLED FROM IOS -- SLICE FOR LOADING "Defect" AFTER "Telescoping" */
	public void performInitialDefectSlice ()
	{
		setInterestPointsActive(false);
		
		// Starts from the first plane in the list, which must not be empty, and forces interest
		// points on.
		currentSlice = slicePlanes[0];
		interestPointsEnabled = true;
		
		setInterestPointsActive(interestPointsEnabled);
		
		modelSlice.reset();
		interactiveCamera.reset();
		interactiveObject.reset(false);
		
		updatePOIsFromModelRotate();
		
		// slice model for "defect"
		if (defaultSlice != null)
		{
			slice(defaultSlice.title);
		}
	}
	
	/* CALLED FROM IOS -- FOR TOGGLE INTERACTIVE POINTS BUTTON */
	public void toggleInterestPoints()
	{
		interestPointsEnabled = !interestPointsEnabled;
		setInterestPointsActive(interestPointsEnabled);
	}
}
