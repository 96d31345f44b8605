/*
 * Static helpers that turn a forward direction towards a target a bit each frame. They work in the
 * local space of a reference matrix, so that height (local y) can be handled apart from horizontal
 * heading (local x and z). MultiplyVector ignores translation, so positions never enter the maths.
 */
using UnityEngine;

public class MovementHelper
{

	public static float GetLocalSignedYDelta(ref Matrix4x4 reference, Vector3 a, Vector3 b) {
		// Both vectors are treated as directions in the reference's space, so the result is their
		// signed difference in local height.
		a = reference.inverse.MultiplyVector( a );
		b = reference.inverse.MultiplyVector( b );
		return a.y - b.y;
	}

	public static bool RotateForwardTowardsXYOnly(ref Transform ownTransform, ref Matrix4x4 reference, 
	                                              ref Vector3 forward, ref float XZRotSpeedRad, ref float YChangeSpeed, ref Vector3 up)
	{
        Matrix4x4 refToWorld = reference;
        Vector3 localTgt = refToWorld.inverse.MultiplyVector(forward);
        Vector3 localVec = refToWorld.inverse.MultiplyVector(ownTransform.forward);

        Vector3 xzTarget = localTgt;
        xzTarget.y = 0;

        Vector3 xzCurrent = localVec;
        xzCurrent.y = 0;

        float length = xzCurrent.magnitude;


        // The xz step is at most XZRotSpeedRad × deltaTime radians. For example, π rad/s at 0.02 s
        // gives about 0.063 rad, or 3.6°. Clamping to the old xz length keeps the horizontal size
        // while the local y moves linearly at YChangeSpeed.
        xzCurrent = Vector3.RotateTowards(xzCurrent, xzTarget, XZRotSpeedRad * Time.deltaTime, float.MaxValue);
        xzCurrent = Vector3Helper.ClampMagnitude(xzCurrent, length, length);

        xzCurrent.y = Mathf.MoveTowards(localVec.y, localTgt.y, YChangeSpeed * Time.deltaTime);


        Vector3 rotated = refToWorld.MultiplyVector(xzCurrent);
        
        // Measured on the full 3D vectors and before LookAt, so it compares the forward from
        // before this frame's step against one frame's worth of angle.
        bool doneXZ = Vector3.Angle(ownTransform.forward, forward) <= XZRotSpeedRad * Mathf.Rad2Deg * Time.deltaTime;

        ownTransform.LookAt(ownTransform.position + rotated, up);
		return doneXZ;
    }

    public static bool RotateForwardTowardsXOnly(ref Transform ownTransform, ref Vector3 forward, 
                                                  ref float YChangeSpeed, ref Vector3 up)
    {
        // The transform's own matrix is the reference, so only the local height of its forward
        // changes and local x and z stay as they are.
        Matrix4x4 reference = ownTransform.localToWorldMatrix;


        Vector3 localTgt = reference.inverse.MultiplyVector(forward);
        Vector3 localVec = reference.inverse.MultiplyVector(ownTransform.forward);

        // Checked before the move: true when the remaining y gap fits within one frame's step.
        bool doneY = Mathf.Abs(localVec.y - localTgt.y) <= YChangeSpeed * Time.deltaTime;

        localVec.y = Mathf.MoveTowards(localVec.y, localTgt.y, YChangeSpeed * Time.deltaTime);

        
        
        Vector3 rotated = reference.MultiplyVector(localVec);
        ownTransform.LookAt(ownTransform.position + rotated, up);
        return doneY;
    }
}
