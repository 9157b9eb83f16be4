/*
 * Tints the object's renderer through a material property block. It writes the chosen color into
 * the shader property named by the enum value, at start and every frame while in the editor, and
 * writes white on disable.
 */
using UnityEngine;

namespace landetor.Scripts
{
    [ExecuteInEditMode]
    public class SetColor : MonoBehaviour
    {
        public enum Property
        {
            _TintColor,
            _Color
        };

        public Property colorProperty;

        public Color color = Color.red;

        private MaterialPropertyBlock block;

        private void OnDisable()
        {
            InjectColor(Color.white);
            if (block != null)
            {
                block.Clear();
            }
        }

        private void Start()
        {
            InjectColor(color);
        }

        private void Update()
        {
            if (!Application.isPlaying)
            {
                InjectColor(color);
            }
        }

        private void InjectColor(Color color)
        {
            if (GetComponent<Renderer>())
            {
                block = new MaterialPropertyBlock();
                block.Clear();
                // The enum member's name is used as the shader property name, so _TintColor
                // targets the _TintColor property.
                var property = colorProperty.ToString();
                var propertyId = Shader.PropertyToID(property);
                block.SetColor(propertyId, color);
                gameObject.GetComponent<Renderer>().SetPropertyBlock(block);
            }
        }
    }
}
