/*
 * Defines event records that each carry a fixed numeric Id and turn their public fields into a
 * positional object array, which ToJsonString hands to JsonUtil.WriteArrayToJson to produce JSON.
 * Every class follows one pattern: the constructor copies its arguments into public fields,
 * ToArray lists those fields in a fixed order, and ToJsonString serializes that array. Only the
 * values are passed to JsonUtil and never the field names, so the order in ToArray is what tells
 * the values apart in the output. Several events come in pairs, where the class with the next Id
 * puts device, timestamp and session values ahead of the same tail. The classes share no state,
 * and each call builds a new array.
 */
namespace King.PublishedSytebex {

/// <summary>
/// Sytebex_LevelRaid2
/// </summary>
[System.Serializable]
public class SytebexLevelRaid2 : IEventType
{
	/// <summary>
	/// Copies each argument into the field of the same name with no checks, so null strings and
	/// zero or negative counts are kept as given. The parameter order matches the ToArray order,
	/// which keeps the two easy to line up when a value is added.
	/// </summary>
	public SytebexLevelRaid2(  string deviceId, long clientTimeStamp, long serverTimeStamp, string sessionId, string userId, int locationSortOrder, string locationId, string levelId, int raidCountint, int raidResets, int maxRaidsPerReset )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.serverTimeStamp = serverTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.locationSortOrder = locationSortOrder;
		this.locationId = locationId;
		this.levelId = levelId;
		this.raidCountint = raidCountint;
		this.raidResets = raidResets;
		this.maxRaidsPerReset = maxRaidsPerReset;
	}
	
	/// <summary>
	/// This number is 351091, while SytebexLevelRaid uses 351090. This variant sends deviceId, both
	/// timestamps and sessionId ahead of the same values as that class.
	/// </summary>
	public int Id { get { return 351091; } }

	/// <summary>
	/// deviceId is not in the Base Data group, yet it is the first value in ToArray and so sits at
	/// index 0 of the array.
	/// </summary>
	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public long serverTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public int locationSortOrder;
	public string locationId;
	public string levelId;
	public int raidCountint;
	public int raidResets;
	public int maxRaidsPerReset;

	public object[] ToArray()
	{
		// Builds a new 11-element array from the current field values on each call, so changes to
		// the public fields after construction show up in the next ToArray or ToJsonString. The
		// int and long values are boxed; for example, raidResets 3 becomes a boxed Int32 at index
		// 9.
		return new object[]{ deviceId, clientTimeStamp, serverTimeStamp, sessionId, userId, locationSortOrder, locationId, levelId, raidCountint, raidResets, maxRaidsPerReset };
	}

	public string ToJsonString()
    {
        // All formatting is left to JsonUtil.WriteArrayToJson, so the output reflects only the
        // array that ToArray builds at the moment of the call.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_UnitRankUp
/// </summary>
[System.Serializable]
public class SytebexUnitRankUp : IEventType
{
	/// <summary>
	/// This event has no device, timestamp or session values, unlike the classes that lead with
	/// deviceId. The three arguments are stored unchanged.
	/// </summary>
	public SytebexUnitRankUp(  string userId, string unitId, int unitNewRank )
	{
		this.userId = userId;
		this.unitId = unitId;
		this.unitNewRank = unitNewRank;
	}
	
	/// <summary>
	/// No class in this file uses 351061, so this event has no second layout here, unlike the
	/// LevelRaid, QuestClaimed, UnitUpgrade, ItemTransaction and ScheduledRewardClaimed pairs.
	/// </summary>
	public int Id { get { return 351060; } }

	// Base Data
	public string userId;
	// Data
	public string unitId;
	public int unitNewRank;

	public object[] ToArray()
	{
		// The three values come in the order userId, unitId, unitNewRank. For example, ("u1",
		// "unitA", 4) yields an array of "u1", "unitA" and a boxed Int32 4.
		return new object[]{ userId, unitId, unitNewRank };
	}

	public string ToJsonString()
    {
        // Each call runs ToArray again, so there is no cached output to go stale after a field is
        // changed.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_LevelRaid
/// </summary>
[System.Serializable]
public class SytebexLevelRaid : IEventType
{
	/// <summary>
	/// Takes the same seven values, in the same order, that SytebexLevelRaid2 takes after its
	/// sessionId. Moving a caller between the two classes only means adding or dropping the four
	/// leading arguments.
	/// </summary>
	public SytebexLevelRaid(  string userId, int locationSortOrder, string locationId, string levelId, int raidCountint, int raidResets, int maxRaidsPerReset )
	{
		this.userId = userId;
		this.locationSortOrder = locationSortOrder;
		this.locationId = locationId;
		this.levelId = levelId;
		this.raidCountint = raidCountint;
		this.raidResets = raidResets;
		this.maxRaidsPerReset = maxRaidsPerReset;
	}
	
	/// <summary>
	/// Paired with 351091 in SytebexLevelRaid2. The two Ids go with different array lengths: 7
	/// values here and 11 there.
	/// </summary>
	public int Id { get { return 351090; } }

	// Base Data
	public string userId;
	// Data
	public int locationSortOrder;
	public string locationId;
	public string levelId;
	/// <summary>
	/// This field is named raidCountint here and in SytebexLevelRaid2, while the level end classes
	/// name theirs raidCount. Only position reaches the serializer, so the difference in names does
	/// not change the output.
	/// </summary>
	public int raidCountint;
	public int raidResets;
	public int maxRaidsPerReset;

	public object[] ToArray()
	{
		// userId is at index 0 here but at index 4 in SytebexLevelRaid2, so the same value lands
		// at different positions in the two layouts. For example, maxRaidsPerReset is at index 6
		// here and 10 there.
		return new object[]{ userId, locationSortOrder, locationId, levelId, raidCountint, raidResets, maxRaidsPerReset };
	}

	public string ToJsonString()
    {
        // The output depends only on the array, so two instances with equal fields produce the
        // same result.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_QuestClaimed2
/// </summary>
[System.Serializable]
public class SytebexQuestClaimed2 : IEventType
{
	/// <summary>
	/// All seven arguments are stored as given. clientTimeStamp and serverTimeStamp are two
	/// separate long values, and nothing here relates them to each other or checks them.
	/// </summary>
	public SytebexQuestClaimed2(  string deviceId, long clientTimeStamp, long serverTimeStamp, string sessionId, string userId, string questId, int questType )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.serverTimeStamp = serverTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.questId = questId;
		this.questType = questType;
	}
	
	/// <summary>
	/// This number is 351041, while SytebexQuestClaimed uses 351040. This variant prepends
	/// deviceId, both timestamps and sessionId to the 3 values of that class.
	/// </summary>
	public int Id { get { return 351041; } }

	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public long serverTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public string questId;
	public int questType;

	public object[] ToArray()
	{
		// Seven values, with questId at index 5 and questType at index 6, compared with indexes 1
		// and 2 in SytebexQuestClaimed.
		return new object[]{ deviceId, clientTimeStamp, serverTimeStamp, sessionId, userId, questId, questType };
	}

	public string ToJsonString()
    {
        // A fresh array comes from ToArray on each call, so a field change between two calls gives
        // different output.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_FrameRate
/// </summary>
[System.Serializable]
public class SytebexFrameRate : IEventType
{
	/// <summary>
	/// Takes only a client timestamp and no server timestamp, unlike the numbered pairs. The array
	/// has six values, with fps at index 4 and context at index 5.
	/// </summary>
	public SytebexFrameRate(  string deviceId, long clientTimestamp, string sessionId, string userId, int fps, string context )
	{
		this.deviceId = deviceId;
		this.clientTimestamp = clientTimestamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.fps = fps;
		this.context = context;
	}
	
	/// <summary>
	/// 351110 has no numbered sibling in this file.
	/// </summary>
	public int Id { get { return 351110; } }

	public string deviceId;
	// Base Data
	public long clientTimestamp;
	public string sessionId;
	public string userId;
	// Data
	public int fps;
	/// <summary>
	/// context is a free string stored exactly as passed; nothing here limits its value.
	/// </summary>
	public string context;

	public object[] ToArray()
	{
		// The order is deviceId, clientTimestamp, sessionId, userId, fps, context, so userId sits
		// at index 3 rather than the 4 used by layouts that carry serverTimeStamp.
		return new object[]{ deviceId, clientTimestamp, sessionId, userId, fps, context };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_ScheduledRewardClaimed2
/// </summary>
[System.Serializable]
public class SytebexScheduledRewardClaimed2 : IEventType
{
	/// <summary>
	/// Takes eleven arguments. lastClaimedTimestamp is a long in the data part and is stored
	/// separately from the clientTimeStamp and serverTimeStamp of the base part.
	/// </summary>
	public SytebexScheduledRewardClaimed2(  string deviceId, long clientTimeStamp, long serverTimeStamp, string sessionId, string userId, string rewardScheduleId, long lastClaimedTimestamp, int reward, int dayInRewardSchedule, string itemId, int itemAmount )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.serverTimeStamp = serverTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.rewardScheduleId = rewardScheduleId;
		this.lastClaimedTimestamp = lastClaimedTimestamp;
		this.reward = reward;
		this.dayInRewardSchedule = dayInRewardSchedule;
		this.itemId = itemId;
		this.itemAmount = itemAmount;
	}
	
	/// <summary>
	/// This number is 351081, while SytebexScheduledRewardClaimed uses 351080. This variant sends 4
	/// extra leading values before the same 7 values as that class.
	/// </summary>
	public int Id { get { return 351081; } }

	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public long serverTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public string rewardScheduleId;
	/// <summary>
	/// This long belongs to the event data and sits at index 6, after the five leading values and
	/// rewardScheduleId.
	/// </summary>
	public long lastClaimedTimestamp;
	public int reward;
	public int dayInRewardSchedule;
	public string itemId;
	public int itemAmount;

	public object[] ToArray()
	{
		// Eleven values, of which the last seven match SytebexScheduledRewardClaimed element for
		// element. Index n there is index n+4 here; for example, itemAmount moves from 6 to 10.
		return new object[]{ deviceId, clientTimeStamp, serverTimeStamp, sessionId, userId, rewardScheduleId, lastClaimedTimestamp, reward, dayInRewardSchedule, itemId, itemAmount };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_UnitUpgrade
/// </summary>
[System.Serializable]
public class SytebexUnitUpgrade : IEventType
{
	/// <summary>
	/// The four values are stored unchanged. unitRank is an int here, and SytebexUnitUpgrade2 keeps
	/// the same type for it.
	/// </summary>
	public SytebexUnitUpgrade(  string userId, string unitId, int unitRank, string itemId )
	{
		this.userId = userId;
		this.unitId = unitId;
		this.unitRank = unitRank;
		this.itemId = itemId;
	}
	
	/// <summary>
	/// This number is 351070, while SytebexUnitUpgrade2 uses 351071 and sends device, time and
	/// session values first.
	/// </summary>
	public int Id { get { return 351070; } }

	// Base Data
	public string userId;
	// Data
	public string unitId;
	public int unitRank;
	public string itemId;

	public object[] ToArray()
	{
		// userId, unitId, unitRank and itemId take indexes 0 to 3. SytebexUnitUpgrade2 repeats
		// them at indexes 4 to 7.
		return new object[]{ userId, unitId, unitRank, itemId };
	}

	public string ToJsonString()
    {
        // Uses the same serialization path as every other class in this namespace, so a change to
        // JsonUtil.WriteArrayToJson affects all of them at once.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_UnitUpgrade2
/// </summary>
[System.Serializable]
public class SytebexUnitUpgrade2 : IEventType
{
	/// <summary>
	/// The constructor arguments follow the array order. Adding a value means inserting it at the
	/// same position in the parameter list, the field list and ToArray.
	/// </summary>
	public SytebexUnitUpgrade2(  string deviceId, long clientTimeStamp, long serverTimeStamp, string sessionId, string userId, string unitId, int unitRank, string itemId )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.serverTimeStamp = serverTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.unitId = unitId;
		this.unitRank = unitRank;
		this.itemId = itemId;
	}
	
	public int Id { get { return 351071; } }

	/// <summary>
	/// Leads the array ahead of the two timestamps and sessionId, as in the other numbered
	/// variants.
	/// </summary>
	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public long serverTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public string unitId;
	public int unitRank;
	public string itemId;

	public object[] ToArray()
	{
		// The array holds 8 values: the 4 added leading values, followed by the same order as
		// SytebexUnitUpgrade.
		return new object[]{ deviceId, clientTimeStamp, serverTimeStamp, sessionId, userId, unitId, unitRank, itemId };
	}

	public string ToJsonString()
    {
        // Gives an 8-element array to JsonUtil, four more than SytebexUnitUpgrade.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_ExperimentGroup
/// </summary>
[System.Serializable]
public class SytebexExperimentGroup : IEventType
{
	/// <summary>
	/// Stores the group index, group weight and total weight exactly as given. Nothing here checks
	/// that experimentGroupWeight is at most experimentTotalWeight, that either is positive, or
	/// that the index is in range.
	/// </summary>
	public SytebexExperimentGroup(  string deviceId, long clientTimestamp, long serverTimestamp, string sessionId, string userId, int experimentGroupIndex, string experimentGroupDescription, string experimentId, int experimentGroupWeight, int experimentTotalWeight, int experimentVersion )
	{
		this.deviceId = deviceId;
		this.clientTimestamp = clientTimestamp;
		this.serverTimestamp = serverTimestamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.experimentGroupIndex = experimentGroupIndex;
		this.experimentGroupDescription = experimentGroupDescription;
		this.experimentId = experimentId;
		this.experimentGroupWeight = experimentGroupWeight;
		this.experimentTotalWeight = experimentTotalWeight;
		this.experimentVersion = experimentVersion;
	}
	
	/// <summary>
	/// 351100 has no numbered sibling in this file.
	/// </summary>
	public int Id { get { return 351100; } }

	public string deviceId;
	// Base Data
	public long clientTimestamp;
	public long serverTimestamp;
	public string sessionId;
	public string userId;
	// Data
	public int experimentGroupIndex;
	public string experimentGroupDescription;
	public string experimentId;
	public int experimentGroupWeight;
	/// <summary>
	/// experimentTotalWeight is carried as its own value rather than derived from the group weight,
	/// so the caller decides what it holds.
	/// </summary>
	public int experimentTotalWeight;
	public int experimentVersion;

	public object[] ToArray()
	{
		// Eleven values, with experimentGroupIndex at index 5 and experimentVersion last at index
		// 10.
		return new object[]{ deviceId, clientTimestamp, serverTimestamp, sessionId, userId, experimentGroupIndex, experimentGroupDescription, experimentId, experimentGroupWeight, experimentTotalWeight, experimentVersion };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_RegisterForNotifications
/// </summary>
[System.Serializable]
public class SytebexRegisterForNotifications : IEventType
{
	/// <summary>
	/// register, a bool, is the only data value, so the array ends with a boxed Boolean.
	/// </summary>
	public SytebexRegisterForNotifications(  string deviceId, long clientTimestamp, string sessionId, string userId, bool register )
	{
		this.deviceId = deviceId;
		this.clientTimestamp = clientTimestamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.register = register;
	}
	
	/// <summary>
	/// 351120 has no numbered sibling in this file.
	/// </summary>
	public int Id { get { return 351120; } }

	public string deviceId;
	// Base Data
	public long clientTimestamp;
	public string sessionId;
	public string userId;
	// Data
	public bool register;

	public object[] ToArray()
	{
		// Five values: deviceId, clientTimestamp, sessionId, userId and register. This layout has
		// no server timestamp.
		return new object[]{ deviceId, clientTimestamp, sessionId, userId, register };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_ItemTransaction
/// </summary>
[System.Serializable]
public class SytebexItemTransaction : IEventType
{
	/// <summary>
	/// The ten values are stored as given. amount and balance are separate ints, and nothing here
	/// computes one from the other or checks that they agree.
	/// </summary>
	public SytebexItemTransaction(  string userId, string itemId, string transactionId, int transactionType, string transactionDetailsId, int amount, int balance, int contextId, string contextDetailsId, string extraDetails )
	{
		this.userId = userId;
		this.itemId = itemId;
		this.transactionId = transactionId;
		this.transactionType = transactionType;
		this.transactionDetailsId = transactionDetailsId;
		this.amount = amount;
		this.balance = balance;
		this.contextId = contextId;
		this.contextDetailsId = contextDetailsId;
		this.extraDetails = extraDetails;
	}
	
	/// <summary>
	/// This number is 351030, while SytebexItemTransaction2 uses 351031.
	/// </summary>
	public int Id { get { return 351030; } }

	// Base Data
	public string userId;
	// Data
	public string itemId;
	public string transactionId;
	public int transactionType;
	public string transactionDetailsId;
	public int amount;
	public int balance;
	public int contextId;
	public string contextDetailsId;
	public string extraDetails;

	public object[] ToArray()
	{
		// userId followed by nine data values. SytebexItemTransaction2 carries the same ten values
		// at indexes 4 to 13.
		return new object[]{ userId, itemId, transactionId, transactionType, transactionDetailsId, amount, balance, contextId, contextDetailsId, extraDetails };
	}

	public string ToJsonString()
    {
        // Passes a ten-value array, and no Id, to JsonUtil.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_ScheduledRewardClaimed
/// </summary>
[System.Serializable]
public class SytebexScheduledRewardClaimed : IEventType
{
	/// <summary>
	/// The seven arguments match the tail of SytebexScheduledRewardClaimed2 in both type and order.
	/// </summary>
	public SytebexScheduledRewardClaimed(  string userId, string rewardScheduleId, long lastClaimedTimestamp, int reward, int dayInRewardSchedule, string itemId, int itemAmount )
	{
		this.userId = userId;
		this.rewardScheduleId = rewardScheduleId;
		this.lastClaimedTimestamp = lastClaimedTimestamp;
		this.reward = reward;
		this.dayInRewardSchedule = dayInRewardSchedule;
		this.itemId = itemId;
		this.itemAmount = itemAmount;
	}
	
	/// <summary>
	/// Paired with 351081 in SytebexScheduledRewardClaimed2.
	/// </summary>
	public int Id { get { return 351080; } }

	// Base Data
	public string userId;
	// Data
	public string rewardScheduleId;
	public long lastClaimedTimestamp;
	public int reward;
	public int dayInRewardSchedule;
	public string itemId;
	public int itemAmount;

	public object[] ToArray()
	{
		// Seven values, with lastClaimedTimestamp as a boxed Int64 at index 2 and itemAmount at
		// index 6.
		return new object[]{ userId, rewardScheduleId, lastClaimedTimestamp, reward, dayInRewardSchedule, itemId, itemAmount };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_InspectPlayerProfile
/// </summary>
[System.Serializable]
public class SytebexInspectPlayerProfile : IEventType
{
	/// <summary>
	/// isOwnProfile is passed separately from inspectedUserId. Nothing here compares
	/// inspectedUserId with userId, so the flag and the ids hold whatever the caller supplies.
	/// </summary>
	public SytebexInspectPlayerProfile(  string deviceId, long clientTimestamp, string sessionId, string userId, bool isOwnProfile, string inspectedUserId, string inspectedUserAvatar, string context )
	{
		this.deviceId = deviceId;
		this.clientTimestamp = clientTimestamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.isOwnProfile = isOwnProfile;
		this.inspectedUserId = inspectedUserId;
		this.inspectedUserAvatar = inspectedUserAvatar;
		this.context = context;
	}
	
	/// <summary>
	/// 351140 has no numbered sibling in this file.
	/// </summary>
	public int Id { get { return 351140; } }

	public string deviceId;
	// Base Data
	public long clientTimestamp;
	public string sessionId;
	public string userId;
	// Data
	public bool isOwnProfile;
	public string inspectedUserId;
	public string inspectedUserAvatar;
	public string context;

	public object[] ToArray()
	{
		// Eight values, with the bool isOwnProfile at index 4 and context last at index 7.
		return new object[]{ deviceId, clientTimestamp, sessionId, userId, isOwnProfile, inspectedUserId, inspectedUserAvatar, context };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_QuestClaimed
/// </summary>
[System.Serializable]
public class SytebexQuestClaimed : IEventType
{
	/// <summary>
	/// The three arguments are stored unchanged; questType is an int.
	/// </summary>
	public SytebexQuestClaimed(  string userId, string questId, int questType )
	{
		this.userId = userId;
		this.questId = questId;
		this.questType = questType;
	}
	
	public int Id { get { return 351040; } }

	// Base Data
	public string userId;
	// Data
	public string questId;
	public int questType;

	public object[] ToArray()
	{
		// For example, new SytebexQuestClaimed("u1", "q7", 2) gives an array of "u1", "q7" and a
		// boxed 2.
		return new object[]{ userId, questId, questType };
	}

	public string ToJsonString()
    {
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_LevelEnd
/// </summary>
[System.Serializable]
public class SytebexLevelEnd : IEventType
{
	/// <summary>
	/// Thirty-two arguments, all int except the string ids userId, locationId, levelId and
	/// gameRoundId. Because so many arguments share a type, two swapped arguments would still
	/// compile but would put the values at the wrong array positions.
	/// </summary>
	public SytebexLevelEnd(  string userId, int locationSortOrder, int difficulty, string locationId, string levelId, string gameRoundId, int levelResult, int heroHpLeft, int enemyHpLeft, int turnsPlayed, int movesPlayed, int secondsPlayed, int egpUsed, int heroLevel, int firstTimeComplete, int raidCount, int raidResets, int maxRaidsPerReset, int heroHp, int spellsUsed, int wallsCreated, int unitsMatched, int unitsMerged, int unitsDiscarded, int reinforcementsUsed, int bigUnitsMatched, int bigUnitsMerged, int tlMatched, int colorBombsCreated, int enemyUnitsKilled, int heroUnitsKilled, int illegalMoves )
	{
		this.userId = userId;
		this.locationSortOrder = locationSortOrder;
		this.difficulty = difficulty;
		this.locationId = locationId;
		this.levelId = levelId;
		this.gameRoundId = gameRoundId;
		this.levelResult = levelResult;
		this.heroHpLeft = heroHpLeft;
		this.enemyHpLeft = enemyHpLeft;
		this.turnsPlayed = turnsPlayed;
		this.movesPlayed = movesPlayed;
		this.secondsPlayed = secondsPlayed;
		this.egpUsed = egpUsed;
		this.heroLevel = heroLevel;
		this.firstTimeComplete = firstTimeComplete;
		this.raidCount = raidCount;
		this.raidResets = raidResets;
		this.maxRaidsPerReset = maxRaidsPerReset;
		this.heroHp = heroHp;
		this.spellsUsed = spellsUsed;
		this.wallsCreated = wallsCreated;
		this.unitsMatched = unitsMatched;
		this.unitsMerged = unitsMerged;
		this.unitsDiscarded = unitsDiscarded;
		this.reinforcementsUsed = reinforcementsUsed;
		this.bigUnitsMatched = bigUnitsMatched;
		this.bigUnitsMerged = bigUnitsMerged;
		this.tlMatched = tlMatched;
		this.colorBombsCreated = colorBombsCreated;
		this.enemyUnitsKilled = enemyUnitsKilled;
		this.heroUnitsKilled = heroUnitsKilled;
		this.illegalMoves = illegalMoves;
	}
	
	/// <summary>
	/// No class in this file uses 351021, so the layouts for this event in this file are 351020 and
	/// 351022.
	/// </summary>
	public int Id { get { return 351020; } }

	// Base Data
	public string userId;
	// Data
	public int locationSortOrder;
	public int difficulty;
	public string locationId;
	public string levelId;
	public string gameRoundId;
	public int levelResult;
	public int heroHpLeft;
	public int enemyHpLeft;
	public int turnsPlayed;
	public int movesPlayed;
	public int secondsPlayed;
	public int egpUsed;
	public int heroLevel;
	/// <summary>
	/// firstTimeComplete is an int rather than a bool, and it is passed and sent as given.
	/// </summary>
	public int firstTimeComplete;
	public int raidCount;
	public int raidResets;
	public int maxRaidsPerReset;
	public int heroHp;
	public int spellsUsed;
	public int wallsCreated;
	public int unitsMatched;
	public int unitsMerged;
	public int unitsDiscarded;
	public int reinforcementsUsed;
	public int bigUnitsMatched;
	public int bigUnitsMerged;
	public int tlMatched;
	public int colorBombsCreated;
	public int enemyUnitsKilled;
	public int heroUnitsKilled;
	/// <summary>
	/// illegalMoves is the last element, at index 31. SytebexLevelEnd3 has no field of this name
	/// and ends with six num counters instead.
	/// </summary>
	public int illegalMoves;

	public object[] ToArray()
	{
		// Thirty-two values at indexes 0 to 31, in constructor order. For example, levelId is at
		// index 4 and heroLevel at index 13.
		return new object[]{ userId, locationSortOrder, difficulty, locationId, levelId, gameRoundId, levelResult, heroHpLeft, enemyHpLeft, turnsPlayed, movesPlayed, secondsPlayed, egpUsed, heroLevel, firstTimeComplete, raidCount, raidResets, maxRaidsPerReset, heroHp, spellsUsed, wallsCreated, unitsMatched, unitsMerged, unitsDiscarded, reinforcementsUsed, bigUnitsMatched, bigUnitsMerged, tlMatched, colorBombsCreated, enemyUnitsKilled, heroUnitsKilled, illegalMoves };
	}

	public string ToJsonString()
    {
        // All thirty-two boxed values go to JsonUtil in one array.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_ItemTransaction2
/// </summary>
[System.Serializable]
public class SytebexItemTransaction2 : IEventType
{
	/// <summary>
	/// The constructor takes 14 arguments. The first 5 are the device, time, session and user
	/// values, and the remaining 9 match SytebexItemTransaction after its userId.
	/// </summary>
	public SytebexItemTransaction2(  string deviceId, long clientTimeStamp, long serverTimeStamp, string sessionId, string userId, string itemId, string transactionId, int transactionType, string transactionDetailsId, int amount, int balance, int contextId, string contextDetailsId, string extraDetails )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.serverTimeStamp = serverTimeStamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.itemId = itemId;
		this.transactionId = transactionId;
		this.transactionType = transactionType;
		this.transactionDetailsId = transactionDetailsId;
		this.amount = amount;
		this.balance = balance;
		this.contextId = contextId;
		this.contextDetailsId = contextDetailsId;
		this.extraDetails = extraDetails;
	}
	
	public int Id { get { return 351031; } }

	/// <summary>
	/// deviceId is the first of the five leading values that come before the SytebexItemTransaction
	/// layout.
	/// </summary>
	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public long serverTimeStamp;
	public string sessionId;
	public string userId;
	// Data
	public string itemId;
	public string transactionId;
	public int transactionType;
	public string transactionDetailsId;
	public int amount;
	public int balance;
	public int contextId;
	public string contextDetailsId;
	public string extraDetails;

	public object[] ToArray()
	{
		// The array holds 14 values. Its tail order must stay identical to SytebexItemTransaction
		// so both layouts line up after the leading values.
		return new object[]{ deviceId, clientTimeStamp, serverTimeStamp, sessionId, userId, itemId, transactionId, transactionType, transactionDetailsId, amount, balance, contextId, contextDetailsId, extraDetails };
	}

	public string ToJsonString()
    {
        // Gives JsonUtil a 14-element array, four more than SytebexItemTransaction.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_FirstTimeUserExperience
/// </summary>
[System.Serializable]
public class SytebexFirstTimeUserExperience : IEventType
{
	/// <summary>
	/// Seven values with no sessionId and no server timestamp. stepDuration is a long, and
	/// firstEvent and numCompletedLocations are ints, all stored as passed.
	/// </summary>
	public SytebexFirstTimeUserExperience(  string deviceId, long clientTimeStamp, string userId, string stepId, long stepDuration, int firstEvent, int numCompletedLocations )
	{
		this.deviceId = deviceId;
		this.clientTimeStamp = clientTimeStamp;
		this.userId = userId;
		this.stepId = stepId;
		this.stepDuration = stepDuration;
		this.firstEvent = firstEvent;
		this.numCompletedLocations = numCompletedLocations;
	}
	
	/// <summary>
	/// 351000 is the lowest Id in this file and has no sibling here.
	/// </summary>
	public int Id { get { return 351000; } }

	public string deviceId;
	// Base Data
	public long clientTimeStamp;
	public string userId;
	// Data
	public string stepId;
	public long stepDuration;
	public int firstEvent;
	public int numCompletedLocations;

	public object[] ToArray()
	{
		// deviceId, clientTimeStamp and userId come first, so userId sits at index 2 rather than
		// the 3 or 4 of the other layouts that lead with deviceId.
		return new object[]{ deviceId, clientTimeStamp, userId, stepId, stepDuration, firstEvent, numCompletedLocations };
	}

	public string ToJsonString()
    {
        // The array here has seven elements, and stepDuration travels as a boxed Int64.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

/// <summary>
/// Sytebex_LevelEnd3
/// </summary>
[System.Serializable]
public class SytebexLevelEnd3 : IEventType
{
	/// <summary>
	/// Every numeric level value is a long here, while the matching fields in SytebexLevelEnd are
	/// int. The boxed values in ToArray therefore carry a different type for the same statistic.
	/// The constructor parameters follow the same order as ToArray, so a new field must be added at
	/// the same position in both.
	/// </summary>
	public SytebexLevelEnd3(  string deviceId, long clientTimestamp, long serverTimestamp, string sessionId, string userId, long locationSortOrder, long difficulty, string locationId, string levelId, string gameRoundId, long levelResult, long heroHpLeft, long enemyHpLeft, long turnsPlayed, long movesPlayed, long secondsPlayed, long egpUsed, long heroLevel, long firstTimeComplete, long raidCount, long raidResets, long maxRaidsPerReset, long heroHp, long spellsUsed, long wallsCreated, long unitsMatched, long unitsMerged, long unitsDiscarded, long reinforcementsUsed, long bigUnitsMatched, long bigUnitsMerged, long tlMatched, long colorBombsCreated, long enemyUnitsKilled, long heroUnitsKilled, long numSpamInputs, long numMoveWrongTutorials, long numInvalidDropsInTutorial, long numInvalidDropsOnFullColumn, long numCancelledMoves, long numInvalidReinforce )
	{
		this.deviceId = deviceId;
		this.clientTimestamp = clientTimestamp;
		this.serverTimestamp = serverTimestamp;
		this.sessionId = sessionId;
		this.userId = userId;
		this.locationSortOrder = locationSortOrder;
		this.difficulty = difficulty;
		this.locationId = locationId;
		this.levelId = levelId;
		this.gameRoundId = gameRoundId;
		this.levelResult = levelResult;
		this.heroHpLeft = heroHpLeft;
		this.enemyHpLeft = enemyHpLeft;
		this.turnsPlayed = turnsPlayed;
		this.movesPlayed = movesPlayed;
		this.secondsPlayed = secondsPlayed;
		this.egpUsed = egpUsed;
		this.heroLevel = heroLevel;
		this.firstTimeComplete = firstTimeComplete;
		this.raidCount = raidCount;
		this.raidResets = raidResets;
		this.maxRaidsPerReset = maxRaidsPerReset;
		this.heroHp = heroHp;
		this.spellsUsed = spellsUsed;
		this.wallsCreated = wallsCreated;
		this.unitsMatched = unitsMatched;
		this.unitsMerged = unitsMerged;
		this.unitsDiscarded = unitsDiscarded;
		this.reinforcementsUsed = reinforcementsUsed;
		this.bigUnitsMatched = bigUnitsMatched;
		this.bigUnitsMerged = bigUnitsMerged;
		this.tlMatched = tlMatched;
		this.colorBombsCreated = colorBombsCreated;
		this.enemyUnitsKilled = enemyUnitsKilled;
		this.heroUnitsKilled = heroUnitsKilled;
		this.numSpamInputs = numSpamInputs;
		this.numMoveWrongTutorials = numMoveWrongTutorials;
		this.numInvalidDropsInTutorial = numInvalidDropsInTutorial;
		this.numInvalidDropsOnFullColumn = numInvalidDropsOnFullColumn;
		this.numCancelledMoves = numCancelledMoves;
		this.numInvalidReinforce = numInvalidReinforce;
	}
	
	/// <summary>
	/// The numbers 351020 and 351022 belong to two different layouts. This class must not reuse the
	/// number of SytebexLevelEnd.
	/// </summary>
	public int Id { get { return 351022; } }

	/// <summary>
	/// deviceId leads the 41-value array at index 0.
	/// </summary>
	public string deviceId;
	// Base Data
	public long clientTimestamp;
	public long serverTimestamp;
	public string sessionId;
	public string userId;
	// Data
	public long locationSortOrder;
	public long difficulty;
	public string locationId;
	public string levelId;
	public string gameRoundId;
	public long levelResult;
	public long heroHpLeft;
	public long enemyHpLeft;
	public long turnsPlayed;
	public long movesPlayed;
	public long secondsPlayed;
	public long egpUsed;
	public long heroLevel;
	public long firstTimeComplete;
	public long raidCount;
	public long raidResets;
	public long maxRaidsPerReset;
	public long heroHp;
	public long spellsUsed;
	public long wallsCreated;
	public long unitsMatched;
	public long unitsMerged;
	public long unitsDiscarded;
	public long reinforcementsUsed;
	public long bigUnitsMatched;
	public long bigUnitsMerged;
	public long tlMatched;
	public long colorBombsCreated;
	public long enemyUnitsKilled;
	public long heroUnitsKilled;
	/// <summary>
	/// The six num counters from here onward take indexes 35 to 40 and have no counterpart in
	/// SytebexLevelEnd.
	/// </summary>
	public long numSpamInputs;
	public long numMoveWrongTutorials;
	public long numInvalidDropsInTutorial;
	public long numInvalidDropsOnFullColumn;
	public long numCancelledMoves;
	public long numInvalidReinforce;

	public object[] ToArray()
	{
		// Forty-one values: the five leading values, then the thirty SytebexLevelEnd values from
		// locationSortOrder to heroUnitsKilled at indexes 5 to 34, then the six num counters. A
		// SytebexLevelEnd value therefore shifts by four; for example, heroLevel moves from index
		// 13 to 17.
		return new object[]{ deviceId, clientTimestamp, serverTimestamp, sessionId, userId, locationSortOrder, difficulty, locationId, levelId, gameRoundId, levelResult, heroHpLeft, enemyHpLeft, turnsPlayed, movesPlayed, secondsPlayed, egpUsed, heroLevel, firstTimeComplete, raidCount, raidResets, maxRaidsPerReset, heroHp, spellsUsed, wallsCreated, unitsMatched, unitsMerged, unitsDiscarded, reinforcementsUsed, bigUnitsMatched, bigUnitsMerged, tlMatched, colorBombsCreated, enemyUnitsKilled, heroUnitsKilled, numSpamInputs, numMoveWrongTutorials, numInvalidDropsInTutorial, numInvalidDropsOnFullColumn, numCancelledMoves, numInvalidReinforce };
	}

	public string ToJsonString()
    {
        // Every numeric value in this array is a boxed Int64, so a statistic's boxed type differs
        // from the Int32 that SytebexLevelEnd sends for it.
        return JsonUtil.WriteArrayToJson( this.ToArray() );
    }

}

}
