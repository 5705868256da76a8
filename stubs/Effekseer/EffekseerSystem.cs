// Stand-in for Effekseer (Effekseer): effects are recorded when played and nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Effekseer
{
	/// <summary>An effect asset.</summary>
	public class EffekseerEffectAsset : ScriptableObject { }

	/// <summary>The handle of a played effect.</summary>
	public struct EffekseerHandle { }

	/// <summary>Plays effects.</summary>
	public static class EffekseerSystem
	{
		/// <summary>Every effect played, with its location, in order.</summary>
		public static readonly List<(EffekseerEffectAsset Effect, Vector3 Location)> PlayedEffects = new List<(EffekseerEffectAsset, Vector3)>();

		/// <summary>Records the effect at the location.</summary>
		public static EffekseerHandle PlayEffect(EffekseerEffectAsset effectAsset, Vector3 location)
		{
			PlayedEffects.Add((effectAsset, location));
			return new EffekseerHandle();
		}
	}
}
