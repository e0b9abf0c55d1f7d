/*
 * Shapes the complaint category response: an outer Data string whose inner JSON holds a Table list
 * of category id and name pairs.
 */
namespace MauiApp1.Models
{
    public class ComplaintCategory
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
    }
    public class ApiResponseCategory
    {
        public List<ComplaintCategory> Table { get; set; }
    }

    public class OuterResponseCategory
    {
        public string Data { get; set; } // inner serialized JSON string
    }

}
