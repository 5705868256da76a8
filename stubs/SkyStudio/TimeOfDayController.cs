// Stand-in for Sky Studio (Funly.SkyStudio): the time-of-day sky holds the profile it is given and draws nothing.
using UnityEngine;

namespace Funly.SkyStudio
{
	/// <summary>A sky profile asset.</summary>
	public class SkyProfile : ScriptableObject { }

	/// <summary>The sky controller; it holds its profile.</summary>
	public class TimeOfDayController : MonoBehaviour
	{
		/// <summary>The sky profile in use.</summary>
		public SkyProfile skyProfile { get; set; }
	}
}
