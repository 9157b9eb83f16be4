/// <summary>
/// Holds an enabled flag, a color and a 2D distance, all given through the constructor.
/// </summary>
internal class LabelEffect
{
	public bool enabled;
	
	public UnityEngine.Color color;
	
	public UnityEngine.Vector2 distance;
	
	internal LabelEffect(bool enabled, UnityEngine.Color color, UnityEngine.Vector2 distance)
	{
		this.enabled = enabled;
		this.color = color;
		this.distance = distance;
	}
}
