// Stand-in for the Post Processing Stack v1 (UnityEngine.PostProcessing): the camera behaviour holds its profile and draws nothing.
namespace UnityEngine.PostProcessing
{
	/// <summary>A post-processing profile asset.</summary>
	public class PostProcessingProfile : ScriptableObject { }

	/// <summary>The camera's post-processing; it holds its profile.</summary>
	public class PostProcessingBehaviour : MonoBehaviour
	{
		/// <summary>The profile in use.</summary>
		public PostProcessingProfile profile;
	}
}
