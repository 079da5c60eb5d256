using System;

namespace DRATERIA
{
    /// <summary>
    /// Subclasses override DisposeManage and DisposeUnmanage rather than Dispose, and each hook
    /// runs at most once.
    /// </summary>
    public class Disposable : IDisposable
    {
        /// <summary>
        /// 破棄済みか
        /// </summary>
        private bool disposed_ = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Disposable()
        {
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~Disposable()
        {
            // マネージとアンマネージの処理が残っているかもしれないので呼ぶ
            Dispose( false );
        }

        /// <summary>
        /// 開放
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs both hooks. The finalizer passes false and skips DisposeManage,
            // because managed objects may already be finalized by then.
            Dispose( true );
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// 実際の開放
        /// </summary>
        /// <param name="isDisposing">
        /// 呼び出し元のMethod
        /// <para> true  : Dispose()</para>
        /// <para> false : デストラクタ</para>
        /// </param>
        private void Dispose( bool isDisposing )
        {
            // 破棄済みなら終了
            if ( disposed_ ) {
                // A repeat call, or a finalizer after Dispose, does nothing.
                return;
            }

            // Dispose()でのみ実行可能な処理(マネージ)
            if ( isDisposing ) {
                // マネージ
                DisposeManage();
            }

            // どちらでも実行可能な処理(アンマネージ)
            DisposeUnmanage();

            // 破棄したフラグを立てる
            disposed_ = true;
        }

        /// <summary>
        /// マネージリソース開放
        /// </summary>
        protected virtual void DisposeManage()
        {
        }

        /// <summary>
        /// アンマネージリソース開放
        /// </summary>
        protected virtual void DisposeUnmanage()
        {
        }
    }
}
