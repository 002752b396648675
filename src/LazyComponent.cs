/*
 * Looks up a component on the target the first time it is requested and caches it; the implicit
 * conversion calls Get.
 */
using UnityEngine;

public class LazyComponent<T> where T : Component
{
    MonoBehaviour target;
    T component;

    public LazyComponent(MonoBehaviour target)
    {
        this.target = target;
    }

    public T Get()
    {
        component = component ?? target.GetComponent<T>();
        return component;
    }

    public static implicit operator T(LazyComponent<T> lazy)
    {
        return lazy.Get(); 
    }
}
