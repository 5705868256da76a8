/*
 * Runs the enemy side of the battle scene in two modes chosen by Initialize. In story battles it
 * writes the current encounter into BattleModel, spawns the enemy and watches its HP. At zero HP
 * it pays rewards, advances the player to the next enemy and spawns that one. In suppression
 * battles it spawns the suppression enemy, counts down a time limit, grants reward items on a kill
 * or timeout, and returns to the normal battle scene. Each data step must run before its load
 * step, because the load callbacks read BattleModel.CurrentEnemyData and the
 * currentEnemyEncountMaster field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using CommonLibrary;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using Unity.Linq;

namespace Lorvolin {
public class EnemyManager : MonoBehaviour {
#region SerializedField
  /// <summary>
  /// Parent of the spawned enemy and of the death particles; its children are destroyed before
  /// every load.
  /// </summary>
  [SerializeField] private Transform enemyHolderTr;
  [SerializeField] private Transform diedParticlePrefab;
  [SerializeField] private Transform bossDiedParticlePrefab;
  [SerializeField] private Material semiTransparentMaterial;
#endregion

#region public field
  public Transform EnemyHolderTr {
    get { return enemyHolderTr; }
  }
#endregion

#region private field
  private EnemyController enemyController;
  private Lorvolin.Master.EnemyEncountMaster.Param currentEnemyEncountMaster;
  private Lorvolin.Master.EnemyLvMaster.Param currentEnemyLvMaster;
  /// <summary>
  /// Seconds after spawning before CurrentEnemyData.SetReady is called.
  /// </summary>
  private readonly float DURATION_TO_READY = 1f;
#endregion

#region public method
  public void Initialize () {
    if (!SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle) {
      setCurrentEnemyData(false);
      loadEnemy();
    } else {
      setSuppressionEnemyData();
      loadSuppressionEnemy();
    }
  }
#endregion

#region private method

  /// <summary>
  /// isNext is true only when called from Die, after GoOnToNextEnemy has already advanced the
  /// player. Only the final branch passes the saved BattlingEnemyHp, so a resumed fight keeps its
  /// damage; the other branches use the overload without an HP value.
  /// </summary>
  private void setCurrentEnemyData (bool isNext) {
    int enemyEncountId = GameManager.Instance.PlayerInfo.BattlingEnemyEncountId;
    int lapCount = GameManager.Instance.PlayerInfo.EnemyLapCount;
    int battlingEnemyHp = GameManager.Instance.PlayerInfo.BattlingEnemyHp;
    int enemyLv = GameManager.Instance.PlayerInfo.EnemyLv;
    currentEnemyLvMaster = MasterDataManager.Instance.GetEnemyLvMasterByEnemyLv (enemyLv);

    // Checked first, so the very first enemy of lap 0 never takes the zero-HP or saved-HP paths.
    if (enemyEncountId == 1 && lapCount == 0) {
      //週回数0かつ最初の敵は現状維持したまま表示
      currentEnemyEncountMaster = MasterDataManager.Instance.GetEnemyEncountMasterById (enemyEncountId);
      SingletonClass<BattleModel>.Instance.SetCurrentEnemyData (currentEnemyEncountMaster, currentEnemyLvMaster);
    } else if (!isNext && battlingEnemyHp == 0) {
      //ストーリーバトル中に倒したまま再起動したとき
      GameManager.Instance.PlayerInfo.GoOnToNextEnemy ();
      enemyEncountId = GameManager.Instance.PlayerInfo.BattlingEnemyEncountId;
      currentEnemyEncountMaster = MasterDataManager.Instance.GetEnemyEncountMasterById (enemyEncountId);
      SingletonClass<BattleModel>.Instance.SetCurrentEnemyData (currentEnemyEncountMaster, currentEnemyLvMaster);
    } else if (isNext) {
      //ストーリーバトル中に倒して次に行くとき
      currentEnemyEncountMaster = MasterDataManager.Instance.GetEnemyEncountMasterById (enemyEncountId);
      SingletonClass<BattleModel>.Instance.SetCurrentEnemyData (currentEnemyEncountMaster, currentEnemyLvMaster);
    } else {
      //↓の状態で起動したとき、または↓以外のelseの状況になったとき
      //①最初の敵以外であり、途中でゲームを終了していた時
      //②週回中
      currentEnemyEncountMaster = MasterDataManager.Instance.GetEnemyEncountMasterById (enemyEncountId);
      SingletonClass<BattleModel>.Instance.SetCurrentEnemyData (currentEnemyEncountMaster, currentEnemyLvMaster, GameManager.Instance.PlayerInfo.BattlingEnemyHp);
    }
  }

  /// <summary>
  /// Does nothing when no encounter master is set. The controller arrives asynchronously in the
  /// callback; it is parented without keeping world position, then reset to the holder's origin and
  /// scaled by the encounter's Scale.
  /// </summary>
  private void loadEnemy () {
    if (currentEnemyEncountMaster != null) {
      enemyHolderTr.gameObject.Children ().Destroy ();
      var enemyMaster = MasterDataManager.Instance.GetEnemyMasterById (currentEnemyEncountMaster.EnemyId);
      ResourceLoader.LoadEnemyController (enemyMaster.ResourceName, (enemyController) => {
        this.enemyController = Instantiate (enemyController, enemyHolderTr, false);
        this.enemyController.SemiTransparentMaterial = semiTransparentMaterial;
        var tr = this.enemyController.GetComponent<Transform> ();
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one * currentEnemyEncountMaster.Scale;
        SingletonMonoBehaviour<BattleUIManager>.Instance.CreateEnemyInfo (SingletonClass<BattleModel>.Instance.CurrentEnemyData, GameManager.Instance.PlayerInfo.EnemyLv);

        this.enemyController.DelayTime (DURATION_TO_READY)
          .Subscribe (_ => {
            SingletonClass<BattleModel>.Instance.CurrentEnemyData.SetReady ();
          });
        // Polls the current enemy's HP every frame while the controller exists. Every change
        // refreshes the HP bar, and a value at or below zero starts Die.
        this.enemyController.ObserveEveryValueChanged(x => SingletonClass<BattleModel>.Instance.CurrentEnemyData.Hp)
          .Subscribe (hp => {
            var isDead = hp <= 0;
            SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateEnemyHp (SingletonClass<BattleModel>.Instance.CurrentEnemyData, isDead);
            
            if (isDead) {
              Die ();
            }
          });
      });
    }
  }

  /// <summary>
  /// Pays rewards at once, then plays the death animation and loads the next enemy 2.5 s after it
  /// ends. The exp buff is a percentage with integer division, e.g. exp 100 with buffs 10 and 20
  /// gives 100 + 3000/100 = 130, while exp 7 with a 10 buff stays 7.
  /// </summary>
  private void Die () {
    var ced = SingletonClass<BattleModel>.Instance.CurrentEnemyData;
    int exp = ced.Exp;
    int gold = ced.Gold;

    var addAmount = 0;
    if (SingletonClass<BattleModel>.Instance.CurrentBattleCharaData1 != null) {
      addAmount += SingletonClass < BattleModel>.Instance.CurrentBattleCharaData1.GetCharaExpUpBuff ();
    }
    if (SingletonClass<BattleModel>.Instance.CurrentBattleCharaData2 != null) {
      addAmount += SingletonClass < BattleModel>.Instance.CurrentBattleCharaData2.GetCharaExpUpBuff ();
    }
    if (addAmount > 0) {
      exp += ((exp * addAmount) / 100);
    }

    // The bonus flag is read once, so the drop UI shows the same flag the payout used.
    var isExpUp = GameManager.Instance.PlayerInfo.IsWithInExpUpTime ();
    if (isExpUp) {
      // The bonus multiplier is applied after the character buff, so both stack.
      exp *= Define.PRESENTBOX_BONUS_EFFECT_RATE;
      gold *= Define.PRESENTBOX_BONUS_EFFECT_RATE;
    }

    GameManager.Instance.PlayerInfo.IncreaseExp (exp);
    GameManager.Instance.PlayerInfo.IncreaseGold (gold);

    // Stays 0 for normal enemies, and that 0 is what the drop UI shows.
    int crystal = 0;
    if (currentEnemyEncountMaster.IsBoss) {
      //ボス
      crystal = Define.BOSS_DEFEAT_CRYSTAL_COUNT;
      if (isExpUp) {
        crystal *= Define.PRESENTBOX_BONUS_EFFECT_RATE;
      }
      GameManager.Instance.PlayerInfo.IncreaseCrystal (crystal);
    }
    HeaderManager.Instance.Refresh ();

    enemyController.Die (() => {
      if (currentEnemyEncountMaster.IsBoss) {
        //ボス
        Instantiate (bossDiedParticlePrefab, enemyHolderTr, false);
      } else {
        Instantiate (diedParticlePrefab, enemyHolderTr, false);
      }

      SoundEffectManager.Instance.PlayEnemyDefeatedSound ();

      SingletonMonoBehaviour<BattleUIManager>.Instance.ShowEnemyDropUI(
          exp, gold, crystal, isExpUp);

      // The delay runs on this manager, not on the dying controller.
      this.DelayTime (2.5f)
        .Subscribe (_ => {
          AchievementManager.Instance.CheckEnemyDefeatCount (GameManager.Instance.PlayerInfo.EnemyLv);
          GameManager.Instance.PlayerInfo.GoOnToNextEnemy ();
          // This replaces currentEnemyEncountMaster, so the IsBoss check further down refers to
          // the enemy about to appear, not the one just killed.
          this.setCurrentEnemyData (true);
          // EnemyLv has already been advanced at this point. Saving happens only outside the
          // tutorial and only when no popup is open.
          if (TutorialManager.IsValid) {
            var lv = GameManager.Instance.PlayerInfo.EnemyLv;
            if (lv == 2) { //2体目討伐
              TutorialManager.Instance.ApplyEvent ("SecondBattle");
              //ストーリバトル移動解禁
              SingletonMonoBehaviour<BattleUIManager>.Instance.EnableFooterButtons(true, false, false, false, false);
            } else if (lv == 6) { //6体目討伐
              TutorialManager.Instance.ApplyEvent ("SixthBattle");
            } else if (lv == 7) { //7体目討伐
              TutorialManager.Instance.ApplyEvent ("SeventhBattle");
              SingletonMonoBehaviour<BattleUIManager>.Instance.EnableSkillButtons(true, false);
            } else if (lv == 10) {
              TutorialManager.Instance.ApplyEvent ("TenthBattle");
              SingletonMonoBehaviour<BattleUIManager>.Instance.EnableSkillButtons(false, true);
            } else if (lv == 11) {
              TutorialManager.Instance.ApplyEvent ("BossBeated");
              SingletonMonoBehaviour<BattleUIManager>.Instance.EnableFooterButtons(true, true, true, true, true);
              HeaderManager.Instance.SetAsTutorialEnd();
            }
          } else if (!PopupManager.Instance.HasActivePopup) {
            GameManager.Instance.SaveData ();
          }

          // Restarts the player's chosen BGM when random BGM is on and the level-based change is
          // enabled.
          if ((GameManager.Instance.PlayerInfo.IsEnemyLvRandomBGMChangeValid)
            && (GameManager.Instance.PlayerInfo.IsPlayingBgmRandom)) {
            SingletonClass<BgmManager>.Instance.PlayBgm (GameManager.Instance.PlayerInfo.PlayingBgmId);
          }

          // A boss is loaded only after the boss-appear UI finishes; other enemies load at once.
          if (currentEnemyEncountMaster.IsBoss) {
            //ボス
            SingletonMonoBehaviour<BattleUIManager>.Instance.ShowBossAppearUI (() => {
              this.loadEnemy ();
            });
            SoundEffectManager.Instance.PlayBossAppearedSound();
          } else {
            this.loadEnemy ();
          }
        });
    });
  }


  //鎮圧
  private void setSuppressionEnemyData () {
    // HP comes from the suppression master rather than the level table. The header's escape action
    // is wired to the same return path used after the result popup.
    var enemyId = SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.EnemyMaster.Id;
    var hp = SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.SuppressionEnemyMaster.Hp;
    SingletonClass<BattleModel>.Instance.SetSuppressionCurrentEnemyData (enemyId, hp);
    SuppressionHeaderManager.Instance.OnEscaped = MoveToNormalBattle;
  }

  /// <summary>
  /// Unlike loadEnemy there is no null check. The callback sets up four subscriptions: ready delay,
  /// HP watch, countdown and timeout.
  /// </summary>
  private void loadSuppressionEnemy () {
    enemyHolderTr.gameObject.Children ().Destroy ();
    var enemyMaster = SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.EnemyMaster;
    ResourceLoader.LoadEnemyController (enemyMaster.ResourceName, (enemyController) => {
      this.enemyController = Instantiate (enemyController, enemyHolderTr, false);
      this.enemyController.SemiTransparentMaterial = semiTransparentMaterial;
      var tr = this.enemyController.GetComponent<Transform> ();
      tr.localPosition = Vector3.zero;
      tr.localScale = Vector3.one * SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.SuppressionEnemyMaster.Scale;
      SingletonMonoBehaviour<BattleUIManager>.Instance.CreateEnemyInfo (SingletonClass<BattleModel>.Instance.CurrentEnemyData, SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.SuppressionEnemyMaster.RecommendLv);

      this.enemyController.DelayTime (DURATION_TO_READY)
        .Subscribe (_ => {
          SingletonClass<BattleModel>.Instance.CurrentEnemyData.SetReady ();
        });
      // The Where filter drops HP changes once time has run out, so a kill cannot also be handled
      // after a timeout.
      this.enemyController.ObserveEveryValueChanged(x => SingletonClass<BattleModel>.Instance.CurrentEnemyData.Hp)
        .Where (x => SingletonClass<SuppressionBattleModel>.Instance.IsWithInTimeLimit)
        .Subscribe (hp => {
          var isDead = hp <= 0;
          SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateEnemyHp (SingletonClass<BattleModel>.Instance.CurrentEnemyData, isDead);
              
          if (isDead) {
            SetSuppressionEnemyDie ();
          }
        });
      // ThrottleFirst lets Update through at most once per second. The rest time therefore drops
      // one second per real second while time remains, the countdown isn't stopped and the enemy
      // lives.
      this.UpdateAsObservable ()
        .ThrottleFirst (TimeSpan.FromSeconds(1f))
        .Where (x => SingletonClass<SuppressionBattleModel>.Instance.IsWithInTimeLimit && !SingletonClass<SuppressionBattleModel>.Instance.IsRestTimeCountDownStopped && SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsAlive)
        .Subscribe(_ => {
          //制限時間減算
          SingletonClass<SuppressionBattleModel>.Instance.DecreaseRestTimeSecond();
        });
        
      // Take(1) makes the timeout fire once, and only if the enemy is still alive when the time
      // limit ends.
      this.ObserveEveryValueChanged (_ => SingletonClass<SuppressionBattleModel>.Instance.IsWithInTimeLimit)
        .Where (x => !x && SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsAlive)
        .Take(1)
        .Subscribe(b => {
          SetSuppressionTimeOver ();
        });   
    });
  }

  /// <summary>
  /// Suppression enemies always use the boss death particle. The beat count is raised before
  /// rewards are granted.
  /// </summary>
  private void SetSuppressionEnemyDie () {
    enemyController.Die (() => {
      Instantiate (bossDiedParticlePrefab, enemyHolderTr, false);
      SoundEffectManager.Instance.PlayEnemyDefeatedSound ();
      GameManager.Instance.IncrementSuppressionBeatCount(SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.SuppressionEnemyMaster.Id);
      GetSuppressionRewardItemAndReturn(true);
    });
  }

  private void SetSuppressionTimeOver () {
    GetSuppressionRewardItemAndReturn(false);
  }

  /// <summary>
  /// Open popups are closed first. Items are granted on a kill, or on a timeout with HP rate below
  /// 0.5. For example, a timeout at 40% HP still gets GetRewardItemList(false), while one at 60%
  /// gets an empty list. Items are added to the player's data before the 2.5 s delay and the
  /// success or failure effect.
  /// </summary>
  private void GetSuppressionRewardItemAndReturn (bool beated) {
    if (PopupManager.Instance.HasActivePopup) {
      PopupManager.Instance.HideAll ();
    }
    var gottenItemList = new List<GottenItemData>();
    if (beated || SingletonClass<BattleModel>.Instance.CurrentEnemyData.HpRate < 0.5f) {
      //アイテム獲得
      gottenItemList = SingletonClass<SuppressionBattleModel>.Instance.GetRewardItemList (beated);
    }

    foreach (var gottenItemData in gottenItemList) {
      //アイテム増加
      GameManager.Instance.AddItemOwnData (gottenItemData.ItemData.Master.Id, gottenItemData.Quantity);
    }

    this.DelayTime (2.5f)
      .Subscribe (_ => {
        SingletonMonoBehaviour<BattleUIManager>.Instance.ShowSuppressionSuccessOrFailureEffect (beated, () => {
          //成功or失敗演出
          //リザルト表示
          PopupManager.Instance.SuppressionResultItemListPopupController.SetUp (gottenItemList, () => {
            this.MoveToNormalBattle ();
          });
        });
      });
  }

  /// <summary>
  /// After the fade, the suppression model is released and the suppression header is destroyed
  /// before the battle scene loads asynchronously. The normal battle characters are restored only
  /// once loading completes.
  /// </summary>
  private void MoveToNormalBattle () {
    TransitionManager.FadeOut (() => {
      SingletonClass<SuppressionBattleModel>.Instance.Release ();
      Destroy (SuppressionHeaderManager.Instance.gameObject);
      SceneManager.LoadSceneAsync (Define.SCENE_NAME_BATTLE)
        .AsObservable ()
        .Subscribe (__ => {
          GameManager.Instance.PlayerInfo.RestoreNormalBattleChara();
        });
    });
  }

#endregion
}
}
