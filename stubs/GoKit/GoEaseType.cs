// Stand-in for GoKit's GoEaseType (outside code that no registry serves): the easing curves a
// tween can follow.

public enum GoEaseType
{
    Linear,
    ExpoIn,
    ExpoOut
}
