// Stand-in for the AR SDK's native plugin calls (PluginFunctions): the tracker camera's OpenGL
// projection, column-major: a vertical field of view of FieldOfView degrees across the video
// frame's height, the frame's aspect, near 0.01 and far 10.
using UnityEngine;

public static class PluginFunctions
{
	internal const float FieldOfView = 60f;
	private const float Near = 0.01f, Far = 10f;

	public static bool arwGetProjectionMatrix(float[] matrix)
	{
		Texture2D frame = ARController.Instance == null ? null : ARController.Instance.VideoTexture0;
		if (frame == null)
		{
			return false;
		}
		float fy = 1f / Mathf.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
		System.Array.Clear(matrix, 0, 16);
		matrix[0] = fy * frame.height / frame.width;
		matrix[5] = fy;
		matrix[10] = -(Far + Near) / (Far - Near);
		matrix[11] = -1f;
		matrix[14] = -2f * Far * Near / (Far - Near);
		return true;
	}
}
