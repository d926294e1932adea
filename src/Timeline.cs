/*
 * Converts timelines from PvP, travel, item-use and scenario process replies into the client's own
 * TimelineData list, so later code reads one format whichever reply produced it.
 */
using System.Collections.Generic;

public class Timeline
{
	public List<TimelineData> data = new List<TimelineData>();

	public void SetTimelineDataFromPacket(Packet.PvpProcessInfo pvpProcessInfo)
	{
		// Clearing first makes each call replace, not append to, the previous timeline; entries
		// are copied field by field, while p still refers to the packet's dictionary.
		this.data.Clear();
		pvpProcessInfo.timeline.ForEach(delegate(Packet.TimelineData timeline)
		{
			TimelineData timelineData = new TimelineData();
			timelineData.a = timeline.a;
			timelineData.c = timeline.c;
			timelineData.d = timeline.d;
			timelineData.i = timeline.i;
			timelineData.p = timeline.p;
			this.data.Add(timelineData);
		});
	}

	public void SetTimelineDataFromPacket(Packet.TravelProcess adventureProcess)
	{
		// Same copy as the PvP overload, applied to a travel reply.
		this.data.Clear();
		adventureProcess.timeline.ForEach(delegate(Packet.TimelineData timeline)
		{
			TimelineData timelineData = new TimelineData();
			timelineData.a = timeline.a;
			timelineData.c = timeline.c;
			timelineData.d = timeline.d;
			timelineData.i = timeline.i;
			timelineData.p = timeline.p;
			this.data.Add(timelineData);
		});
	}

	public void SetTimelineDataFromPacket(Packet.ItemUseProcess itemUseProcess)
	{
		// Same copy, applied to an item-use reply.
		this.data.Clear();
		itemUseProcess.timeline.ForEach(delegate(Packet.TimelineData timeline)
		{
			TimelineData timelineData = new TimelineData();
			timelineData.a = timeline.a;
			timelineData.c = timeline.c;
			timelineData.d = timeline.d;
			timelineData.i = timeline.i;
			timelineData.p = timeline.p;
			this.data.Add(timelineData);
		});
	}

	public void SetTimelineDataFromPacket(Packet.ScenarioProcess scenarioProcess)
	{
		// Same copy, applied to a scenario reply.
		this.data.Clear();
		scenarioProcess.timeline.ForEach(delegate(Packet.TimelineData timeline)
		{
			TimelineData timelineData = new TimelineData();
			timelineData.a = timeline.a;
			timelineData.c = timeline.c;
			timelineData.d = timeline.d;
			timelineData.i = timeline.i;
			timelineData.p = timeline.p;
			this.data.Add(timelineData);
		});
	}
}

/// <summary>
/// Client-side copy of one timeline entry.
/// </summary>
public class TimelineData
{
	public int d { get; set; }

	public int a { get; set; }

	public int i { get; set; }

	public bool c { get; set; }

	public Dictionary<string, object> p { get; set; }
}
