using UnityEngine;

namespace landetor.Scripts
{
	/// <summary>
	/// Spins the object around its local Y axis, in degrees per second.
	/// </summary>
	public class RotateObject : MonoBehaviour
	{
		public float localRotationSpeedY;

		public void Update()
		{
			transform.Rotate(Vector3.up * localRotationSpeedY * Time.deltaTime);
		}
	}
}
