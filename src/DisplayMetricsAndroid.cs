/*
 * The static constructor runs once, before any property is first read, and follows
 * currentActivity, getResources and getDisplayMetrics through the bridge. It copies the three
 * fields into private-set properties, so later changes to the device's metrics are not seen.
 */
using UnityEngine;

/// <summary>
/// The Android activity's display metrics, read once through Unity's Java bridge.
/// </summary>
public static class DisplayMetricsAndroid
{
	public static float Density { get; private set; }
	public static int DensityDPI { get; private set; }
	public static float ScaledDensity { get; private set; }
	
	static DisplayMetricsAndroid ()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject metrics = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getDisplayMetrics");
		
		Density = metrics.Get<float>("density");
		DensityDPI = metrics.Get<int>("densityDpi");
		ScaledDensity = metrics.Get<float>("scaledDensity");
	}
}
