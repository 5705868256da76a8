/*
 * Plain holder for a circular move; each from/to pair is one cylindrical coordinate at the start
 * and end.
 */
namespace CameraWork
{
	/// <summary>
	/// 円周移動の始点と終点の円柱座標（高さ・半径・角度（ラジアン））
	/// </summary>
	public class RotationValue
	{
		public float fromY;
		public float toY;
		public float fromR;
		public float toR;
		public float fromAngle;
		public float toAngle;
	}
}
