/*
 * Stores light-probe placement options for a box volume and, also in edit mode, makes its required
 * BoxCollider a trigger on enable.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
public class LightProbesVolumeSettings : MonoBehaviour
{
    public float horizontalSpacing = 2f;
    public float verticalSpacing = 2f;
    public float OffsetFomFloor = .5f;
    public int numberOfLayers = 2;
    public bool FillVolume;
    public bool FollowFloor = true;
    public bool discardInsideGeometry;
    public bool drawDebug;

    private void OnEnable()
    {
        GetComponent<BoxCollider>().isTrigger = true;
    }
}
