/*
 * Row returned by Cache.AreaTeam.GetData, which matches on area_team_index; prob is a float.
 */
namespace Model
{
    public class AreaTeamData
    {
        public int area_team_index {get;set;}
        public int area_index {get;set;}
        public int team_index {get;set;}
        public float prob {get;set;}
        public int reward_set {get;set;}
    }
}
