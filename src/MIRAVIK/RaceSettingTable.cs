/*
 * A per-race asset collecting BGM resources, stage data, bush effect prefabs and the play-check,
 * toast and goal bonus tables. Setup, IsLoaded and Dispose only pass the call on to the BGM
 * resources object, and IsLoaded reports whether its clips have loaded.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/RaceSettingTable")]
    public class RaceSettingTable : ScriptableObject
    {
        [SerializeField]
        private AudioResources bgmResources_;

        [SerializeField]
        private StageDataObject stageDataObject_;

        [SerializeField]
        private BBATable bba_;

        [SerializeField]
        private GameObject bushEffect_;

        [SerializeField]
        private GameObject bushObjectEffect_;

        [SerializeField]
        private PlayCheckTable playCheckTable_;

        [SerializeField]
        public ToastTable toastTable_;

        [SerializeField]
        private GoalBonusCoinData goalBonusDataTable_;

        public int StartLevel = 1;
                
        public AudioIndex.Bgm DaytimeBgmIndex {
            get {
                // Reads the first BGM entry, so BgmDatas needs at least one element.
                return bgmResources_.BgmDatas[0].BgmIndex;
            }
        }

        public AudioIndex.Bgm NightBgmIndex {
            get {
                // The night BGM is fixed to this enum value and is not read from the resources.
                return AudioIndex.Bgm.Night;
            }
        }

        public AudioIndex.Bgm BossBgmIndex {
            get {
                // Index 3 exists only when HasBossBgmIndex is true. Check that property first, or
                // this read throws IndexOutOfRangeException.
                return bgmResources_.BgmDatas[3].BgmIndex;
            }
        }

        public bool HasBossBgmIndex {
            get {        
                return bgmResources_.BgmDatas.Length > 3;
            }
        }

        public StageDataObject StageDataObject {
            get {
                return stageDataObject_;
            }
        }

        public BBATable BBATable {
            get {
                return bba_;
            }
        }

        public GameObject BushEffectPrefab {
            get {
                return bushEffect_;
            }
        }

        public GameObject BushObjectEffectPrefab {
            get {
                return bushObjectEffect_;
            }
        }

        public PlayCheckTable PlayCheckTable {
            get {
                return playCheckTable_;
            }
        }

        public ToastTable ToastTable {
            get {
                return toastTable_;
            }
        }

        public GoalBonusCoinData GoalBonusData {
            get {
                return goalBonusDataTable_;
            }
        }
        
        public void Setup()
        {
            bgmResources_.Setup();
        }

        public bool IsLoaded()
        {
            return bgmResources_.IsLoadedClip();
        }

        public void Dispose()
        {
            bgmResources_.Dispose();
        }
    }
}
