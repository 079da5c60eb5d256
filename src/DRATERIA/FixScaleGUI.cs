/*
 * Scales IMGUI drawing so a layout designed for a given short-side length fits the screen. The
 * constructor sets GUI.matrix through GUIUtility.ScaleAroundPivot and exposes the screen size in
 * scaled units. Dispose restores the identity matrix, so wrapping GUI calls in a using block
 * scopes the scaling.
 */
using UnityEngine;

namespace DRATERIA
{
    /// <summary>
    /// GUI用スケール設定クラス
    /// </summary>
    public class FixScaleGUI : Disposable
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="baseSize">基準高さ</param>
        public FixScaleGUI( float baseSize )
        {
            // 画面サイズ取得
            Vector2 screenSize;
            Utility.ScreenSize( out screenSize );
            // 短い辺を基準にする
            if ( screenSize.x < screenSize.y ) {
                // Example: a 1920x1080 screen with baseSize 720 uses the 1080 side, giving Scale
                // 1.5, Width 1280 and Height 720.
                Scale = screenSize.x / baseSize;
            } else {
                Scale = screenSize.y / baseSize;
            }

            // スケールを設定
            GUIUtility.ScaleAroundPivot( new Vector2( Scale, Scale ), Vector2.zero );

            // 物理座標
            Width       = screenSize.x / Scale;
            Height      = screenSize.y / Scale;
        }

        /// <summary>
        /// スケール値
        /// </summary>
        public float Scale { get; private set; }

        /// <summary>
        /// 画面の幅
        /// </summary>
        public float Width { get; private set; }

        /// <summary>
        /// 画面の高さ
        /// </summary>
        public float Height { get; private set; }

        /// <summary>
        /// マネージリソース開放
        /// </summary>
        protected override void DisposeManage()
        {
            // 行列リセット
            GUI.matrix = Matrix4x4.identity;
        }
    }
}
