/*
 * Evaluates unlock conditions against the player's progress. Callers first hand over the
 * completion, map area, building and score lists through the Set methods; each check then parses
 * its command's string fields with TryParse, searches the relevant list for a matching entry, and
 * compares it with the expected state. Every check returns a Result holding success and the
 * command's reason, or a placeholder reason when that is empty. Any exception inside a check,
 * including a list that was never set, yields success false rather than propagating.
 */
using Packet;
using System;
using System.Collections.Generic;
using Result = Packet2.Result;

namespace Module
{
	public class Trigger
	{
		/// <summary>
		/// Set by SetScenario; only the reference is stored, so later changes to the caller's list
		/// are seen by the checks.
		/// </summary>
		private List<CompleteData> completeList;
		private List<MapAreaData> mapAreaList;
		private List<BuildingData> cityBuildingList;
		private List<ScoreData> scoreList;

		private List<bool> validSuccess = new List<bool>();
		private string validReason = string.Empty;

		private List<Result> resultList = new List<Result>();

		public void SetScenario(List<CompleteData> data) {
			this.completeList = data;
		}

		public void SetMapArea(List<MapAreaData> data) {
			this.mapAreaList = data;
		}

		public void SetBuilding(List<BuildingData> data) {
			this.cityBuildingList = data;
		}

		public void SetScore(List<ScoreData> data)
		{
			this.scoreList = data;
		}

		#region common
		/// <summary>
		/// True when presence matches the expectation: with exists true the object must be
		/// non-null, with exists false it must be null.
		/// </summary>
		private bool existsCheck(bool exists, object nullableObject)
		{
			return (exists ? nullableObject != null ? true : false : nullableObject != null ? false : true);
		}

		/// <summary>
		/// Same rule for integers, treating nonzero as present: intCheck(true, 3) is true,
		/// intCheck(false, 3) is false.
		/// </summary>
		private bool intCheck(bool valid, int value)
		{
			return (valid ? value != 0 ? true : false : value == 0 ? true : false);
		}

		private bool stringCheck(bool valid, string value)
		{
			// Null is treated as empty, so a missing time and an empty one behave alike.
			if (value == null)
			{
				value = string.Empty;
			}
			// valid true requires a non-empty value, valid false requires an empty one.
			return (valid ? !string.Empty.Equals(value) ? true : false : string.Empty.Equals(value) ? true : false);
		}

		private bool compareCheck(string compare, int triggerValue, int userValue)
		{
			// Keyword match ignores case; a null compare throws here, which the calling check
			// catches as a failure.
			compare = compare.ToLower();
			// least means the user value is at least the trigger value, most means at most; for
			// example least with trigger 5 and user 7 is true, most with the same values is false.
			// Any other keyword gives false.
			if(
				"least".Equals(compare) && triggerValue <= userValue ||
				"most".Equals(compare) && triggerValue >= userValue ||
				"equals".Equals(compare) && triggerValue == userValue ||
				"equal".Equals(compare) && triggerValue == userValue
			)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private string GetValidReason(Result result)
		{
			try
			{
				// A failed result yields its reason plus a newline, or a placeholder when the
				// reason is empty; a successful or null result yields an empty string.
				if(!result.success)
				{
					return !string.Empty.Equals(result.reason) ? result.reason + "\n" : "[STRING_NOT_FOUND]\n";
				}
				else
				{
					return string.Empty;
				}
			}
			catch(Exception e)
			{
				return string.Empty;
			}
		}

		private bool GetValidSuccess(Result result)
		{
			try
			{
				// A null result reads as false through the catch.
				return result.success;
			}
			catch (Exception e)
			{
				return false;
			}
		}
		#endregion

		#region scenario
		private Result ScenarioExists(List<CompleteData> list, ScenarioExists command)
		{
			Result result = new Result();
			CompleteData scenario = null;

			try
			{
				// Set before the work so a failure inside the try leaves this placeholder as the
				// reason.
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int scenarioIndex = 0;
				bool exists = false;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				// Unparsable text leaves scenarioIndex at 0 and exists at false, so a bad flag
				// checks for absence.
				int.TryParse(command.scenario_index, out scenarioIndex);
				bool.TryParse(command.exists, out exists);

				foreach(CompleteData data in list)
				{
					// Only entries in the SCENARIO section count, and the first match wins.
					if("SCENARIO".Equals(data.section) && data.index == scenarioIndex)
					{
						scenario = data;
						break;
					}
				}
				success = existsCheck(exists, scenario);

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}

		private Result ScenarioComplete(List<CompleteData> list, ScenarioComplete command)
		{
			Result result = new Result();
			CompleteData scenario = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int scenarioIndex = 0;
				bool complete = false;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.scenario_index, out scenarioIndex);
				bool.TryParse(command.complete, out complete);

				foreach(CompleteData data in list)
				{
					if("SCENARIO".Equals(data.section) && data.index == scenarioIndex)
					{
						scenario = data;
						break;
					}
				}

				// A missing scenario is treated as having an empty complete time, so complete
				// false succeeds and complete true fails.
				if(scenario != null)
				{
					success = stringCheck(complete, scenario.complete_time);
				}
				else
				{
					success = stringCheck(complete, string.Empty);
				}

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}
		#endregion

		#region map area
		private Result MapAreaExists(List<MapAreaData> list, MapAreaExists command)
		{
			Result result = new Result();
			MapAreaData mapAreaData = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int mapAreaIndex = 0;
				bool exists = false;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.map_area_index, out mapAreaIndex);
				bool.TryParse(command.exists, out exists);

				foreach(MapAreaData data in list)
				{
					// Requiring an index above zero means a zero or unparsable index never
					// matches, so exists true fails and exists false succeeds.
					if(data.map_area_index == mapAreaIndex && mapAreaIndex > 0)
					{
						mapAreaData = data;
						break;
					}
				}

				success = existsCheck(exists, mapAreaData);

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}

		private Result MapAreaComplete(List<MapAreaData> list, MapAreaComplete command)
		{
			Result result = new Result();
			MapAreaData mapAreaData = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int mapAreaIndex = 0;
				bool complete = false;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.map_area_index, out mapAreaIndex);
				bool.TryParse(command.complete, out complete);

				foreach(MapAreaData data in list)
				{
					if(data.map_area_index == mapAreaIndex && mapAreaIndex > 0)
					{
						mapAreaData = data;
						break;
					}
				}

				if(mapAreaData != null)
				{
					success = stringCheck(complete, mapAreaData.complete_time);
				}
				else
				{
					success = stringCheck(complete, string.Empty);
				}

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}
		#endregion

		#region city building
		private Result CityBuildingExists(List<BuildingData> list, CityBuildingExists command)
		{
			Result result = new Result();
			BuildingData buildingData = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int cityIndex = 0;
				int buildingIndex = 0;

				bool exists = false;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.city_index, out cityIndex);
				int.TryParse(command.building_index, out buildingIndex);

				bool.TryParse(command.exists, out exists);

				foreach(BuildingData data in list)
				{
					// Both indices must be positive and must match the same entry.
					if(data.city_index == cityIndex && data.building_index == buildingIndex && cityIndex > 0 && buildingIndex > 0)
					{
						buildingData = data;
						break;
					}
				}

				int value = 0;

				// Existence is judged by the building's position, not by finding the row: a found
				// building with position 0 counts as absent.
				if(buildingData != null)
				{
					value = buildingData.position;
				}
				else
				{
					value = 0;
				}

				success = intCheck(exists, value);

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}

		private Result CityBuildingLevelCompare(List<BuildingData> list, CityBuildingLevelCompare command)
		{
			Result result = new Result();
			BuildingData buildingData = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int cityIndex = 0;
				int buildingIndex = 0;

				int level = 0;

				string compare = command.compare;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.city_index, out cityIndex);
				int.TryParse(command.building_index, out buildingIndex);

				int.TryParse(command.level, out level);

				foreach(BuildingData data in list)
				{
					if(data.city_index == cityIndex && data.building_index == buildingIndex && cityIndex > 0 && buildingIndex > 0)
					{
						buildingData = data;
						break;
					}
				}

				// Without a matching building the check fails whatever the comparison; otherwise
				// the command's level is compared with the building's, so least with level 3
				// passes for a building at level 4.
				if(buildingData != null)
				{
					success = compareCheck(compare, level, buildingData.level);
				}
				else
				{
					success = false;
				}

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}
		#endregion

		#region score
		private Result ScoreCompare(List<ScoreData> list, ScoreCompare command)
		{
			Result result = new Result();
			ScoreData scoreData = null;

			try
			{
				result.reason = "[STRING_NOT_FOUND]";

				bool success = false;

				int scoreIndex = 0;
				int score = 0;
				string compare = command.compare;

				string reason = !string.Empty.Equals(command.reason) ? command.reason : "[STRING_NOT_FOUND]";

				int.TryParse(command.score_index, out scoreIndex);
				int.TryParse(command.score, out score);

				foreach(ScoreData data in list)
				{
					// No positive-index guard here, so an unparsable score_index of 0 can match an
					// entry whose score_index is 0.
					if(data.score_index == scoreIndex)
					{
						scoreData = data;
						break;
					}
				}

				// A missing score counts as 0: most with score 10 passes and least with score 10
				// fails.
				if(scoreData != null)
				{
					success = compareCheck(compare, score, scoreData.score);
				}
				else
				{
					success = compareCheck(compare, score, 0);
				}

				result.success = success;
				result.reason = reason;
			}
			catch(Exception e)
			{
				result.success = false;
			}

			return result;
		}
		#endregion
	}
}
