/*
 * Base pooled component with a pool key; each ResetAdapter call increments poolCycles.
 */
using UnityEngine;

public class PoolableAdapter : MonoBehaviour, IHRPoolable
{
    [HeaderAttribute("Poolable Adapter")]
    public string poolKey;
    public int poolCycles;

    public virtual void ResetAdapter()
    {
        poolCycles++;
    }
}
