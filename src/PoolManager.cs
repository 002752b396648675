/*
 * Keeps one Pool per Poolable prefab under a single manager and hands out deactivated objects from
 * them. The first manager to wake claims the static Instance, moves itself into a newly created
 * scene, and registers and prewarms each child Pool; later duplicates destroy themselves. Pools
 * for new prefabs are instantiated from poolPrefab on demand. The static GetDeactivatedObject
 * overloads resolve the prefab's pool, take an object and return the requested component, or null
 * with a logged message. FreeAllObjects passes a scene index on to every pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance { get; private set; }

    [SerializeField] private Pool poolPrefab;

    /// <summary>
    /// Prefab to pool; filled from child pools in Awake and lazily by GetPool.
    /// </summary>
    Dictionary<Poolable, Pool> poolMap = new();

    public static Component GetDeactivatedObject(Poolable prefab, Type componentType)
    {
        if (Instance == null)
        {
            Debug.LogWarning("PoolManager instance is unset!");
            return null;
        }

        Pool thisPool = Instance.GetPool(prefab);
        Poolable poolable = thisPool.GetDeactivatedObject();
        Component component = poolable;

        // A null componentType returns the Poolable component itself.
        if (componentType != null)
        {
            component = poolable.GetComponent(componentType);
            if (component == null)
            {
                Debug.LogWarning($"Pooled object didn't have component of type {componentType}");
                return null;
            }
        }

        return component;
    }

    public static T GetDeactivatedObject<T>(Poolable prefab) where T : Component
    {
        if (Instance == null)
        {
            Debug.LogWarning("PoolManager instance is unset!");
            return null;
        }

        Pool thisPool = Instance.GetPool(prefab);
        Poolable poolable = thisPool.GetDeactivatedObject();
        T component = poolable.GetComponent<T>();

        if (component == null)
        {
            Debug.LogWarning($"Pooled object didn't have component of type {typeof(T)}");
            return null;
        }

        return component;
    }

    /// <summary>
    /// Takes any component of the prefab and looks up its Poolable first; these failures log errors
    /// rather than warnings.
    /// </summary>
    public static T GetDeactivatedObject<T>(T prefab) where T : Component
    {
        if (Instance == null)
        {
            Debug.LogError("PoolManager instance is unset!");
            return null;
        }

        Poolable poolable = prefab.GetComponent<Poolable>();
        if (poolable == null)
        {
            Debug.LogError($"Tried to get prefab {prefab} from pool, but it doesn't have a {nameof(Poolable)} component!");
            return null;
        }

        return Instance.GetPool(poolable).GetDeactivatedObject().GetComponent<T>();
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Reached only by the instance that claimed Instance; the new scene takes the manager and
        // its child pools out of the scene it started in.
        var scene = SceneManager.CreateScene("PooledObjects");
        SceneManager.MoveGameObjectToScene(this.gameObject, scene);

        foreach (Transform child in transform)
        {
            Pool pool = child.GetComponent<Pool>();
            if (pool != null)
            {
                // Child pools are keyed by their own prefab field, so GetPool reuses them instead
                // of instantiating new ones.
                poolMap[pool.prefab] = pool;
                pool.Prewarm();
            }
        }
    }

    public Pool GetPool(GameObject go)
    {
        Poolable poolable = go.GetComponent<Poolable>();
        if (poolable == null)
            Debug.LogError($"GameObject {go} does not have a {nameof(Poolable)} component!", go);
        return GetPool(poolable);
    }

    public Pool GetPool(Poolable prefab)
    {
        Pool pool = null;
        if (!poolMap.TryGetValue(prefab, out pool))
        {
            // New pools are parented to the manager, so they sit in its scene with it.
            pool = Instantiate(poolPrefab, Vector3.zero, Quaternion.identity, this.transform);
            pool.prefab = prefab;
            poolMap[prefab] = pool;
        }
        return pool;
    }

    public void FreeAllObjects(int sceneIndexToUnload = -1)
    {
        foreach (var pair in poolMap)
        {
            pair.Value.FreeAllObjects(sceneIndexToUnload);
        }
    }

    private void OnEnable()
    {
        // Takes the instance back after a disable; on first enable Awake has already set it.
        if (Instance == null)
            Instance = this;
    }

    private void OnDisable()
    {
        // Clears Instance only when this object holds it, so a destroyed duplicate leaves the
        // active manager registered.
        if (Instance == this)
            Instance = null;
    }
}
