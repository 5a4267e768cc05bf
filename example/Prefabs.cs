using UnityEngine;

namespace Example
{
    /// <summary>
    /// Registers every prefab the game loads by Resources path.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
        }
    }
}
