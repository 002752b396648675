/*
 * Holds combat tuning values in an asset that is loaded from Resources under the name
 * CombatConstants on first use and then cached in a static field. The static poison and frostbite
 * accessors read through Instance. SetFadeParams copies the fade values into global shader
 * properties.
 */
using System;
using UnityEngine;
using SYVILIO.Combat.UI;

public class CombatConstants : ScriptableObject
{
    [Serializable]
    public class TileHighlightTypeColorMap : EnumMap<TileHighlight.Type, Color> { }

    [Tooltip("Map of tile highlight type to colors")]
    public TileHighlightTypeColorMap tileHighlightTypeToColorMap = new TileHighlightTypeColorMap();

    public float fadeHeight = 1.5f;
    public float fadeAlpha;
    public float fadeDuration = 0.5f;

    [Tooltip("How much damage poison deals every time it ticks.")]
    public float _poisonDamage = 5;
    [Tooltip("How long it takes for poison to tick.")]
    public float _poisonDamageInterval = 1;
    [Tooltip("How much to multiply damage when frostbite is applied.")]
    public float _frostbiteDamageMultiplier = 2;


    public float hitPauseTime = 0.5f;
    public float hitShakeAmount = 0.2f;

    #region Accessors

    /// <summary>
    /// Each accessor goes through Instance, so the first read triggers the Resources load.
    /// </summary>
    public static float poisonDamage => Instance._poisonDamage;
    public static float poisonDamageInterval => Instance._poisonDamageInterval;
    public static float frostbiteDamageMultiplier => Instance._frostbiteDamageMultiplier;

    #endregion

    #region Helpers

    /// <summary>
    /// Shaders see only the values pushed by the last call, so fields changed later need another
    /// call.
    /// </summary>
    public void SetFadeParams()
    {
        Shader.SetGlobalFloat("_FADE_HEIGHT", fadeHeight);
        Shader.SetGlobalFloat("_FADE_ALPHA", fadeAlpha);
        Shader.SetGlobalFloat("_FADE_DURATION", fadeDuration);
    }

    #endregion

    #region Singleton

    private static CombatConstants _instance;

    public static CombatConstants Instance
    {
        get
        {
            // Unity's implicit bool check also treats a destroyed asset as missing, which triggers
            // a reload.
            if (!_instance)
            {
                var constants = Resources.Load<CombatConstants>("CombatConstants");
                if (constants == null)
                {
                    // Nothing is cached when the load fails, so every later access tries the load
                    // again.
                    return null;
                }
                _instance = constants;
            }

            return _instance;
        }
    }

    #endregion
}
