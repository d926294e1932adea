/*
 * Sets this GameObject's Light to one of eight inspector-tuned presets chosen by a weather value.
 * Each preset holds a colour, an intensity and a shadow strength. A value that matches no case
 * gives white light at intensity 1 with full shadow strength.
 */
using UnityEngine;

public class ObjectCityDirectionalLight : MonoBehaviour
{
    public Color basicColor = new Color(1, 1, 1);
    /// <summary>
    /// The Range attributes limit only the inspector sliders, to 0–8 for intensity and 0–1 for
    /// shadow strength. Code can still assign values outside them.
    /// </summary>
    [Range(0, 8)] public float basicIntensity = 1f;
    [Range(0, 1)] public float basicShadowStregth = 1f;

    public Color sunnyColor = new Color(1, 1, 1);
    [Range(0, 8)] public float sunnyIntensity = 1f;
    [Range(0, 1)] public float sunnyShadowStregth = 1f;

    public Color rainyColor = new Color(1, 1, 1);
    [Range(0, 8)] public float rainyIntensity = 1f;
    [Range(0, 1)] public float rainyShadowStregth = 1f;

    public Color foggyColor = new Color(1, 1, 1);
    [Range(0, 8)] public float foggyIntensity = 1f;
    [Range(0, 1)] public float foggyShadowStregth = 1f;

    public Color snowyColor = new Color(1, 1, 1);
    [Range(0, 8)] public float snowyIntensity = 1f;
    [Range(0, 1)] public float snowyShadowStregth = 1f;

    public Color sandStormColor = new Color(1, 1, 1);
    [Range(0, 8)] public float sandStormIntensity = 1f;
    [Range(0, 1)] public float sandStormShadowStregth = 1f;

    public Color heavyRainColor = new Color(1, 1, 1);
    [Range(0, 8)] public float heavyRainIntensity = 1f;
    [Range(0, 1)] public float heavyRainShadowStregth = 1f;

    public Color snowStormColor = new Color(1, 1, 1);
    [Range(0, 8)] public float snowStormIntensity = 1f;
    [Range(0, 1)] public float snowStormShadowStregth = 1f;


    /// <summary>
    /// weatherIndex is cast to WeatherEnum. An integer matching none of the eight cases keeps the
    /// defaults set below.
    /// </summary>
    public void ChangeLightType(int weatherIndex)
    {
        // Defaults used for any unmatched weather value.
        Color color = new Color(1, 1, 1);
        float intensity = 1f;
        float shadowStrength = 1f;

        switch ((WeatherEnum)weatherIndex)
        {
            // WEATHER_PERFECT uses the basic preset, and WEATHER_WARM uses the sunny one.
            case WeatherEnum.WEATHER_PERFECT:
                color = basicColor;
                intensity = basicIntensity;
                shadowStrength = basicShadowStregth;
                break;
            case WeatherEnum.WEATHER_WARM:
                color = sunnyColor;
                intensity = sunnyIntensity;
                shadowStrength = sunnyShadowStregth;
                break;
            case WeatherEnum.WEATHER_RAIN:
                color = rainyColor;
                intensity = rainyIntensity;
                shadowStrength = rainyShadowStregth;
                break;
            case WeatherEnum.WEATHER_FOG:
                color = foggyColor;
                intensity = foggyIntensity;
                shadowStrength = foggyShadowStregth;
                break;
            case WeatherEnum.WEATHER_SNOWFALL:
                color = snowyColor;
                intensity = snowyIntensity;
                shadowStrength = snowyShadowStregth;
                break;
            case WeatherEnum.WEATHER_SANDSTORM:
                color = sandStormColor;
                intensity = sandStormIntensity;
                shadowStrength = sandStormShadowStregth;
                break;
            // WEATHER_RAINFALL uses the heavy-rain preset, not the rainy one used by WEATHER_RAIN.
            case WeatherEnum.WEATHER_RAINFALL:
                color = heavyRainColor;
                intensity = heavyRainIntensity;
                shadowStrength = heavyRainShadowStregth;
                break;
            case WeatherEnum.WEATHER_SNOWSTORM:
                color = snowStormColor;
                intensity = snowStormIntensity;
                shadowStrength = snowStormShadowStregth;
                break;

        }

        // Looks up the Light on each assignment. This needs a Light component on the same
        // GameObject.
        gameObject.GetComponent<Light>().color = color;
        gameObject.GetComponent<Light>().intensity = intensity;
        gameObject.GetComponent<Light>().shadowStrength = shadowStrength;
    }
}
