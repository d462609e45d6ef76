using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;

/// <summary>
/// The rules that the app's tasks rest on.
/// </summary>
public class RuleTests
{
	static string slice (string title, bool isDefault)
	{
		return "/-/-/-/-/Slice/-/-/-/-/\n" + title + "\nNormal model\nPlane\nnormal x, y, z and distance\n0\t1\t0\t0\nDefect model\nPlane\nnormal x, y, z and distance\n0\t0\t2\t1\n"
			+ "Repair model\nPlane\nnormal x, y, z and distance\n1\t0\t0\t2\n" + (isDefault ? "true" : "false") + "\n";
	}

	static string poi (string modelType, string title)
	{
		return "/-/-/-/-/" + modelType + "POI/-/-/-/-/\n" + title + "\ntrue\n1\t2\t3\n";
	}

	[Fact]
	public void planesTextEntriesAndTheirPoints ()
	{
		SliceController sliceController = ScriptableObject.CreateInstance<SliceController>();
		sliceController.planesText = new TextAsset("/-/-/-/-/Model/-/-/-/-/\nTetralogy Of Fallot\n" + slice("A", true) + poi("Normal", "a")
			+ slice("B", false) + poi("Defect", "b") + poi("Defect", "c") + "/-/-/-/-/NoSlice/-/-/-/-/\nNone\n" + poi("Repair", "n") + slice("A", false));
		sliceController.readPlanesAsset();
		SliceMetadata[] all = sliceController.sceneSpecificSliceData(DefectType.TetralogyOfFallot, ModelType.Normal);

		// The no-slice entry goes first; the repeated A replaces its entry in place, with its own flag.
		Assert.Equal(new[] { "None", "A", "B" }, all.Select(sm => sm.title));
		Assert.True(all[0].isNoSlice);
		Assert.False(all[1].isDefault);
		Assert.Empty(all[1].normalPOIMetadata);
		Assert.Equal(new[] { "b", "c" }, all[2].defectPOIMetadata.Select(p => p.title));
		Assert.Empty(all[2].normalPOIMetadata);
		Assert.Equal(new[] { "n" }, all[0].repairPOIMetadata.Select(p => p.title));
		Assert.True(all[2].defectPOIMetadata[0].enhanced);
		Assert.Equal(new Vector4(0, 0, 1, 1), all[2].defectVector4());
		Assert.Null(sliceController.sceneSpecificSliceData(DefectType.VSDInlet, ModelType.Normal));
	}

	[Fact]
	public void zoomIsClampedAndRecentres ()
	{
		Player player = startInHeartScene();
		player.run("pinch 1000");
		Assert.Equal(1f, Camera.main.orthographicSize);
		player.run("pinch -1000");
		Assert.Equal(5f, Camera.main.orthographicSize);

		// Began at size 5, off centre: at size 3 the camera is halfway to the origin.
		player.run("pan 40 0");
		float x = Camera.main.transform.position.x;
		player.run("pinch 160");
		Assert.Equal(3f, Camera.main.orthographicSize, 3);
		Assert.Equal(x / 2, Camera.main.transform.position.x, 3);

		// Began at size 2 or less: no recentring.
		player.run("pinch 160");
		player.run("pan 40 0");
		x = Camera.main.transform.position.x;
		player.run("pinch 40");
		Assert.Equal(x, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void panIsSlowedNearAnEdge ()
	{
		Player player = startInHeartScene();
		player.run("pan 100 0");
		Assert.Equal(-1.5f, Camera.main.transform.position.x, 3);
		// The model now stands 140 px into the right edge's 200 px band: 0.3 of the speed.
		player.run("pan 100 0");
		Assert.Equal(-1.95f, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void noGlideBelowSixDegreesAFrame ()
	{
		Player player = startInHeartScene();
		player.run("drag 10 0");
		near(new Vector3(24, 201 - 10 / 1080f * 3 * 200, 0), model.rotation.eulerAngles);
	}

	[Fact]
	public void labelGoesLeftOfAPointLeftOfTheCentre ()
	{
		Player player = startInHeartScene();
		player.run("slice No Slice");
		InterestPoint left = communicator.slicePlanes[0].interestPoints[0].GetComponent<InterestPoint>();
		Rect label = GUI.labels[0].Key;
		Assert.True(left.transform.position.x < 0);
		Assert.True(label.x + label.width < Camera.main.WorldToScreenPoint(left.transform.position).x);
		Assert.True(GUI.labels[1].Key.x > Screen.width / 2);
	}

	[Fact]
	public void pointsOnTheFarSideOfTheCutAreHidden ()
	{
		Player player = startInHeartScene();
		player.run("slice Four Chamber");
		// About half a turn, with the glide, so the cut faces away from the camera.
		string screen = player.run("drag 80 0");
		Assert.True(cut.z < 0);
		Assert.True(communicator.slicePlanes[1].interestPoints.All(poi => poi.GetComponent<InterestPoint>().isOutOfSight));
		Assert.EndsWith("labels  | lines 0", screen);
	}
}
