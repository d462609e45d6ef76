/*
 * Drives a Player through the same text commands the app sends and checks what it changes: camera
 * position and zoom, the BaseModel's rotation, the _PlaneVars shader global, GUI labels and
 * console output. SceneState, shader globals and GUI.labels are static and shared across tests, so
 * every test here builds its player through start, which resets them first. Slice, pan, pinch and
 * similar commands expect a heart scene to be loaded, so most tests begin with startInHeartScene.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the app does, through the example's scenes and commands.
/// </summary>
public class JobTests
{
	/// <summary>
	/// This is also what stringRepresentation returns for the Defect model of Tetralogy Of Fallot,
	/// as planesDataQueries checks.
	/// </summary>
	public const string heartScene = "Defect - Tetralogy Of Fallot";

	/// <summary>Starts the player as a new process would, SceneState and the clip vector at their first values.</summary>
	internal static Player start (params string[] args)
	{
		// Without this reset, a previous test could leave isFirstScene false or a saved slice
		// behind, and the next loaded heart scene would restore that test's view instead of the
		// first-scene defaults.
		SceneState sceneState = SceneState.Instance();
		sceneState.isFirstScene = true;
		sceneState.isFirstHeartScene = false;
		sceneState.interestPointsEnabled = true;
		sceneState.savedSliceName = null;
		// A zero vector means no cut: after "slice No Slice" the cut reads back as zero too.
		Shader.SetGlobalVector("_PlaneVars", Vector4.zero);
		return new Player(args);
	}

	internal static Player startInHeartScene ()
	{
		Player player = start();
		player.run("loadScene " + heartScene);
		return player;
	}

	/// <summary>
	/// Captures what the player writes to the console, which is where messages to the app appear.
	/// The finally restores the real writer even if the action throws.
	/// </summary>
	internal static string output (Action action)
	{
		TextWriter console = Console.Out;
		StringWriter written = new StringWriter();
		Console.SetOut(written);
		try { action(); } finally { Console.SetOut(console); }
		return written.ToString();
	}

	/// <summary>
	/// Because DeltaAngle wraps at 360, 359.995 against 0.001 differs by 0.006 and passes.
	/// Positions go through the same check, which holds for the small coordinates used here.
	/// </summary>
	internal static void near (Vector3 expected, Vector3 actual)
	{
		const float tolerance = 0.01f;
		// DeltaAngle also folds Euler angles across 0/360.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(expected.x, actual.x)) < tolerance && Mathf.Abs(Mathf.DeltaAngle(expected.y, actual.y)) < tolerance
			&& Mathf.Abs(Mathf.DeltaAngle(expected.z, actual.z)) < tolerance, "expected " + expected.ToString("F3") + ", got " + actual.ToString("F3"));
	}

	/// <summary>
	/// This looks the model up by tag on each read, so it only works while a heart scene is loaded.
	/// unloadPutsTheFirstSceneBack checks for the tag directly for that reason.
	/// </summary>
	public static Transform model { get { return GameObject.FindWithTag("BaseModel").transform; } }
	public static IOSCommunicator communicator { get { return GameObject.FindWithTag("IOSCommunicator").GetComponent<IOSCommunicator>(); } }
	/// <summary>
	/// Only x, y and z of _PlaneVars are kept; the w component is read separately where it matters.
	/// </summary>
	public static Vector3 cut { get { Vector4 v = Shader.GetGlobalVector("_PlaneVars"); return new Vector3(v.x, v.y, v.z); } }
	/// <summary>
	/// Gives the label texts in draw order; GUI.labels pairs each text with its screen Rect.
	/// </summary>
	public static string[] labels { get { return GUI.labels.Select(label => label.Value).ToArray(); } }

	[Fact]
	public void qualityByGraphicsMemory ()
	{
		// The argument sets graphics memory: 256 gives quality 0 and 257 gives 3. The second start
		// resets all state, so both cases can run in one test.
		start("256");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		start("257");
		Assert.Equal(3, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void sceneDataGoesToTheApp ()
	{
		Player player = start();
		string sent = output(() => player.run("loadScene " + heartScene));
		Assert.Contains("SetSceneData: slices No Slice, Four Chamber, Short Axis (3), default Four Chamber, videos file:///android_asset/videos/placeholder.mp4 (1), summary <html>", sent);
	}

	[Fact]
	public void slicePlanesComeFromThePlanesText ()
	{
		// The planes text keeps dotted decimals where the phone's locale writes a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Planes are parsed while the scene loads, so only that load runs under a comma-decimal
		// culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { startInHeartScene(); } finally { CultureInfo.CurrentCulture = culture; }
		SlicePlane[] planes = communicator.slicePlanes.ToArray();
		Assert.Equal(new[] { "No Slice", "Four Chamber", "Short Axis" }, planes.Select(plane => plane.title));
		Assert.True(planes[0].isNoSlice);
		Assert.True(planes[1].isDefault && !planes[1].isNoSlice && !planes[2].isDefault);
		// The Defect model's plane of Four Chamber.
		near(new Vector3(0, 1, 0), planes[1].normal);
		// An exact 0.1 shows the dotted text was parsed regardless of the current culture.
		Assert.Equal(0.1f, planes[1].distance);
		InterestPoint poi = planes[1].interestPoints[0].GetComponent<InterestPoint>();
		Assert.Equal("Ventricular Septal Defect", poi.title);
		Assert.True(poi.enhanced);
		Assert.Same(model, poi.transform.parent);
		// The world position equals the model's rotation applied to the point's offset, which
		// holds only if the model stands at the origin with unit scale.
		near(model.rotation * new Vector3(0.94f, -0.09f, 1.02f), poi.transform.position);
		Assert.Equal(new[] { 3, 2, 2 }, planes.Select(plane => plane.interestPoints.Count));
		// Points stay hidden until a slice shows them.
		Assert.Empty(GUI.labels);
	}

	[Fact]
	public void sceneSwitchKeepsTheViewFromTheSecondHeartScene ()
	{
		Player player = startInHeartScene();
		// These are the first-heart-scene defaults; later scenes must not reset them.
		near(new Vector3(0, 0, -8), Camera.main.transform.position);
		Assert.Equal(3f, Camera.main.orthographicSize);
		player.run("slice Short Axis");
		player.run("pan 100 0");
		player.run("pinch 40");
		player.run("toggleInterestPoints");
		Vector3 position = Camera.main.transform.position;
		Vector3 rotation = model.rotation.eulerAngles;
		Vector3 slice = cut;

		player.run("loadScene Normal - Tetralogy Of Fallot");
		near(position, Camera.main.transform.position);
		// From size 3, a pinch of 40 px reaches 2.5, half of what pinchZooms' 80 px does.
		Assert.Equal(2.5f, Camera.main.orthographicSize, 3);
		near(rotation, model.rotation.eulerAngles);
		near(slice, cut);
		// The earlier toggle hid the points, and that hidden state carries into the new scene as
		// well.
		Assert.Empty(GUI.labels);
		player.run("toggleInterestPoints");
		Assert.Equal(new[] { "<b>Pulmonary Valve</b>", "Aortic Valve" }, labels);
	}

	[Fact]
	public void unloadPutsTheFirstSceneBack ()
	{
		Player player = startInHeartScene();
		player.run("slice Four Chamber");
		player.run("loadScene Normal - Tetralogy Of Fallot");
		player.run("pinch 40");
		player.run("unloadScene Normal - Tetralogy Of Fallot");
		SceneState sceneState = SceneState.Instance();
		// Unloading restores every field that start sets, and it removes the model.
		Assert.True(sceneState.isFirstScene && !sceneState.isFirstHeartScene && sceneState.interestPointsEnabled);
		Assert.Null(sceneState.savedSliceName);
		Assert.Null(GameObject.FindWithTag("BaseModel"));

		// The next heart scene is a first one again: nothing is restored.
		player.run("loadScene " + heartScene);
		near(new Vector3(0, 0, -8), Camera.main.transform.position);
		Assert.Equal(3f, Camera.main.orthographicSize);
		// With nothing saved, the first-scene rotation (24, 201, 0) comes back as well.
		near(new Vector3(24, 201, 0), model.rotation.eulerAngles);
	}

	[Fact]
	public void sliceCutsAndTurnsTheModel ()
	{
		Player player = startInHeartScene();
		// run returns a text summary of the screen. An unknown title leaves that summary
		// unchanged.
		string before = player.run("slice Four Chamber");
		// The model has turned so that the cut faces the camera.
		near(new Vector3(0, 0, 1), cut);
		// Four Chamber's plane distance of 0.1 comes out in w as -0.1.
		Assert.Equal(-0.1f, Shader.GetGlobalVector("_PlaneVars").w, 3);
		Assert.Equal(new[] { "<b>Ventricular Septal Defect</b>", "Right Ventricle" }, labels);
		Assert.Equal(before, player.run("slice Unknown"));

		player.run("slice No Slice");
		near(new Vector3(), cut);
		// No Slice also turns the model back to its starting rotation.
		near(new Vector3(24, 201, 0), model.rotation.eulerAngles);
	}

	[Fact]
	public void initialDefectSliceResetsAndSlicesAtTheDefault ()
	{
		Player player = startInHeartScene();
		player.run("toggleInterestPoints");
		player.run("pinch 80");
		player.run("drag 20 0");
		// Undoes the zoom and the drag, and shows the points again even though they were toggled
		// off.
		player.run("performInitialDefectSlice");
		Assert.Equal(3f, Camera.main.orthographicSize);
		near(new Vector3(0, 0, 1), cut);
		Assert.Equal(new[] { "<b>Ventricular Septal Defect</b>", "Right Ventricle" }, labels);
	}

	[Fact]
	public void toggleHidesAndShowsThePoints ()
	{
		Player player = startInHeartScene();
		player.run("slice Four Chamber");
		// The summary ends with the label texts and the count of leader lines. Hiding the points
		// empties both, and showing them brings back 6 lines for 2 labels.
		Assert.EndsWith("labels  | lines 0", player.run("toggleInterestPoints"));
		Assert.EndsWith("lines 6", player.run("toggleInterestPoints"));
		Assert.Equal(2, GUI.labels.Count);
	}

	[Fact]
	public void backClosesTheActivity ()
	{
		Player player = startInHeartScene();
		Assert.Contains("closeActivity", output(() => player.run("back")));
	}

	[Fact]
	public void pinchZooms ()
	{
		Player player = startInHeartScene();
		player.run("pinch 80");
		Assert.Equal(2f, Camera.main.orthographicSize, 3);
	}

	[Fact]
	public void threeFingersPan ()
	{
		Player player = startInHeartScene();
		player.run("pan 100 -40");
		// Each pixel moves the camera 0.015 units, against the pan's direction: 100 px gives -1.5
		// and -40 px gives 0.6.
		near(new Vector3(-1.5f, 0.6f, -8), Camera.main.transform.position);
	}

	[Fact]
	public void dragTurnsTheModelAndTheCutFollows ()
	{
		Player player = startInHeartScene();
		// Before any slice, the glide still ends.
		player.run("drag 20 0");
		Quaternion glided = model.rotation;
		player.run("toggleInterestPoints");
		// The rotation is unchanged after a later command, so the glide finished within the drag's
		// own run.
		near(glided.eulerAngles, model.rotation.eulerAngles);

		player.run("slice Four Chamber");
		Quaternion before = model.rotation;
		Vector3 cutBefore = cut;
		player.run("drag 20 0");
		Vector3 turn = (model.rotation * Quaternion.Inverse(before)).eulerAngles;
		// 20 px at 480 dpi and density 3 is 11.1 degrees about world y, and the glide turns on.
		Assert.True(Mathf.DeltaAngle(0, turn.y) < -40, "turned " + turn.ToString("F2"));
		near(new Vector3(0, turn.y, 0), turn);
		// The cut normal turns with the model by exactly the same rotation.
		near((model.rotation * Quaternion.Inverse(before)) * cutBefore, cut);
	}

	[Fact]
	public void twistTurnsTheModelAboutTheViewAxis ()
	{
		Player player = startInHeartScene();
		Quaternion before = model.rotation;
		player.run("twist 10");
		near(new Vector3(0, 0, 15.708f), (model.rotation * Quaternion.Inverse(before)).eulerAngles);

		// Off centre and tilted, the cut turns from the camera and back: its points follow.
		player.run("slice Four Chamber");
		player.run("pan 300 -200");
		player.run("drag 40 0");
		// The pan and drag turn the cut away from the camera, which hides its points; twisting
		// brings them back.
		Assert.Empty(labels);
		player.run("twist 90");
		Assert.Equal(new[] { "<b>Ventricular Septal Defect</b>", "Right Ventricle" }, labels);
	}

	[Fact]
	public void labelsAndLeaderLinesForShownPoints ()
	{
		Player player = startInHeartScene();
		string screen = player.run("slice No Slice");
		// Left Atrium stands behind the model: no label and no line.
		Assert.Equal(new[] { "<b>Overriding Aorta</b>", "Pulmonary Stenosis" }, labels);
		// Index 2 is Left Atrium, which stays loaded but is flagged out of sight.
		Assert.True(communicator.slicePlanes[0].interestPoints[2].GetComponent<InterestPoint>().isOutOfSight);
		Assert.EndsWith("lines 6", screen);
		Assert.Equal(6, GUI.textures.Count);
		Assert.Equal(30, GUI.skin.label.fontSize);
	}

	[Fact]
	public void planesDataQueries ()
	{
		SliceController sliceController = start().sliceController;
		// No scene is loaded here, so the planes text has to be read explicitly before any query.
		sliceController.readPlanesAsset();
		Assert.Equal(new[] { "Tetralogy Of Fallot" }, sliceController.getModelNames());
		Assert.Equal(3, sliceController.allSliceData("Tetralogy Of Fallot").Length);
		Assert.Equal("Four Chamber", sliceController.sceneSpecificSliceData(DefectType.TetralogyOfFallot, ModelType.Repair)[1].title);
		Assert.Equal(heartScene, sliceController.stringRepresentation(DefectType.TetralogyOfFallot, ModelType.Defect));
		Assert.Equal("Tetralogy Of Fallot", sliceController.stringModelRepresentation(DefectType.TetralogyOfFallot));
	}
}
