using UnityEngine;

/// <summary>
/// Hands out pooled particle effects by name. The caller keeps the returned adapter and frees it
/// to HRPool when the effect should end.
/// </summary>
public class EffectManager : MonoBehaviour
{
    public const string path = "Effects/";

    public static EffectManager effectManager;

    void Awake()
    {
        effectManager = this;
    }

    /// <summary>
    /// An empty name, as in an effects set left blank, gives no effect and null.
    /// </summary>
    public PoolableAdapter NewEffect(string effectName, Transform target)
    {
        if (string.IsNullOrEmpty(effectName))
        {
            return null;
        }

        PoolableAdapter adapter = HRPool.ObtainAdapter(path + effectName);
        EffectConfig config = adapter.GetComponent<EffectConfig>();
        config.target = target;
        if (config.targetName != string.Empty && target != null)
        {
            config.effLocator = target.FindChild(config.targetName);
        }
        config.Init();
        config.particleSystem.Play();

        return adapter;
    }
}
