using UnityEngine;

namespace landetor.Scripts
{
    /// <summary>
    /// Start has an empty body, so no rotation is applied.
    /// </summary>
    public class UnitRandomRotation : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        }
    }
}
