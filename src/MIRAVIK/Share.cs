/*
 * Takes a screenshot to a fixed file and hands it, with text, to a SEND intent. Capture writes
 * ss.png under persistent data. A coroutine started alongside waits for that file and moves it to
 * the image directory, which is a folder on mounted external storage or else persistent data.
 * After Capture, GetCaptureResult is polled. ImageDirty deletes the file and re-arms Capture.
 */
using UnityEngine;
using System.IO;
using System.Collections;

namespace MIRAVIK
{
    public class Share : SingletonMonoBehaviour<Share>
    {
        public enum CaptureResult
        {
            Processing = 0,
            Success = 1,
            Failed = 2
        }
        private string imagePath_ = string.Empty;
        private string imageDirectoryPath_ = string.Empty;
        /// <summary>
        /// True means the current image is out of date and Capture may start a new one; false means
        /// a capture has started and has not been reset since.
        /// </summary>
        private bool imageDirty_;
        private float captureStartTime_;

        private const float TIMEOUT_SECOND = 10f;
        private const string IMAGE_FILE_NAME = "ss.png";

        public static Share Create(string name)
        {
            GameObject gameObject = new GameObject(name);
            var share = gameObject.AddComponent<Share>();

            return share;
        }
        
        void Awake()
        {
            // Any image left from before is deleted, so results only ever describe captures made
            // by this instance.
            base.Awake();
            imageDirectoryPath_ = CreateDirectoryPath();
            imagePath_ = string.Format("{0}/{1}", imageDirectoryPath_, IMAGE_FILE_NAME);

            DeleteImageFile();
        }

        void OnDestroy()
        {
            DeleteImageFile();
            base.OnDestroy();
        }

        void DeleteImageFile()
        {
            if (File.Exists(imagePath_)) { File.Delete(imagePath_); }
            imageDirty_ = true;
            captureStartTime_ = 0f;
        }
        public void Capture()
        {
            // Further calls do nothing until DeleteImageFile, through ImageDirty or on destroy,
            // sets the flag again.
            if (imageDirty_)
            {
                string fileName = IMAGE_FILE_NAME;

                // The coroutine polls every frame until the screenshot file appears and then moves
                // it, so the image only reaches imagePath_ after that move.
                StartCoroutine(MoveCaptureImage());
                Application.CaptureScreenshot(fileName);

                imageDirty_ = false;
                captureStartTime_ = TimeManager.Time;
            }
        }

        private IEnumerator MoveCaptureImage()
        {
            string sourcePath = string.Format("{0}/{1}", Application.persistentDataPath, IMAGE_FILE_NAME);
            while (File.Exists(sourcePath) == false) { yield return 0; }

            File.Move(sourcePath, imagePath_);
            yield return 0;
        }

        public CaptureResult GetCaptureResult()
        {
            var result = CaptureResult.Processing;
            var existImage = File.Exists(imagePath_);

            // Dirty with a file present counts as success; dirty without one is a failure, for
            // example when polling before any Capture.
            if (imageDirty_)
            {
                if (existImage)
                {
                    result = CaptureResult.Success;
                }
                else
                {
                    result = CaptureResult.Failed;
                }
            }
            else if (existImage)
            {
                result = CaptureResult.Success;
            }
            else if ((TIMEOUT_SECOND < TimeManager.Time - captureStartTime_))
            {
                result = CaptureResult.Failed;
            }

            return result;
        }

        public void ImageDirty()
        {
            DeleteImageFile();
        }

        public void Execute(string text)
        {
            ExecuteAndroid(text);
        }

        private string CreateDirectoryPath()
        {
            string path = Application.persistentDataPath;

            // Falls back to persistent data unless getExternalStorageState equals MEDIA_MOUNTED;
            // on mounted storage, the folder under the storage root is created if it is missing.
            using (var environmentClass = new AndroidJavaClass("android.os.Environment"))
            {
                string state = environmentClass.CallStatic<string>("getExternalStorageState");
                if (state.Equals(environmentClass.GetStatic<string>("MEDIA_MOUNTED")))
                {
                    using (var externalStorageDirectory = environmentClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                    {
                        string dirPath = externalStorageDirectory.Call<string>("toString");
                        string pelvezoDirPath = string.Format("{0}/{1}/{2}", dirPath, "com.example", "pelvezo");

                        if (!Directory.Exists(pelvezoDirPath)) { Directory.CreateDirectory(pelvezoDirPath); }
                        path = pelvezoDirPath;
                    }
                }
            }

            return path;
        }
        
        private void ExecuteAndroid(string text)
        {
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var intentClass = new AndroidJavaClass("android.content.Intent"))
            using (var uriClass = new AndroidJavaClass("android.net.Uri"))
            using (var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var intentObject = new AndroidJavaObject("android.content.Intent"))
            {
                var filePath = string.Format("file://{0}", imagePath_);

                intentObject.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
                intentObject.Call<AndroidJavaObject>("setType", "image/png");
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

                using (var uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", filePath))
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                }

                unityActivity.Call("startActivity", intentObject);
            }
        }

        public bool Executing
        {
            get { return false; }
        }
    }
}
