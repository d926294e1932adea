/*
 * Localized string row found by string_index and name, with ko, en and jp columns.
 */
namespace Model
{
    public class StringData
    {
        public int string_index {get;set;}
        public string name {get;set;}
        public string ko {get;set;}
        public string en {get;set;}
        public string jp {get;set;}
    }
}
