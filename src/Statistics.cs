/*
 * Holds per-team damage lists from a PvP process reply; SetStatisticsFromPacket assigns the
 * packet's lists by reference, so both share them.
 */
using System.Collections.Generic;

public class Statistics
{
	public StatisticsData team1 = new StatisticsData();

	public StatisticsData team2 = new StatisticsData();

	public void SetStatisticsFromPacket(Packet.PvpProcessInfo pvpProcessInfo)
	{
		this.team1.damage = pvpProcessInfo.statistics.team1.damage;
		this.team2.damage = pvpProcessInfo.statistics.team2.damage;
	}
}

public class StatisticsData
{
	public List<int> damage = new List<int>();
}
