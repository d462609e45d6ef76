using System;

// The phone app's side, reached through Unity's Java bridge as
// com.unity3d.player.UnityPlayer.currentActivity. It stands in for the app and its device.
namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static Activity currentActivity;
	}
	
	/// <summary>
	/// Prints what the scenes send to the app, and gives the device's display metrics.
	/// </summary>
	public class Activity
	{
		private Resources resources = new Resources();
		
		public Activity (int dpi)
		{
			resources.displayMetrics.densityDpi = dpi;
			resources.displayMetrics.density = dpi / 160f;
			resources.displayMetrics.scaledDensity = dpi / 160f;
		}
		
		public void SetSceneData (string[] sliceTitles, int sliceCount, string defaultSlice, string[] videoURLs, int videoCount, string description)
		{
			Console.WriteLine("SetSceneData: slices " + string.Join(", ", sliceTitles ?? new string[0]) + " (" + sliceCount + "), default " + defaultSlice
				+ ", videos " + string.Join(", ", videoURLs ?? new string[0]) + " (" + videoCount + "), summary " + description.Split('\n')[0]);
		}
		
		public void closeActivity ()
		{
			Console.WriteLine("closeActivity");
		}
		
		public Resources getResources ()
		{
			return resources;
		}
	}
	
	public class Resources
	{
		public DisplayMetrics displayMetrics = new DisplayMetrics();
		
		public DisplayMetrics getDisplayMetrics ()
		{
			return displayMetrics;
		}
	}
	
	public class DisplayMetrics
	{
		public float density;
		public int densityDpi;
		public float scaledDensity;
	}
}
