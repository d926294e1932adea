/// <summary>
/// Pairs an effect type with a counter that starts at zero.
/// </summary>
internal class TimerTypeEffect
{
	public TimerTypeEffect ( int effectType ) 
	{
		this.count = 0;
		this.effect_type = effectType;
	}
	
	public int count{ get ; set; }
	
	public int effect_type { get; set; }
}
