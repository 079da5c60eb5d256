/*
 * An empty PlayCheckDataTable subtype that gives acorn-count thresholds their own asset menu entry
 * and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckAcornNumTable")]
    public class PlayCheckAcornNumTable : PlayCheckDataTable
    {
    }
}
