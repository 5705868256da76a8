using UnityEngine;
using UnityEngine.SceneManagement;
using CameraWork;
using Lorvolin;

namespace Host
{
	/// <summary> シーン名と、そのシーンが持つルートのコンポーネント（シーンファイルの代わり） </summary>
	public static class SceneTable
	{
		public static void Register()
		{
			SceneManager.Register("Boot", typeof(BootManageer))
				.With(typeof(PopupControllerBase), typeof(Animator));
			SceneManager.Register("Title", typeof(TitleManager));
			SceneManager.Register("TutorialStart", typeof(TutorialStartManager));
			SceneManager.Register("Battle", typeof(Camera), typeof(BattleManager), typeof(BattleCharaManager), typeof(EnemyManager),
				typeof(InBattleBonusManager), typeof(CameraWorkExecutor), typeof(BattleCameraController), typeof(BattleSkyboxManager),
				typeof(BattleFieldManager), typeof(ImageCaptureManager))
				.Length("BattleManager.directionalLights", 1)
				.Setup(MainCamera);
			SceneManager.Register("BattleUI", typeof(BattleUIManager))
				.Length("DamageImageController.numberImageArray", 7)
				.Length("SupportCharaSelectPopupController.charaImages", 3);
			SceneManager.Register("CharaList", typeof(CharaListManager), typeof(CharaMenuModel));
			SceneManager.Register("CharaInfo", typeof(CharaInfoManager));
			SceneManager.Register("ExpeditionList", typeof(ExpeditionListManager), typeof(ExpeditionMenuModel));
			SceneManager.Register("ExpeditionInfo", typeof(ExpeditionInfoManager));
			SceneManager.Register("Gacha", typeof(GachaManager));
			SceneManager.Register("ItemList", typeof(ItemListManager), typeof(ItemMenuModel));
			SceneManager.Register("Exchange", typeof(ExchangeManager));
			SceneManager.Register("Shop", typeof(ShopManager));
			SceneManager.Register("SuppressionList", typeof(SuppressionListManager));
			SceneManager.Register("SuppressionReady", typeof(SuppressionReadyManager));
			SceneManager.Register("BattleSampleScene", typeof(Camera), typeof(Sample.BattleSampleManager)).Setup(MainCamera);
			SceneManager.Register("BattleUISampleScene", typeof(Sample.SampleBattleUIManager));
			SceneManager.Register("Scene1", typeof(Camera), typeof(Sample.Scene1Manager)).Setup(MainCamera);
			SceneManager.Register("VoiceChecker", typeof(Sample.VoiceCheckerManager));
		}

		/// <summary> ルートのカメラをメインカメラにする </summary>
		static void MainCamera(GameObject[] roots)
		{
			roots[0].name = "Main Camera";
			roots[0].tag = "MainCamera";
		}
	}
}
