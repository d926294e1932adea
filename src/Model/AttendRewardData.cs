/*
 * Four integer fields linking an attend_index and day to items.
 */
namespace Model
{
    public class AttendRewardData
    {
        public int icon_item_index {get;set;}
        public int day {get;set;}
        public int attend_index {get;set;}
        public int item_index {get;set;}
    }
}
