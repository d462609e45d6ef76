/*
 * Logs the reported graphics memory, system memory and graphics device version at start, then sets
 * the quality level from the graphics memory, which Unity reports in megabytes.
 */
using UnityEngine;

public class GraphicsQualityRegulator : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		setDeviceQuality();
	}
	
	private void setDeviceQuality()
	{
		int graphicsMemorySize = SystemInfo.graphicsMemorySize;
		
		Debug.Log("Graphics Memory Size == " + SystemInfo.graphicsMemorySize + "\n" + "System Memory size == " + SystemInfo.systemMemorySize + "\n" + "Graphics Device Version == " + SystemInfo.graphicsDeviceVersion);
		
		// 256 MB or less selects level 0, and 257 MB or more selects level 3.
		if(graphicsMemorySize < 257)
		{
			QualitySettings.SetQualityLevel(0);
			Debug.Log("Quality Level == 0");
		}
		else
		{
			QualitySettings.SetQualityLevel(3);
			Debug.Log("Quality Level == 3");
		}
	}
}
