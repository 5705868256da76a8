/*
 * Holds the game's saved state in one GameManager object that survives scene loads. It also sets
 * up the audio, ad, purchase and UI managers on first access. LoadData fills the in-memory lists
 * from PlayerPrefs, falling back to defaults. Callers then read or change that state through
 * lookup and add methods, and SaveData writes everything back, at most once per
 * SAVE_VALID_DURATION seconds. Pausing the app saves battle progress and a background timestamp.
 * On resume, a per-frame check runs the login and resume-bonus logic once. SettingInfo is the
 * serializable settings record kept inside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Lorvolin;
using Lorvolin.Master;

namespace CommonLibrary
{
	/// <summary> ゲーム共通データ管理クラス </summary>
	public class GameManager : MonoBehaviour
	{
		#region フィールド・プロパティ
		/// <summary> シーンから遷移時に存在し続けさせるため静的インスタンスとして定義する </summary>
		private static GameManager instance = null;

		/// <summary> シーンから遷移時に存在し続けさせるため静的インスタンスとして定義する </summary>
		public static GameManager Instance
		{
			get
			{
				// 初めての参照時のみインスタンス化を行う
				if (instance == null)
				{
					// The first read of Instance builds a new GameObject named after the type and
					// runs Initialize on it, so every manager Initialize touches is created at
					// that moment. Later reads return the same component.
					instance = new GameObject(typeof(GameManager).ToString()).AddComponent<GameManager>();
					instance.Initialize();
					// Passing the component keeps its whole GameObject alive across scene loads.
					DontDestroyOnLoad(instance);
				}
				return instance;
			}
		}

		/// <summary> 設定情報 </summary>
		private SettingInfo settingInfo = null;

		/// <summary> 設定情報 </summary>
		public SettingInfo SettingInfo
		{
			get
			{
				return settingInfo;
			}
		}

		/// <summary> プレイヤー情報 </summary>
		private PlayerInfo playerInfo = null;

		/// <summary> プレイヤー情報 </summary>
		public PlayerInfo PlayerInfo
		{
			get
			{
				return playerInfo;
			}
		}
		
		/// <summary> キャラ所持リスト </summary>
		private List<BattleCharaOwnData> battleCharaOwnList = null;

		/// <summary> キャラ所持リスト </summary>
		public List<BattleCharaOwnData> BattleCharaOwnList
		{
			get
			{
				// Returns a new list sorted by Id, so adding to or removing from it leaves the
				// stored list unchanged. The entries are the stored objects, so changing an entry
				// does change stored data.
				return battleCharaOwnList.OrderBy(x => x.Id).ToList();
			}
		}

		/// <summary> キャラ所持リスト </summary>
		private List<SupportCharaOwnData> supportCharaOwnList = null;

		/// <summary> キャラ所持リスト </summary>
		public List<SupportCharaOwnData> SupportCharaOwnList
		{
			get
			{
				// Evolved support characters are left out of this copy, while
				// GetSupportCharaOwnDataById, HasSupportChara and HasChara search the full stored
				// list.
				return supportCharaOwnList.Where(x => !x.IsEvolved).OrderBy(x => x.Id).ToList();
			}
		}

		/// <summary> アイテム所持リスト </summary>
		private List<ItemOwnData> itemOwnList = null;

		/// <summary> アイテム所持リスト </summary>
		public List<ItemOwnData> ItemOwnList
		{
			get
			{
				return itemOwnList;
			}
		}

		/// <summary> 鎮圧中キャラ情報リスト </summary>
		private List<SuppressionInfo> suppressionInfoList = null;

		/// <summary> 鎮圧中キャラ情報リスト </summary>
		public List<SuppressionInfo> SuppressionInfoList
		{
			get
			{
				return suppressionInfoList;
			}
		}
		
		/// <summary> 達成済みアチーブメントリスト </summary>
		private List<AchievedInfo> achievedInfoList = null;

		/// <summary> 達成済みアチーブメントリスト </summary>
		public List<int> AchievedAchievementIdList
		{
			get
			{
				// Only the ids are exposed; whether a reward was obtained is read through
				// GetAchievedInfoById.
				return achievedInfoList.Select(x => x.Id).ToList();
			}
		}

		/// <summary> バトル解放リスト </summary>
		private List<UnlockedData> unlockedDataList = null;

		/// <summary> 解放済みバトルBGMリスト </summary>
		public List<int> UnLockedBgmIdList
		{
			get
			{
				// Only entries flagged IsBgm are listed, whatever their UnlockDataType.
				return unlockedDataList.Where(x => x.IsBgm).Select(x => x.Id).ToList();
			}
		}

		/// <summary> JP表記か </summary>
		private bool isJapanese;

		/// <summary> JP表記か </summary>
		public bool IsJapanese
		{
			get
			{
				return isJapanese;
			}
		}

		/// <summary> メモリクリアフラグ </summary>
		public bool IsMemoryClearRequired { get; set; } = false;

		/// <summary> データがロード済みか </summary>
		private bool isDataLoaded = false;

		/// <summary> データの有効日時 </summary>
		private DateTime saveValidDateTime = DateTime.MinValue;

		/// <summary> 復帰したか </summary>
		private bool isResumed = false;

		/// <summary> ログインボーナス受け取り処理が必須か </summary>
		private bool isLoginBonusProcessRequired = false;
		/// <summary> ログインボーナス受け取り処理が必須か </summary>
		public bool IsLoginBonusProcessRequired
		{
			get
			{
				return isLoginBonusProcessRequired;
			}
			set
			{
				isLoginBonusProcessRequired = value;
			}
		}

		/// <summary> 復帰後のリワード付与に使用する分数 </summary>
		private int resumeBonusMinutes = 0;
		/// <summary> 復帰後のリワード付与に使用する分数 </summary>
		public int ResumeBonusMinutes
		{
			get
			{
				return resumeBonusMinutes;
			}
			set
			{
				resumeBonusMinutes = value;
			}
		}
		#endregion

		#region イベント
		/// <summary> 初期化イベント </summary>
		public event Action InitializedEvent;
		#endregion

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// At 30 frames per second, the 60-frame throttle on memory clearing below spans about
			// two seconds.
			Application.targetFrameRate = 30;

			SingletonMonoBehaviour<SoundManager>.CreateInstance();
			SingletonMonoBehaviour<CharaVoiceManager>.CreateInstance();
			LetterBoxManager.Instance.Initialize();
			HeaderManager.Instance.Initialize();

			AdManager.Instance.Initialize(
				() =>
				{
					// エラー
					PopupManager.Instance.OKPopupController.SetUp("エラー", "エラーが発生しました");
					AnalyticsManager.SendMovieErrorEvent();
				},
				() =>
				{
					// 準備してない
					PopupManager.Instance.OKPopupController.SetUp("エラー", "動画の準備ができていません。\nしばらく待ってからもう一度お試しください。");
					AnalyticsManager.SendMovieNotReadyEvent();
				},
				() =>
				{
					// スキップ
					PopupManager.Instance.OKPopupController.SetUp("エラー", "スキップされました");
				}
			);
			IAPManager.Instance.Initialize();
			// The language is read once here; a change to the system language while running is not
			// picked up.
			isJapanese = Application.systemLanguage == SystemLanguage.Japanese;

			// Data is loaded before isResumed is set, so the first frame's resume handler runs
			// against the loaded PlayerInfo.
			LoadData();

			isResumed = true;
			// This check runs every frame, but it passes only while both flags are true. The
			// handler clears isResumed, so login and the resume bonus run once per launch or
			// return from background.
			this.UpdateAsObservable()
				.Where(x => (isResumed && isDataLoaded))
				.Subscribe(_ =>
				{
					// The result of Login is kept for whoever reads IsLoginBonusProcessRequired
					// and later resets it through the setter.
					isLoginBonusProcessRequired = PlayerInfo.Login();

					// BackGroundTime is written with DateTime.Now.Ticks when the app is paused and
					// saved with the player info, so a non-zero value can come from this session
					// or from storage.
					if (PlayerInfo.BackGroundTime != 0)
					{
						TimeSpan ts = DateTime.Now - PlayerInfo.BackGroundDateTime;
						double minutes = ts.TotalMinutes;
						// An absence shorter than RESUME_REWARD_MIN_MINUTES leaves
						// resumeBonusMinutes as it was. A longer one is capped at
						// RESUME_REWARD_MAX_MINUTES and truncated, so 90.7 minutes under a higher
						// cap gives 90. Nothing here resets the value to 0.
						if (minutes >= Define.RESUME_REWARD_MIN_MINUTES)
						{
							if (minutes > Define.RESUME_REWARD_MAX_MINUTES)
							{
								minutes = Define.RESUME_REWARD_MAX_MINUTES;
							}
							resumeBonusMinutes = (int)minutes;
						}
					}

					isResumed = false;
				});

			// 60フレーム待つ処理を挟むことで、
			// フェードが終了していない状態でのメモリクリア処理を回避
			this.ObserveEveryValueChanged(x => IsMemoryClearRequired)
				.Where(x => x)
				.ThrottleFirstFrame(60)
				.Subscribe(_ =>
				{
					// ObserveEveryValueChanged emits only on a change, and ClearMemory sets the
					// flag back to false only after unloading finishes. Setting it true again
					// while a clear is running therefore starts no second run.
					StartCoroutine(ClearMemory());
				});
		}

		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// Every frame, pending InitializedEvent handlers are run and then dropped. Each
			// registration fires once, on the frame after it was added, and a handler added later
			// waits for the next frame.
			this.UpdateAsObservable()
				.Where(_ =>
				{
					// 初期化イベントにコールバックが登録されているとき
					return (InitializedEvent != null);
				})
				.Subscribe(_ =>
				{
					// 初期化イベントを実行してnullに
					InitializedEvent();
					InitializedEvent = null;
				});
		}

		/// <summary>
		/// データ読み込み
		/// </summary>
		public void LoadData()
		{
			// Every call reads storage again, so a call after the keys were deleted starts from the
			// defaults.
			{
				// The flag is set before the reads below; loading is synchronous, so the per-frame
				// resume check never sees half-loaded data.
				isDataLoaded = true;

				settingInfo						= PlayerPrefsUtils.LoadClass<SettingInfo>(Define.PLAYERPREFS_KEY_SETTING);
				if (settingInfo == null)
				{
					settingInfo					= new SettingInfo();
					settingInfo.BgmVolume		= 0.5f;
					settingInfo.SeVolume		= 0.5f;
					settingInfo.VoiceVolume		= 0.5f;
					settingInfo.IsAdsRemoved	= false;
					settingInfo.IsShadowInvalid = false;
					// Only a new settings record gets the GPU-based skybox choice; stored settings
					// keep their saved value.
					settingInfo.SkyboxType		= Define.IsHighSpecGpu() ? SkyboxType.High : SkyboxType.Low;
					settingInfo.FieldId			= 1;
				}
				playerInfo						= PlayerPrefsUtils.LoadClass<PlayerInfo>(Define.PLAYERPREFS_KEY_PLAYERINFO);
				if (playerInfo == null)
				{
					playerInfo					= new PlayerInfo();
					playerInfo.Initialize();
				}
				battleCharaOwnList				= PlayerPrefsUtils.LoadList<BattleCharaOwnData>(Define.PLAYERPREFS_KEY_BATTLECHARAOWNLIST);
				// An empty stored battle list is seeded with characters 1 and 2; the other lists
				// are used as loaded, with no defaults.
				if (battleCharaOwnList.Count == 0)
				{
					battleCharaOwnList.Add(new BattleCharaOwnData(1));
					battleCharaOwnList.Add(new BattleCharaOwnData(2));
				}
				supportCharaOwnList				= PlayerPrefsUtils.LoadList<SupportCharaOwnData>(Define.PLAYERPREFS_KEY_SUPPORTCHARAOWNLIST);
				itemOwnList						= PlayerPrefsUtils.LoadList<ItemOwnData>(Define.PLAYERPREFS_KEY_ITEMOWNLIST);
				achievedInfoList				= PlayerPrefsUtils.LoadList<AchievedInfo>(Define.PLAYERPREFS_KEY_ACHIEVEDLIST);
				unlockedDataList				= PlayerPrefsUtils.LoadList<UnlockedData>(Define.PLAYERPREFS_KEY_UNLOCKEDLIST);
				suppressionInfoList				= PlayerPrefsUtils.LoadList<SuppressionInfo>(Define.PLAYERPREFS_KEY_SUPPRESSIONLIST);
			}
		}

		/// <summary>
		/// データ保存
		/// </summary>
		public void SaveData()
		{
			// 保存更新時間でなければ無視する
			if (saveValidDateTime > DateTime.Now)
			{
				// A call inside the save interval is dropped rather than deferred, so changes made
				// then are written only by a later SaveData call after the interval.
				return;
			}
			// 現在の時間から保存のインターバル値を足す
			saveValidDateTime = DateTime.Now.AddSeconds(Define.SAVE_VALID_DURATION);

			PlayerPrefsUtils.SaveClass(Define.PLAYERPREFS_KEY_SETTING, settingInfo);
			PlayerPrefsUtils.SaveClass(Define.PLAYERPREFS_KEY_PLAYERINFO, playerInfo);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_BATTLECHARAOWNLIST, battleCharaOwnList);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_SUPPORTCHARAOWNLIST, supportCharaOwnList);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_ITEMOWNLIST, itemOwnList);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_ACHIEVEDLIST, achievedInfoList);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_UNLOCKEDLIST, unlockedDataList);
			PlayerPrefsUtils.SaveList(Define.PLAYERPREFS_KEY_SUPPRESSIONLIST, suppressionInfoList);
			// The values are set first and then flushed, so all eight keys are written together at
			// the end.
			PlayerPrefsUtils.Flush();
		}

		/// <summary>
		/// アプリの一時停止の状態が変化したとき
		/// </summary>
		/// <param name="pauseStatus">アプリが一時停止になっているかどうか</param>
		private void OnApplicationPause(bool pauseStatus)
		{
			// During a suppression battle both branches are skipped: pausing does not save, and
			// resuming does not set isResumed.
			if (SingletonClass<Lorvolin.SuppressionBattleModel>.Instance.IsSuppressionBattle)
			{
				return;
			}

			if (pauseStatus)
			{
				// Enemy HP is stored only while a current enemy exists; otherwise the previous
				// value stays in PlayerInfo.
				if (SingletonClass<BattleModel>.Instance.CurrentEnemyData != null)
					playerInfo.BattlingEnemyHp = SingletonClass<BattleModel>.Instance.CurrentEnemyData.Hp;
				// Cooltimes for characters 1 and 2 are truncated to whole numbers when stored.
				playerInfo.Chara1SkillCooltime = (int)SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(1, BattleAttackType.Skill).Value;
				playerInfo.Chara1SpecialSkillCooltime = (int)SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(1, BattleAttackType.SpecialSkill).Value;
				playerInfo.Chara2SkillCooltime = (int)SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(2, BattleAttackType.Skill).Value;
				playerInfo.Chara2SpecialSkillCooltime = (int)SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(2, BattleAttackType.SpecialSkill).Value;

				// アプリをバックグラウンドに移行した時間のセット
				PlayerInfo.BackGroundTime = System.DateTime.Now.Ticks;

				// データセーブしてアプリをバックグラウンドにする
				SaveData();
			}
			else
			{
				// The per-frame handler set up in Initialize picks this up on the next frame and
				// runs the login and resume-bonus check.
				isResumed = true;
			}
		}

		/// <summary>
		/// バトルキャラ所持データ取得（IDで検索）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BattleCharaOwnData GetBattleCharaOwnDataById(int id)
		{
			// Returns null for an unowned id; with duplicate ids the first in stored order wins.
			return battleCharaOwnList.FirstOrDefault(x => x.Id == id);
		}

		/// <summary>
		/// バトルキャラ所持データ取得（遠征地IDで検索）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BattleCharaOwnData GetBattleCharaOwnDataByExpeditionPlaceId(int id)
		{
			// ExpeditingId 0 marks a character that is not on an expedition, so passing 0 returns
			// the first such character rather than null.
			return battleCharaOwnList.FirstOrDefault(x => x.ExpeditingId == id);
		}

		/// <summary>
		/// サポートキャラ所持データ（IDで検索）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public SupportCharaOwnData GetSupportCharaOwnDataById(int id)
		{
			return supportCharaOwnList.FirstOrDefault(x => x.Id == id);
		}

		/// <summary>
		/// 指定したキャラを所持しているか
		/// </summary>
		/// <param name="id">キャラID</param>
		/// <returns>キャラを所持しているか</returns>
		public bool HasSupportChara(int id)
		{
			// Equivalent to HasChara with CharaType.SupportChara; evolved entries count as owned.
			return supportCharaOwnList.FirstOrDefault(x => x.Id == id) != null;
		}

		/// <summary>
		/// アイテム所持データ（IDで検索）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ItemOwnData GetItemOwnDataById(int id)
		{
			// A lookup of an unowned item adds a zero-quantity entry, so reads grow itemOwnList
			// and the entry is saved with it.
			ItemOwnData itemOwnData = itemOwnList.FirstOrDefault(x => x.Id == id);
			// 所持していない場合は所持数0としてInstantiateする
			if (itemOwnData == null)
			{
				itemOwnData = new ItemOwnData(id, 0);
				itemOwnList.Add(itemOwnData);
			}

			return itemOwnData;
		}

		/// <summary>
		/// アイテム数を減らす
		/// </summary>
		/// <param name="id">アイテムID</param>
		/// <param name="amount">減らす量</param>
		public void DecreaseItemQuantity(int id, int amount)
		{
			// Unowned ids get a zero entry first, so DecreaseQuantity always has an object to act
			// on.
			ItemOwnData itemOwnData = GetItemOwnDataById(id);
			itemOwnData.DecreaseQuantity(amount);
		}

		/// <summary>
		/// アイテム所持データをプレイヤー情報（IDとIndexで検索）に加算する
		/// </summary>
		/// <param name="id">アイテムID</param>
		/// <param name="quantity">アイテム数</param>
		public void AddItemOwnData(int id, int quantity)
		{
			// Ids 1, 2 and 3 go to the player's gold, experience and crystal counters and never
			// reach itemOwnList. Every other id is added as an item, with an entry created on
			// first use.
			switch (id)
			{
				case 1:
					this.PlayerInfo.IncreaseGold(quantity);
					break;
				case 2:
					this.PlayerInfo.IncreaseExp(quantity);
					break;
				case 3:
					this.PlayerInfo.IncreaseCrystal(quantity);
					break;
				default:
					ItemOwnData itemOwnData = GetItemOwnDataById(id);
					itemOwnData.IncreaseQuantity(quantity);
					break;
			}
		}

		/// <summary>
		/// バトルキャラガチャ当選データの追加
		/// </summary>
		/// <param name="id"></param>
		public void AddBattleCharaOwnData(int id)
		{
			// A duplicate draw of an owned battle character raises its limit-break count instead
			// of adding a second entry.
			BattleCharaOwnData battleCharaOwnData = GetBattleCharaOwnDataById(id);
			if (battleCharaOwnData == null)
			{
				battleCharaOwnList.Add(new BattleCharaOwnData(id));
			}
			else
			{
				battleCharaOwnData.IncreaseLimitBreakCount();
			}
		}

		/// <summary>
		/// サポートキャラガチャ当選データの追加
		/// </summary>
		/// <param name="id"></param>
		public void AddSupportCharaOwnData(int id)
		{
			// Same rule as for battle characters: first draw adds an entry, later draws raise the
			// limit-break count.
			SupportCharaOwnData supportCharaOwnData = GetSupportCharaOwnDataById(id);
			if (supportCharaOwnData == null)
			{
				supportCharaOwnList.Add(new SupportCharaOwnData(id));
			}
			else
			{
				supportCharaOwnData.IncreaseLimitBreakCount();
			}
		}

		/// <summary>
		/// 指定のサポートキャラをセットしているバトルキャラのID
		/// </summary>
		/// <param name="supportCharaId">サポートキャラId</param>
		/// <returns>バトルキャラのID</returns>
		public int GetAttendingBattleCharaIdBySupportCharaId(int supportCharaId)
		{
			// Returns 0 when no battle character has the support character in either attendant
			// slot; otherwise it returns the first match in stored order.
			BattleCharaOwnData battleCharaOwnData = battleCharaOwnList.FirstOrDefault(x => x.Attendant1Id == supportCharaId || x.Attendant2Id == supportCharaId);
			return (battleCharaOwnData != null) ? battleCharaOwnData.Id : 0;
		}

		/// <summary>
		/// 指定のサポートキャラを装備しているバトルキャラのデータを削除
		/// </summary>
		/// <param name="supportCharaId">サポートキャラID</param>
		public void DetachSpecificAttendingSupportChara(int supportCharaId)
		{
			// The sorted copy holds the stored objects, so detaching changes stored data. Every
			// battle character holding the id is processed, not just the first.
			List<BattleCharaOwnData> withAttendantOwnDatas = BattleCharaOwnList.Where(x => (x.Attendant1Id == supportCharaId || x.Attendant2Id == supportCharaId)).ToList();
			foreach (BattleCharaOwnData withAttendantOwnData in withAttendantOwnDatas)
			{
				withAttendantOwnData.DetachSpecificAttendant(supportCharaId);
			}
		}

		/// <summary>
		/// 指定のキャラを所持しているか
		/// </summary>
		/// <returns>キャラを所持しているか</returns>
		public bool HasChara(CharaType charaType, int charaId)
		{
			switch (charaType)
			{
				case CharaType.BattleChara:
					return battleCharaOwnList.Any(x => x.Id == charaId);
				case CharaType.SupportChara:
					return supportCharaOwnList.Any(x => x.Id == charaId);
			}
			// Character types other than the two handled here are reported as not owned.
			return false;
		}

		/// <summary>
		/// 指定のキャラがガチャの対象外か
		/// </summary>
		/// <returns>ガチャの対象外か</returns>
		public bool IsInvalidForGacha(CharaType charaType, int charaId)
		{
			switch (charaType)
			{
				case CharaType.BattleChara:
					return false;
				case CharaType.SupportChara:
					// Battle characters are always eligible; a support character is excluded when
					// its data for that id is marked evolved.
					return new SupportCharaData(charaId).IsEvolved;
			}
			return false;
		}

		/// <summary>
		/// 遠征派遣可能なバトルキャラのリストを取得
		/// </summary>
		/// <returns></returns>
		public List<BattleCharaMaster.Param> GetExpeditableBattleCharaList()
		{
			// Skips the player's two selected battle characters, unowned ones and any with a
			// non-zero ExpeditingId; the result follows master data order.
			var list = new List<BattleCharaMaster.Param>();

			// 自分2キャラ以外でループ
			foreach (BattleCharaMaster.Param master in MasterDataManager.Instance.BattleCharaMaster.param.Where(x => (x.Id != playerInfo.BattleCharaId1 && x.Id != playerInfo.BattleCharaId2)))
			{
				// 所持データを参照
				BattleCharaOwnData own = GetBattleCharaOwnDataById(master.Id);

				// 所持データが無い＝ガチャ未所持
				// もしくは派遣中IDが０以外＝遠征派遣中
				if (own == null || own.ExpeditingId != 0)
				{
					// 遠征派遣不可
					continue;
				}

				// 遠征派遣可
				list.Add(master);
			}

			return list;
		}

		/// <summary>
		/// 指定の解放状況情報を取得
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns></returns>
		public AchievedInfo GetAchievedInfoById(int id)
		{
			// Returns null until SetAchieved has been called for the id.
			return achievedInfoList.FirstOrDefault(x => x.Id == id);
		}

		/// <summary>
		/// 解放データをセットする
		/// </summary>
		/// <param name="achievementId">ID</param>
		public void SetAchieved(int achievementId)
		{
			// Adding is idempotent, and a new entry starts with its reward not obtained.
			if (!achievedInfoList.Any(x => x.Id == achievementId))
			{
				achievedInfoList.Add(new AchievedInfo(achievementId, false));
			}
		}

		/// <summary>
		/// アチーブメント報酬を獲得した際の処理
		/// </summary>
		/// <param name="achievementId"></param>
		public void SetAchievementObtained(int achievementId)
		{
			// An id that was never passed to SetAchieved is ignored, so SetAchieved must come
			// first.
			AchievedInfo achievedInfo = achievedInfoList.FirstOrDefault(x => x.Id == achievementId);
			if (achievedInfo != null)
			{
				achievedInfo.SetObtained();
			}
		}

		/// <summary>
		/// 解放情報を取得
		/// </summary>
		/// <param name="id">バトル解放Id</param>
		/// <param name="unlockDataType">解放データ種類</param>
		/// <returns></returns>
		public UnlockedData GetUnlockedInfo(int id, UnlockDataType unlockDataType)
		{
			// The key is the pair of id and type, so the same id can be unlocked separately for
			// different UnlockDataType values.
			return unlockedDataList.FirstOrDefault(x => (x.Id == id && x.UnlockDataType == unlockDataType));
		}

		/// <summary>
		/// 解放データをセットする
		/// </summary>
		/// <param name="id">バトル解放Id</param>
		/// <param name="unlockDataType">解放データ種類</param>
		public void SetUnlocked(int id, UnlockDataType unlockDataType)
		{
			if (!unlockedDataList.Any(x => (x.Id == id && x.UnlockDataType == unlockDataType)))
			{
				unlockedDataList.Add(new UnlockedData(id, unlockDataType));
			}
		}

		/// <summary>
		/// 鎮圧情報のクールタイム更新
		/// </summary>
		/// <param name="id"></param>
		/// <param name="cooltime"></param>
		public void UpdateSuppressionCoolTime(int id, int cooltime)
		{
			// The end time is the current local time plus cooltime seconds, in ticks; a cooltime
			// of 300 ends five minutes from now.
			long time = DateTime.Now.AddSeconds(cooltime).Ticks;
			// The lookup creates a zeroed entry for an unseen id, so this never acts on null.
			SuppressionInfo suppressionInfo = GetSuppressionInfoById(id);
			suppressionInfo.UpdateCooltimeEndTime(time);
		}

		/// <summary>
		/// 鎮圧情報の中ボス鎮圧回数を更新
		/// </summary>
		/// <param name="id"></param>
		public void IncrementSuppressionBeatCount(int id)
		{
			// As with the cooltime update, an unseen id is first added with zero counts and then
			// incremented.
			SuppressionInfo suppressionInfo = GetSuppressionInfoById(id);
			suppressionInfo.IncrementBeatCount();
		}

		/// <summary>
		/// 鎮圧情報取得（IDで検索）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public SuppressionInfo GetSuppressionInfoById(int id)
		{
			SuppressionInfo suppressionInfo = suppressionInfoList.FirstOrDefault(x => x.Id == id);
			// 鎮圧していない場合は所持数0としてInstantiateする
			if (suppressionInfo == null)
			{
				// The two zero arguments give a fresh record for an id seen for the first time.
				suppressionInfo = new SuppressionInfo(id, 0, 0);
				suppressionInfoList.Add(suppressionInfo);
			}

			return suppressionInfo;
		}
		
		#region 外部保存系
		/// <summary>
		/// バックアップ情報作成
		/// </summary>
		/// <returns></returns>
		public SaveData CreateBackupSaveData()
		{
			int version						= Define.BACKUP_DATA_VERSION;
			string userCode					= playerInfo.BackUpUserCode;
			string password					= playerInfo.BackUpPassword;
			string settingData				= JsonUtility.ToJson(settingInfo);
			// サーバーにはパスワードのハッシュだけを置くので、プレイヤー情報からは外す
			playerInfo.BackUpPassword		= null;
			// The password is cleared only for serialization and put back on the next line, so
			// in-memory player data is left unchanged.
			string playerData				= JsonUtility.ToJson(playerInfo);
			playerInfo.BackUpPassword		= password;
			// These locals share names with the fields, so the fields are reached through this.
			string battleCharaOwnList		= JsonUtility.ToJson(new JsonSerialization<BattleCharaOwnData>(this.battleCharaOwnList));
			string supportCharaOwnList		= JsonUtility.ToJson(new JsonSerialization<SupportCharaOwnData>(this.supportCharaOwnList));
			string itemOwnList				= JsonUtility.ToJson(new JsonSerialization<ItemOwnData>(this.itemOwnList));
			string achievedList				= JsonUtility.ToJson(new JsonSerialization<AchievedInfo>(achievedInfoList));
			string unlockedList				= JsonUtility.ToJson(new JsonSerialization<UnlockedData>(unlockedDataList));
			string suppressionInfoList		= JsonUtility.ToJson(new JsonSerialization<SuppressionInfo>(this.suppressionInfoList));
			// The password still travels in its own SaveData argument, apart from the player JSON.
			return new SaveData(version, userCode, password, settingData, playerData, battleCharaOwnList, supportCharaOwnList, itemOwnList, achievedList, unlockedList, suppressionInfoList);
		}

		/// <summary>
		/// バックアップデータから実際にゲームに反映
		/// </summary>
		/// <param name="saveData"></param>
		public void ApplyRestoreSaveData(SaveData saveData)
		{
			// Every list is replaced in memory, but nothing is written to PlayerPrefs here; the
			// restored state persists only once SaveData runs.
			settingInfo					= JsonUtility.FromJson<SettingInfo>(saveData.SettingData);
			playerInfo					= JsonUtility.FromJson<PlayerInfo>(saveData.PlayerData);
			// サーバーのプレイヤー情報にパスワードは無いので、入力されたものを持つ
			playerInfo.BackUpPassword	= saveData.Password;
			battleCharaOwnList			= JsonUtility.FromJson<JsonSerialization<BattleCharaOwnData>>(saveData.BattleCharaOwnList).ToList();
			supportCharaOwnList			= JsonUtility.FromJson<JsonSerialization<SupportCharaOwnData>>(saveData.SupportCharaOwnList).ToList();
			itemOwnList					= JsonUtility.FromJson<JsonSerialization<ItemOwnData>>(saveData.ItemOwnList).ToList();
			achievedInfoList			= JsonUtility.FromJson<JsonSerialization<AchievedInfo>>(saveData.AchievedDataList).ToList();
			unlockedDataList			= JsonUtility.FromJson<JsonSerialization<UnlockedData>>(saveData.UnlockedDataList).ToList();
			// A backup with an empty suppression field keeps the current suppression list instead
			// of clearing it.
			if (!string.IsNullOrEmpty(saveData.SuppressionDataList))
			{
				suppressionInfoList			= JsonUtility.FromJson<JsonSerialization<SuppressionInfo>>(saveData.SuppressionDataList).ToList();
			}

			// Runs after the password is copied in, so the update sees the restored credentials.
			playerInfo.UpdateBackUpInfo();
		}
		#endregion

		#region アナリティクス用ディクショナリ作成
		/// <summary>
		/// アナリティクス取得（左から順にディクショナリのキー、ソート対象フィールド）
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> GetAnalyticsDict()
		{
			// The dictionary is rebuilt on each call from current in-memory data, not from
			// storage.
			var param = new Dictionary<string, object>();

			//データ登録
			param["totalLoginCount"]	= playerInfo.TotalLoginCount;
			param["enemyLv"]			= playerInfo.EnemyLv;
			param["battleCharaCount"]	= battleCharaOwnList.Count;
			param["supportCharaCount"]	= supportCharaOwnList.Count;

			// OrderByDescending is stable, so among characters sharing the top level the first in
			// stored order is reported.
			BattleCharaOwnData highestLvBattleChara = battleCharaOwnList.OrderByDescending(x => x.Lv).FirstOrDefault();
			// With an empty battle list the highest-character keys are left out rather than set to
			// defaults.
			if (highestLvBattleChara != null)
			{
				param["highestBattleCharaId"]						= highestLvBattleChara.Id;
				param["highestBattleCharaLv"]						= highestLvBattleChara.Lv;
				param["highestBattleCharaSealRelease"]				= highestLvBattleChara.SealReleasedCount;
				param["highestBattleCharaBelongingsLv"]				= highestLvBattleChara.BelongingsLv;
				param["highestBattleCharaAttack2Lv"]				= highestLvBattleChara.Attack2Lv;
				param["highestBattleCharaAttack3Lv"]				= highestLvBattleChara.Attack3Lv;
			}
			SupportCharaOwnData highestLvSupportChara = supportCharaOwnList.OrderByDescending(x => x.Lv).FirstOrDefault();
			// The support check looks at the full list, evolved entries included, and its keys are
			// left out when the list is empty.
			if (highestLvSupportChara != null)
			{
				param["highestSupportCharaId"]						= highestLvSupportChara.Id;
				param["highestSupportCharaLv"]						= highestLvSupportChara.Lv;
			}

			return param;
		}
		#endregion

		/// <summary>
		/// メモリクリア
		/// </summary>
		/// <returns></returns>
		private IEnumerator ClearMemory()
		{
			// C#のメモリのクリア
			GC.Collect();

			// Unityのメモリのクリア
			yield return Resources.UnloadUnusedAssets();
			// Collected again after unloading so objects released by the unload are freed in the
			// same pass.
			GC.Collect();
	
			// Resetting the flag lets a later true value count as a change and start another
			// clear.
			IsMemoryClearRequired = false;
		}
	}

	/// <summary>
	/// 設定情報
	/// </summary>
	[Serializable]
	public class SettingInfo
	{
		/// <summary> BGM音量 </summary>
		[SerializeField] 		private float bgmVolume;
		/// <summary> BGM音量 </summary>
		public float BgmVolume
		{
			// The private SerializeField fields are what JsonUtility reads and writes for backups;
			// these properties only wrap them.
			get
			{
				return bgmVolume;
			}
			set
			{
				bgmVolume = value;
			}
		}

		/// <summary> SE音量 </summary>
		[SerializeField] 		private float seVolume;
		/// <summary> SE音量 </summary>
		public float SeVolume
		{
			get
			{
				return seVolume;
			}
			set
			{
				seVolume = value;
			}
		}

		/// <summary> Voice音量 </summary>
		[SerializeField] 		private float voiceVolume;
		/// <summary> Voice音量 </summary>
		public float VoiceVolume
		{
			get
			{
				return voiceVolume;
			}
			set
			{
				voiceVolume = value;
			}
		}

		/// <summary> 影無効化フラグ </summary>
		[SerializeField] 		private bool isShadowInvalid;
		/// <summary> 影無効化フラグ </summary>
		public bool IsShadowInvalid
		{
			get
			{
				return isShadowInvalid;
			}
			set
			{
				isShadowInvalid = value;
			}
		}

		/// <summary> スカイボックスタイプ </summary>
		[SerializeField]		private int skyboxTypeInt;
		/// <summary> スカイボックスタイプ </summary>
		public SkyboxType SkyboxType
		{
			get
			{
				// A stored 0, which is also the default of an unset int field, reads back as High.
				return (skyboxTypeInt != 0) ?
					(SkyboxType)skyboxTypeInt : SkyboxType.High;
			}
			set
			{
				skyboxTypeInt = (int)value;
			}
		}

		/// <summary> 選択フィールドのId </summary>
		[SerializeField]	 	private int fieldId;
		/// <summary> 選択フィールドのId </summary>
		public int FieldId
		{
			get
			{
				// A stored 0 reads as field 1, the same value LoadData gives a new settings
				// record.
				return (fieldId != 0) ? fieldId : 1;
			}
			set
			{
				fieldId = value;
			}
		}

		/// <summary> 広告削除フラグ </summary>
		[SerializeField]		private bool isAdsRemoved;
		/// <summary> 広告削除フラグ </summary>
		public bool IsAdsRemoved
		{
			get
			{
				return isAdsRemoved;
			}
			set
			{
				isAdsRemoved = value;
			}
		}
	}
}
