// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the sun shafts effect, which only holds whether it is enabled.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>The sun shafts camera effect; nothing is drawn.</summary>
	public class SunShafts : MonoBehaviour { }
}
