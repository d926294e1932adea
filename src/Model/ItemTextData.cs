/*
 * Text row that attaches a category-tagged text to an item_index.
 */
namespace Model
{
    public class ItemTextData
    {
        public int item_text_index {get;set;}
        public int item_index {get;set;}
        public int item_text_category_index {get;set;}
        public string text {get;set;}
    }
}
