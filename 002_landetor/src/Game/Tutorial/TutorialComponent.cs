/*
 * Empty MonoBehaviour with an explicit constructor, no fields and no behavior.
 */
using UnityEngine;

namespace landetor.Game.Tutorial {

public class TutorialComponent : MonoBehaviour {

  public TutorialComponent() {
  }
}

}
