/*
 * Each frame the Animator's named bool is true, spawns a copy of the prefab at this object's pose
 * and parents it here.
 */
using UnityEngine;

public class InstantiatePrefabAnimatorState : MonoBehaviour
{
	public GameObject prefab;

	public string AnimatorParameter;

	private Animator animator;

	private void Start()
	{
		animator = GetComponent<Animator>();
	}

	private void Update()
	{
		if (animator.GetBool(AnimatorParameter))
		{
			ClonePrefab();
		}
	}

	private void ClonePrefab()
	{
		GameObject gameObject = Object.Instantiate(prefab, base.transform.position, base.transform.rotation);
		gameObject.transform.parent = base.transform;
	}
}
