/*
 * Turns its object to follow the gyroscope: DeviceRotation maps the attitude into Unity's axes,
 * UpdateGyro applies it less the stored heading and plus TiltOffset as pitch, and ReorientGyro
 * waits a frame before taking that heading.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Gyro : MonoBehaviour
{
	public static bool UseGyro;
	/// <summary>
	/// Degrees added to the pitch.
	/// </summary>
	public float TiltOffset;
	float Heading;

	void Awake()
	{
		ToggleGyro(SystemInfo.supportsGyroscope);
	}

	public static void ToggleGyro(bool On)
	{
		UseGyro = On;
		Input.gyro.enabled = On;
	}

	/// <summary>
	/// The device's attitude taken into Unity's axes.
	/// </summary>
	Quaternion DeviceRotation()
	{
		Quaternion Attitude = Input.gyro.attitude;
		return Quaternion.Euler(90,0,0) * new Quaternion(Attitude.x,Attitude.y,-Attitude.z,-Attitude.w);
	}

	public void UpdateGyro()
	{
		transform.rotation = Quaternion.Euler(0,-Heading,0) * DeviceRotation() * Quaternion.Euler(TiltOffset,0,0);
	}

	public IEnumerator ReorientGyro()
	{
		yield return null;

		Heading = DeviceRotation().eulerAngles.y;
	}
}
