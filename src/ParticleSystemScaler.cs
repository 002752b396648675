/*
 * Rescales chosen particle system settings by one factor, always measured against values captured
 * the first time each system is scaled, so calls don't compound. SetScale walks the list of
 * system/flag pairs. On first sight of a system it caches the start sizes, shape scale, emission
 * multipliers and first burst count in a dictionary. It then writes original times factor into
 * each setting whose flag is set. The component runs in edit mode, where enabling with
 * previewScale on applies debugScale and disabling or destroying with it on restores a factor of
 * 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSystemScaler : MonoBehaviour
{
    /// <summary>
    /// Serialized pairing of one particle system with the flags that choose which of its settings
    /// SetScale rescales.
    /// </summary>
    [Serializable]
    public struct ParticleSystemAndScaler
    {
        public ParticleSystem system;
        public Scalers scalers;
    }

    /// <summary>
    /// Snapshot of the unscaled values that SetScale multiplies; burstCount stays default when the
    /// system had no bursts at capture.
    /// </summary>
    public struct SystemParams
    {
        public ParticleSystem.MinMaxCurve sizeX;
        public ParticleSystem.MinMaxCurve sizeY;
        public ParticleSystem.MinMaxCurve sizeZ;
        public Vector3 shapeScale;
        public float rateOverDistanceMultiplier;
        public float rateOverTimeMultiplier;
        public ParticleSystem.MinMaxCurve burstCount;
    }

    /// <summary>
    /// Combinable bit flags, one per scalable setting; a value of 0 makes SetScale leave that
    /// system unchanged.
    /// </summary>
    [Flags]
    public enum Scalers
    {
        SizeX = 1 << 0,
        SizeY = 1 << 1,
        SizeZ = 1 << 2,
        ShapeSizeX = 1 << 3,
        ShapeSizeY = 1 << 4,
        ShapeSizeZ = 1 << 5,
        EmissionCount = 1 << 6,
        BurstCount = 1 << 7,
    }

    /// <summary>
    /// Edit mode only: when set, enabling applies debugScale and disabling or destroying resets the
    /// factor to 1.
    /// </summary>
    public bool previewScale;
    public float debugScale;

    public List<ParticleSystemAndScaler> particleSystems = new List<ParticleSystemAndScaler>();

    /// <summary>
    /// Original values keyed by system; entries are never removed here, so a system's baseline is
    /// fixed at its first SetScale.
    /// </summary>
    private Dictionary<ParticleSystem, SystemParams> _initialSystemParams = new Dictionary<ParticleSystem, SystemParams>();

    /// <summary>
    /// Last applied factor; starting at -1 lets the first SetScale with any other value run.
    /// </summary>
    private float _currentScale = -1;

    private void OnValidate()
    {
    }

    /// <summary>
    /// Reads the current module values; only burst index 0 is read, and only when at least one
    /// burst exists.
    /// </summary>
    private SystemParams GetSystemParams(ParticleSystem system)
    {
        SystemParams systemParams = new SystemParams();
        systemParams.sizeX = system.main.startSizeX;
        systemParams.sizeY = system.main.startSizeY;
        systemParams.sizeZ = system.main.startSizeZ;
        systemParams.shapeScale = system.shape.scale;
        systemParams.rateOverDistanceMultiplier = system.emission.rateOverDistanceMultiplier;
        systemParams.rateOverTimeMultiplier = system.emission.rateOverTimeMultiplier;
        if (system.emission.burstCount > 0)
            systemParams.burstCount = system.emission.GetBurst(0).count;
        return systemParams;
    }

    private void OnEnable()
    {
        if (!Application.isPlaying)
        {
            if (previewScale)
            {
                SetScale(debugScale);
            }
        }
    }

    private void OnPreviewScaleChanged()
    {
        if (previewScale)
        {
            OnScaleChanged();
        }
        else
        {
            SetScale(1);
        }
    }

    private void OnScaleChanged()
    {
        SetScale(debugScale);
    }

    public void SetScale(float scale)
    {
        // An equal factor skips all work, so SetScale(2) twice writes once, and systems added to
        // the list later aren't touched until the factor changes.
        if (_currentScale == scale)
            return;
        _currentScale = scale;

        for (int i = 0; i < particleSystems.Count; i++)
        {
            ParticleSystemAndScaler particleSystemAndScaler = particleSystems[i];
            ParticleSystem particleSystem = particleSystemAndScaler.system;
            Scalers scalers = particleSystemAndScaler.scalers;

            // Get original values
            SystemParams systemParams;
            // The first encounter stores the current values as the baseline; later calls reuse it,
            // so SetScale(2) then SetScale(3) yields 3x the original, not 6x.
            if (!_initialSystemParams.TryGetValue(particleSystem, out systemParams))
            {
                systemParams = GetSystemParams(particleSystem);
                _initialSystemParams[particleSystem] = systemParams;
            }

            // Grab the modules
            ParticleSystem.MainModule mainModule = particleSystem.main;
            // Module structs act as handles into the system, so setting their properties below
            // writes to the particle system without reassigning the module.
            ParticleSystem.ShapeModule shapeModule = particleSystem.shape;
            ParticleSystem.EmissionModule emissionModule = particleSystem.emission;

            // Main module
            if (scalers.HasFlag(Scalers.SizeX))
                mainModule.startSizeX = MultiplyMinMaxCurve(systemParams.sizeX, scale);
            if (scalers.HasFlag(Scalers.SizeY))
                mainModule.startSizeY = MultiplyMinMaxCurve(systemParams.sizeY, scale);
            if (scalers.HasFlag(Scalers.SizeZ))
                mainModule.startSizeZ = MultiplyMinMaxCurve(systemParams.sizeZ, scale);

            // Shape module
            if (scalers.HasFlag(Scalers.ShapeSizeX))
            {
                // Each axis reads the current vector and replaces only its own component, so with
                // original (1,2,1), ShapeSizeX alone and factor 3 the result is (3,2,1).
                Vector3 shapeSize = shapeModule.scale;
                shapeSize.x = systemParams.shapeScale.x * scale;
                shapeModule.scale = shapeSize;
            }
            if (scalers.HasFlag(Scalers.ShapeSizeY))
            {
                Vector3 shapeSize = shapeModule.scale;
                shapeSize.y = systemParams.shapeScale.y * scale;
                shapeModule.scale = shapeSize;
            }
            if (scalers.HasFlag(Scalers.ShapeSizeZ))
            {
                Vector3 shapeSize = shapeModule.scale;
                shapeSize.z = systemParams.shapeScale.z * scale;
                shapeModule.scale = shapeSize;
            }

            // Emission module
            // Most particle systems use the time based emission, so by default this is the scaler that'll be used to scale emission amounts
            // If you really need both, it'd be trivial to add separate scalers for rate over time and rate over distance
            if (scalers.HasFlag(Scalers.EmissionCount))
            {
                // Both rate multipliers follow the one flag; an original rate-over-time multiplier
                // of 10 at factor 0.5 becomes 5.
                emissionModule.rateOverDistanceMultiplier = systemParams.rateOverDistanceMultiplier * scale;
                emissionModule.rateOverTimeMultiplier = systemParams.rateOverTimeMultiplier * scale;
            }

            // Skipped when the system currently has no bursts; GetBurst returns a struct copy, so
            // the changed burst must be written back with SetBurst.
            if (scalers.HasFlag(Scalers.BurstCount) && emissionModule.burstCount > 0)
            {
                // We assume we're only modifying the burst on index 0 here
                ParticleSystem.Burst burst = emissionModule.GetBurst(0);
                burst.count = MultiplyMinMaxCurve(systemParams.burstCount, scale);
                emissionModule.SetBurst(0, burst);
            }
        }
    }

    /// <summary>
    /// Scales both constant bounds and the curve multiplier of the passed copy, so constants 1..2
    /// at factor 3 become 3..6 whatever the curve mode.
    /// </summary>
    private ParticleSystem.MinMaxCurve MultiplyMinMaxCurve(ParticleSystem.MinMaxCurve curve, float multiplier)
    {
        // NOTE: this won't handle properly curves with different values between min and max; we'll assume the initial systemParams holds constant (non-curve) values
        curve.constantMin *= multiplier;
        curve.constantMax *= multiplier;
        curve.curveMultiplier *= multiplier;
        return curve;
    }

    private void OnDisable()
    {
        // Only edit mode with preview on restores factor 1, so play-mode scaling is left as set.
        if (!Application.isPlaying)
        {
            if (previewScale)
            {
                SetScale(1);
            }
        }
    }

    private void OnDestroy()
    {
        if (!Application.isPlaying)
        {
            if (previewScale)
            {
                // Reset scale to 1 when being destroyed (edit mode, preview only)
                SetScale(1);
            }
        }
    }
}
