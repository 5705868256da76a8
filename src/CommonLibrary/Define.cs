using UnityEngine;
using UniRx;
using Cysharp.Threading.Tasks;

namespace CommonLibrary
{
	/// <summary>
	/// These values are stored as ints in master data and cast back, so their order must not
	/// change.
	/// </summary>
	public enum CharaType
	{ 
		BattleChara = 0,
		SupportChara,
	}

	/// <summary>
	/// The values are cast from the reward type field in master data; keep the numbering stable.
	/// </summary>
	public enum RewardType
	{
		Item = 0,
		BattleChara,
		SupportChara,
		Bgm,
	}

	public enum UnlockDataType
	{ 
		Bgm = 0,
	}
}
