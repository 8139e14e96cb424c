// Small working replacement for the level manager (MadLevelManager.MadLevel): it works over the
// ordered level scenes that the host gives it, the current one being Application.loadedLevelName,
// and loads through Application.LoadLevel.
using UnityEngine;

namespace MadLevelManager
{
    public static class MadLevel
    {
        public enum Type { Level }

        /// <summary>
        /// The level scenes in play order.
        /// </summary>
        public static string[] Levels = new string[0];

        public static bool HasNext(Type type)
        {
            return System.Array.IndexOf(Levels, Application.loadedLevelName) + 1 < Levels.Length;
        }
        public static void LoadNext(Type type)
        {
            Application.LoadLevel(Levels[System.Array.IndexOf(Levels, Application.loadedLevelName) + 1]);
        }
        public static void LoadLevelByName(string name)
        {
            Application.LoadLevel(name);
        }
        public static void ReloadCurrent()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }
}
