/*
 * An empty PlayCheckDataTable subtype that gives meat-count thresholds their own asset menu entry
 * and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckMeatNumTable")]
    public class PlayCheckMeatNumTable : PlayCheckDataTable
    {
    }
}
