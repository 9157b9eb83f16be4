/*
 * Once at start, sets local rotation to Euler degrees drawn separately per axis from the inspector
 * ranges, with both float ends inclusive.
 */
using UnityEngine;

public class RandomStartRotation : MonoBehaviour
{
    public float randomRangeXStart;
    public float randomRangeXEnd;

    public float randomRangeYStart;
    public float randomRangeYEnd;

    public float randomRangeZStart;
    public float randomRangeZEnd;

    void Start()
    {
        transform.localRotation = Quaternion.Euler(Random.Range(randomRangeXStart, randomRangeXEnd),
            Random.Range(randomRangeYStart, randomRangeYEnd),
            Random.Range(randomRangeZStart, randomRangeZEnd));

    }
}
