using UnityEngine;

namespace Example
{
    /// <summary>
    /// The three scenes, built in code as the scene files would hold them.
    /// </summary>
    public static class Scenes
    {
        public const int BootIndex = 0;
        public const int LevelIndex = 1;
        public const int StoreIndex = 2;

        public static void Register()
        {
        }
    }
}
