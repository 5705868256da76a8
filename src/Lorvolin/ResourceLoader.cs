/*
 * Loads typed assets through AssetLoader by mapping a plain resource name to a category path, such
 * as battle characters, enemies, items, background music or fields. Each loader formats its path
 * from one constant, subscribes to the observable that AssetLoader returns, and passes every
 * emitted asset to the caller's onCompleted callback. Nothing is returned, so results arrive only
 * through the callback, which may run after the method has returned; the subscription is dropped,
 * which means a load cannot be cancelled from here.
 */
using UnityEngine;
using VELBEVEX.AssetBundle;
using CommonLibrary;
using System;
using UniRx;

namespace Lorvolin
{
    /// アセットバンドル化されたリソースを読み込むクラス
    public class ResourceLoader
    {
        #region 定数
        /// <summary>
        /// Each format's {0} is replaced by the caller's resourceName; for example "Abc" here gives
        /// "BattleCharacter/Abc". A null resourceName turns into an empty string, giving
        /// "BattleCharacter/".
        /// </summary>
        private const string BattleCharacterAssetNameFormat = "BattleCharacter/{0}";

        /// <summary>
        /// Shares the BattleCharacter folder but adds a suffix; for example "Abc" gives
        /// "BattleCharacter/AbcImage", so the unit and its image data are found from the same name.
        /// </summary>
        private const string BattleCharacterImageAssetNameFormat = "BattleCharacter/{0}Image";

        private const string SupportCharacterInfoNameFormat = "SupportCharacter/{0}";

        private const string EnemyControllerNameFormat = "Enemy/{0}";

        private const string ExpeditionPlaceThumbnailNameFormat = "ExpeditionPlaceThumbnail/{0}";

        private const string ExpeditionPlaceInfoAssetNameFormat = "ExpeditionPlace/{0}";

        private const string ItemInfoAssetNameFormat = "Item/{0}";

        private const string BgmAssetNameFormat = "Bgm/{0}";

        private const string SuppressionEnemyInfoAssetNameFormat = "SuppressionEnemy/{0}";

        private const string FieldAssetNameFormat = "Field/{0}";
        #endregion

        #region スタティックメソッド

        /// <summary>
        /// バトルキャラクター(ユニット)を読み込む
        /// </summary>
        public static void LoadBattleCharaController(string resourceName, Action<BattleCharaController> onCompleted)
        {
            var path = string.Format(BattleCharacterAssetNameFormat, resourceName);
            // Only an onNext handler is passed, so a failed load never reaches onCompleted and the
            // caller gets no failure signal through this method; onCompleted runs once for each
            // value the observable emits.
            AssetLoader.LoadAsObservable<BattleCharaController>(path).Subscribe((p) =>
            {
                // The asset is passed along exactly as it was loaded; callers that need a scene
                // instance of a prefab component must instantiate it themselves.
                onCompleted(p);
            });
        }

        /// <summary>
        /// バトルキャラクターの画像情報を読み込む
        /// </summary>
        public static void LoadBattleCharaImageInfo(string resourceName, Action<BattleCharaImageScriptableObject> onCompleted)
        {
            var path = string.Format(BattleCharacterImageAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<BattleCharaImageScriptableObject>(path).Subscribe((i) =>
            {
                onCompleted(i);
            });
        }

        public static void LoadSupportCharaInfo(string resourceName, Action<SupportCharaInfoScriptableObject> onCompleted)
        {
            var path = string.Format(SupportCharacterInfoNameFormat, resourceName);
            AssetLoader.LoadAsObservable<SupportCharaInfoScriptableObject>(path).Subscribe((s) =>
            {
                onCompleted(s);
            });
        }

        /// <summary>
        /// Same load pattern as above; the enemy asset is found through the "Enemy/" folder.
        /// </summary>
        public static void LoadEnemyController(string resourceName, Action<EnemyController> onCompleted)
        {
            var path = string.Format(EnemyControllerNameFormat, resourceName);
            AssetLoader.LoadAsObservable<EnemyController>(path).Subscribe((e) =>
            {
                onCompleted(e);
            });
        }

        public static void LoadExpeditionPlaceThumbnail(string resourceName, Action<ExpeditionPlaceThumbnailScriptableObject> onCompleted)
        {
            var path = string.Format(ExpeditionPlaceThumbnailNameFormat, resourceName);
            AssetLoader.LoadAsObservable<ExpeditionPlaceThumbnailScriptableObject>(path).Subscribe((ep) =>
            {
                onCompleted(ep);
            });
        }

        public static void LoadExpeditionPlaceInfo(string resourceName, Action<ExpeditionPlaceScriptableObject> onCompleted)
        {
            var path = string.Format(ExpeditionPlaceInfoAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<ExpeditionPlaceScriptableObject>(path).Subscribe((ep) =>
            {
                onCompleted(ep);
            });
        }

        public static void LoadItemInfo(string resourceName, Action<ItemInfoScriptableObject> onCompleted)
        {
            var path = string.Format(ItemInfoAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<ItemInfoScriptableObject>(path).Subscribe((i) =>
            {
                onCompleted(i);
            });
        }

        public static void LoadBgm(string resourceName, Action<BgmDataScriptableObject> onCompleted)
        {
            var path = string.Format(BgmAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<BgmDataScriptableObject>(path).Subscribe((b) =>
            {
                onCompleted(b);
            });
        }

        public static void LoadSuppressionEnemyInfo(string resourceName, Action<SuppressionEnemyScriptableObject> onCompleted)
        {
            var path = string.Format(SuppressionEnemyInfoAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<SuppressionEnemyScriptableObject>(path).Subscribe((s) =>
            {
                onCompleted(s);
            });
        }

        /// <summary>
        /// Gives back the raw GameObject asset from the "Field/" path without instantiating it, so
        /// the caller decides whether and where to clone it.
        /// </summary>
        public static void LoadField(string resourceName, Action<GameObject> onCompleted)
        {
            var path = string.Format(FieldAssetNameFormat, resourceName);
            AssetLoader.LoadAsObservable<GameObject>(path).Subscribe((o) =>
            {
                onCompleted(o);
            });
        }
        #endregion
    }
}
