/*
 * Holds up to four ability effect sets for an item and filters them by the item's level. Each
 * set's required level comes from the cached item model for the item's index.
 */
using System.Collections.Generic;

namespace Packet2
{
    public class CharacterAbilityLevelData
    {
        public CharacterAbilityLevelData()
        {

        }

        public EffectSetData ability1{ get; set; }
        public EffectSetData ability2{ get; set; }
        public EffectSetData ability3{ get; set; }
        public EffectSetData ability4{ get; set; }

        /// <summary>
        /// Looks up the item model by item_index and adds each non-null ability whose required
        /// level is met, in order 1 to 4. For example, at level 10 with required levels 1, 5, 15
        /// and 20, it returns ability1 and ability2.
        /// </summary>
        public List<EffectSetData> GetAbilityList(Packet2.ItemData userItemData)
        {
            Model.ItemData itemModel = Cache.Item.GetData(userItemData.item_index);
            var retList = new List<EffectSetData>();
            if (ability1!= null && userItemData.level >= itemModel.ability1_required_level)
            {
                retList.Add(ability1);
            }
            if (ability2 != null && userItemData.level >= itemModel.ability2_required_level)
            {
                retList.Add(ability2);
            }
            if (ability3 != null && userItemData.level >= itemModel.ability3_required_level)
            {
                retList.Add(ability3);
            }
            if (ability4 != null && userItemData.level >= itemModel.ability4_required_level)
            {
                retList.Add(ability4);
            }
            return retList;
        }

        /// <summary>
        /// Returns ability_level_index of the first unlocked ability whose effect_set_index
        /// matches. It returns 0 when none matches or the matching ability is still locked by
        /// level.
        /// </summary>
        public int GetAbilityLevelIndex(ItemData itemData, int effectSetIndex)
        {
            var abilityArray = GetAbilityList(itemData);
          var  ability =  abilityArray.Find((data) => {
                return data.effect_set_index == effectSetIndex;
            });
          if (ability != null)
          {
              return ability.ability_level_index;
          }

          return 0;
        }
    }
}
