/*
 * Builds every scene from code. Register adds per-component callbacks that rearrange prefab
 * children by name. It also declares, for each scene name, the root component types and a chain of
 * steps. These steps set array lengths, assign string or enum values to fields, link fields to
 * objects by path, and run layout callbacks over the root objects. The static methods below are
 * those callbacks. A guard flag makes any call after the first do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CameraWork;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using CommonLibrary;
using Lorvolin;

namespace Host
{
	/// <summary> シーン名と、そのシーンが持つルートのコンポーネント（シーンファイルの代わり） </summary>
	public static class SceneTable
	{
		static bool registered;

		public static void Register()
		{
			// Later calls return at once, so no prefab callback or scene is registered twice.
			if (registered) return;
			registered = true;
			// プロジェクト設定のソーティングレイヤー（チュートリアルが対象を持ち上げる先）
			SortingLayer.Add("Tutorial");
			SceneManager.Prefab<EnvironmentSettingsPopupController>(SkyToggleGroup);
			// The header starts in the "Hide" state, which GameHost treats as off screen. Each
			// Nest moves a text under its group transform so the group carries the text with it.
			SceneManager.Prefab<HeaderManager>(h => { h.GetComponent<Animator>().Play("Hide"); Nest(h, "expText", "expGroupTr"); Nest(h, "goldText", "goldGroupTr"); Nest(h, "crystalText", "crystalGroupTr"); Nest(h, "expUpRestTimeText", "expUpGroupTr"); });
			SceneManager.Prefab<EnemyDropUIController>(d => { Nest(d, "crystalText", "crystalGroupTr"); Nest(d, "expUpRateText", "expUpGroupTr"); });
			SceneManager.Prefab<SuppressionEnemyListButtonController>(b => Nest(b, "restTimeText", "cooltimeGroupTr"));
			SceneManager.Prefab<SuppressionEnemyInfoPopupController>(p => Nest(p, "restTimeText", "restTimeGroupTr"));
			// Both list button types move level text, level-up cost and level-up button under
			// lvGroup.
			SceneManager.Prefab<BattleCharaListButtonController>(b => Group(b, "lvGroup", "lvText", "lvUpCostText", "lvUpButton"));
			SceneManager.Prefab<SupportCharaListButtonController>(b => Group(b, "lvGroup", "lvText", "lvUpCostText", "lvUpButton"));
			SceneManager.Prefab<BattleCharaInfoUIController>(CharaInfoPages);
			SceneManager.Prefab<CharaInfoManager>(m =>
			{
				Group(m, "battleCharaUI", "switchInfoButton", "releaseSealButton", "belongingsPowerUpButton", "protectionJewelButton", "battleCharaReviveButton");
				Group(m, "supportCharaUI", "awakeningButton", "evolutionButton");
			});
			// Both image transforms of the gacha effect get a RawImage.
			SceneManager.Prefab<GachaCharaImageController>(fx => { foreach (var name in new[] { "charaImageTr", "charaImageAdditiveTr" }) fx.transform.Find(name).gameObject.AddComponent<RawImage>(); });
			SceneManager.Prefab<GachaManager>(GachaLayout);
			SceneManager.Register("Boot", typeof(BootManager));
			SceneManager.Register("Title", typeof(TitleManager));
			SceneManager.Register("TutorialStart", typeof(TutorialStartManager));
			// Camera is listed first because SkyCamera and BattleLayout treat roots[0] as the
			// camera, and the Links to "Main Camera" rely on the name SkyCamera gives it. Link
			// targets are written as a root name followed by child names, as in
			// "BattleCameraController/cameraPositionTr".
			SceneManager.Register("Battle", typeof(Camera), typeof(BattleManager), typeof(BattleCharaManager), typeof(EnemyManager),
				typeof(InBattleBonusManager), typeof(CameraWorkExecutor), typeof(BattleCameraController), typeof(BattleSkyboxManager),
				typeof(BattleFieldManager), typeof(ImageCaptureManager))
				.Length("BattleManager.directionalLights", 1)
				.Setup(SkyCamera)
				.Set("BattleSkyboxManager", "skyboxSettings", "BattleSkyboxSettings")
				.Link("CameraWorkExecutor", "cameraTr", "Main Camera")
				.Link("CameraWorkExecutor", "cameraPosTr", "BattleCameraController/cameraPositionTr")
				.Link("CameraWorkExecutor", "cameraAimTr", "BattleCameraController/cameraAimTr")
				.Link("BattleCharaManager", "mainCameraTr", "Main Camera")
				.Link("BattleCameraController", "playersTr", "BattleCharaManager")
				.Link("BattleCameraController", "player1Tr", "BattleCharaManager/charaHolder1Tr")
				.Link("BattleCameraController", "player2Tr", "BattleCharaManager/charaHolder2Tr")
				.Link("BattleCameraController", "enemiesTr", "EnemyManager/enemyHolderTr")
				.Set("InBattleBonusManager", "presentBoxPrefabTr", "Bonus/PresentBox")
				.Set("InBattleBonusManager", "crystalPrefabTr", "Bonus/Crystal")
				.Set("InBattleBonusManager", "coinPrefabTr", "Bonus/Coin")
				.Set("InBattleBonusManager", "potionPrefabTr", "Bonus/SkillPotion")
				.Setup(BattleLayout);
			// Each skill button's attack type is set by path. Length gives array fields, named as
			// component.field, their element count: 7 and 10 for the damage number arrays, 3 for
			// the support character images.
			SceneManager.Register("BattleUI", typeof(BattleUIManager))
				.Set("BattleUIManager/skillButtonController1", "attackType", BattleAttackType.Skill)
				.Set("BattleUIManager/skillButtonController2", "attackType", BattleAttackType.Skill)
				.Set("BattleUIManager/specialSkillButtonController1", "attackType", BattleAttackType.SpecialSkill)
				.Set("BattleUIManager/specialSkillButtonController2", "attackType", BattleAttackType.SpecialSkill)
				.Set("BattleUIManager", "getExtraBonusUIPrefab", "Bonus/GetExtraBonusUI")
				.Length("DamageImageController.numberImageArray", 7)
				.Length("DamageImageController.numberSpriteArray", 10)
				.Length("SupportCharaSelectPopupController.charaImages", 3)
				.Set("BattleUIManager", "suppressionSuccessEffectPrefab", "Effect/SuppressionSuccess")
				.Set("BattleUIManager", "suppressionFailureEffectPrefab", "Effect/SuppressionFailure")
				.Setup(MenuCanvas);
			// Menu scenes only add a canvas under their first root.
			SceneManager.Register("CharaList", typeof(CharaListManager), typeof(CharaMenuModel)).Setup(MenuCanvas);
			SceneManager.Register("CharaInfo", typeof(CharaInfoManager)).Setup(MenuCanvas);
			SceneManager.Register("ExpeditionList", typeof(ExpeditionListManager), typeof(ExpeditionMenuModel)).Setup(MenuCanvas);
			SceneManager.Register("ExpeditionInfo", typeof(ExpeditionInfoManager)).Setup(MenuCanvas);
			SceneManager.Register("Gacha", typeof(GachaManager)).Setup(MenuCanvas);
			SceneManager.Register("ItemList", typeof(ItemListManager), typeof(ItemMenuModel)).Setup(MenuCanvas);
			SceneManager.Register("Exchange", typeof(ExchangeManager)).Setup(MenuCanvas);
			SceneManager.Register("Shop", typeof(ShopManager)).Setup(MenuCanvas);
			SceneManager.Register("SuppressionList", typeof(SuppressionListManager)).Setup(MenuCanvas);
			// SuppressionReady is the one menu-list scene without a MenuCanvas step.
			SceneManager.Register("SuppressionReady", typeof(SuppressionReadyManager));
			// The sample battle instantiates the Kinoko enemy under enemyHolderTr. The following
			// Link targets "Kinoko(Clone)", the name Unity gives an instantiated copy, so the two
			// names must agree.
			SceneManager.Register("BattleSampleScene", typeof(Camera), typeof(Sample.BattleSampleManager), typeof(BattleSkyboxManager), typeof(ImageCaptureManager))
				.Setup(SkyCamera)
				.Set("BattleSkyboxManager", "skyboxSettings", "BattleSkyboxSettings")
				.Set("BattleSampleManager", "bossBattleBgm", "Bgm/Battle4")
				.Set("BattleSampleManager", "semiTransparentMaterial", "SemiTransparent")
				.Set("BattleSampleManager", "screenShotRenderTexture", "ScreenShot")
				.Set("BattleSampleManager", "hitEffect", "Effect/Hit")
				.Setup(roots => Object.Instantiate(Resources.Load<EnemyController>("Enemy/Kinoko"), SceneDefinition.Find(roots, "BattleSampleManager/enemyHolderTr").transform, false))
				.Link("BattleSampleManager", "enemyController", "BattleSampleManager/enemyHolderTr/Kinoko(Clone)")
				.Link("BattleSampleManager/cameraWorkExecutor", "cameraTr", "Main Camera")
				.Setup(roots => SceneDefinition.Find(roots, "BattleSampleManager/cameraWorkExecutor/cameraFilterTr").AddComponent<MeshRenderer>());
			SceneManager.Register("BattleUISampleScene", typeof(Sample.SampleBattleUIManager));
			// Scene1 uses MainCamera only, without the post-processing components that SkyCamera
			// adds.
			SceneManager.Register("Scene1", typeof(Camera), typeof(Sample.Scene1Manager))
				.Setup(MainCamera)
				.Set("Scene1Manager", "cameraWorkObject", "CameraWork/Skill")
				.Setup(roots => Object.Instantiate(Resources.Load<BattleCharaController>("BattleCharacter/Haru"), SceneDefinition.Find(roots, "Scene1Manager/charaHolderTr").transform, false))
				.Link("Scene1Manager/cameraWorkExecutor", "cameraTr", "Main Camera")
				.Setup(roots => SceneDefinition.Find(roots, "Scene1Manager/cameraWorkExecutor/cameraFilterTr").AddComponent<MeshRenderer>());
			SceneManager.Register("VoiceChecker", typeof(Sample.VoiceCheckerManager))
				.Set("VoiceCheckerManager", "battleCharaMaster", "Master/BattleCharaMaster")
				.Set("VoiceCheckerManager", "bgm", "Bgm/Battle1");
		}

		/// <summary> 環境設定：空の4つのトグルは1つのグループ </summary>
		static void SkyToggleGroup(EnvironmentSettingsPopupController popup)
		{
			// One ToggleGroup on the popup makes the four sky toggles exclusive: turning one on
			// turns the others off.
			var group = popup.gameObject.AddComponent<ToggleGroup>();
			foreach (var name in new[] { "legacySkyboxToggle", "noonSkyboxToggle", "eveningSkyboxToggle", "nightSkyboxToggle" }) popup.transform.Find(name).GetComponent<Toggle>().group = group;
		}

		/// <summary> フィールドの部品を同じ持ち主の別の部品の下に置く（残り時間の文字はその枠の中） </summary>
		static void Nest(Component owner, string child, string parent)
		{
			// Both names are plain Transform.Find lookups among owner's direct children. With
			// worldPositionStays false, the child's local position is kept and is now relative to
			// the new parent.
			owner.transform.Find(child).SetParent(owner.transform.Find(parent), false);
		}

		/// <summary> 同じ持ち主の部品をまとめて parent の下に置く </summary>
		static void Group(Component owner, string parent, params string[] children)
		{
			// Each child is moved in the given order with Nest.
			foreach (var child in children) Nest(owner, child, parent);
		}

		/// <summary> キャラ詳細の2ページ：基礎情報と、技・封印・所持品・お供 </summary>
		static void CharaInfoPages(BattleCharaInfoUIController ui)
		{
			// The first group holds name, attack attribute, level, species and the four stats; the
			// second holds the second and third attacks, seal count, belongings level and the
			// support character holder.
			Group(ui, "mainInfoGroupTr", "charaNameText", "attackEffectText", "lvText", "speciesText", "powerText", "speedText", "dexText", "luckText");
			Group(ui, "subInfoGroupTr", "attack2NameText", "attack2LvText", "attack2RateText", "attack3NameText", "attack3LvText", "attack3RateText",
				"sealReleasedCountText", "belongingsLvText", "attendedSupportCharaHolderTr");
		}

		/// <summary> 召喚結果の表示：隠れている「NEW」の文字、枠の中の最大レベルの文字とボーナスアイテム </summary>
		static void GachaLayout(GachaManager gacha)
		{
			var newText = gacha.transform.Find("newTextTr").gameObject;
			// The label gets its Text here and starts inactive.
			newText.AddComponent<Text>().text = "NEW";
			newText.SetActive(false);
			Nest(gacha, "limitBreakText", "limitBreakGroupTr");
			Nest(gacha, "maxLimitBreakBonusItemImage", "maxLimitBreakGroupTr");
		}

		/// <summary> 戦闘シーンの配置：カメラは BattleCameraController の下、キャラの 6 m 先に敵、20 m 先の上空をボーナスが横切る </summary>
		static void BattleLayout(GameObject[] roots)
		{
			// Parents the camera (roots[0]) to the rig. Character holders sit 0.7 m left and right
			// of their manager, the enemy holder 6 m ahead on z, and presentBoxHolderTr 3 m up and
			// 20 m ahead.
			var rig = SceneDefinition.Find(roots, "BattleCameraController").transform;
			roots[0].transform.SetParent(rig, false);
			SceneDefinition.Find(roots, "BattleCharaManager/charaHolder1Tr").transform.localPosition = new Vector3(-0.7f, 0f, 0f);
			SceneDefinition.Find(roots, "BattleCharaManager/charaHolder2Tr").transform.localPosition = new Vector3(0.7f, 0f, 0f);
			SceneDefinition.Find(roots, "EnemyManager/enemyHolderTr").transform.localPosition = new Vector3(0f, 0f, 6f);
			SceneDefinition.Find(roots, "InBattleBonusManager/presentBoxHolderTr").transform.localPosition = new Vector3(0f, 3f, 20f);
			// cameraFilterTr gets a MeshRenderer, as in the sample scenes.
			SceneDefinition.Find(roots, "CameraWorkExecutor/cameraFilterTr").AddComponent<MeshRenderer>();
		}

		/// <summary> メニューのシーンは最初のルートの子にキャンバスを持つ（MenuManagerBase がカメラを差し替える） </summary>
		static void MenuCanvas(GameObject[] roots)
		{
			// The canvas goes under the first listed manager's object, keeping its default local
			// transform.
			new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform.SetParent(roots[0].transform, false);
		}

		/// <summary> 天球を映すメインカメラ：ポストプロセスと太陽光の効果を持つ（BattleSkyboxManager が使う） </summary>
		static void SkyCamera(GameObject[] roots)
		{
			// Does everything MainCamera does, then adds PostProcessingBehaviour and SunShafts to
			// that same root.
			MainCamera(roots);
			roots[0].AddComponent<PostProcessingBehaviour>();
			roots[0].AddComponent<SunShafts>();
		}

		/// <summary> ルートのカメラをメインカメラにする </summary>
		static void MainCamera(GameObject[] roots)
		{
			// The name is what "Main Camera" link paths match, and the tag is what Camera.main
			// looks for, which GameHost.Tap and Show depend on.
			roots[0].name = "Main Camera";
			roots[0].tag = "MainCamera";
		}
	}
}
