/*
 * Copies every sound effect from streaming assets into the persistent SE folder as a coroutine run
 * from Start, and sets Finished once the loop ends. Files that are already there are skipped, so
 * later runs only fetch the missing ones. The source is read through WWW, which also works where
 * streaming assets sit inside a package.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public class StreamingAssetsCopy : SingletonMonoBehaviour<StreamingAssetsCopy>
    {
        public bool Finished { get; set; }
        
        IEnumerator Start()
        {
            string directoryPath = Path.CreateSeDirPath();
            if (Directory.Exists(directoryPath) == false)
            {
                Directory.CreateDirectory(directoryPath);
            }

            for (int i = 0; i < AudioIndex.SeNum; ++i)
            {
                var seIndex = (AudioIndex.Se)i;
                var destinationPath = Path.CreateSeFilePath(seIndex);

                // Even a skipped file yields once, so the loop is spread over frames.
                if (File.Exists(destinationPath)){ yield return new WaitForSeconds(0f); continue; }

                var sourcePath = Path.CreateSeSourceFilePath(seIndex);

                using (var www = new WWW(sourcePath))
                {
                    yield return www;
                    // A failed load gives no data; nothing is written then, so the next run tries
                    // again.
                    if (www.bytes.Length > 0)
                    {
                        File.WriteAllBytes(destinationPath, www.bytes);
                    }
                }
            }

            Finished = true;

            yield return null;
        }
    }    
}
