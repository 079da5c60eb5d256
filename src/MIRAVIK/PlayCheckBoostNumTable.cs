/*
 * An empty PlayCheckDataTable subtype that gives boost-count thresholds their own asset menu entry
 * and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckBoostNumTable")]
    public class PlayCheckBoostNumTable : PlayCheckDataTable
    {
    }
}
