/*
 * Drives a shadow TextMesh: every frame, in the editor as well, it copies the target's text and
 * moves to the target's position plus offset.
 */
using UnityEngine;

namespace landetor.Common
{
	[ExecuteInEditMode]
	public class TextMeshShadow : MonoBehaviour
	{
		public TextMesh text;
		TextMesh textMesh;
		public Vector3 offset = new Vector3(0.05f, -0.05f, 0.05f);

		void Awake()
		{
			textMesh = GetComponent<TextMesh>();
		}

		void Update()
		{
			if (text)
			{
				transform.position = text.transform.position + offset;

				if (textMesh)
				{
					textMesh.text = text.text;
				}
			}
		}
	}
}
