/// <summary>
/// Weather effect-set codes 7 to 14, each WeatherEnum value plus six.
/// </summary>
public enum EffectSetEnum
{
	WEATHER_PERFECT	= 7, 
	WEATHER_WARM 	= 8, 
	WEATHER_RAIN	= 9, 
	WEATHER_FOG		= 10, 
	WEATHER_SNOWFALL= 11, 
	WEATHER_SANDSTORM=12, 
	WEATHER_RAINFALL= 13, 
	WEATHER_SNOWSTORM=14
} 
