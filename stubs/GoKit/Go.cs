// Stand-in for GoKit's Go (outside code that no registry serves): the one object that runs the
// tweens, stepping each once a frame from its Update until it ends.

using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    private static Go _instance;

    private readonly List<GoTween> tweens = new List<GoTween>();

    /// <summary>
    /// Made on first use, on an object that outlives scene loads.
    /// </summary>
    public static Go instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("GoKit");
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<Go>();
            }
            return _instance;
        }
    }

    internal void AddTween(GoTween tween)
    {
        tweens.Add(tween);
    }

    private void Update()
    {
        // In the order they were started, so a later tween of the same property wins.
        int i = 0;
        while (i < tweens.Count)
        {
            if (tweens[i].Step(Time.deltaTime))
            {
                i++;
            }
            else
            {
                tweens.RemoveAt(i);
            }
        }
    }
}
