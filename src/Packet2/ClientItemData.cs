/*
 * A client-side item that carries master data, per-user variable data, precomputed totals, four
 * equipment slots and the summed equipment damage and health on top of the ItemData fields.
 */
namespace Packet2
{
	public class ClientItemData : ItemData
	{
		public ClientItemData(){}

        public Model.ItemData baseData { get; set; }

        public Packet.BaseItemData variableData { get; set; }

        public int forces { get; set; }

        public int total_damage { get; set; }

        public int total_defense { get; set; }

        public int total_mental { get; set; }

        public int total_leadership { get; set; }

        public int total_power { get; set; }

        public int total_speed { get; set; }

        public int total_resistance { get; set; }

        public int total_dexterity { get; set; }

        public int total_health { get; set; }

        public ItemData equip1_data { get; set; }

        public ItemData equip2_data { get; set; }

        public ItemData equip3_data { get; set; }

        public ItemData equip4_data { get; set; }

        public int equipDamage { get; set; }

        public int equipHealth { get; set; }
	}
}
