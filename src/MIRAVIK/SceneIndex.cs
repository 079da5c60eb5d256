/*
 * Scene index constants with their names; GetName returns the name for indices 0 to 2 and an empty
 * string for anything else, Invalid included.
 */
using System;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public static class SceneIndex
    {
        public const int Root = 0;
        public const int Menu = 1;
        public const int Race = 2;
        public const int Invalid = int.MaxValue;

        /// <summary>
        /// Ordered to match the constants above, because GetName indexes this array with them.
        /// </summary>
        public static readonly string[] Names =
        {
            "Root",
            "Menu",
            "Race"
        };

        public static string GetName(int sceneIndex)
        {
            var name = String.Empty;
            if ((0 <= sceneIndex) && (sceneIndex < Names.Length))
            {
                name = Names[sceneIndex];
            }

            return name;
        }
    }
}
