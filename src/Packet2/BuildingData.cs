/*
 * Per-user building record deriving from Result. It holds ids, level, combat stats, cost, phase
 * and position, flags for construction and use, and its times as strings. A new instance always
 * starts with its own Experience object.
 */
using System;


namespace Packet2
{
	/// <summary>UserBuilding
	/// </summary>
	public class BuildingData : Result
	{
		public BuildingData()
		{

		}

        public Char u = 'R';

        public int user_building_index { get; set; }

        public int user_index { get; set; }

        public int building_index { get; set; }

        public int level { get; set; }

        public int dur { get; set; }

        public int damage { get; set; }

        public int defense { get; set; }

        public int speed { get; set; }

        public int dexterity { get; set; }

        public int health { get; set; }

        public int cost { get; set; }

        public string register_time { get; set; }

        public string last_support_time { get; set; }

        public int phase { get; set; }

        public int position { get; set; }

        /// <summary>
        /// These flags arrive as JSON booleans. The string time fields are left unparsed here.
        /// </summary>
        public bool available_construct { get; set; }

        public string expire_support_time { get; set; }

        public bool useable { get; set; }

        public bool extend { get; set; }

        public bool construction_status { get; set; }

        /// <summary>
        /// Created with the record, so a new instance never has a null experience.
        /// </summary>
        public Experience experience = new Experience();
    }
}
