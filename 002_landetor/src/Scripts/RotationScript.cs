/*
 * Randomises spin speed, uniform scale, z tilt and starting heading once at start, then each frame
 * spins the object about its local down axis by speed times frame time.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class RotationScript : MonoBehaviour
    {
        private float speed;
        private float scale;

        public float speedMin=200f;
	    public float speedMax=400f;
	    public float scaleMin=0.5f;
	    public float scaleMax=1.5f;

        public void Start()
        {
            speed = UnityEngine.Random.Range(speedMin, speedMax);
		    scale = UnityEngine.Random.Range(scaleMin, scaleMax);
		    base.transform.localScale = new UnityEngine.Vector3(scale, scale, scale);

            // Integer Random.Range excludes its maximum, returning -1 or 0, so this branch
            // reversing spin and flipping z scale runs half the time.
            if (UnityEngine.Random.Range(-1, 1) >= 0)
		    {
			    speed = speed * -1f;
			    base.transform.localScale = new UnityEngine.Vector3(scale, scale, -scale);
		    }
		    base.transform.Rotate(0f, 0f, 0f + (float)UnityEngine.Random.Range(-40, 40));
		    base.transform.Rotate(-UnityEngine.Vector3.up * (float)UnityEngine.Random.Range(0, 360));
        }

        public void Update()
        {
            base.transform.Rotate(-UnityEngine.Vector3.up * speed * Time.deltaTime);
        }
    }
}
