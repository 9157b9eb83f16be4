/*
 * At start, adds each named scene on top of those already loaded, in array order, skipping null or
 * empty entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace landetor.Scripts
{
    public class LoadAllScenes : MonoBehaviour
    {
        public string[] scenes;

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < scenes.Length; i++)
            {
                if (!string.IsNullOrEmpty(scenes[i]))
                {
                    SceneManager.LoadScene(scenes[i], LoadSceneMode.Additive);
                }
            }
        }
    }
}
