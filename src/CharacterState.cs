/*
 * Plain data holder for one character's battle status: an identifier, an alive flag, maximum and
 * current health, four ability slots, and four arrays of effect sets.
 */
using Packet;

/* @brief : 캐릭터 스테이터스 데이터 클래스 */
internal class CharacterState
{
	public int character { get; set; }
	
	public bool alive { get; set; }
	
	public int max_health { get; set; }
	
	public int current_health { get; set; }
	
	public EffectSetData ability1 { get; set; }
	
	public EffectSetData ability2 { get; set; }

	public EffectSetData ability3 { get; set; }
	
	public EffectSetData ability4 { get; set; }
	
	public EffectSetData[] effects_list { get; set; }
	
	public EffectSetData[] active_list { get; set; }
	
	public EffectSetData[] passive_list { get; set; }
	
	public EffectSetData[] synergy_list { get; set; }
}
