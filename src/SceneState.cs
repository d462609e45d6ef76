/*
 * Keeps one settings object alive across scene loads to carry camera, model and slice state from
 * one scene to the next; SceneStateCaching is a save-and-load pair for that handoff.
 */
using UnityEngine;

interface SceneStateCaching
{
    void saveStateForNewScene();
    void loadStateForNewScene();
}

public sealed class SceneState : ScriptableObject
{
    SceneState()
    {
    }

    private class Nested
    {
        static Nested()
        {
        }

        /// <summary>
        /// Created on the first call to Instance, because the static constructor delays this
        /// initializer until then.
        /// </summary>
        internal static readonly SceneState instance = (SceneState)ScriptableObject.CreateInstance("SceneState");
    }

    public static SceneState Instance()
    {
        return Nested.instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(this); 
    }

    public Vector3 cameraPosition = new Vector3(0, -10);

    public float cameraOrthoSize = 3f;

    public bool isFirstScene = true;

    public bool interestPointsEnabled = true;

    public Quaternion objectRotation;

    public bool isFirstHeartScene;

    public string savedSliceName;
}
