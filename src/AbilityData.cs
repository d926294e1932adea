/*
 * Holds four ability slots, each an EffectSetData, with no logic.
 */
using Packet;

internal class AbilityData
{
	public EffectSetData ability1 { get; set; }
	
	public EffectSetData ability2 { get; set; }
	
	public EffectSetData ability3 { get; set; }
	
	public EffectSetData ability4 { get; set; }
}
