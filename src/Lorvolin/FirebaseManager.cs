/*
 * Keeps player save data in a Firebase Realtime Database under one shared node, with one child per
 * user code. Connect must run first: it points the app at the database, holds a reference to that
 * node and signs in with a fixed account, and every other method reads or writes through that
 * reference. Each operation is asynchronous, and its result comes back only through the
 * onCompleted or onError callbacks, which run in a task continuation rather than on a chosen
 * thread. Passwords are stored as a salted hash and checked on restore. A restore is refused when
 * the previous one was less than a set number of hours ago.
 */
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
            // Lazily creates one shared instance on first access. The constructor takes no
            // arguments, so creating it does no connecting.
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
            // With no network, onError runs synchronously on the caller's thread and nothing else
            // is set up, so isConnected stays false.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // ネットワークにつながっていない
                onError.Invoke(FirebaseErrorType.CannotConnect);
            }
            else
            {
                firebaseApp = Firebase.FirebaseApp.DefaultInstance;
                firebaseApp.SetEditorDatabaseUrl(DataBaseUrl);
                // The node reference is set before sign-in finishes. Other methods can therefore
                // reach the database as soon as Connect returns, but IsConnected only turns true
                // once sign-in succeeds.
                saveDataReference = FirebaseDatabase.DefaultInstance.GetReference(SaveDataObjectName);

                Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;

                // The continuation may run off Unity's main thread. Callers whose callbacks touch
                // Unity objects have to move that work back to the main thread themselves.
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
            // Clearing the reference means any later data call, made before Connect runs again,
            // fails with a null reference when it reaches saveDataReference.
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
            // Reads the whole child for the code and only tests whether it exists. A caller can
            // use the result to pick a code not yet taken before backing up.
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
                        // GetValue(true) returns the raw stored value. A missing Password child
                        // gives null, which is then treated as a wrong password.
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
                            // The stored value is DateTime.Now.Ticks written by this class. The
                            // unboxing cast needs the database to hand it back as a long.
                            long curTimeTicks = (long)snapshot.Child(this.RestoreDateTimeColumnName).Value;
                            var lastRestoreDateTime = new System.DateTime(curTimeTicks);
                            // If the last restore was at 10:00 and the duration were 24 hours, any
                            // attempt before 10:00 the next day ends in RestoreInvalid. Both times
                            // come from the local clock.
                            if (lastRestoreDateTime.AddHours(Define.RESTORE_MIN_DURATION) > System.DateTime.Now)
                            {
                                onError.Invoke(FirebaseErrorType.RestoreInvalid);
                                return;
                            }
                        }

                        // 最終復元時間を上書き
                        this.saveDataReference.Child(userCode).Child(this.RestoreDateTimeColumnName).SetValueAsync(System.DateTime.Now.Ticks);


                        // Numbers come back boxed as long, so the value is unboxed as long first
                        // and then narrowed to int.
                        int dataVersion = (int)(long)snapshot.Child(DataVersionColumnName).Value;
                        string settingData = (string)snapshot.Child(SettingDataColumnName).GetValue(true);
                        string playerData = (string)snapshot.Child(PlayerDataColumnName).GetValue(true);
                        string battleCharaOwnList = (string)snapshot.Child(BattleCharaOwnListColumnName).GetValue(true);
                        string supportCharaOwnList = (string)snapshot.Child(SupportCharaOwnListColumnName).GetValue(true);
                        string itemOwnList = (string)snapshot.Child(ItemOwnListColumnName).GetValue(true);
                        string achievedDataList = (string)snapshot.Child(AchievedDataListColumnName).GetValue(true);
                        string unlockedDataList = (string)snapshot.Child(UnlockedDataListColumnName).GetValue(true);

                        // A record written without this field yields an empty string instead of
                        // null.
                        string suppressionDataList = string.Empty;
                        if (snapshot.HasChild(this.SuppressionDataListColumnName))
                        {
                            suppressionDataList = (string)snapshot.Child(SuppressionDataListColumnName).GetValue(true);
                        }

                        // The password passed on is the one the user typed, not the stored hash. A
                        // later InsertOrUpdateSaveData therefore hashes it again correctly.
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
            // Every write stores the hashed form, so after any backup the record uses the prefixed
            // hash.
            saveDataObject.Add(PasswordColumnName, HashPassword(saveData.UserCode, saveData.Password));
            saveDataObject.Add(SettingDataColumnName, saveData.SettingData);
            saveDataObject.Add(PlayerDataColumnName, saveData.PlayerData);
            saveDataObject.Add(BattleCharaOwnListColumnName, saveData.BattleCharaOwnList);
            saveDataObject.Add(SupportCharaOwnListColumnName, saveData.SupportCharaOwnList);
            saveDataObject.Add(ItemOwnListColumnName, saveData.ItemOwnList);
            saveDataObject.Add(AchievedDataListColumnName, saveData.AchievedDataList);
            saveDataObject.Add(UnlockedDataListColumnName, saveData.UnlockedDataList);
            saveDataObject.Add(SuppressionDataListColumnName, saveData.SuppressionDataList);
            // Local-time ticks, the same unit that the restore check reads back.
            saveDataObject.Add(BackUpDateTimeColumnName, DateTime.Now.Ticks);

            Dictionary<string, object> update = new Dictionary<string, object>();
            // The key is a path under the node. An update replaces the entire value at that path,
            // so children not listed here, such as RestoreDateTime, are not kept after a backup.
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
            // Writes only the restore time child and leaves the rest of the record unchanged.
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
            // A null value at a path in an update removes that node together with all its
            // children.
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
            // PBKDF2 with SHA-256 and 100000 iterations, giving 32 bytes and salted with the user
            // code. Base64 of 32 bytes is 44 characters, so the stored string is the prefix plus
            // 44 characters. The same code and password always give the same string, which is what
            // the equality check on restore relies on.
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
        /// <summary>
        /// Holds one backup as strings plus a version number. The properties can only be set here,
        /// so an instance never changes after it is built.
        /// </summary>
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

        /// <summary>
        /// Holds the password as entered, not the hash. The hash is worked out only when the data
        /// is written.
        /// </summary>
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
            // DataVersion comes last in the output, although it is the first constructor argument.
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
}
