/*
 * Notification row keyed by notification_index with name, text, priority, face, link and
 * character_item_index; link is an integer here.
 */
namespace Model
{
    public class NotificationData
    {
        public int notification_index {get;set;}
        public int notification {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int priority {get;set;}
        public int face {get;set;}
        public int link {get;set;}
        public int character_item_index {get;set;}
    }
}
