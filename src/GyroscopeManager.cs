/*
 * Turns a camera with the device gyroscope while a monitor is active, and puts it back to a base
 * rotation when the device drifts too far. StartMonitor records the camera, the angle limit and a
 * baseline attitude, then starts the Monitor coroutine, which every 0.025 s applies the attitude
 * change since the last sample to the camera with axes remapped for the screen orientation. When
 * the attitude is at least maxAngle from the baseline, ResetCamera runs a countdown and then
 * restores the orientation's rotation from Director and makes the current attitude the new
 * baseline. PauseMonitor and ResumeMonitor stop and restart the loop; StopMonitor clears all
 * state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Rotates a camera with the device gyroscope and resets it when it is turned too far.
/// </summary>
public class GyroscopeManager : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance: only one monitor can run at a time across all of
	/// them.
	/// </summary>
	public static bool monitoring = false;

	private Transform cameraTransform;
	private Quaternion defaultRotationCamera;
	private Quaternion defaultGyroRotation;
	private Quaternion currentGyroRotation;
	private Quaternion previousGyroRotation;
	private Quaternion currentDifferenceRotation;
	private Quaternion tmpCameraStage;
	private float currentDifferenceAngle;
	private float maxAngle;
	private float timeToResetCamera;
	private bool resetCameraStarted;
	private bool resetCamera;
	private ScreenOrientation currentOrientation;
	private CharacterGizmo characterGizmo;
	private bool isPaused;
	private Coroutine monitorCoroutine;
	private Coroutine resetCameraCoroutine;

	public void StartMonitor(Transform camera, float angle, float resetTime = 1f)
	{
		if (characterGizmo == null) {
			// Found by scene path on first start; StartMonitor needs this object to exist, even on
			// devices without a gyroscope.
			characterGizmo = GameObject.Find("/TrackedScene/CanvasGizmo/CharacterGizmo").GetComponent<CharacterGizmo>();
		}

		// Without a gyroscope nothing starts and monitoring stays false.
		if (SystemInfo.supportsGyroscope) {
			if (!monitoring) {
				monitoring = true;
				cameraTransform = camera;
				maxAngle = angle;
				// A negative reset time is clamped to 0, which makes the reset happen right after
				// the limit is crossed.
				timeToResetCamera = resetTime > 0f ? resetTime : 0f;
				defaultRotationCamera = cameraTransform.localRotation;
				Input.gyro.enabled = true;
				// The baseline is what currentDifferenceAngle is measured from; the previous
				// sample is what each step's rotation is measured from.
				defaultGyroRotation = previousGyroRotation = Input.gyro.attitude;
				resetCameraStarted = false;
				resetCamera = false;
				isPaused = false;
				monitorCoroutine = StartCoroutine(Monitor());
			} else {
				Debug.LogError("There is already a monitor actived. Please stop it using \"StopMonitor()\" function before to start another one.");
			}
		}
	}

	public void StopMonitor()
	{
		cameraTransform = null;
		maxAngle = currentDifferenceAngle = 0f;
		monitoring = resetCamera = resetCameraStarted = false;
		defaultRotationCamera = defaultGyroRotation = currentGyroRotation = previousGyroRotation = currentDifferenceRotation = Quaternion.identity;
		isPaused = false;
		// Ends a loop still waiting, so a quick restart does not leave two loops running, and
		// cancels a pending reset.
		if (monitorCoroutine != null) {
			StopCoroutine(monitorCoroutine);
		}
		if (resetCameraCoroutine != null) {
			StopCoroutine(resetCameraCoroutine);
		}
	}

	private IEnumerator Monitor()
	{
		while (monitoring) {
			// A screen rotation resets the camera only while auto-rotation is enabled.
			if (currentOrientation != Director.LastScreenOrientation && Director.AutoRotationEnabled) {
				// The screen was rotated: put the camera back to the rotation of the new orientation
				currentOrientation = Director.LastScreenOrientation;
				Debug.LogError("Monitor is called...........................................");
				if (resetCameraCoroutine != null) {
					StopCoroutine(resetCameraCoroutine);
				}
				resetCameraStarted = false;
				resetCamera = false;

				if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft) {
					cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[0]);
				} else if (Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown) {
					cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[1]);
				} else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight) {
					cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[2]);
				} else if (Director.LastScreenOrientation == ScreenOrientation.Portrait) {
					cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[3]);
				}

				// After the reset the loop waits 0.5 s and then takes the current attitude as the
				// previous sample, so movement made during the wait is not applied to the camera.
				yield return new WaitForSeconds(0.5f);
				previousGyroRotation = Input.gyro.attitude;
			} else {
				currentGyroRotation = Input.gyro.attitude;
				// Rotation since the last sample, applied to the camera below.
				currentDifferenceRotation = Quaternion.Inverse(previousGyroRotation) * currentGyroRotation;
				// Total drift from the baseline, tested against the limit: with maxAngle 30, a 35
				// degree tilt starts a reset, and coming back to 20 degrees before the countdown
				// ends cancels it.
				currentDifferenceAngle = Quaternion.Angle(defaultGyroRotation, currentGyroRotation);

				if (currentDifferenceAngle < maxAngle) {
					if (resetCameraStarted) {
						StopCoroutine(resetCameraCoroutine);
						// If the camera is sitting on its default rotation while the attitude has
						// moved, it is given back the rotation saved before the last reset.
						if (cameraTransform.localRotation == defaultRotationCamera && defaultGyroRotation != currentGyroRotation) {
							cameraTransform.localRotation = tmpCameraStage;
						}
						resetCameraStarted = false;
						resetCamera = false;
					}
				} else {
					resetCamera = true;
					// Starts the countdown once; later samples past the limit only keep
					// resetCamera set.
					if (!resetCameraStarted) {
						resetCameraCoroutine = StartCoroutine(ResetCamera());
					}
				}

				// Each orientation maps gyro axes to camera axes differently: landscape keeps x
				// and y with signs flipped for left, portrait swaps x and y, and z is always
				// dropped.
				if (currentOrientation == ScreenOrientation.LandscapeLeft) {
					cameraTransform.Rotate(Vector3.Scale(currentDifferenceRotation.eulerAngles, new Vector3(-1f, -1f, 0f)));
				} else if (currentOrientation == ScreenOrientation.LandscapeRight) {
					cameraTransform.Rotate(Vector3.Scale(currentDifferenceRotation.eulerAngles, new Vector3(1f, 1f, 0f)));
				} else if (currentOrientation == ScreenOrientation.Portrait) {
					cameraTransform.Rotate(Vector3.Scale(new Vector3(currentDifferenceRotation.eulerAngles.y, currentDifferenceRotation.eulerAngles.x, currentDifferenceRotation.eulerAngles.z), new Vector3(1f, -1f, 0f)));
				} else if (currentOrientation == ScreenOrientation.PortraitUpsideDown) {
					cameraTransform.Rotate(Vector3.Scale(new Vector3(currentDifferenceRotation.eulerAngles.y, currentDifferenceRotation.eulerAngles.x, currentDifferenceRotation.eulerAngles.z), new Vector3(-1f, 1f, 0f)));
				}

				previousGyroRotation = currentGyroRotation;
			}

			// Samples about 40 times per second.
			yield return new WaitForSeconds(0.025f);
		}

		yield return null;
	}

	/// <summary>
	/// resetCamera is checked after the wait so that a cancelled reset changes nothing; Monitor
	/// normally stops this coroutine in that case as well.
	/// </summary>
	private IEnumerator ResetCamera()
	{
		resetCameraStarted = true;
		characterGizmo.ExecuteCountDownAnimation(timeToResetCamera);

		yield return new WaitForSeconds(timeToResetCamera);

		if (resetCamera) {
			tmpCameraStage = cameraTransform.localRotation;

			if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft) {
				cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[0]);
			} else if (Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown) {
				cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[1]);
			} else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight) {
				cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[2]);
			} else if (Director.LastScreenOrientation == ScreenOrientation.Portrait) {
				cameraTransform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[3]);
			}

			// The current attitude becomes the new baseline, so the drift angle starts again from
			// zero.
			defaultGyroRotation = currentGyroRotation;
			resetCameraStarted = false;
		}

		yield return null;
	}

	public void PauseMonitor()
	{
		// Only a running monitor can pause; the loop is stopped and isPaused lets ResumeMonitor
		// start a new one.
		if (monitoring) {
			// Only a running monitor pauses: its loop stops here and ResumeMonitor starts a new one.
			monitoring = false;
			isPaused = true;
			StopCoroutine(monitorCoroutine);
		}
	}

	public void ResumeMonitor()
	{
		// Does nothing unless PauseMonitor paused the monitor; StopMonitor clears isPaused, so a
		// stopped monitor cannot be resumed.
		if (isPaused) {
			monitoring = true;
			isPaused = false;
			monitorCoroutine = StartCoroutine(Monitor());
		}
	}

	public bool isMonitoring()
	{
		return monitoring;
	}
}
