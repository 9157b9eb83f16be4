// Stand-in for the Unity engine (UnityEngine.EventSystems.UIBehaviour): the base of the UI components, which are
// MonoBehaviours as in Unity.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
