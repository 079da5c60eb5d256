/*
 * Toggle button that mutes or unmutes sound effects, keeping the saved config flag, the
 * AudioManager mute state and the button sprite in step.
 */
namespace MIRAVIK
{
	//=------------------------------------------------------
	// 	SE切り替え設定
	//=------------------------------------------------------
	public class SettingButtonSe : ToggleButtonBase
	{
		//=------------------------------------------------------
		// データを読み込んで初期化	
		//=------------------------------------------------------
		protected override void OnInit()
		{
			// The sprite's on state is the inverse of DisableSe.
			ChangeSprite( !ApplicationManager.Instance.AppData.Config.DisableSe );
		}

		//=------------------------------------------------------
		// クリック時	
		//=------------------------------------------------------
		protected override void OnClick()
		{
			// 参照渡しにするためcsではこの書式にしてます。	
			var data = ApplicationManager.Instance.AppData;
			data.Config.DisableSe = !data.Config.DisableSe;
			// The flag is saved before the mute is applied.
			data.Save();

			var am = AudioManager.Instance;
			am.SetSEMute( data.Config.DisableSe );

			ChangeSprite( !data.Config.DisableSe );
		}
	}
}
