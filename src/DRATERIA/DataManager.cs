/*
 * Registers assets by path under a generated id and the current scene index, and loads them one at
 * a time through a coroutine. LoadAsyncResource returns an existing entry for a known path.
 * Otherwise it allocates an id, records a new ResourceData in the path, id and per-scene tables,
 * and queues a LoadRequest. StartLoadAsync starts LoadAsyncProcess only when no load is running,
 * and that coroutine drains the queue in order: LoadAsync, wait for the operation, then
 * ReadyForUse. CreateSceneDataIdList must be called for a scene before CurrentSceneIndex points at
 * it, because registering and unloading index that scene's list directly. One lock object guards
 * the tables and the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRATERIA
{
    /// <summary>
    /// シーン切替時に消せるリソースと消せないリソース分けできるように。
    /// データの格納、管理。
    /// </summary>
    public class DataManager : SingletonMonoBehaviour<DataManager>, ISystem
    {
        /// <summary>
        /// Pairs an entry with the path to load. The coroutine consumes these in queue order.
        /// </summary>
        private class LoadRequest
        {
            public string FilePath { get; set; }
            public AbstractData Data { get; set; }
        }

        public bool IsInitialized()
        {
            return CheckInstance();
        }

//////// プログラム用

        /// <summary>
        /// 読み込み中か
        /// </summary>
        public bool Loading { get { return loadingFlag_; } }

        /// <summary>
        /// 新規シーンに切り替えたときに設定する
        /// </summary>
        public int CurrentSceneIndex
        {
            get { return currentSceneIndex_; }
            set
            {
                // Entries created after this is set are tagged with the new index, and
                // UnloadCurrentSceneData clears only that index's list. The list must already
                // exist via CreateSceneDataIdList.
                currentSceneIndex_ = value;
           }
        }

/////// 　メンバ変数

        /// <summary>
        /// 同期用オブジェクト
        /// </summary>
        private Object guardObject_             = new Object();

        /// <summary>
        /// 非同期ロードリクエスト
        /// </summary>
        private List<LoadRequest> requestQueue_ = new List<LoadRequest>(64);

        /// <summary>
        /// IDの割り当て番号
        /// </summary>
        private int currentAllocationId_        = 0;

        /// <summary>
        /// ロードが実行中か
        /// </summary>
        private bool loadingFlag_               = false;

        /// <summary>
        /// パス検索用テーブル
        /// </summary>
        private Dictionary<string, int> pathIdTable_                = new Dictionary<string, int>(128);

        /// <summary>
        /// 実体のテーブル
        /// </summary>
        private Dictionary<int, AbstractData> dataTable_            = new Dictionary<int, AbstractData>(128);

        /// <summary>
        /// シーンごとのデータのインデックスリスト
        /// </summary>
        private Dictionary<int, List<int>> sceneDataIdTable_        = new Dictionary<int, List<int>>(4);

        /// <summary>
        /// 現在のシーンインデックス
        /// </summary>
        private int currentSceneIndex_                              = int.MaxValue;

///////　非同期ロード

        /// <summary>
        /// 非同期ロード
        /// </summary>
        private IEnumerator LoadAsyncProcess()
        {
            while ( true ) {
                // リクエストがあればデータを取得
                LoadRequest request = null;
                // Read under the same lock that StartLoadAsync uses to append, so each request is
                // taken once.
                lock ( guardObject_ ) {
                    if ( 0 < requestQueue_.Count ) {
                        request = requestQueue_[0];
                        // Taking index 0 makes the queue first-in, first-out, so assets load in
                        // request order.
                        requestQueue_.RemoveAt( 0 );
                    }
                }

                // リクエストがなければ抜ける
                if ( request == null ) {
                    // Leaving the loop ends the coroutine. The flag is cleared below so the next
                    // StartLoadAsync starts a fresh one.
                    break;
                }

                // 非同期ロード
                AsyncOperation operation = request.Data.LoadAsync( request.FilePath );

                // 非同期ロード完了まで待機
                while ( !operation.isDone ) {
                    // Yields one frame per check, so only one asset is in flight and the next
                    // request waits until this operation is done.
                    yield return 0;
                }

                // データを使えるようにする
                request.Data.ReadyForUse();
            }

            // フラグをOFF
            lock ( guardObject_ ) {
                loadingFlag_ = false;
            }

            yield return null;
        }

        /// <summary>
        /// 非同期ロード開始
        /// </summary>
        private void StartLoadAsync( LoadRequest request )
        {
            lock ( guardObject_ ) {
                // リクエストをリストにプッシュ
                requestQueue_.Add( request );

                // 読み込み中でなければ読み込みを開始する
                if ( loadingFlag_ == false ) {
                    loadingFlag_ = true;
                    // The coroutine runs on this component, so loading needs the DataManager
                    // GameObject to be active.
                    StartCoroutine( LoadAsyncProcess() );
                }
            }
        }

        /// <summary>
        /// リソースの非同期ロード
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>リソースデータ</returns>
        public AbstractData LoadAsyncResource( string path )
        {
            int id = -1;
            lock ( guardObject_ ) {
                // パスが登録されていれば、そのデータを返す
                AbstractData data = null;
                if ( pathIdTable_.ContainsKey( path ) ) {
                    int allocId = pathIdTable_[path];
                    data = GetData( allocId );
                }
                // 取得できれば返す
                if ( data != null ) {
                    // Returns the existing entry even if its load is still queued, so callers must
                    // check IsLoaded before using Object.
                    return data;
                }

                // IDを割り振る
                if ( currentAllocationId_ == int.MaxValue ) {
                    // Ids count up from 1, since the counter starts at 0 and is incremented before
                    // use. After int.MaxValue they wrap to 0 instead of overflowing.
                    currentAllocationId_ = 0;
                } else {
                    currentAllocationId_ += 1;
                }
                id = currentAllocationId_;
            }

            // データを作って
            AbstractData resource = new ResourceData( CurrentSceneIndex, id, path );

            // リクエストを作って
            LoadRequest request = new LoadRequest();
            request.FilePath = path;
            request.Data = resource;

            // テーブルに登録して
            lock ( guardObject_ ) {
                pathIdTable_.Add( path, id );
                dataTable_.Add( id, resource );
                // Throws KeyNotFoundException if CreateSceneDataIdList was not called for the
                // current scene index.
                var table = sceneDataIdTable_[CurrentSceneIndex];
                table.Add( id );
            }

            // 読み込み開始
            StartLoadAsync( request );

            // Returned before loading finishes. Object is filled in once the coroutine calls
            // ReadyForUse.
            return resource;
        }

////////　データ取得

        /// <summary>
        /// IDで検索
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>データ、見つからなければnull</returns>
        public AbstractData GetData( int id )
        {
            AbstractData data = null;
            if ( dataTable_.ContainsKey( id ) ) {
                data = dataTable_[id];
            }
            return data;
        }

        /// <summary>
        /// パスで検索
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>データ、見つからなければnull</returns>
        public AbstractData GetData( string path )
        {
            // パステーブルから検索
            AbstractData data = null;
            // Resolves the path to its id, then reuses the id lookup, so both tables must agree
            // for a hit.
            if ( pathIdTable_.ContainsKey( path ) ) {
                // IDで検索する
                data = GetData( pathIdTable_[path] );
            }
            return data;
        }

/////　破棄

        /// <summary>
        /// 一つだけ削除、データだけ
        /// </summary>
        /// <param name="data">削除するデータ</param>
        private void Unload( AbstractData data )
        {
            lock ( guardObject_ ) {
                // Removes the entry from all three tables in one locked step. Dictionary.Remove
                // and List.Remove ignore missing keys, but the scene list lookup throws if the
                // entry's scene has no list.
                pathIdTable_.Remove( data.FilePath );
                dataTable_.Remove( data.Id );
                List<int> table = sceneDataIdTable_[data.SceneIndex];
                table.Remove( data.Id );
                // Dispose only drops the Object reference, so the asset stays in memory until an
                // UnloadUnusedAssets call.
                data.Dispose();
            }
        }

        /// <summary>
        /// 一つだけ破棄、データとアセットを破棄する
        /// </summary>
        /// <param name="data">破棄するデータ</param>
        public void UnloadAndClean( AbstractData data )
        {
            Unload( data );
            // The returned AsyncOperation is not awaited, so the release completes after this
            // method returns.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        ///  現在のシーンデータをすべて破棄
        /// </summary>
        public void UnloadCurrentSceneData()
        {
            AbstractData[] datas = null;
            lock ( guardObject_ ) {
                // Entries are copied out first because Unload removes ids from this same list, and
                // iterating it while it shrinks would shift the indexes.
                List<int> table = sceneDataIdTable_[CurrentSceneIndex];
                datas = new AbstractData[table.Count];
                for ( int i = 0; i < datas.Length; i++ ) {
                    datas[i] = dataTable_[table[i]];
                }
            }

            for ( int i = 0; i < datas.Length; i++ ) {
                Unload( datas[i] );
            }

            // アンロードされていたら
            if ( 0 < datas.Length ) {
                // アンロードされていなもの強制的にアンロードする
                Resources.UnloadUnusedAssets();
            }
        }

////////　辞書作成

        /// <summary>
        /// シーンごとのデータ保持用リストの作成
        /// </summary>
        /// <param name="sceneIndex">シーンインデックス</param>
        public void CreateSceneDataIdList( int sceneIndex )
        {
            // Repeated calls for the same index keep the existing list and its ids.
            if ( sceneDataIdTable_.ContainsKey( sceneIndex ) == false ) {
                sceneDataIdTable_.Add( sceneIndex, new List<int>( 64 ) );
            }
        }
    }
}
