/*
 * Orders scenes within a scenario through scenario_index, sequence and scene_index, plus timing.
 */
namespace Model
{
    public class ScenarioSceneData
    {
        public int scenario_scene_index {get;set;}
        public int scenario_index {get;set;}
        public int sequence {get;set;}
        public int scene_index {get;set;}
        public int timing {get;set;}
    }
}
