/*
 * Shakes the camera for a set time. Shake stores the remaining time and strength; Update, called
 * each frame, applies a random offset, counts down by frame time and resets the offset at zero.
 */
namespace landetor.Common
{
	public class CameraShaker {
		GameCameraMover cameraMover;
		public CameraShaker( GameCameraMover cameraMover){
			this.cameraMover = cameraMover;
		}
		float shake = 0f;
		float shakeAmount;

		public void Shake (float duration = 0.3f, float shakeStrength = 1)
		{
			shake = UnityEngine.Mathf.Max(shake, duration);
			this.shakeAmount = shakeStrength * 0.4f;
		}

		public void Update()
		{
			if (shake > 0)
			{
				// The offset is scaled by min(1, shake*5), so it fades over the last 0.2 seconds;
				// strength 1 gives radius 0.4, and halves when 0.1 seconds remain.
				cameraMover.SetOffset(UnityEngine.Random.insideUnitSphere * shakeAmount * UnityEngine.Mathf.Min(1, 1 * shake * 5));
				shake -= UnityEngine.Time.deltaTime;
				if (shake <= 0)
				{
					cameraMover.SetOffset(UnityEngine.Vector3.zero);
					shake = 0;
				}
			}
		}
	}
}
