// Stand-in for the AR SDK's ARUtilityFunctions: matrices from the plugin's column-major arrays, and
// a transform's position and rotation out of a matrix.
using UnityEngine;

public static class ARUtilityFunctions
{
	public static Matrix4x4 MatrixFromFloatArray(float[] values)
	{
		var m = new Matrix4x4();
		for (int i = 0; i < 16; i++)
		{
			m[i % 4, i / 4] = values[i];
		}
		return m;
	}

	public static Vector3 PositionFromMatrix(Matrix4x4 m)
	{
		return m.GetColumn(3);
	}

	public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
	{
		return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
	}
}
