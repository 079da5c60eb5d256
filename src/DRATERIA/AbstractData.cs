/*
 * Holds one loadable asset entry for DataManager. The scene index, allocated id and path are fixed
 * at construction. A subclass's LoadAsync starts the load, and its ReadyForUse stores the result
 * through the protected Object setter. IsLoaded reports whether that stored object is present, and
 * Dispose drops the reference so the entry reads as unloaded again.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DRATERIA
{
    /// <summary>
    /// 'DataManager'用のデータ
    /// </summary>
    public abstract class AbstractData
    {
        /// <summary>
        /// Because this constructor is private, derived types must chain to the three-argument one,
        /// so no entry exists without a scene index, id and path.
        /// </summary>
        private AbstractData()
        {
        }

        public AbstractData(int sceneIndex, int id, string filePath)
        {
            SceneIndex = sceneIndex;
            Id = id;
            FilePath = filePath;
        }

        /// <summary>
        /// シーン番号取得
        /// </summary>
        /// <value>シーン番号</value>
        public int SceneIndex
        {
            get
            {
                return sceneIndex_;
            }

            private set
            {
                sceneIndex_ = value;
            }
        }

        /// <summary>
        /// Id取得
        /// </summary>
        /// <value>Id</value>
        public int Id
        {
            get
            {
                return id_;
            }

            private set
            {
                id_ = value;
            }
        }

        /// <summary>
        /// ファイルパス設定、取得
        /// </summary>
        /// <value>ファイルパス</value>
        public string FilePath
        {
            get
            {
                return filePath_;
            }

            // DataManager keys its path table by this value when it registers the entry and
            // removes by it on unload, so changing it while registered leaves the old key behind.
            set
            {
                filePath_ = value;
            }
        }

        /// <summary>
        /// オブジェクト設定、取得
        /// </summary>
        public Object Object
        {
            get
            {
                return object_;
            }

            protected set
            {
                object_ = value;
            }
        }

        /// <summary>
        /// 読み込み済みか
        /// </summary>
        /// <returns><para>true : 読み込み済み</para><para>false : 未読み込み</para></returns>
        public bool IsLoaded()
        {
            // The field is a UnityEngine.Object, so the overloaded comparison applies and an asset
            // that has been destroyed also reads as not loaded.
            return ( object_ != null );
        }

        /// <summary>
        /// すべて破棄
        /// </summary>
        public void Dispose()
        {
            // Only clears the reference. The asset itself is freed later by
            // Resources.UnloadUnusedAssets once nothing else holds it.
            if ( object_ != null ) {
                object_ = null;
            }
        }

///// 読み込み

        /// <summary>
        /// 非同期ロード
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>読込みAsyncOperation</returns>
        public abstract AsyncOperation LoadAsync(string path);

        /// <summary>
        /// 読み込んだデータをゲームに使えるように準備
        /// </summary>
        public abstract void ReadyForUse();

/////　メンバ変数

        /// <summary>
        /// 実体
        /// </summary>
        private Object object_      = null;
        /// <summary>
        /// 所属するシーン番号
        /// </summary>
        private int sceneIndex_     = int.MaxValue;
        /// <summary>
        /// Id
        /// </summary>
        private int id_             = -1;
        /// <summary>
        /// ファイルパス
        /// </summary>
        private string filePath_    = string.Empty;
    }
}
