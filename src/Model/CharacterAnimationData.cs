/*
 * Animation row keyed by character_animation_index; damage_rate and add_damage_rate are strings,
 * and eight integer effect slots cover ground, head, body, both weapons, shadow, object and
 * projectile.
 */
namespace Model
{
     public class CharacterAnimationData
    {
        public int character_animation_index {get;set;}
        public string name {get;set;}
        public string damage_rate {get;set;}
        public string add_damage_rate {get;set;}
        public int ground_effect {get;set;}
        public int head_effect {get;set;}
        public int body_effect {get;set;}
        public int weapon_left_effect {get;set;}
        public int weapon_right_effect {get;set;}
        public int shadow_effect {get;set;}
        public int obj_effect {get;set;}
        public int proj_effect {get;set;}
    }
}
