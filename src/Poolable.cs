/*
 * Marks a pooled object and returns it to its pool on Free, destroying the object instead when no
 * pool is assigned.
 */
using UnityEngine;

public class Poolable : MonoBehaviour
{
    public Pool pool;

    public void Free()
    {
        if (pool != null) pool.FreeObject(this);
        else
        {
            this.LogWarning("Pool is nonexistent, destroying instead (" + this.name + ") - this usually indicates that the Poolable was instantiated rather than grabbed from a pool");
            Destroy(gameObject);
        }
    }
}
