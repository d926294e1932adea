/*
 * Shapes for trigger definitions: TriggerData wraps a TriggerCommandData whose properties hold
 * each condition's raw value as an untyped object, and the command classes carry the fields that
 * Trigger reads. All fields are strings; Trigger parses numbers and flags with TryParse, so
 * unparsable text becomes 0 or false, and returns reason as the message with each result.
 */
namespace Module
{
	public class TriggerData
	{
		public TriggerCommandData trigger { get; set; }
	}

	public class TriggerCommandData
	{
		public object scenario_exists { get; set; }

		public object scenario_complete { get; set; }

		public object probability { get; set; }

		public object map_area_exists { get; set; }

		public object map_area_complete { get; set; }

		public object city_building_exists { get; set; }

		public object city_building_level_compare { get; set; }

		public object score_compare { get; set; }
	}

	public class ScenarioExists
	{
		public string reason { get; set; }
		public string scenario_index { get; set; }
		/// <summary>
		/// Parsed with bool.TryParse, which accepts true or false in any letter case.
		/// </summary>
		public string exists { get; set; }
	}

	public class ScenarioComplete
	{
		public string reason { get; set; }
		public string scenario_index { get; set; }
		public string complete { get; set; }
	}

	public class Probability
	{
		public string reason { get; set; }
		public string chance { get; set; }
	}

	public class MapAreaExists
	{
		public string reason { get; set; }
		public string map_area_index { get; set; }
		public string exists { get; set; }
	}

	public class MapAreaComplete
	{
		public string reason { get; set; }
		public string map_area_index { get; set; }
		public string complete { get; set; }
	}

	public class CityBuildingExists
	{
		public string reason { get; set; }
		public string city_index { get; set; }
		public string building_index { get; set; }
		public string exists { get; set; }
	}

	public class CityBuildingLevelCompare
	{
		public string reason { get; set; }
		public string city_index { get; set; }
		public string building_index { get; set; }
		public string level { get; set; }
		/// <summary>
		/// One of least, most, equal or equals in any case; other values make the comparison fail.
		/// </summary>
		public string compare { get; set; }
	}

	public class ScoreCompare
	{
		public string reason { get; set; }
		public string score_index { get; set; }
		public string score { get; set; }
		public string compare { get; set; }
	}
}
