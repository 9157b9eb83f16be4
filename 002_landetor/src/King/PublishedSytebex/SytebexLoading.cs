namespace King.PublishedSytebex {

/// <summary>
/// Sytebex_Loading
/// </summary>
[System.Serializable]
public class SytebexLoading : IEventType
{
	/// <summary>
	/// time is the loading duration in milliseconds; context names the loading phase.
	/// </summary>
	public SytebexLoading(  string deviceId, long clientTimeStamp, string sessionId, string userId, int time, string context )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.time = time;
		this.context = context;
	}

	/// <summary>
	/// A number of its own, unused by the other events in publishedlogs.cs.
	/// </summary>
	public int Id { get { return 351130; } }

	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public int time;
	public string context;

	public object[] ToArray()
	{
		return new object[]{ deviceId, clientTimeStamp, sessionId, userId, time, context };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

}
