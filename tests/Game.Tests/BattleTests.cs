/*
 * Runs the idle battle through the host and checks kills and rewards, boss crystals, skill
 * reservation and cancelling, removing a character mid-attack, saving on pause, the damage
 * formula, the encounter table wrapping around, and cooldown recovery. Each test starts from
 * StartBattle and reads the live BattleModel singleton and PlayerInfo.
 */
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary> 放置戦闘：攻撃、敵の撃破、ボス、スキル、一時停止と再開 </summary>
	public class BattleTests : GameTestBase
	{
		[Fact]
		public void CharactersDefeatEnemiesAndABossGivesCrystals()
		{
			StartBattle();
			var player = GameManager.Instance.PlayerInfo;
			RunUntil(() => player.EnemyLv >= 3, 60);
			Assert.True(player.Exp > 0 && player.Gold > 0);
			Assert.Contains("expText  \"" + player.Exp + "\"", Show());
			// Reaching level 11 passes one boss, which must give exactly the boss crystal count.
			RunUntil(() => player.EnemyLv >= 11, 400);
			Assert.Equal(Define.BOSS_DEFEAT_CRYSTAL_COUNT, player.CrystalCount);
			Assert.Empty(Debug.Errors);

			// 撃破後に保存されている
			Run(3f);
			int lv = player.EnemyLv;
			Restart();
			Assert.Equal(lv, GameManager.Instance.PlayerInfo.EnemyLv);
		}

		static BattleModel Model { get { return SingletonClass<BattleModel>.Instance; } }

		/// <summary>
		/// Current state name of the button's reservation animator, e.g. "Reserved" or "Normal".
		/// </summary>
		static string Reservation(string button) { return GameHost.Find(button + "/reservationAnimator").GetComponent<Animator>().CurrentState; }

		[Fact]
		public void ASkillIsReservedFiredWithItsCameraWorkOrCancelled()
		{
			StartBattle();
			var chara = GameManager.Instance.GetBattleCharaOwnDataById(1);
			RunUntil(() => Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value <= 0, 60);

			// 敵がいない間に予約し、発動前にもう一度押すと取り消す
			RunUntil(() => !Model.CurrentEnemyData.IsAlive, 30);
			Click("skillButtonController1/button");
			Assert.Equal("Reserved", Reservation("skillButtonController1"));
			Assert.Contains("予約 1", Show());
			// A second press before the skill fires cancels it; three seconds later the use count
			// is still 0.
			Run(0.6f);
			Click("skillButtonController1/button");
			Assert.Equal("Normal", Reservation("skillButtonController1"));
			Run(3f);
			Assert.Equal(0, chara.Attack2UsedCount);

			// 予約すると発動し、スキル名とダメージが出て、クールタイムが戻り使用回数が増える
			Click("skillButtonController1/button");
			RunUntil(() => chara.Attack2UsedCount == 1, 5);
			RunUntil(() => Show().Contains("skillNameText  \"桜吹雪\""), 5);
			// Firing puts the cooldown back to its start value, and it counts down again
			// afterwards.
			Assert.Equal(Model.GetStartCoolTime(1, BattleAttackType.Skill), Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value);
			RunUntil(() => GameObject.Find("damageImagePrefab(Clone)") != null, 5);
			Run(4f);
			Assert.True(Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value < Model.GetStartCoolTime(1, BattleAttackType.Skill));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void EmptyingASlotMidAttackWithItsSkillReservedLeavesTheQueueWorking()
		{
			StartBattle();
			// Both characters' skills must be ready, so either can be reserved.
			RunUntil(() => Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value <= 0 && Model.GetCurrentCoolTime(2, BattleAttackType.Skill).Value <= 0, 60);
			// ハルの弾が飛んでいる間に一覧を開き、ショットを予約してからハルを外す
			var haru = Object.FindObjectOfType<BattleCharaManager>().CharaHolder1Tr.GetChild(0);
			// A new child under the character's transform means a projectile has just been fired.
			int shots = haru.childCount;
			RunUntil(() => haru.childCount > shots);
			Click("charaButton");
			// The list is usable once the 3D battle camera is off.
			RunUntil(() => !BattleCameraController.Instance.Is3DCameraEnabled);
			Run(0.1f);
			// The skill of slot 1 is reserved, then the character in row 0 is taken out of battle.
			Click("skillButtonController1/button");
			Click("battleCharaListButtonPrefab(Clone)[0]/sallyButton");
			Run(0.1f);
			Click("CharaListManager/closeButton");
			RunUntil(() => BattleCameraController.Instance.Is3DCameraEnabled);

			// 残ったナツのショットは予約すると発動する
			Click("skillButtonController2/button");
			// The second slot's skill must still fire, so the removed character's reservation does
			// not block the queue.
			RunUntil(() => GameManager.Instance.GetBattleCharaOwnDataById(2).Attack2UsedCount == 1);
		}

		[Fact]
		public void PauseKeepsTheEnemyHpAndCooldownsForTheNextStart()
		{
			StartBattle();
			var player = GameManager.Instance.PlayerInfo;
			// Waits for a damaged, ready enemy at level 2 or more, so the saved HP differs from
			// the maximum.
			RunUntil(() => player.EnemyLv >= 2 && Model.CurrentEnemyData.IsReady && Model.CurrentEnemyData.Hp < Model.CurrentEnemyData.Mhp, 60);
			// The cooldown is reset so the saved cooldown is positive.
			Model.ResetCoolTime(1, BattleAttackType.Skill);
			GameHost.Execute("pause");
			int hp = player.BattlingEnemyHp;
			int lv = player.EnemyLv;
			int cool = player.Chara1SkillCooltime;
			Assert.True(cool > 0);

			Restart();
			StartBattle();
			Assert.Equal(lv, GameManager.Instance.PlayerInfo.EnemyLv);
			Assert.Equal(hp, Model.CurrentEnemyData.Hp);
			// The restored cooldown is at most the saved value and less than 2 s lower.
			Assert.True(Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value <= cool);
			Assert.True(Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value > cool - 2);
		}

		[Fact]
		public void DamageFollowsTheMatchupAndCriticals()
		{
			StartBattle();
			var logic = SingletonClass<BattleLogicProcessor>.Instance;
			var haru = Model.GetCurrentBattleCharaData(1);
			// 光の攻撃は闇の敵に有利、光の敵に不利、水の敵には補正なし
			Assert.Equal(haru.Attack2EffectAdvRate / 100f, logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Skill, 1));
			Assert.Equal(haru.Master.Attack2EffectDisAdvRate / 100f, logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Skill, 6));
			Assert.Equal(1f, logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Skill, 5));
			// マスタにない敵には補正なし
			Assert.Equal(1f, logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Skill, 99));
			Assert.Equal(1f, logic.GetSupportCharaBuffDamageSupplementRate(haru, BattleAttackType.Skill, 99));

			// Seeds 0–39 fix Random so both critical and normal hits are checked. The normal
			// damage is floor(attack × matchup rate), and a critical hit multiplies it by
			// CRITICAL_DAMAGE_RATE plus the character's bonus and truncates the result, e.g. 20 ×
			// (1.5 + 0) = 30.
			for (int seed = 0; seed < 40; seed++)
			{
				UnityEngine.Random.InitState(seed);
				var d = logic.ProcessEnemyDamage(1, BattleAttackType.Normal);
				int normal = Mathf.FloorToInt(haru.Attack * logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Normal, Model.CurrentEnemyData.EnemyId));
				Assert.Equal(d.IsCritical ? (int)(normal * (Define.CRITICAL_DAMAGE_RATE + haru.AdditionalCriticalDamageRate)) : normal, d.Damage);
			}
		}

		[Fact]
		public void EnemiesWrapAroundTheEncounterTable()
		{
			StartBattle();
			var player = GameManager.Instance.PlayerInfo;
			int count = MasterDataManager.Instance.EnemyEncountMaster.param.Count;
			// Ids wrap around one-based: with 50 rows, id 51 gives 1 and id 100 gives 50.
			Assert.Equal(1, MasterDataManager.Instance.GetEnemyEncountMasterById(count + 1).Id);
			Assert.Equal(count, MasterDataManager.Instance.GetEnemyEncountMasterById(2 * count).Id);
			player.BattlingEnemyEncountId = count;
			// Moving past the last encounter returns to id 1 and counts one lap.
			player.GoOnToNextEnemy();
			Assert.Equal(1, player.BattlingEnemyEncountId);
			Assert.Equal(1, player.EnemyLapCount);
		}

		[Fact]
		public void CooldownsRecoverWithTimeAndItemsNeverBelowZero()
		{
			StartBattle();
			// The holder returned here is read again later and shows the live value, so the tests
			// keep it rather than a float.
			var cool = Model.GetCurrentCoolTime(2, BattleAttackType.SpecialSkill);
			RunUntil(() => Model.CurrentEnemyData != null && Model.CurrentEnemyData.IsReady);
			Model.ResetCoolTime(2, BattleAttackType.SpecialSkill);
			float start = cool.Value;
			Run(2f);
			// Two seconds of battle take about two seconds off, within 0.2 s either way.
			Assert.InRange(cool.Value, start - 2.2f, start - 1.8f);
			// Reducing by the whole start value stops at 0, not below.
			Model.ReduceAllCooltime(start);
			Assert.Equal(0f, cool.Value);
		}
	}
}
