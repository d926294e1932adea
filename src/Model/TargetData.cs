/*
 * Target row: target_index, name, forces and sort strings, and an integer count.
 */
namespace Model
{
    public class TargetData
    {
        public int target_index {get;set;}
        public string name {get;set;}
        public string forces {get;set;}
        public string sort {get;set;}
        public int count {get;set;}
    }
}
