/*
 * An event type with an integer Id that can be serialized to an object array or to a JSON string.
 */
namespace King.PublishedSytebex
{
    public interface IEventType
    {
        int Id { get; }

        object[] ToArray();

        string ToJsonString();
    }
}
