/*
 * An empty PlayCheckDataTable subtype that gives barricade-hit thresholds their own asset menu
 * entry and field type.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckHitBarricadeTable")]
    public class PlayCheckHitBarricadeTable : PlayCheckDataTable
    {
    }
}
