/*
 * Serializable holder of a scene path plus an object reference to the scene asset. ScenePath and
 * ForceGetSerializedScenePath both return the stored path, and BuildIndex asks SceneUtility for
 * that path's build settings index.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SceneReference : ISerializationCallbackReceiver
{
    [SerializeField]
    private string scenePath = string.Empty;
    [SerializeField]
    public UnityEngine.Object sceneAsset;

    public SceneReference() { }
    public SceneReference(string scenePath) { this.scenePath = scenePath; }

    public bool IsValidSceneAsset
    {
        get
        {
            return false;
        }
    }

    public string ScenePath
    {
        get
        {
            return scenePath;
        }
    }

    public string ForceGetSerializedScenePath()
    {
        return scenePath;
    }

    /// <summary>
    /// Recomputed on each read; -1 when the path isn't in build settings.
    /// </summary>
    public int BuildIndex => SceneUtility.GetBuildIndexByScenePath(ScenePath);

    public void OnBeforeSerialize()
    {

    }

    public void OnAfterDeserialize()
    {
    }
}
