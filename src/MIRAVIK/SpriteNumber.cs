/*
 * Draws an integer as a row of digit sprites on child Image objects made beforehand. It can insert
 * a separator sprite every three digits and aligns the row left, centred or right of this object's
 * origin. Setting Value rebuilds the row only when the number changes. OnEnable collects the child
 * Images, including inactive ones, and forces a rebuild; OnDisable hides them all.
 * ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	//=------------------------------------------------------
	// スプライト数字
	// Value プロパティに入力にする
	//=------------------------------------------------------
	[ExecuteInEditMode]
	public class SpriteNumber : MonoBehaviour
	{
		//=------------------------------------------------------
		//  定義
		//=------------------------------------------------------
		public enum HorizontalAlign
		{
			Left = 0,
			Center = 1,
			Right = 2,
		}

		//=------------------------------------------------------
		// インスペクタ
		//=------------------------------------------------------
		// 0から9までのスプライトのテーブル
		[SerializeField]
		private Sprite[] sprite_ = new Sprite[10];

		// 区切り用スプライト
		// ３桁区切りを行う際に使用する（使用しない場合設定しない）
		[SerializeField]
		private Sprite spriteComma_;

		// 表示値
		[SerializeField]
		private int value_;

		// 実際に表示に使っているイメージコンポーネントの配列
		private Image[] images_;

		// イメージの表示間隔
		[SerializeField]
		private float width_ = 10f;

		// 水平寄せの種類
		[SerializeField]
		private HorizontalAlign horizontalAlign_ = HorizontalAlign.Center;

		//=------------------------------------------------------
		// 再開時	
		//=------------------------------------------------------
		void OnEnable()
		{
			//Image コンポーネントを探して配列に格納しておく
			images_ = GetComponentsInChildren<Image>(true);

			// 表示更新
			RefreshValue();
		}

		//=------------------------------------------------------
		// 停止時	
		//=------------------------------------------------------
		void OnDisable()
		{
			// 全Image非表示
			foreach (var image in images_) {
				image.gameObject.SetActive(false); // 非表示
			}
		}

		//=------------------------------------------------------
		// 表示更新	
		//=------------------------------------------------------
		void RefreshValue()
		{
			// 一度表示値をずらしてやって内部の表示更新処理を走らせる
			var temp = value_;
			value_ = temp - 1;
			Value = temp;
		}

		//=------------------------------------------------------
		// 値	
		//=------------------------------------------------------
		public int Value
		{
			get {
				return value_;
			}

			set {
				if( value_ == value ){
					return; // 表示に変化がなければここで撤退
				}

				// 数値を文字列に変換（ここでは0から始まる配列で数字を扱う）
				var text = value.ToString();

				// 全Image非表示
				foreach (var image in images_) {
					image.gameObject.SetActive(false); // 非表示
				}

				int digit = text.Length; // 桁数

				// 一枚で0-9を表示するだけなら桁数から設定するスプライトの数を決める
				int spriteNum = digit;

				// 区切りを入れる場合は指定スプライトの数から生成するイメージ数を決める
				var useComma = spriteComma_ != null;
				int commaNum = 0;
				if (useComma) {
					// One separator per full group of three beyond the first: 4 to 6 digits get 1,
					// 7 to 9 digits get 2, and exactly 3 digits get 0.
					commaNum = digit / 3;
					// 丸めの関係での処理
					if ((digit % 3) == 0) {
						commaNum--;
						if (commaNum < 0) {
							commaNum = 0;
						}
					}
					// images_ must hold at least spriteNum children, because slots are indexed
					// directly.
					spriteNum += commaNum; // 表示に使うイメージ数だけ増える
				}

				int processedSprite = 0; // 処理済の数字の数
				int processedCommaNum = 0; // 区切りから処理した桁数

				// 右から左に詰めて配置
				for (int i = 0; i < spriteNum; ++i) {
					Sprite sprite;

					// 区切り処理
					bool useCommaProcessTarget = useComma && ((0 < i) && (processedCommaNum == 3));
					if (useCommaProcessTarget) {
						processedCommaNum = 0;

						sprite = spriteComma_; // 区切り用のスプライトを使う
					} else {
						processedCommaNum++;

						int n;
						// Digits are read from the last character backward. sprite_ is indexed by
						// the digit, so it needs all ten entries.
						bool ok = int.TryParse(text[digit - processedSprite - 1].ToString(), out n);
						if (!ok) {
							continue;
						}

						sprite = sprite_[n];

						processedSprite++;
					}

					// Image の活性化と配置
					var go = images_[i].gameObject;
					go.SetActive(true);
					// Slot 0 is placed furthest right, at (spriteNum - 1) * width_, and the last
					// slot at 0.
					go.transform.localPosition = new Vector3((spriteNum - i - 1) * width_, 0);

					// Image スプライトを差し替えて表示数値更新
					var image = go.GetComponent<Image>();
					image.sprite = sprite;
				}

				// 寄せの種類に合わせて、開始位置を調整する。
				float offset = 0.5f * width_;
				var spriteWidthAll = width_ * spriteNum;
				switch (horizontalAlign_) {
				case HorizontalAlign.Left:
					break;
				case HorizontalAlign.Center:
					offset -= spriteWidthAll * 0.5f;
					break;
				case HorizontalAlign.Right:
					offset -= spriteWidthAll;
					break;

				default:
					break;
				}
				// 間隔分も考慮する
				for (int i = 0; i < spriteNum; ++i) {
					var transform = images_[i].transform;
					var position = transform.localPosition;
					position.x += offset;
					transform.localPosition = position;
				}

				// Stored last, so the early-return check compares against the value actually
				// drawn.
				value_ = value; // 設定した値を保存
			}
		}
	}
}
