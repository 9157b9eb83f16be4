using UnityEngine;

namespace landetor.Scripts
{
    public class RandomColor : MonoBehaviour
    {
        public Color[] colors;

        // Start is called before the first frame update
        void Start()
        {
            // The material accessor creates an instance per renderer, so each object gets its own
            // tint. The colour array must be non-empty.
            transform.GetComponent<Renderer>().material.SetColor("_TintColor", colors[Random.Range(0, colors.Length)]);
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
