/*
 * Shakes a transform by trauma: SetTrauma raises a 0–1 level, and each Update offsets position and
 * Z rotation from the pose stored in Awake using Perlin noise scaled by trauma, then decays it. At
 * zero trauma the stored pose is restored.
 */
using UnityEngine;

public class ObjectShake : MonoBehaviour
{
    [SerializeField]
    private Transform objectToShake;
    [SerializeField]
    private bool useUnscaledTime = false;

    [SerializeField]
    private float maxAngle = 6;

    [SerializeField]
    private float maxOffset = 1;

    [SerializeField]
    private float decay = 1f;

    [SerializeField]
    private float frequency = 10f;

    private Vector3 originalLocalPosition = Vector3.zero;

    private Quaternion originalLocalRotation = Quaternion.identity;

    private float trauma = 0f;

    private RectTransform objectToShakeRectTransform = null;

    private void Awake()
    {
        objectToShakeRectTransform = objectToShake as RectTransform;
        
        // For RectTransforms the anchored position is stored, since Update writes anchoredPosition
        // for them.
        originalLocalPosition = objectToShakeRectTransform != null ? (Vector3)objectToShakeRectTransform.anchoredPosition : objectToShake.localPosition;
        originalLocalRotation = objectToShake.localRotation;
    }

    private void Update()
    {
        float time = useUnscaledTime ? Time.unscaledTime : Time.time;
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        if (trauma > 0)
        {
            // One noise row per channel, sampled at the same time, gives smooth values in roughly
            // −1..1 that differ between rotation, x and y.
            float rotationNoise = (Mathf.PerlinNoise(time * frequency, 0) - 0.5f) * 2;
            float xOffsetNoise = (Mathf.PerlinNoise(time * frequency, 7) - 0.5f) * 2;
            float yOffsetNoise = (Mathf.PerlinNoise(time * frequency, 29) - 0.5f) * 2;

            float rotationOffset = maxAngle * trauma * rotationNoise;

            Vector2 positionOffset = new Vector2(maxOffset * trauma * xOffsetNoise,
                                                 maxOffset * trauma * yOffsetNoise);

            if (objectToShakeRectTransform != null)
                objectToShakeRectTransform.anchoredPosition = originalLocalPosition.two() + Vector2.right * positionOffset.x + Vector2.up * positionOffset.y;
            else
                objectToShake.localPosition = originalLocalPosition + Vector3.right*positionOffset.x + Vector3.up*positionOffset.y;

            objectToShake.localRotation = originalLocalRotation * Quaternion.AngleAxis(rotationOffset, Vector3.forward);

            // Decay is per second: with decay 1 and trauma 1 the shake fades out over about one
            // second.
            trauma = Mathf.Clamp(trauma - (this.decay * deltaTime), 0f, 1f);
        }
        else
        {
            // Resets the pose every idle frame, so the stored pose overrides any other changes to
            // this transform.
            if(objectToShakeRectTransform != null)
                objectToShakeRectTransform.anchoredPosition = originalLocalPosition.two();
            else
                objectToShake.localPosition = originalLocalPosition;
            objectToShake.localRotation = originalLocalRotation;
        }
    }

    public void SetTrauma(float trauma)
    {
        // Keeps the larger of current and new trauma, so weaker hits never shorten a stronger
        // shake; the result is clamped to 0..1.
        this.trauma = Mathf.Clamp(Mathf.Max(this.trauma, trauma), 0, 1);
    }
}
