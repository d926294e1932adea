/*
 * Attendance item row keyed by month and day that names an item_index.
 */
namespace Model
{
    public class AttendItemData
    {
        public int month {get;set;}
        public int day {get;set;}
        public int item_index {get;set;}
        public string name {get;set;}
    }
}
