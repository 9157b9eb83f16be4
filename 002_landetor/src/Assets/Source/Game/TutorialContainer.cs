/*
 * Unity component that holds inspector references to a canvas, a world transform and a content
 * transform, plus a tutorial shown read-only.
 */
namespace landetor.Assets.Source.Game {

public class TutorialContainer : UnityEngine.MonoBehaviour {
    public UnityEngine.Canvas canvas;
    public UnityEngine.Transform world;
    public UnityEngine.Transform content;

    [UnityEngine.Header("Read only tutorial")]
    public GameLogic.Tutorial tutorial;
}
}
