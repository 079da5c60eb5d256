using UnityEngine;
using UnityEngine.Rendering;

namespace MIRAVIK
{
	/// <summary>
	/// 遷移する状態の管理.
	/// </summary>
	public class MenuController : SceneController
	{
		/// <summary>
		/// The values are the integer IDs returned by each state's GetId.
		/// </summary>
		public enum StateId
		{
			None = -1,

			StartUp = 0,        //!< スタート.
			Title,              //!< タイトル.
			Setting,            //!< 設定.
			StageSelect,        //!< ステージセレクト.
			BallSelect,         //!< ボールセレクト.
			Finish,             //!< 終了.
		};

		//--------------------------------------------------------------.
		/// <summary>
		/// シーンインデックス.
		/// </summary>
		public override int SceneIndex { get { return MIRAVIK.SceneIndex.Menu; } }

		//--------------------------------------------------------------.
		/// <summary>
		/// インスタンスの取得.
		/// </summary>
		/// <returns>インスタンスを返却.</returns>
		public static MenuController GetInstance()
		{
			return instance_;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// コントローラーの初期化.
		/// </summary>
		protected override void Initialize()
		{
			// Only the first controller is kept; a second one removes itself before registering
			// any states.
			if (instance_ != null)
			{
				Destroy(this);
				return;
			}
			instance_ = this;

			//--------------.
			// 各状態を追加.
			AddState<StartUpState>();
			// Every StateId except None needs its state registered here.
			AddState<TitleState>();
			AddState<SettingState>();
			AddState<StageSelectState>();
			AddState<BallSelectState>();
			AddState<FinishState>();

			//--------------.
			// 開始状態を設定.
			if (SingletonMonoBehaviour<ApplicationManager>.ExistInstance() == true)
			{
				StateId stateId = SingletonMonoBehaviour<ApplicationManager>.Instance.Work.MenuStartState;
				if (stateId != StateId.None)
				{
					SetStartId(stateId);
				}
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 非同期読み込みリクエスト.
		/// </summary>
		/// <param name="dataManager">読み込むデータ管理クラス.</param>
		protected override void RequestLoadAsync(DataManager dataManager)
		{
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// ロードされたデータのセットアップ.
		/// </summary>
		/// <param name="dataManager">セットアップするデータ管理クラス.</param>
		protected override void SetupData(DataManager dataManager)
		{
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 開始.
		/// </summary>
		protected override void StartController()
		{
			//--------------.
			// 環境設定.
			RenderSettings.ambientMode = AmbientMode.Flat;
			// Flat white ambient light so the menu models are lit evenly.
			RenderSettings.ambientLight = Color.white;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 更新.
		/// </summary>
		protected override void UpdateController()
		{
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 破棄.
		/// </summary>
		protected override void OnDestroyController()
		{
			// Clears the static reference so the next load of the menu can register again; a
			// duplicate that removed itself leaves the first controller's reference alone.
			if (instance_ == this)
			{
				instance_ = null;
			}
		}

		//--------------------------------------------------------------.
		private static MenuController instance_ = null;
	}
}
