/*
 * Enumerations for camera-work data: action kind, camera movement mode, animation call style and
 * voice kind.
 */
namespace CameraWork
{
	/// <summary>
	/// カメラワークのアクションの種類。CameraWorkObjectに数値で保存されるので順番を変えない
	/// </summary>
	public enum CameraWorkActionType
	{
		/// <summary>
		/// Values count up from 0 in declaration order: Voice is 13 and ChangeCharaFace 17. A new
		/// action belongs at the end.
		/// </summary>
		CameraMove = 0,
		CameraAimMove,
		CameraZRotate,
		CameraShake,
		CameraFov,
		SetCameraPosAndAim,
		Animation,
		AnimationSpeed,
		TimeScale,
		CameraFilterColor,
		SkillNameUI,
		SkillCutInUI,
		DamageUI,
		Voice,
		Sound,
		Instantiate,
		CharaTransparent,
		ChangeCharaFace,
	}

	/// <summary>
	/// カメラの移動方法（直線・円周）
	/// </summary>
	public enum CameraMoveType
	{
		Linear = 0,
		Circle,
	}

	/// <summary>
	/// アニメーションの呼び方（Play・SetTrigger）
	/// </summary>
	public enum AnimationCallType
	{
		Play = 0,
		Trigger,
	}

	/// <summary>
	/// キャラクターボイスの種類
	/// </summary>
	public enum VoiceType
	{
		NormalAttackVoice = 0,
		SkillVoice,
		SpecialSkillVoice,
	}
}
