using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// BGMの音源
	/// </summary>
	public class BgmDataScriptableObject : ScriptableObject
	{
		[SerializeField]
		private AudioClip clip;

		/// <summary> 音源 </summary>
		public AudioClip Clip => clip;
	}
}
