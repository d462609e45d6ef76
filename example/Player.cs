using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.unity3d.player;
using UnityEngine;

/// <summary>
/// The start: plays Unity's scene loading and the phone app's messages and touches, on the engine
/// stand-in. The scenes are built in code as a scene file holds them, with the fields that a scene
/// sets in the inspector. Commands come one a line on standard input.
/// </summary>
public class Player
{
	public const string firstScene = "Main";
	
	public SliceController sliceController;
	private TextAsset summaryHTMLAsset;
	
	public static void Main (string[] args)
	{
		Player player = new Player(args);
		Console.WriteLine("quality " + QualitySettings.GetQualityLevel());
		
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length > 0)
				Console.WriteLine(player.run(line.Trim()));
		}
	}
	
	/// <summary>
	/// The device: a 1080 x 1920 screen; graphics memory (MB) and dpi may be given, else 1024 and 480.
	/// </summary>
	public Player (string[] args)
	{
		Screen.SetResolution(1080, 1920, true);
		SystemInfo.graphicsMemorySize = args.Length > 0 ? int.Parse(args[0]) : 1024;
		UnityPlayer.currentActivity = new Activity(args.Length > 1 ? int.Parse(args[1]) : 480);
		
		makeAssets();
		Application.sceneBuilder = sceneBuilder;
		Application.LoadLevel(firstScene);
		Application.RunFrame();
	}
	
	private void makeAssets ()
	{
		summaryHTMLAsset = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Summary.html")));
		
		// The POI prefab, with blank placeholder art, is an asset: kept out of the scenes and inactive.
		GameObject poiPrefab = new GameObject("POI");
		GameObject quad = new GameObject("Quad");
		quad.AddComponent<MeshRenderer>().material = new Material();
		quad.transform.parent = poiPrefab.transform;
		InterestPoint interestPoint = poiPrefab.AddComponent<InterestPoint>();
		interestPoint.textureQuad = quad;
		interestPoint.normalPoi = new Texture2D(128, 128);
		interestPoint.enhancedPoi = new Texture2D(128, 128);
		interestPoint.leftCap = new Texture2D(8, 38);
		interestPoint.rightCap = new Texture2D(8, 38);
		interestPoint.fill = new Texture2D(8, 38);
		poiPrefab.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(poiPrefab);
		
		sliceController = ScriptableObject.CreateInstance<SliceController>();
		sliceController.planesText = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Planes.txt")));
		sliceController.poiPrefab = poiPrefab;
	}
	
	private Action sceneBuilder (string name)
	{
		if (name == firstScene)
			return buildFirstScene;
		
		foreach (DefectType defectType in Enum.GetValues(typeof(DefectType)))
		{
			foreach (ModelType modelType in Enum.GetValues(typeof(ModelType)))
			{
				if (sliceController.stringRepresentation(defectType, modelType) == name)
					return () => buildHeartScene(defectType, modelType);
			}
		}
		return null;
	}
	
	private void buildFirstScene ()
	{
		GameObject communicator = new GameObject("IOSCommunicator");
		communicator.tag = "IOSCommunicator";
		communicator.AddComponent<IOSCommunicator>();
		communicator.AddComponent<GraphicsQualityRegulator>();
	}
	
	private void buildHeartScene (DefectType defectType, ModelType modelType)
	{
		GameObject model = new GameObject("Heart");
		model.tag = "BaseModel";
		model.transform.rotation = Quaternion.Euler(24, 201, 0);
		model.AddComponent<ModelSlice>().emptyGO = new GameObject("Empty");
		model.AddComponent<InteractiveObject>();
		model.AddComponent<SphereCollider>().radius = 1;
		
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 3;
		camera.AddComponent<InteractiveCamera>().target = model.transform;
		camera.AddComponent<POILineDrawer>().glMat = new Material();
		
		GameObject communicatorObject = new GameObject("IOSCommunicator");
		communicatorObject.tag = "IOSCommunicator";
		IOSCommunicator communicator = communicatorObject.AddComponent<IOSCommunicator>();
		communicator.defectType = defectType;
		communicator.modelType = modelType;
		communicator.sliceController = sliceController;
		communicator.summaryHTMLAsset = summaryHTMLAsset;
		communicator.videoURLs = new string[] { "file:///android_asset/videos/placeholder.mp4" };
	}
	
	/// <summary>
	/// Runs one command, then one second of frames, and gives the line that shows the screen.
	/// </summary>
	public string run (string line)
	{
		string[] words = line.Split(' ');
		Func<int, float> number = i => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
		Vector2 centre = new Vector2(540, 960);
		Vector2 side = new Vector2(100, 0);
		List<Touch[]> touches = new List<Touch[]>();
		
		switch (words[0])
		{
		case "loadScene":
		case "unloadScene":
		case "slice":
		case "performInitialDefectSlice":
		case "toggleInterestPoints":
			send(words[0], line.Substring(words[0].Length).Trim());
			break;
		case "drag":
			touches = gesture(new[] { centre }, new[] { centre + new Vector2(number(1), number(2)) });
			break;
		case "twist":
			double angle = number(1) * Math.PI / 180;
			Vector2 turned = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * side.x;
			touches = gesture(new[] { centre - side, centre + side }, new[] { centre - turned, centre + turned });
			break;
		case "pinch":
			// The fingers start 1000 px apart, so that they can close as far.
			Vector2 spread = new Vector2(500 + number(1) / 2, 0);
			touches = gesture(new[] { centre - side * 5, centre + side * 5 }, new[] { centre - spread, centre + spread });
			break;
		case "pan":
			Vector2[] fingers = { centre - side, centre, centre + side };
			touches = gesture(fingers, fingers.Select(p => p + new Vector2(number(1), number(2))).ToArray());
			break;
		case "back":
			break;
		default:
			return "unknown command: " + line;
		}
		
		for (int frame = 0; frame < Math.Round(1 / Time.smoothDeltaTime); frame++)
		{
			Input.touches = frame < touches.Count ? touches[frame] : new Touch[0];
			Input.keysDown = frame == 0 && words[0] == "back" ? new List<KeyCode> { KeyCode.Escape } : new List<KeyCode>();
			Application.RunFrame();
		}
		return screen();
	}
	
	/// <summary>
	/// The fingers touch down, move once, and lift where they stopped.
	/// </summary>
	private static List<Touch[]> gesture (Vector2[] from, Vector2[] to)
	{
		return new List<Touch[]> {
			from.Select(p => new Touch { phase = TouchPhase.Began, position = p }).ToArray(),
			from.Select((p, i) => new Touch { phase = TouchPhase.Moved, position = to[i], deltaPosition = to[i] - p }).ToArray(),
			to.Select(p => new Touch { phase = TouchPhase.Ended, position = p }).ToArray() };
	}
	
	/// <summary>
	/// The app's message, sent as UnitySendMessage does. After unloadScene the player is back in its
	/// first scene.
	/// </summary>
	private void send (string message, string value)
	{
		if (GameObject.FindWithTag("IOSCommunicator") == null)
		{
			Application.LoadLevel(firstScene);
			Application.RunFrame();
		}
		GameObject.FindWithTag("IOSCommunicator").SendMessage(message, value);
	}
	
	private static string screen ()
	{
		string line = "";
		if (Camera.main != null)
			line += FormattableString.Invariant($"camera {Camera.main.transform.position.ToString("F2")} size {Camera.main.orthographicSize:F2} | ");
		if (GameObject.FindWithTag("BaseModel") != null)
			line += "model " + GameObject.FindWithTag("BaseModel").transform.rotation.eulerAngles.ToString("F1") + " | ";
		
		Vector4 cut = Shader.GetGlobalVector("_PlaneVars");
		line += FormattableString.Invariant($"cut ({cut.x:F2}, {cut.y:F2}, {cut.z:F2}, {cut.w:F2}) | labels ");
		line += string.Join(", ", GUI.labels.Select(label => FormattableString.Invariant($"{label.Value} at ({label.Key.x:F0}, {label.Key.y:F0})")));
		return line + " | lines " + GL.vertices.Count / 2;
	}
}
