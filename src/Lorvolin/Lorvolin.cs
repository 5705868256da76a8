using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using Firebase.Unity.Editor;
using Firebase.Database;
using Firebase.Auth;

namespace Lorvolin
{
    /// <summary>
    /// ほうち丼専用Firebase管理クラス.
    /// ほうち丼以外の用途には使用できません.
    /// </summary>
    public class FirebaseManager
    {
        private readonly string DataBaseUrl = "https://game-database.example/";
        private readonly string EmailAddress = "service-account@mail.example";
        private readonly string EmailPassword = "YOUR_PASSWORD";

        private readonly string SaveDataObjectName = "SaveData";
        private readonly string DataVersionColumnName = "DataVersion";
        private readonly string PasswordColumnName = "Password";
        private readonly string PasswordHashPrefix = "pbkdf2:";
        private readonly int PasswordHashIterations = 100000;
        private readonly string SettingDataColumnName = "SettingData";
        private readonly string PlayerDataColumnName = "PlayerData";
        private readonly string BattleCharaOwnListColumnName = "BattleCharaOwnList";
        private readonly string SupportCharaOwnListColumnName = "SupportCharaOwnList";
        private readonly string ItemOwnListColumnName = "ItemOwnList";
        private readonly string AchievedDataListColumnName = "AchievedDataList";
        private readonly string UnlockedDataListColumnName = "UnlockedDataList";
        private readonly string SuppressionDataListColumnName = "SuppressionDataList";
        private readonly string BackUpDateTimeColumnName = "BackUpDateTime";
        private readonly string RestoreDateTimeColumnName = "RestoreDateTime";

        /// <summary>
        /// ファイヤーベースエラータイプ列挙型.
        /// </summary>
        public enum FirebaseErrorType
        {
            /// <summary>キャンセル.</summary>
            Cancelled = 0,
            /// <summary>接続できない.</summary>
            CannotConnect = 1,
            /// <summary>バックアップ失敗.</summary>
            InsertDataFailed = 2,
            /// <summary>復元失敗.</summary>
            SelectDataFailed = 3,
            /// <summary>データが見つかりません.</summary>
            DataNotFound = 4,
            /// <summary>パスワードが間違っている</summary>
            PasswordIncorrect = 5,
            /// <summary>復元が有効ではない</summary>
            RestoreInvalid = 6,
            /// <summary>ユーザコードの生成回数の上限を突破した</summary>
            UserCodeGenerationLimitOver = 99
        }

        #region コード

        /// <summary>インスタンス.</summary>
        private static FirebaseManager instance;
        /// <summary>インスタンス取得.</summary>
        /// <value>インスタンス.</value>
        public static FirebaseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FirebaseManager();
                }

                return instance;
            }
        }

        /// <summary>Firebase接続状態.</summary>
        private bool isConnected;

        private Firebase.FirebaseApp firebaseApp;

        private DatabaseReference saveDataReference;

        /// <summary>
        /// 接続状態.
        /// </summary>
        public bool IsConnected { get { return isConnected; } }

        /// <summary>
        /// 接続確立メソッド.
        /// </summary>
        /// <param name="onCompleted">成功した時の処理.</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void Connect(Action onCompleted, Action<FirebaseErrorType> onError)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // ネットワークにつながっていない
                onError.Invoke(FirebaseErrorType.CannotConnect);
            }
            else
            {
                firebaseApp = Firebase.FirebaseApp.DefaultInstance;
                firebaseApp.SetEditorDatabaseUrl(DataBaseUrl);
                saveDataReference = FirebaseDatabase.DefaultInstance.GetReference(SaveDataObjectName);

                Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;

                auth.SignInWithEmailAndPasswordAsync(EmailAddress, EmailPassword).ContinueWith(task =>
                {
                    if (task.IsCanceled)
                    {
                        onError.Invoke(FirebaseErrorType.Cancelled);
                    }
                    else if (task.IsFaulted)
                    {
                        onError.Invoke(FirebaseErrorType.CannotConnect);
                    }
                    else
                    {
                        isConnected = true;
                        onCompleted.Invoke();
                    }
                });
            }
        }

        /// <summary>
        /// Firebase 切断メソッド.
        /// </summary>
        public void Disconnect()
        {
            saveDataReference = null;
            firebaseApp = null;
            isConnected = false;
        }

        /// <summary>
        /// ユーザコードが重複しているかのチェックメソッドメソッド.
        /// </summary>
        /// <param name="userCode">ユーザコード</param>
        /// <param name="onLoadCompleted">重複の有無</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void IsUserCodeAlreadyExists(string userCode, Action<bool> onLoadCompleted, Action<FirebaseErrorType> onError)
        {
            this.saveDataReference.Child(userCode).GetValueAsync().ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    onError.Invoke(FirebaseErrorType.Cancelled);
                }
                else if (task.IsFaulted)
                {
                    onError.Invoke(FirebaseErrorType.SelectDataFailed);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    onLoadCompleted.Invoke(snapshot.Exists);
                }
            });
        }

        /// <summary>
        /// セーブデータ　取得メソッド.
        /// </summary>
        /// <param name="userCode">ユーザコード</param>
        /// <param name="password">パスワード</param>
        /// <param name="onLoadCompleted">取得成功時の動作</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void SelectSaveDataByUserCode(string userCode, string password, Action<SaveData> onLoadCompleted, Action<FirebaseErrorType> onError)
        {
            this.saveDataReference.Child(userCode).GetValueAsync().ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    onError.Invoke(FirebaseErrorType.Cancelled);
                }
                else if (task.IsFaulted)
                {
                    onError.Invoke(FirebaseErrorType.InsertDataFailed);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    if (snapshot.Exists == false)
                    {
                        onError.Invoke(FirebaseErrorType.DataNotFound);
                    }
                    else
                    {
                        string storedPassword = (string)snapshot.Child(PasswordColumnName).GetValue(true);
                        // ハッシュで保存する前のバックアップは、平文のパスワードと比べる
                        string inputPassword = storedPassword != null && storedPassword.StartsWith(PasswordHashPrefix) ? HashPassword(userCode, password) : password;
                        if (string.IsNullOrEmpty(storedPassword) || storedPassword.Equals(inputPassword) == false)
                        {
                            onError.Invoke(FirebaseErrorType.PasswordIncorrect);
                            return;
                        }

                        // 最終復元時間があればチェックする
                        if (snapshot.HasChild(this.RestoreDateTimeColumnName))
                        {
                            long curTimeTicks = (long)snapshot.Child(this.RestoreDateTimeColumnName).Value;
                            var timeSpan = new System.DateTime(curTimeTicks);
                            if (timeSpan.AddHours(Define.RESTORE_MIN_DURATION) > System.DateTime.Now)
                            {
                                onError.Invoke(FirebaseErrorType.RestoreInvalid);
                                return;
                            }
                        }

                        // 最終復元時間を上書き
                        this.saveDataReference.Child(userCode).Child(this.RestoreDateTimeColumnName).SetValueAsync(System.DateTime.Now.Ticks);


                        int dataVersion = (int)(long)snapshot.Child(DataVersionColumnName).Value;
                        string settingData = (string)snapshot.Child(SettingDataColumnName).GetValue(true);
                        string playerData = (string)snapshot.Child(PlayerDataColumnName).GetValue(true);
                        string battleCharaOwnList = (string)snapshot.Child(BattleCharaOwnListColumnName).GetValue(true);
                        string supportCharaOwnList = (string)snapshot.Child(SupportCharaOwnListColumnName).GetValue(true);
                        string itemOwnList = (string)snapshot.Child(ItemOwnListColumnName).GetValue(true);
                        string achievedDataList = (string)snapshot.Child(AchievedDataListColumnName).GetValue(true);
                        string unlockedDataList = (string)snapshot.Child(UnlockedDataListColumnName).GetValue(true);

                        string suppressionDataList = string.Empty;
                        if (snapshot.HasChild(this.SuppressionDataListColumnName))
                        {
                            suppressionDataList = (string)snapshot.Child(SuppressionDataListColumnName).GetValue(true);
                        }

                        SaveData saveData = new SaveData(dataVersion, userCode, password, settingData, playerData, battleCharaOwnList, supportCharaOwnList, itemOwnList, achievedDataList, unlockedDataList, suppressionDataList);
                        onLoadCompleted.Invoke(saveData);
                    }
                    return;
                }
            });
        }

        /// <summary>
        /// セーブデータ　インサート/アップデートメソッド.
        /// </summary>
        /// <param name="saveData">セーブデータ</param>
        /// <param name="onCompleted">成功した時の処理.</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void InsertOrUpdateSaveData(SaveData saveData, Action onCompleted, Action<FirebaseErrorType> onError)
        {
            Dictionary<string, object> saveDataObject = new Dictionary<string, object>();
            saveDataObject.Add(DataVersionColumnName, saveData.DataVersion);
            saveDataObject.Add(PasswordColumnName, HashPassword(saveData.UserCode, saveData.Password));
            saveDataObject.Add(SettingDataColumnName, saveData.SettingData);
            saveDataObject.Add(PlayerDataColumnName, saveData.PlayerData);
            saveDataObject.Add(BattleCharaOwnListColumnName, saveData.BattleCharaOwnList);
            saveDataObject.Add(SupportCharaOwnListColumnName, saveData.SupportCharaOwnList);
            saveDataObject.Add(ItemOwnListColumnName, saveData.ItemOwnList);
            saveDataObject.Add(AchievedDataListColumnName, saveData.AchievedDataList);
            saveDataObject.Add(UnlockedDataListColumnName, saveData.UnlockedDataList);
            saveDataObject.Add(SuppressionDataListColumnName, saveData.SuppressionDataList);
            saveDataObject.Add(BackUpDateTimeColumnName, DateTime.Now.Ticks);

            Dictionary<string, object> update = new Dictionary<string, object>();
            update.Add("/" + saveData.UserCode, saveDataObject);
            this.saveDataReference.UpdateChildrenAsync(update).ContinueWith(
                task =>
                {
                    if (task.IsCanceled)
                    {
                        onError.Invoke(FirebaseErrorType.Cancelled);
                    }
                    else if (task.IsFaulted)
                    {
                        onError.Invoke(FirebaseErrorType.InsertDataFailed);
                    }
                    else
                    {
                        onCompleted.Invoke();
                    }
                });
        }

        /// <summary>
        /// 復元日時　インサート/アップデートメソッド.
        /// </summary>
        /// <param name="userCode">ユーザコード</param>
        /// <param name="onCompleted">成功した時の処理.</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void UpdateRestoreDateTime(string userCode, Action onCompleted, Action<FirebaseErrorType> onError)
        {
            this.saveDataReference.Child(userCode).Child(this.RestoreDateTimeColumnName).SetValueAsync(System.DateTime.Now.Ticks).ContinueWith(
                task =>
                {
                    if (task.IsCanceled)
                    {
                        onError.Invoke(FirebaseErrorType.Cancelled);
                    }
                    else if (task.IsFaulted)
                    {
                        onError.Invoke(FirebaseErrorType.InsertDataFailed);
                    }
                    else
                    {
                        onCompleted.Invoke();
                    }
                });
        }

        /// <summary>
        /// セーブデータ　削除メソッド.
        /// </summary>
        /// <param name="userCode">ユーザコード</param>
        /// <param name="onCompleted">成功した時の処理.</param>
        /// <param name="onError">エラーに成った時の処理.</param>
        public void DeleteUserData(string userCode, Action onCompleted, Action<FirebaseErrorType> onError)
        {
            Dictionary<string, object> update = new Dictionary<string, object>();
            update.Add("/" + userCode, null);
            this.saveDataReference.UpdateChildrenAsync(update).ContinueWith(
                task =>
                {
                    if (task.IsCanceled)
                    {
                        onError.Invoke(FirebaseErrorType.Cancelled);
                    }
                    else if (task.IsFaulted)
                    {
                        onError.Invoke(FirebaseErrorType.InsertDataFailed);
                    }
                    else
                    {
                        onCompleted.Invoke();
                    }
                });
        }

        /// <summary>
        /// パスワードをユーザコードをソルトにしたハッシュにする（サーバーに平文を置かない）.
        /// </summary>
        /// <param name="userCode">ユーザコード</param>
        /// <param name="password">パスワード</param>
        private string HashPassword(string userCode, string password)
        {
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(userCode), PasswordHashIterations, HashAlgorithmName.SHA256, 32);
            return PasswordHashPrefix + Convert.ToBase64String(hash);
        }

        #endregion
    }

    /// <summary>
    /// セーブ情報を管理する
    /// </summary>
    public class SaveData
    {
        public SaveData(int dataVersion, string userCode, string password, string settingData, string playerData, string battleCharaOwnList, string supportCharaOwnList, string itemOwnList, string achievedDataList, string unlockedDataList, string suppressionDataList)
        {
            this.DataVersion = dataVersion;
            this.UserCode = userCode;
            this.Password = password;
            this.SettingData = settingData;
            this.PlayerData = playerData;
            this.BattleCharaOwnList = battleCharaOwnList;
            this.SupportCharaOwnList = supportCharaOwnList;
            this.ItemOwnList = itemOwnList;
            this.AchievedDataList = achievedDataList;
            this.UnlockedDataList = unlockedDataList;
            this.SuppressionDataList = suppressionDataList;
        }

        public int DataVersion { get; private set; }

        public string UserCode { get; private set; }

        public string Password { get; private set; }

        public string SettingData { get; private set; }

        public string PlayerData { get; private set; }

        public string BattleCharaOwnList { get; private set; }

        public string SupportCharaOwnList { get; private set; }

        public string ItemOwnList { get; private set; }

        public string AchievedDataList { get; private set; }

        public string UnlockedDataList { get; private set; }

        public string SuppressionDataList { get; private set; }

        public override string ToString()
        {
            return string.Format(@"UserCode : {0}
Password : {1}
SettingData : {2}
PlayerData : {3}
BattleCharaOwnList : {4}
SupportCharaOwnList : {5}
ItemOwnList : {6}
AchievedDataList : {7}
UnlockedDataList : {8}
DataVersion : {9}", UserCode, Password, SettingData, PlayerData, BattleCharaOwnList, SupportCharaOwnList, ItemOwnList,
                AchievedDataList, UnlockedDataList, DataVersion);
        }
    }

    /// <summary>
    /// ヘッダー部分のインフォ表示を管理するクラス.
    /// </summary>
    public class HeaderManager : MonoBehaviour
    {
        #region コード

        /// <summary>インスタンス.</summary>
        private static HeaderManager instance;
        /// <summary>インスタンス取得.</summary>
        /// <value>インスタンス.</value>
        public static HeaderManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<HeaderManager>(@"HeaderManager"));
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        /// <summary>背景.</summary>
        [SerializeField]
        private RectTransform bgImageTr = null;

        /// <summary>Exp情報グループ.</summary>
        [SerializeField]
        private RectTransform expGroupTr = null;
        /// <summary>Exp情報テキスト.</summary>
        [SerializeField]
        private Text expText = null;

        /// <summary>Gold情報グループ.</summary>
        [SerializeField]
        private RectTransform goldGroupTr = null;
        /// <summary>Gold情報テキスト.</summary>
        [SerializeField]
        private Text goldText = null;

        /// <summary>Crystal情報グループ.</summary>
        [SerializeField]
        private RectTransform crystalGroupTr = null;
        /// <summary>Crystal情報テキスト.</summary>
        [SerializeField]
        private Text crystalText = null;

        [SerializeField]
        private Button shareButton = null;

        [SerializeField]
        private Button helpButton = null;

        [SerializeField]
        private Button achievementButton = null;

        [SerializeField]
        private Button useItemButton = null;

        [SerializeField]
        private Button bgmButton = null;

        [SerializeField]
        private Button tutorialSkipButton = null;

        [SerializeField]
        private Button settingsButton = null;

        [SerializeField]
        private AchievedToastController achievedToastPrefab = null;

        [SerializeField]
        private RectTransform uiHolderTr = null;

        [SerializeField]
        private Animator achievementButtonAnimator = null;

        [SerializeField]
        private RectTransform expUpGroupTr = null;

        [SerializeField]
        private Text expUpRestTimeText = null;

        /// <summary>ヘッダーカメラ.</summary>
        [SerializeField]
        private Camera headerCamera = null;

        /// <summary>スクショ用ヘッダーグループ.</summary>
        [SerializeField]
        private RectTransform ssGroupTr = null;

        /// <summary>スクショ用テクスチャ.</summary>
        [SerializeField]
        private RenderTexture renderTexture = null;

        /// <summary>Animator.</summary>
        private Animator animator;

        /// <summary>達成情報の表示待ちリスト.</summary>
        private List<AchievementData> achievementUIWaitingList = new List<AchievementData>();

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            this.animator = GetComponent<Animator>();
            this.ShowOrHideExpUpGroup(false);
            this.ssGroupTr.gameObject.SetActive(false);

            this.shareButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // スクリーンショット
                var mainCamera = SingletonMonoBehaviour<BattleCameraController>.Instance.MainCamera;
                var uiCamera = SingletonMonoBehaviour<BattleUIManager>.Instance.UiCamera;

                mainCamera.targetTexture = this.renderTexture;
                mainCamera.Render();
                mainCamera.targetTexture = null;

                // UIも
                uiCamera.targetTexture = this.renderTexture;
                uiCamera.Render();
                uiCamera.targetTexture = null;

                // スクショ用ステータスも合成する
                this.ssGroupTr.gameObject.SetActive(true);
                this.headerCamera.targetTexture = this.renderTexture;
                this.headerCamera.Render();
                this.headerCamera.targetTexture = null;
                this.ssGroupTr.gameObject.SetActive(false);

                // スクリーンショット共有ポップアップ表示
                PopupManager.Instance.ScreenShotSharePopupController.SetUp(this.renderTexture, () =>
                {
                    var texture2D = ImageCaptureManager.Instance.GetTexture2DFromRenderTexture(this.renderTexture);
                    ImageCaptureManager.Instance.SaveTexture2D("ScreenShot.jpg", texture2D,
                        path =>
                        {
                            // 保存したパスを指定して、シェア機能へ
                            string message = string.Format(Define.SHARE_MESSAGE, GameManager.Instance.PlayerInfo.EnemyLv);
                            SWorker.SocialWorker.CreateChooser(message, path,
                                result =>
                                {
                                    switch (result)
                                    {
                                        case SWorker.SocialWorkerResult.NotAvailable:
                                        PopupManager.Instance.OKPopupController.SetUp("エラー", "有効ではありません。");
                                            break;
                                        case SWorker.SocialWorkerResult.Error:
                                        PopupManager.Instance.OKPopupController.SetUp("エラー", "エラーが発生しました。");
                                            break;
                                    }
                                });
                        }, () =>
                        {
                            PopupManager.Instance.OKPopupController.SetUp("エラー", "スクリーンショットの保存に失敗しました。");
                        });
                });
            });

            this.helpButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // ヘルプ
                PopupManager.Instance.HelpPopupController.SetUp();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            this.achievementButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                PopupManager.Instance.AchievementPopupController.SetUp();
                this.achievementButtonAnimator.Play("Idle");
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            this.useItemButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.BattleItemSelectPopupController.SetUp(id =>
                {
                    GameManager.Instance.DecreaseItemQuantity(id, 1);
                    if (id == Define.SKILL_RECOVER_ITEM_ID)
                    {
                        BattleModel.Instance.SetAllCooltimeZero();
                    }
                    else if (id == Define.LOW_SKILL_RECOVER_ITEM_ID)
                    {
                        BattleModel.Instance.ReduceAllCooltime(Define.LOW_SKILL_RECOVER_REDUCE_COOLTIME);
                    }
                });
            });

            this.bgmButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.BgmSelectPopupController.SetUp();
            });

            this.tutorialSkipButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.OKCancelPopupController.SetUp("チュートリアルスキップ", "チュートリアルをスキップしますか？", () =>
                {
                    TransitionManager.FadeOut(() =>
                        {
                            SetAsTutorialEnd();
                            TutorialManager.Instance.ForceFinish();
                            TransitionManager.FadeIn(null);
                        });
                }, true);
            });

            this.settingsButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                PopupManager.Instance.SettingsPopupController.SetUp();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 達成ポップアップの表示
            this.UpdateAsObservable().Where(x => this.achievementUIWaitingList.Count > 0).ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                this.ShowAchievementAchievedUI();
            });
        }

        /// <summary>
        /// リフレッシュ.
        /// </summary>
        public void Refresh()
        {
            this.expText.text = Define.GetBigNumberString(GameManager.Instance.PlayerInfo.Exp);
            this.goldText.text = Define.GetBigNumberString(GameManager.Instance.PlayerInfo.Gold);
            this.crystalText.text = string.Format(@"{0}", GameManager.Instance.PlayerInfo.CrystalCount);
        }

        public void ShowOrHideMenuUI(bool isShow)
        {
            string mode = isShow ? "Show" : "Hide";
            this.animator.Play(mode, 0, 0);
        }

        public void ShowInfo(bool showExp = true, bool showGold = true, bool showCrystal = true)
        {
            this.expGroupTr.gameObject.SetActive(showExp);
            this.goldGroupTr.gameObject.SetActive(showGold);
            this.crystalGroupTr.gameObject.SetActive(showCrystal);

            int count = new bool[] { showExp, showGold, showCrystal }.ToList().Count(x => x);

            int height = 0;
            switch (count)
            {
                case 0:
                    height = 0;
                    break;
                case 1:
                    height = 80;
                    break;
                case 2:
                    height = 90;
                    break;
                case 3:
                    height = 120;
                    break;
            }

            Vector2 tempSize = this.bgImageTr.sizeDelta;
            tempSize.y = height;
            this.bgImageTr.sizeDelta = tempSize;

            bool isUIShow = (showExp && showGold && showCrystal);

            this.shareButton.gameObject.SetActive(isUIShow);
            this.useItemButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.bgmButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.settingsButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.tutorialSkipButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid);
        }

        public void AddAchievementAchievedUI(List<AchievementData> achievementList)
        {
            this.achievementUIWaitingList.AddRange(achievementList);
        }

        /// <summary>
        /// 達成ポップアップの表示.
        /// </summary>
        private void ShowAchievementAchievedUI()
        {
            if (this.achievementUIWaitingList.Count > 0)
            {
                var achievementData = this.achievementUIWaitingList.FirstOrDefault();

                var achievedToastController = Instantiate(this.achievedToastPrefab, this.uiHolderTr, false);
                achievedToastController.SetUp(achievementData);
                this.achievementUIWaitingList.RemoveAt(0);
                this.achievementButtonAnimator.Play("Achieved");
            }
        }

        /// <summary>
        /// 経験値アップ時間表示をオン/オフする関数.
        /// </summary>
        /// <param name="isShow">表示するか.</param>
        public void ShowOrHideExpUpGroup(bool isShow)
        {
            this.expUpGroupTr.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// 経験値アップの残り時間テキストの値を設定する.
        /// </summary>
        /// <param name="restTime">残り時間.</param>
        public void SetExpUpRestTimeText(System.TimeSpan restTime)
        {
            this.expUpRestTimeText.text = string.Format(@"{0:00}:{1:00}", restTime.Minutes, restTime.Seconds);
        }

        public void SetAsTutorialEnd()
        {
            this.useItemButton.gameObject.SetActive(true);
            this.bgmButton.gameObject.SetActive(true);
            this.settingsButton.gameObject.SetActive(true);
            this.tutorialSkipButton.gameObject.SetActive(false);
        }

        #endregion
    }
}
