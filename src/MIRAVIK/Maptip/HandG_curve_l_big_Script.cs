/*
 * Chooses the tip that follows this curve and how its placements are laid out, by weighted random
 * draws keyed on the stage's map-tip level. NextMaptipIndex checks in order the boss start (tip
 * 8), a pending level-up or tunnel from CheckMaptipLevelUp (7 or 6), and only then draws from the
 * level's row of MaptipLevelTable; PlacementData draws from the level's row of
 * PlacementLevelTable. Both index the tables directly with sm.MaptipLevel, so that value must be 0
 * to 9.
 */
using UnityEngine;

namespace MIRAVIK.Maptip {
	[RequireComponent(typeof(MaptipCommon))]
	public class HandG_curve_l_big_Script : MaptipScriptBase {
		#region マプチ展開設定
		// 連続出現回数の上限
		private const int Maxcount = 2;
		#region 展開するマップチップレベルの上昇方法
		/// <summary>
		/// Each row weights next-tip indices 0 to 8 and sums to 100; 6 to 8 carry weight 0, leaving
		/// them to the explicit returns in NextMaptipIndex.
		/// </summary>
		private static readonly float[] level1  = new float[] { 40.0f, 0.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル1
		private static readonly float[] level2  = new float[] { 40.0f, 0.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル2
		private static readonly float[] level3  = new float[] { 40.0f, 0.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル3
		private static readonly float[] level4  = new float[] { 30.0f, 10.0f, 10.0f, 10.0f, 20.0f, 20.0f, 00.0f, 00.0f, 00.0f }; // レベル4
		private static readonly float[] level5  = new float[] { 30.0f, 10.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル5
		private static readonly float[] level6  = new float[] { 30.0f, 10.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル6
		private static readonly float[] level7  = new float[] { 30.0f, 10.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル7
		private static readonly float[] level8  = new float[] { 30.0f, 10.0f, 20.0f, 20.0f, 10.0f, 10.0f, 00.0f, 00.0f, 00.0f }; // レベル8
		private static readonly float[] level9  = new float[] { 30.0f, 10.0f, 10.0f, 10.0f, 20.0f, 20.0f, 00.0f, 00.0f, 00.0f }; // レベル9
		private static readonly float[] level10  = new float[] { 30.0f, 7.0f, 13.0f, 15.0f, 15.0f, 20.0f, 00.0f, 00.0f, 00.0f }; // レベル10

		/// <summary>
		/// Row i serves MaptipLevel i, so level1 is read at MaptipLevel 0; levels 1 to 3 share one
		/// row, as do 5 to 8, and level4 matches level9.
		/// </summary>
		private static readonly float[][] MaptipLevelTable = new float[][] {
			level1, 
			level2, 
			level3, 
			level4, 
			level5,  
			level6,  
			level7, 
			level8, 
			level9,
			level10
		};
		#endregion

		#region 展開レベルによるマプチの出現方法
		/// <summary>
		/// Each placement row has 19 weights and moves a 50/50 pair two slots right per level:
		/// level 1 uses 0 and 1, level 2 uses 2 and 3, up to level 8 with 14 and 15; level 9 puts
		/// all weight on 16 and level 10 splits 17 and 18.
		/// </summary>
		private static readonly float[] Placement_level1 = new float[] {
			50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level2 = new float[] {
			00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level3 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };
		
		private static readonly float[] Placement_level4 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level5 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level6 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level7 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level8 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f,  50.0f, 00.0f, 00.0f, 00.0f };

		private static readonly float[] Placement_level9 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 100.0f, 00.0f, 00.0f };
		private static readonly float[] Placement_level10 = new float[] {
			00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f, 00.0f,  50.0f, 50.0f };
		
		private static readonly float[][] PlacementLevelTable = new float[][] {
			Placement_level1, 
			Placement_level2, 
			Placement_level3, 
			Placement_level4, 
			Placement_level5,  
			Placement_level6,  
			Placement_level7, 
			Placement_level8, 
			Placement_level9,
			Placement_level10
		};
		#endregion


		/// <summary>
		/// 次の小屋情報を返す
		/// </summary>
		/// <returns>次の小屋情報</returns>
		/// <param name="param">引数</param>
		protected override int NextMaptipIndex( NextParam param ) {
			// Checked first, so tip 8 wins even when a level-up is pending.
			if (IsStartBoss()) {
				return 8;
			}

			StageManager sm = RaceController.Instance.StageManager;

			// レベルアップ処理チェック
			LevelUpNextTip level = CheckMaptipLevelUp();
			
			// レベルアップ処理用
			switch( level ) {
			case LevelUpNextTip.LevelUp:
				return 7;
			case LevelUpNextTip.Tunnel:
				return 6;
			}

			// Reached when CheckMaptipLevelUp returns neither LevelUp nor Tunnel.
			float[] maptipLevelTable = MaptipLevelTable[sm.MaptipLevel];
			//2回目以降はスーパー下り坂が出ないように
			if ( SequenceCount > Maxcount ) {
				//テーブルをコピー
				float[] _temp = (float[])maptipLevelTable.Clone();
				//スーパー下り坂が出ないように成功確率を 0 に設定
				_temp[0] = 0.0f;
				// From SequenceCount 3 on, index 0 gets weight 0 on a clone, because the row is
				// shared static data and writing to it would change every later draw; at
				// MaptipLevel 0 the remaining weights 20, 20, 10, 10 total 60.
				return RandomWeightIndex(_temp);
			}
	
			return RandomWeightIndex(maptipLevelTable);
		}
		
		/// <summary>
		/// プレハブ配置のレベルデーター
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="param">Parameter.</param>
		protected override int PlacementData( PlacementParam param ) {
			StageManager sm = RaceController.Instance.StageManager;
			// Ignores param and SequenceCount and draws only on the level's placement row.
			return RandomWeightIndex(PlacementLevelTable[sm.MaptipLevel]);
		}
		#endregion

	}
}
