/*
 * An empty PlayCheckDataTable subtype that gives play-time thresholds their own asset menu entry
 * and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckPlayTimeTable")]
    public class PlayCheckPlayTimeTable : PlayCheckDataTable
    {
    }
}
