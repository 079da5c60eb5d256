/*
 * Toggle button that mutes or unmutes the background music, keeping the saved config flag, the
 * AudioManager mute state and the button sprite in step.
 */
namespace MIRAVIK
{
	//=------------------------------------------------------
	// 	BGM切り替え設定
	//=------------------------------------------------------
	public class SettingButtonBgm : ToggleButtonBase
	{
		//=------------------------------------------------------
		// データを読み込んで初期化	
		//=------------------------------------------------------
		protected override void OnInit()
		{
			// The sprite's on state is the inverse of DisableBgm.
			ChangeSprite( !ApplicationManager.Instance.AppData.Config.DisableBgm );
		}
		//=------------------------------------------------------
		// クリック時	
		//=------------------------------------------------------
		protected override void OnClick()
		{
			// 参照渡しにするためcsではこの書式にしてます。	
			var data = ApplicationManager.Instance.AppData;
			data.Config.DisableBgm = !data.Config.DisableBgm;
			// The flag is saved before the mute is applied.
			data.Save();

			var am = AudioManager.Instance;
			am.SetBGMMute( data.Config.DisableBgm );

			ChangeSprite( !data.Config.DisableBgm );
		}
	}
}
