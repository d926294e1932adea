/// <summary>
/// Weather codes 1 to 8; EffectSetEnum holds the same weathers at values six higher.
/// </summary>
public enum WeatherEnum 
{
	WEATHER_PERFECT	= 1, 
	WEATHER_WARM 	= 2, 
	WEATHER_RAIN	= 3, 
	WEATHER_FOG		= 4, 
	WEATHER_SNOWFALL= 5, 
	WEATHER_SANDSTORM=6, 
	WEATHER_RAINFALL= 7, 
	WEATHER_SNOWSTORM=8
} 
