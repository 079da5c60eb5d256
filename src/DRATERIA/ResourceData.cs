/*
 * Loads its asset through Resources.LoadAsync. LoadAsync starts the request once and returns the
 * ResourceRequest for polling, and ReadyForUse copies the finished asset into Object.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DRATERIA
{
    /// <summary>
    /// リソースをロードするためのデータ
    /// </summary>
    public class ResourceData : AbstractData
    {
        public ResourceData( int sceneIndex, int id, string filePath ) : base( sceneIndex, id, filePath )
        {
        }

        /// <summary>
        /// 非同期ロード
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>読込みAsyncOperation</returns>
        public override AsyncOperation LoadAsync( string path )
        {
            // 読み込み開始していなければ開始する
            if ( request_ == null && Object == null ) {
                // A pending request or an asset already held prevents a second load.
                request_ = Resources.LoadAsync( path );
            }

            // リクエストを返す
            return request_;
        }

        /// <summary>
        /// 読み込んだデータをゲームに使えるように準備
        /// Resources.LoadAsyncを使っているのでasset変数からデータ持ってくる必要あり
        /// </summary>
        public override void ReadyForUse()
        {
            if ( request_ != null ) {
                // asset is null when nothing exists at the path; Object then stays null and
                // IsLoaded reports false.
                Object = request_.asset;
                request_ = null;
            }
        }

/////　メンバ変数

        /// <summary>
        /// 読み込みリクエスト
        /// </summary>
        ResourceRequest request_ = null;
    }
}
