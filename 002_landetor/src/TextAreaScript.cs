/*
 * Holds one public string that is serialized and editable in the inspector.
 */
using UnityEngine;

public class TextAreaScript : MonoBehaviour
{
    public string longString;
}
