using System.Collections;
using UnityEngine;

namespace TeltaRex.Core
{
    /// <summary>
    /// Runs coroutines for plain classes that are not MonoBehaviours; the game's Globals
    /// implements it with its own MonoBehaviour coroutine methods.
    /// </summary>
    public interface ICoroutineStarter
    {
        Coroutine StartChildCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);
        void StopCoroutine(string routineName);
        void StopAllCoroutines();
    }
}
