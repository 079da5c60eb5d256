/*
 * An empty PlayCheckDataTable subtype that gives coin-combo thresholds their own asset menu entry
 * and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckCoinComboTable")]
    public class PlayCheckCoinComboTable : PlayCheckDataTable
    {
    }
}
