using System;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRATERIA
{
    /// <summary>
    /// デバッグ用ログ。
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// The calls are compiled out unless OO_ENABLE_LOG or UNITY_EDITOR is defined, and either
        /// symbol keeps them. When removed, the arguments are not evaluated either.
        /// </summary>
        private const string CONDITIONAL_SYMBOL = "OO_ENABLE_LOG";
        private const string EDITOR_SYMBOL = "UNITY_EDITOR";

        /// <summary>
        /// ログ表示。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void PrintFormat( string format, params object[] args )
        {
            // Formats with string.Format rules, so a brace in the text without arguments must be
            // doubled.
            UnityEngine.Debug.LogFormat( format, args );
        }

        /// <summary>
        /// ログ。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void Printf( string format, params object[] args )
        {
        }

        /// <summary>
        /// ログ警告表示。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void PrintWarningFormat( string format, params object[] args )
        {
            UnityEngine.Debug.LogWarningFormat( format, args );
        }

        /// <summary>
        /// ログ。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void Warningf( string format, params object[] args )
        {
        }

        /// <summary>
        /// ログエラー表示。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void PrintErrorFormat( string format, params object[] args )
        {
        }

        /// <summary>
        /// ログ。
        /// </summary>
        /// <param name="format">出力文字</param>
        /// <param name="args">パラメータ</param>
        [Conditional( CONDITIONAL_SYMBOL )]
        [Conditional( EDITOR_SYMBOL )]
        public static void Errorf( string format, params object[] args )
        {
        }
    }
}
