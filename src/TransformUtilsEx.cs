/*
 * Converts two world points into cylinder coordinates around a pivot for CameraWorkExecutor's
 * circular camera moves.
 */
using CameraWork;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Transform拡張用クラス
/// </summary>
public class TransformUtilsEx
{
    /// <summary>
    /// Turns two world positions into cylinder coordinates around the pivot: height above the
    /// pivot, radius and angle in radians. The angle is measured from the pivot's right axis.
    /// </summary>
    public static RotationValue GetRotationValue(Transform pivotTr, Vector3 fromPos, Vector3 toPos, bool isClockwise)
    {
        /// fromPos
        var fromY = fromPos.y - pivotTr.position.y;

        var fromPivotPos = pivotTr.position;
        fromPivotPos.y = fromPos.y;
        var fromR = Vector3.Distance(fromPivotPos, fromPos);

        // Vector3.Angle gives 0–180. Points behind the pivot are mapped to 180–360, which matches
        // the positive-sine half used in front of the pivot when the arc is rebuilt.
        var fromAngle = Vector3.Angle(pivotTr.right, (fromPos - fromPivotPos).normalized);
        if (!IsPosInFrontOfFocusTr(pivotTr, fromPos))
        {
            fromAngle = 360 - fromAngle;
        }

        /// toPos
        var toY = toPos.y - pivotTr.position.y;

        var toPivotPos = pivotTr.position;
        toPivotPos.y = toPos.y;
        var toR = Vector3.Distance(toPivotPos, toPos);

        var toAngle = Vector3.Angle(pivotTr.right, (toPos - toPivotPos).normalized);
        if (!IsPosInFrontOfFocusTr(pivotTr, toPos))
        {
            toAngle = 360 - toAngle;
        }

        // This unwraps the angles so the lerp runs in the chosen direction. For example,
        // counter-clockwise from 300 to 30 becomes 300→390, and clockwise from 30 to 300 becomes
        // 390→300.
        if (fromAngle > toAngle && !isClockwise)
        {
            toAngle += 360f;
        }
        if (toAngle > fromAngle && isClockwise)
        {
            fromAngle += 360f;
        }

        return new RotationValue()
        {
            fromY = fromY,
            toY = toY,
            fromR = fromR,
            toR = toR,
            fromAngle = fromAngle * Mathf.PI / 180,
            toAngle = toAngle * Mathf.PI / 180
        };
    }

    public static bool IsPosInFrontOfFocusTr(Transform pivotTr, Vector3 pos)
    {
        var localForwardPos = pivotTr.InverseTransformPoint(pos);
        return localForwardPos.z > 0f;
    }
}
