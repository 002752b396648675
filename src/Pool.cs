using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps instances of one Poolable prefab for reuse. Free instances wait inactive under the pool;
/// freeing an instance resets every IResettable in it.
/// </summary>
public class Pool : MonoBehaviour
{
    public Poolable prefab;

    /// <summary>
    /// How many instances Prewarm creates ahead of use.
    /// </summary>
    [SerializeField] private int prewarmCount = 0;

    private readonly List<Poolable> _free = new List<Poolable>();
    private readonly List<Poolable> _inUse = new List<Poolable>();

    public void Prewarm()
    {
        while (_free.Count + _inUse.Count < prewarmCount)
        {
            _free.Add(CreateObject());
        }
    }

    /// <summary>
    /// Returns an inactive instance, reused when one is free. With a parent it is moved under it;
    /// without one it stays under the pool.
    /// </summary>
    public Poolable GetDeactivatedObject(Transform parent = null, bool worldPositionStays = true)
    {
        Poolable obj = null;
        // Instances destroyed along with something they were parented to are dropped.
        while (obj == null && _free.Count > 0)
        {
            obj = _free[_free.Count - 1];
            _free.RemoveAt(_free.Count - 1);
        }

        if (obj == null) obj = CreateObject();

        _inUse.Add(obj);
        if (parent != null) obj.transform.SetParent(parent, worldPositionStays);
        return obj;
    }

    /// <summary>
    /// Freeing an instance that is not in use does nothing.
    /// </summary>
    public void FreeObject(Poolable obj)
    {
        if (!_inUse.Remove(obj)) return;

        obj.gameObject.SetActive(false);
        foreach (IResettable resettable in obj.GetComponentsInChildren<IResettable>(true))
        {
            resettable.OnReset();
        }
        obj.transform.SetParent(transform, false);
        _free.Add(obj);
    }

    /// <summary>
    /// Frees the instances in use that sit in the scene with that build index, or every instance in
    /// use for -1.
    /// </summary>
    public void FreeAllObjects(int sceneIndexToUnload = -1)
    {
        foreach (Poolable obj in _inUse.ToArray())
        {
            if (obj == null)
            {
                _inUse.Remove(obj);
            }
            else if (sceneIndexToUnload == -1 || obj.gameObject.scene.buildIndex == sceneIndexToUnload)
            {
                FreeObject(obj);
            }
        }
    }

    private Poolable CreateObject()
    {
        Poolable obj = Instantiate(prefab, transform);
        obj.gameObject.SetActive(false);
        obj.pool = this;
        return obj;
    }
}
