/*
 * Static helpers for paths, unique file names, screen size and shuffling an int array.
 */
using System.IO;
using System.Text;
using Path = System.IO.Path;
using UnityEngine;

namespace DRATERIA
{
	public static class Utility
	{
		public static string DirectoryPath(string path)
		{
			// An existing directory is returned as is; anything else is treated as a file path,
			// and its parent directory is returned.
			if (string.IsNullOrEmpty(path)) return path;
			if (Directory.Exists(path)) return path;

			return Path.GetDirectoryName(path);
		}

		public static string UniqueFileName(string basePath, string fileName, string ext)
		{
			StringBuilder builder = new StringBuilder();

			int count = 0;
			// Probes base/name.ext, then base/name (1).ext, base/name (2).ext and so on until it
			// finds a path with no existing file. ext is appended directly, so it must include its
			// dot.
			string path = CreateFileName(builder, basePath, fileName, ext, count);
			while (File.Exists(path))
			{
				++count;
				path = CreateFileName(builder, basePath, fileName, ext, count);
			}

			return path;
		}

		public static void ScreenSize(out Vector2 screenSize)
		{
			screenSize.x = Screen.width;
			screenSize.y = Screen.height;
		}

		public static string CreateFileName(StringBuilder builder, string basePath, string fileName, string ext, int count = 0)
		{
			// Clearing the shared builder lets UniqueFileName reuse one buffer across attempts.
			builder.Length = 0;
			builder.Append(basePath);
			builder.Append("/");
			builder.Append(fileName);
			if (count > 0)
			{
				builder.Append(" (");
				builder.Append(count);
				builder.Append(")");
			}
			builder.Append(ext);

			return builder.ToString();
		}

		public static void Shuffle(int[] table, Random random)
		{
			for (int i = 0; i < table.Length; ++i)
			{
				int tmp = table[i];
				int index = random.Range(0, table.Length - 1);
				table[i] = table[index];
				table[index] = tmp;
			}
		}

	}
}
