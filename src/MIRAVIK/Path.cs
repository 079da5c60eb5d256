/*
 * Builds resource and file paths: relative paths for table and ball prefab assets, and for each
 * sound effect a source path under streaming assets and a copy path under persistent data. Both
 * sound paths take the file name from AudioIndex.SeNames, indexed by the enum value.
 */
using System.IO;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
	public static class Path
	{
		public static string CreateTablePath(string tableName)
		{
			return string.Format("Table/{0}", tableName);
		}

		public static string CreateBallPrefabPath(string ballName)
		{
            return string.Format("Ball/Prefabs/{0}", ballName);
        }

        public static string EscapeSpaceOnly(string source)
        {
            return source;
        }

        public static string CreateSeSourceFilePath(AudioIndex.Se seIndex)
        {
            return string.Format
            (
                "{0}/SE/{1}.wav",
                Application.streamingAssetsPath,
                EscapeSpaceOnly(AudioIndex.SeNames[(int)seIndex])
            );
        }

        /// <summary>
        /// Same file name as the source path, but in CreateSeDirPath, giving
        /// persistentDataPath/SE/name.wav, which StreamingAssetsCopy writes to.
        /// </summary>
        public static string CreateSeFilePath(AudioIndex.Se seIndex)
        {
            return string.Format
            (
                "{0}/{1}.wav",
                CreateSeDirPath(),
                EscapeSpaceOnly(AudioIndex.SeNames[(int)seIndex])
            );
        }

        public static string CreateSeDirPath()
        {
            return string.Format("{0}/SE", Application.persistentDataPath);
        }
    }
}
