using System;
using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// 効果音・ボイスの音源
	/// </summary>
	[Serializable]
	public class SoundData
	{
		[SerializeField]
		private AudioClip clip;

		/// <summary> 音源 </summary>
		public AudioClip Clip => clip;
	}
}
