/*
 * On each Fire1 press, casts a main-camera ray through the mouse up to 1000 units and spawns the
 * effect prefab, unrotated, where it hits.
 */
using UnityEngine;

public class ClickSpawnEffect : MonoBehaviour
{
    public GameObject effect;
    public string collider;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            if (Physics.Raycast(ray, out hit, 1000))
            {
                // Compares GameObject names, so any same-named collider also triggers.
                if (hit.collider.name == collider)
                {
                    Instantiate(effect, hit.point, Quaternion.identity);
                }
            }
        }

    }
}
