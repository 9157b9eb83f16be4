/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace landetor.Game.Tutorial {

public class TutorialModal : MonoBehaviour{

}

}
