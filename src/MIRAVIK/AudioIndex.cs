/*
 * Defines the BGM and SE identifiers used to pick sounds, and maps each SE identifier to its
 * resource name through SeNames, indexed by the enum's integer value. Both enums count up from 0
 * with no explicit values, so each value doubles as an array index. The final Max entry of each
 * enum is a count, not a sound. SeNum and BgmNum expose those counts as constants for sizing
 * arrays or looping over every sound.
 */
namespace MIRAVIK
{
    //! Sound indexes
    public static class AudioIndex
    {
        //! BGM index
        public enum Bgm
        {
            /// <summary>
            /// Values run from 0 to 7 in declaration order; inserting an entry shifts every later
            /// index.
            /// </summary>
            Menu,
            LittleRed,
            Alice,
            HanselAndGretel,
            RaceResult,
            Night,
            BossAlice,
            BossHanselAndGretel,
            /// <summary>
            /// The number of BGM entries (8), not a playable track.
            /// </summary>
            Max
        }

        //! SE index
        public enum Se
        {
            /// <summary>
            /// The order here must match SeNames: Decision (0) maps to se_decision and Coin (3) to
            /// se_coin.
            /// </summary>
            Decision,
            Cancel,
            Back,
            Coin,
            Start,
            Close,
            Gacha,
            Get,
            Open,
            Slide,
            Wolf,
            Alert,
            Bonus,
            Bush,
            Change,
            ChargeRank,
            Continue,
            Curve,
            Dash,
            Dead,
            Hit,
            /// <summary>
            /// Its name in SeNames is se_quiet_loop, with a loop suffix that the enum name lacks.
            /// </summary>
            Quiet,
            RankUp,
            Ready,
            Roll,
            Swoon,
            TitleStart,
            Roulette,
            Restart,
            Retire,
            Share,
            HighScoreResult,
            HighScoreToast,
            CoinCharge,
            CoinDash,
            StoryTouch,
            Attack,
            BloomUp,
            BloomWindLoop,
            CandyHouseBossEscape,
            ChangeBig,
            ChangeNormal,
            ChangePoisonMist,
            ChangePoison,
            ColdronLiquid,
            ColdronSteamLoop,
            Elasticity,
            Expansion,
            FallenApple,
            FallenTree,
            FallenTreeLanding,
            ForkFall,
            ForkUp,
            HitBig,
            ItemGet,
            JingleBossClear,
            JingleBossGameOver,
            MoveObstacle,
            PoisonMistReleaseLoop,
            PoisonLoop,
            RedQueenAttack,
            RedQueenDown,
            SwayApple,
            TrumpStandup,
            WitchAttack,
            /// <summary>
            /// The number of SE entries (65); it also fixes the length of SeNames, so the compiler
            /// rejects a name list of any other size and each new entry needs its name at the same
            /// position.
            /// </summary>
            Max
        }

        /// <summary>
        /// Taken from the Max entries, so these counts follow the enums as entries are added.
        /// </summary>
        public const int SeNum  = (int)Se.Max;
        public const int BgmNum = (int)Bgm.Max;

        //! SE名
        public static readonly string[] SeNames = new string[(int)Se.Max]
        {
            "se_decision",
            "se_cancel",
            "se_back",
            "se_coin",
            "se_start",
            "se_close",
            "se_gacha",
            "se_get",
            "se_open",
            "se_slide",
            "se_wolf",
            "se_alert",
            "se_bonus",
            "se_bush",
            "se_change",
            "se_chargerank",
            "se_continue",
            "se_curve",
            "se_dash",
            "se_dead",
            "se_hit",
            "se_quiet_loop",
            "se_rankup",
            "se_ready",
            "se_roll",
            "se_swoon",
            "se_titlestart",
            "se_roulette",
            "se_restart",
            "se_retire",
            "se_share",
            "se_hscoreresult",
            "se_hscoretoast",
            "se_coincharge",
            "se_coindash",
            "se_storytouch",
            "se_attack",
            "se_bloom_up",
            "se_bloom_wind_loop",
            "se_candyhouse_boss_escape",
            "se_change_big",
            "se_change_normal",
            "se_change_poiosn_mist",
            "se_change_poison",
            "se_coldron_liquid",
            "se_coldron_steam_loop",
            "se_elasticity",
            "se_expansion",
            "se_fallen_apple",
            "se_fallen_tree",
            "se_fallen_tree_landing",
            "se_fork_fall",
            "se_fork_up",
            "se_hit_big",
            "se_item_get",
            "se_jingle_boss_clear",
            "se_jingle_boss_gameover",
            "se_move_obstacle",
            "se_poiosn_mist_release_loop",
            "se_poison_loop",
            "se_redqueen_attack",
            "se_redqueen_down",
            "se_sway_apple",
            "se_trump_standup",
            "se_witch_attack"
        };
    }
}
