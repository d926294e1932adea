/*
 * Scene row: scene_index and a property index, with data and parameters kept as strings.
 */
namespace Model
{
    public class SceneData
    {
        public int scene_index {get;set;}
        public int scene_property_index {get;set;}
        public string data {get;set;}
        public string parameters {get;set;}
    }
}
