/*
 * Keeps two player character slots in a battle. When a slot's ID changes, the slot's model is
 * rebuilt and that character's automatic normal-attack loop is started. Every frame, each loaded
 * character's skill cooldowns tick down. Skill reservations from the UI sit in an ordered queue,
 * and the head of the queue is played as a camera-work sequence once nothing else is playing. The
 * flags for normal attacks in progress and for skill camera work in progress are shared by the
 * per-frame checks, the attack loop and the skill playback, so at most one of these runs at a
 * time. None of this is wired up until Initialize is called.
 */
using System;
using System.Collections.Generic;
using CameraWork;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;

namespace Lorvolin
{

    /// <summary>
    /// キャラ周りの管理クラス
    /// </summary>
    public class BattleCharaManager : MonoBehaviour
    {
		// ==================================================
		// 構造体
		// ==================================================

        /// <summary>
        /// スキル発動待ちの順番に関するクラス
        /// </summary>
        public struct SkillPlayQueueElement
        {
            /// <summary>
            /// Slot of the reserving character: 1 or 2, matching the numbers passed from
            /// Initialize.
            /// </summary>
            public int Number;
            /// <summary>
            /// Together with Number, this forms the struct's value equality, which List.Contains
            /// and List.Remove use to find a reservation.
            /// </summary>
            public BattleAttackType AttackType;
        }

		// ==================================================
		// 変数（SerializeField）
		// ==================================================

        // メインカメラのTransform
        [SerializeField]
        Transform mainCameraTr;

        // バトルシーンのカメラを制御するクラス
        [SerializeField]
        BattleCameraController cameraController;

        // カメラワークを実施するためのクラス
        [SerializeField]
        CameraWorkExecutor cameraWorkExecutor;

        // プレイヤーキャラ用のTransform
        [SerializeField]
        Transform charaHolder1Tr;

        /// <summary>
        /// Parent transform for player character 2's model, used in the same way as charaHolder1Tr.
        /// </summary>
        [SerializeField]
        Transform charaHolder2Tr;

        // 半透明にする場合に使われるマテリアル
        [SerializeField]
        Material semiTransparentMaterial;

		// ==================================================
		// 変数（public）
		// ==================================================

        /// <summary>
        /// プレイヤーキャラ１用Transform
        /// </summary>
        public Transform CharaHolder1Tr { get { return charaHolder1Tr; } }

        /// <summary>
        /// プレイヤーキャラ２用Transform
        /// </summary>
        public Transform CharaHolder2Tr { get { return charaHolder2Tr; } }

		// ==================================================
		// 変数（private）
		// ==================================================

        // 最後に選択したバトルキャラのマスタデータ
        BattleCharaMaster.Param currentPlayerMaster1;
        /// <summary>
        /// Master data for slot 2, looked up again on every LoadPlayer2 and null when the ID has no
        /// master entry.
        /// </summary>
        BattleCharaMaster.Param currentPlayerMaster2;

        // ロードされたバトルキャラ
        BattleCharaController battleCharaController1;
        /// <summary>
        /// Null while slot 2 is empty or still loading. The per-frame cooldown filter, Attack and
        /// PlaySkillAnimation all treat null as "no character".
        /// </summary>
        BattleCharaController battleCharaController2;

        // バトルキャラのシェーダーを変えるためのクラス
        ModelShaderChanger battleCharaShaderChanger1;
        /// <summary>
        /// Attached to slot 2's model on load, and toggled for every skill, whichever slot casts
        /// it.
        /// </summary>
        ModelShaderChanger battleCharaShaderChanger2;

        // プレイキャラの通常攻撃が再生中か
        bool isPlayer1NormalAttackPlaying;
        /// <summary>
        /// True from the start of slot 2's normal attack until its AttackNormal callback runs.
        /// While it is true, queued skills wait.
        /// </summary>
        bool isPlayer2NormalAttackPlaying;

        // スキル演出が再生中か
        bool isSkillCameraWorkPlaying;

        // スキル発動待ちの順番を表すリスト
        List<SkillPlayQueueElement> skillPlayQueueList = new List<SkillPlayQueueElement>();

		// ==================================================
		// メソッド
		// ==================================================

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            // Each UI skill button toggles its own reservation, so a second press before playback
            // cancels it instead of queueing a duplicate.
            SingletonMonoBehaviour<BattleUIManager>.Instance.OnChara1SkillInvoked = () => AddOrDeleteSkillPlayQueue(1, BattleAttackType.Skill);
            // Special skills of the same character are a separate reservation, because the attack
            // type is part of the queue element's equality.
            SingletonMonoBehaviour<BattleUIManager>.Instance.OnChara1SpecialSkillInvoked = () => AddOrDeleteSkillPlayQueue(1, BattleAttackType.SpecialSkill);
            // Slot 2 registers the same way as slot 1, differing only in the number passed.
            SingletonMonoBehaviour<BattleUIManager>.Instance.OnChara2SkillInvoked = () => AddOrDeleteSkillPlayQueue(2, BattleAttackType.Skill);
            // Last of the four button hooks; together they cover both slots and both skill types.
            SingletonMonoBehaviour<BattleUIManager>.Instance.OnChara2SpecialSkillInvoked = () => AddOrDeleteSkillPlayQueue(2, BattleAttackType.SpecialSkill);

            // プレイヤーキャラ1のIDの変化を監視して、変化が合った場合GameObjectを生成する
            this.ObserveEveryValueChanged(x => GameManager.Instance.PlayerInfo.BattleCharaId1)
                .Subscribe(_ => LoadPlayer1());

            // プレイヤーキャラ2のIDの変化を監視して、変化が合った場合GameObjectを生成する
            this.ObserveEveryValueChanged(x => GameManager.Instance.PlayerInfo.BattleCharaId2)
                .Subscribe(_ => LoadPlayer2());

            // チャージキャラ１
            this.UpdateAsObservable()
                .Where(x => battleCharaController1 != null && !isSkillCameraWorkPlaying)
                .Subscribe(_ => {
                    // Runs once per frame while slot 1 has a model and no skill camera work is
                    // playing, so cooldowns freeze during skill cut-scenes.
                    SingletonClass<BattleModel>.Instance.CountDownSkillCoolTime(1, BattleAttackType.Skill);
                    // The special skill cooldown ticks on the same frames as the normal skill
                    // cooldown.
                    SingletonClass<BattleModel>.Instance.CountDownSkillCoolTime(1, BattleAttackType.SpecialSkill);
                });

            // チャージキャラ２
            this.UpdateAsObservable()
                .Where(x => battleCharaController2 != null && !isSkillCameraWorkPlaying)
                .Subscribe(_ => {
                    // Slot 2's countdown has its own null check, so an empty slot 2 does not stop
                    // slot 1 from charging.
                    SingletonClass<BattleModel>.Instance.CountDownSkillCoolTime(2, BattleAttackType.Skill);
                    // Counts down slot 2's special skill cooldown under the same conditions.
                    SingletonClass<BattleModel>.Instance.CountDownSkillCoolTime(2, BattleAttackType.SpecialSkill);
                });

            // キャラのスキル再生
            this.UpdateAsObservable()
                .Where(x => skillPlayQueueList.Count > 0 &&
                    !isPlayer1NormalAttackPlaying &&
                    !isPlayer2NormalAttackPlaying &&
                    !isSkillCameraWorkPlaying &&
                    SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsAlive &&
                    SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsReady)
                    .Subscribe(_ => PlayFirstSkillOfQueue());

            // バトルキャラ１のGameObjの生成・破棄を監視して変化が合った場合
            this.ObserveEveryValueChanged(x => battleCharaController1)
                .Subscribe(obj => SingletonMonoBehaviour<BattleUIManager>.Instance.SetSkillButton1Active(obj != null));

            // バトルキャラ２のGameObjの生成・破棄を監視して変化が合った場合
            this.ObserveEveryValueChanged(x => battleCharaController2)
                .Subscribe(obj => SingletonMonoBehaviour<BattleUIManager>.Instance.SetSkillButton2Active(obj != null));

        }

        /// <summary>
        /// プレイヤーキャラの生成
        /// </summary>
        public void LoadPlayer1()
        {
            // 今までの子をGameObject自体を破棄する
            charaHolder1Tr.gameObject.Children().Destroy();
            // Clearing the field right away makes the skill-button watcher disable the button, and
            // makes Attack and PlaySkillAnimation reject this slot until the new load completes.
            battleCharaController1 = null;
            // The destroyed controller's attack never calls back, so its flag is cleared here too,
            // also for an ID that loads nothing.
            isPlayer1NormalAttackPlaying = false;

            // GameManagerにキャラのIDを格納している
            // BattleCharaMasterを取得
            int battleCharaId1 = GameManager.Instance.PlayerInfo.BattleCharaId1;
            // If the ID changes again before the load callback fires, the earlier callback
            // instantiates nothing.
            currentPlayerMaster1 = MasterDataManager.Instance.GetBattleCharaMasterById(battleCharaId1);

            // マスタに存在していれば
            if (currentPlayerMaster1 != null)
            {
                // リソースからバトルキャラのController情報を取得
                ResourceLoader.LoadBattleCharaController(currentPlayerMaster1.ResourceName, pc =>
                {
                    // The ID is read from PlayerInfo again at callback time and compared with the
                    // one captured when the load began.
                    if (battleCharaId1 != GameManager.Instance.PlayerInfo.BattleCharaId1) return;
                    // Passing false keeps the prefab's local position, rotation and scale under
                    // the holder. Assigning the field also re-enables the skill button through its
                    // watcher.
                    battleCharaController1 = Instantiate(pc, charaHolder1Tr, false);

                    // シューティングにおいて有効なキャラ情報をセット
                    SingletonClass<BattleModel>.Instance.SetCurrentBattleCharaData(1, battleCharaId1);

                    // 半透明化用のコンポーネントを付けておく
                    battleCharaShaderChanger1 = battleCharaController1.gameObject.AddComponent<ModelShaderChanger>();
                    // Gives the fade component the camera and the semi-transparent material it
                    // needs before any skill can enable it.
                    battleCharaShaderChanger1.Setup(mainCameraTr, semiTransparentMaterial);

                    // Loading either slot clears the buff lists of both characters.
                    SingletonClass<BattleModel>.Instance.ResetBothCharaBuffList();
                    // Cooldowns restart from the initial values derived from PlayerInfo, not from
                    // whatever the previous character had left.
                    SingletonClass<BattleModel>.Instance.SetCharaInitialCooltime(1, GameManager.Instance.PlayerInfo);

                    // 所持しているバトルキャラ情報
                    var battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(battleCharaId1);

                    // The UI is built from owned-character data, while BattleModel's per-slot data
                    // was set just above.
                    SingletonMonoBehaviour<BattleUIManager>.Instance.SetUpCharaUI(battleCharaOwnData, 1);

                    // A guard in case the flag was set between LoadPlayer1 and this callback. An
                    // attack that starts blocked would hold the skill queue.
                    isPlayer1NormalAttackPlaying = false;
                    // Starts this model's attack loop. The loop keeps itself going by calling
                    // Attack again after each attack or skipped turn.
                    Attack(1);
                });
            }
        }

        /// <summary>
        /// プレイヤーキャラ２の生成
        /// </summary>
        public void LoadPlayer2()
        {
            // 今までの子をGameObject自体を破棄する
            charaHolder2Tr.gameObject.Children().Destroy();
            // Has the same effect as for slot 1: the slot-2 button is disabled and slot 2 is
            // ignored until its load completes.
            battleCharaController2 = null;
            // Same as slot 1: the destroyed controller's attack never clears its flag.
            isPlayer2NormalAttackPlaying = false;

            // GameManagerにキャラのIDを格納している
            // BattleCharaMasterを取得
            int battleCharaId2 = GameManager.Instance.PlayerInfo.BattleCharaId2;
            // A null result means the slot stays empty. There is no load and no attack loop, and
            // the button stays disabled.
            currentPlayerMaster2 = MasterDataManager.Instance.GetBattleCharaMasterById(battleCharaId2);

            // マスタに存在していれば
            if (currentPlayerMaster2 != null)
            {
                // リソースからバトルキャラのController情報を取得
                ResourceLoader.LoadBattleCharaController(currentPlayerMaster2.ResourceName, pc =>
                {
                    // Same as slot 1: a load overtaken by a later ID change instantiates nothing.
                    if (battleCharaId2 != GameManager.Instance.PlayerInfo.BattleCharaId2) return;
                    // Places the model in the holder's local space, as slot 1 does.
                    battleCharaController2 = Instantiate(pc, charaHolder2Tr, false);

                    // シューティングにおいて有効なキャラ情報をセット
                    SingletonClass<BattleModel>.Instance.SetCurrentBattleCharaData(2, battleCharaId2);

                    // 半透明化用のコンポーネントを付けておく
                    battleCharaShaderChanger2 = battleCharaController2.gameObject.AddComponent<ModelShaderChanger>();
                    // Prepares slot 2's fade component, so both characters can go semi-transparent
                    // during any skill.
                    battleCharaShaderChanger2.Setup(mainCameraTr, semiTransparentMaterial);

                    // As with slot 1, loading slot 2 resets both characters' buff lists.
                    SingletonClass<BattleModel>.Instance.ResetBothCharaBuffList();
                    // Sets slot 2's starting cooldowns from PlayerInfo.
                    SingletonClass<BattleModel>.Instance.SetCharaInitialCooltime(2, GameManager.Instance.PlayerInfo);

                    // 所持しているバトルキャラ情報
                    var charaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(battleCharaId2);

                    // Refreshes slot 2's skill UI with its owned data.
                    SingletonMonoBehaviour<BattleUIManager>.Instance.SetUpCharaUI(charaOwnData, 2);

                    // Clears the attack flag before the new loop begins.
                    isPlayer2NormalAttackPlaying = false;
                    // Starts slot 2's attack loop on the new controller.
                    Attack(2);
                });
            }
        }

        /// <summary>
        /// スキル予約リストを空にする
        /// </summary>
        public void ClearSkillPlayQueue()
        {
            // Cancels every pending reservation. A skill that is already playing is unaffected,
            // because it was taken off the list when it started.
            skillPlayQueueList.Clear();
            // The reservation display is rebuilt from the now-empty list.
            SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateCharaSkillReservationText(skillPlayQueueList);
        }

        /// <summary>
        /// 攻撃を実施
        /// </summary>
        /// <param name="number"></param>
        void Attack(int number)
        {
            // When the time limit of a suppression battle has passed, the loop stops for good,
            // because this return skips the next delay.
            var isSuppressionBattle = SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle;

            // 制圧戦フラグが有効、かつ、制限時間過ぎた場合、攻撃を実施しない
            if (isSuppressionBattle == true && SingletonClass<SuppressionBattleModel>.Instance.IsWithInTimeLimit == false) return;

            // 画面上に表示しているキャラのIDに対応するバトルキャラ情報
            var charaData = SingletonClass<BattleModel>.Instance.GetCurrentBattleCharaData(number);

            // 画面上に表示しているキャラ情報
            BattleCharaController controller = (number == 1) ? battleCharaController1 : battleCharaController2;

            // Ending here also ends the loop, so a slot with no data or no model has no pending
            // attack.
            if (charaData == null || controller == null) return;

            // 攻撃速度から算出した次の攻撃が行われるまでの待ち時間だけ、Unityちゃんの攻撃を待つ
            this.DelayTime(charaData.AttackDuration)
                .Subscribe(_ =>
                {
                    // null参照対策
                    if (charaData == null || controller == null) return;

                    // カトンが倒されておらず、かつ、キャラのModelが生成されており、かつ、３D空間にいる場合のみ通常攻撃を実施
                    if (SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsAlive &&
                        SingletonClass<BattleModel>.Instance.CurrentEnemyData.IsReady &&
                        !isSkillCameraWorkPlaying &&
                        SingletonMonoBehaviour<BattleCameraController>.Instance.Is3DCameraEnabled &&
                        !TutorialManager.IsShowing)
                    {
                        // The flag is raised before the animation starts, so the skill-queue poll
                        // holds off until the hit lands.
                        if (number == 1)
                        {
                            // Marks slot 1's attack as in progress.
                            isPlayer1NormalAttackPlaying = true;
                        }
                        else
                        {
                            // Any number other than 1 is treated as slot 2.
                            isPlayer2NormalAttackPlaying = true;
                        }

                        // The damage, the UI and the next loop step happen only when the attack
                        // animation reports completion, not when it starts.
                        controller.AttackNormal(() =>
                        {
                            // Picks the slot whose flag to clear, using the same rule as when it
                            // was set.
                            if (number == 1)
                            {
                                // Clears the flag before damage is applied, so queued skills may
                                // start on the next frame.
                                isPlayer1NormalAttackPlaying = false;
                            }
                            else
                            {
                                // Clears slot 2's flag the same way.
                                isPlayer2NormalAttackPlaying = false;
                            }

                            // ３Dキャラがダメージを受ける
                            var damageData = SingletonClass<BattleLogicProcessor>.Instance.ProcessEnemyDamage(number, BattleAttackType.Normal);

                            // ダメージをUI表示する
                            SingletonMonoBehaviour<BattleUIManager>.Instance.ShowDamage(damageData);

                            // プレイヤーの攻撃を継続する
                            Attack(number);
                        });
                    }
                    else
                    {
                        // 攻撃できない
                        Attack(number);
                    }
                });
        }

        /// <summary>
        /// スキルアニメーションを再生し、スキル演出を行う
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        void PlaySkillAnimation(int number, BattleAttackType attackType)
        {
            // The same time-limit gate as in Attack. A queued skill reaching this point after time
            // runs out is consumed without effect.
            var isSuppressionBattle = SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle;

            // 制圧戦フラグが有効、かつ、制限時間過ぎた場合、攻撃を実施しない
            if (isSuppressionBattle == true && SingletonClass<SuppressionBattleModel>.Instance.IsWithInTimeLimit == false) return;

            // 画面上に表示しているキャラ情報
            var charaController = (number == 1) ? battleCharaController1 : battleCharaController2;

            // 画面上に表示しているキャラのIDに対応するバトルキャラ情報
            var charaData = SingletonClass<BattleModel>.Instance.GetCurrentBattleCharaData(number);

            // The slot's character was removed or is still loading: the reservation is dropped,
            // cooldown untouched.
            if (charaData == null || charaController == null) return;

            // コピーショットカード対応
            // バトルキャラマスター情報
            var charaMaster = charaData.Master;

            // 所持しているバトルキャラ情報
            var charaOwnData = charaData.OwnData;

            // ２人め用情報
            BattleCharaController charaController2 = null;
            // Stays null unless this is a copy-shot character. Later checks use it to tell a joint
            // skill from a solo one.
            BattleCharaData charaData2 = null;
            // For a copy-shot character, the skill needs both slots loaded.
            if (charaData.IsCopyShotSpellcardChara == true)
            {
                // ２人まわす
                // 引数のnumberとは逆のキャラを取得する
                charaController2 = (number == 1) ? battleCharaController2 : battleCharaController1;
                // Reads the other slot's battle data from BattleModel, in the same way the
                // controller was picked just above.
                charaData2 = SingletonClass<BattleModel>.Instance.GetTheOtherBattleCharaData(number);

                // 片方でも欠けているなら、ショットではなくこのまま終了
                if (charaController2 == null || charaData2 == null)
                {
                    // Returning before ResetCoolTime leaves the cooldown as it was, while
                    // PlayFirstSkillOfQueue still removes the reservation.
                    return;
                }
            }

            // 2人同時に発動するか
            var isCopySkill = charaData.IsCopyShotSpellcardChara &&
                charaController2 != null &&
                charaData2 != null;

            // クールタイムリセット
            SingletonClass<BattleModel>.Instance.ResetCoolTime(number, attackType);

            // 秘技を使用した数をカウントする。LvUp時のみtrue
            var isLevelUp = charaOwnData.IncreaseSkillUsedCount(attackType);

            // 左上UI更新
            SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateCharaSkillUI(charaOwnData, number, attackType, isLevelUp);

            // シューティング中アナログメニュー画像を非表示にする
            SingletonMonoBehaviour<BattleUIManager>.Instance.ShowOrHideMenuUI(false);

            // Outside suppression battles the common header is hidden here. Suppression battles
            // hide their own header further down instead.
            if (SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle == false)
            {
                // 共通ヘッダーのメニューアイコンを非表示にする
                HeaderManager.Instance.ShowOrHideMenuUI(false);
            }

            // 演出用情報
            string skillName = string.Empty;
            // Stays null, with an empty name, for attack types other than Skill and SpecialSkill,
            // and is passed to Execute as it is.
            CameraWorkObject skillCameraWork = null;
            // The branch picks which master name field and which camera-work asset belong to this
            // attack type.
            switch (attackType)
            {
                // The normal skill uses the master's Attack2Name and the controller's
                // SkillCameraWork.
                case BattleAttackType.Skill:
                    // The caster's own skill name, used as it is when the skill is solo.
                    skillName = charaMaster.Attack2Name;
                    skillCameraWork = charaController.SkillCameraWork;

                    // 2人同時
                    if (isCopySkill)
                    {
                        // The caster's name is the format template, and the partner's Attack2Name
                        // is argument 0.
                        skillName = string.Format(charaMaster.Attack2Name, charaData2.Master.Attack2Name);

                        // キャラクター２はSkillであることは確定なのでcharaController2.SkillCameraWorkを使う
                        skillCameraWork = charaController2.SkillCameraWork;
                    }
                    // Leaves the switch with this skill's name and camera work chosen.
                    break;
                // The special skill reads the Attack3 fields and the controller's
                // SpecialSkillCameraWork.
                case BattleAttackType.SpecialSkill:
                    // The caster's special skill name for the solo case.
                    skillName = charaMaster.Attack3Name;
                    skillCameraWork = charaController.SpecialSkillCameraWork;

                    // 2人同時
                    if (isCopySkill)
                    {
                        // The same template scheme as the skill case, using Attack3Name from both
                        // masters.
                        skillName = string.Format(charaMaster.Attack3Name, charaData2.Master.Attack3Name);

                        // キャラクター２はSpecialSkillであることは確定なのでcharaController2.SpecialSkillCameraWorkを使う
                        skillCameraWork = charaController2.SpecialSkillCameraWork;
                    }
                    // Leaves the switch with the special skill's name and camera work chosen.
                    break;
                // Any other type keeps the empty name and the null camera work.
                default:
                    // Nothing is set in this case.
                    break;

            }

            // Set before Execute. It pauses the queue poll, both cooldown countdowns and new
            // normal attacks until 0.75 s after the camera work ends.
            isSkillCameraWorkPlaying = true;

            // 制圧戦の場合、カメラワーク演出時に時間の進行を止める
            if (SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle == true)
            {
                // Stops the remaining-time countdown, so the cut-scene does not use up battle
                // time. It is set back to false in the delayed end handler.
                SingletonClass<SuppressionBattleModel>.Instance.IsRestTimeCountDownStopped = true;

                // 制圧戦の場合はヘッダーを直接非表示にする
                SuppressionHeaderManager.Instance.ShowOrHideMenuUI(false);
            }

            // キャラを半透明にする
            if (battleCharaShaderChanger1 != null)
            {
                // Both slots fade, not only the caster, so the models do not block the skill
                // camera.
                battleCharaShaderChanger1.IsEnabled = true;
            }

            // キャラを半透明にする
            if (battleCharaShaderChanger2 != null)
            {
                // Enables slot 2's fader if slot 2 has a model.
                battleCharaShaderChanger2.IsEnabled = true;
            }

            // 画面状態をスキル向けに変更
            cameraController.ChangeStatusToSkill();

            // Unityちゃん表情を変更
            charaController.ChangeFaceToSkill();

            // カメラワーク実行
            cameraWorkExecutor.ShowSkillNameUI = () => SingletonMonoBehaviour<BattleUIManager>.Instance.ShowSkillName(skillName);
            // The executor's hooks are reassigned for every skill, so each lambda captures this
            // call's number, attack type and controller.
            cameraWorkExecutor.ShowSkillCutInUI = () => SingletonMonoBehaviour<BattleUIManager>.Instance.ShowCutin(charaController);
            // Damage is calculated when the camera work fires this hook, not when the skill
            // starts.
            cameraWorkExecutor.ShowDamageUI = () =>
            {
                // ３Dキャラがダメージを与える
                var damageData = SingletonClass<BattleLogicProcessor>.Instance.ProcessEnemyDamage(number, attackType);

                // ダメージを表示する
                SingletonMonoBehaviour<BattleUIManager>.Instance.ShowDamage(damageData);
            };
            // Voices always come from the caster's data, even in a joint copy skill.
            cameraWorkExecutor.PlayCharaVoice = voiceType =>
            {
                // The executor supplies the voice type, and the caster's VoiceData supplies the
                // clips.
                SingletonMonoBehaviour<CharaVoiceManager>.Instance.PlayCharaVoice(charaController.BattleCharaInfo.VoiceData, voiceType);
            };
            // Lets the camera work fade the caster by an alpha over a duration, optionally in real
            // time.
            cameraWorkExecutor.SetCharaTransparentAction = (alpha, duration, isRealtime) =>
            {
                // Finds the ModelShaderChanger that the load callback attached to this model.
                var fader = charaController.GetComponent<ModelShaderChanger>();
                // Passes the shared semi-transparent material on every fade.
                fader.Fade(alpha, duration, isRealtime,semiTransparentMaterial);
            };
            // Lets the camera work swap the caster's face texture by name during the sequence.
            cameraWorkExecutor.ChangeCharaFaceAction = textureName =>
            {
                // The texture is applied to the caster only.
                charaController.ChangeFace(textureName);
            };
            // The camera work is anchored at the caster's transform even when the sequence comes
            // from the partner, as in a copy skill.
            cameraWorkExecutor.Execute(charaController.transform, skillCameraWork, () =>
            {
                // カメラワーク実行の再生終了後に実施

                // 少し待ってからスキル演出を終了する
                this.DelayTime(0.75f)
                    .Subscribe(_ =>
                    {
                        // Unblocks the queue, the cooldowns and the attacks only 0.75 s after the
                        // camera work ends, which leaves a short gap before the next skill.
                        isSkillCameraWorkPlaying = false;

                        // 制圧戦の場合、カメラワーク演出の再生が終わったので、時間の進行を再開する
                        if (SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle == true)
                        {
                            // Resumes the suppression-battle timer that was stopped when the skill
                            // began.
                            SingletonClass<SuppressionBattleModel>.Instance.IsRestTimeCountDownStopped = false;
                            // Shows the suppression header again, matching the hide in the skill
                            // setup.
                            SuppressionHeaderManager.Instance.ShowOrHideMenuUI(true);
                        }

                        // LvUp時は実績判定を行う
                        if (isLevelUp)
                        {
                            // The achievement to check depends on which skill's use count levelled
                            // up.
                            switch (attackType)
                            {
                                // Skill level-ups are checked against Attack2Lv.
                                case BattleAttackType.Skill:
                                    // Uses the level read after IncreaseSkillUsedCount, so it is
                                    // the new level.
                                    AchievementManager.Instance.CheckBattleCharaSkillLv(charaOwnData.Id, charaOwnData.Attack2Lv);
                                    // Leaves the achievement switch.
                                    break;
                                // Special skill level-ups are checked against Attack3Lv.
                                case BattleAttackType.SpecialSkill:
                                    // The achievement for the special skill level.
                                    AchievementManager.Instance.CheckBattleCharaSpecialSkillLv(charaOwnData.Id, charaOwnData.Attack3Lv);
                                    // Leaves the achievement switch.
                                    break;
                                // Other attack types check no achievement.
                                default:
                                    // Nothing is checked in this case.
                                    break;
                            }
                        }
                    });

                // Materials are restored as soon as the camera work ends, before the 0.75 s delay
                // runs out.
                if (battleCharaShaderChanger1 != null)
                {
                    // Turns slot 1's fader off before its original material is put back.
                    battleCharaShaderChanger1.IsEnabled = false;
                    // Puts back the material slot 1 had before the fade.
                    battleCharaShaderChanger1.ResetToOrgMaterial();
                }

                // Slot 2 is restored under the same null check used when it was faded.
                if (battleCharaShaderChanger2 != null)
                {
                    // Turns slot 2's fader off.
                    battleCharaShaderChanger2.IsEnabled = false;
                    // Puts back slot 2's original material.
                    battleCharaShaderChanger2.ResetToOrgMaterial();
                }

                // Returns the caster's face to normal, undoing ChangeFaceToSkill.
                charaController.ChangeFaceToNormal();
                // Returns the camera state from skill mode to normal.
                cameraController.ChangeStatusToNormal();

                // シューティング中アナログメニュー画像を表示する
                SingletonMonoBehaviour<BattleUIManager>.Instance.ShowOrHideMenuUI(true);

                // Outside suppression battles the common header comes back at once, while the
                // suppression header waits for the delayed handler.
                if (SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle == false)
                {
                    // ヘッダーのメニューアイコンを直接表示する
                    HeaderManager.Instance.ShowOrHideMenuUI(true);
                }

                // チュートリアル中の場合
                if (TutorialManager.IsValid)
                {
                    // 「ショット！」の再生完了
                    // 「秘技！」の再生完了

                    // チュートリアルイベント『OnDone』を発行。
                    if (attackType == BattleAttackType.Skill)
                    {
                        // Sent only for the Skill type.
                        TutorialManager.Instance.ApplyEvent("ShotDone");
                    }
                    else
                    {
                        // Every type other than Skill sends SpellCardDone.
                        TutorialManager.Instance.ApplyEvent("SpellCardDone");

                        // Tutorial中なので、ショットと秘技ボタンを有効に戻す
                        SingletonMonoBehaviour<BattleUIManager>.Instance.EnableSkillButtons(true, true);
                    }
                }
            });
        }

        /// <summary>
        /// スキルを術式に追加
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        void AddOrDeleteSkillPlayQueue(int number, BattleAttackType attackType)
        {
            // Two elements count as equal when both Number and AttackType match.
            var element = new SkillPlayQueueElement { Number = number, AttackType = attackType };

            // 既に予約済みのスキルであれば予約から削除し、そうでなければ予約に追加する
            if (skillPlayQueueList.Contains(element))
            {
                // There is at most one match, because elements are only added when absent. For
                // example, [(1,Skill),(2,SpecialSkill)] with chara 1's skill pressed again becomes
                // [(2,SpecialSkill)].
                skillPlayQueueList.Remove(element);
            }
            else
            {
                // New reservations go to the end, so skills play in the order they were pressed.
                skillPlayQueueList.Add(element);
            }

            // The display is refreshed after both adds and removes.
            SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateCharaSkillReservationText(skillPlayQueueList);
        }

        /// <summary>
        /// 術式の最前にあるスキルを再生する
        /// </summary>
        void PlayFirstSkillOfQueue()
        {
            // A repeat of the poll's own check, so a direct call on an empty list does nothing.
            if (skillPlayQueueList.Count > 0)
            {
                // The element is copied out before the list is changed.
                var element = skillPlayQueueList[0];

                // Usually sets isSkillCameraWorkPlaying, which keeps the poll from starting
                // another skill on the next frame.
                PlaySkillAnimation(element.Number, element.AttackType);
                // The head is removed whether or not PlaySkillAnimation returned early, so a
                // rejected reservation is dropped instead of blocking the queue.
                skillPlayQueueList.RemoveAt(0);
                // Refreshes the reservation display after the head is removed.
                SingletonMonoBehaviour<BattleUIManager>.Instance.UpdateCharaSkillReservationText(skillPlayQueueList);
            }
        }

    }

}
