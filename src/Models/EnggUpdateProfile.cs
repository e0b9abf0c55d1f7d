/*
 * Holds id and category name records, wrapped in a Table list that arrives as JSON inside the
 * outer Data string.
 */
namespace MauiApp1.Models
{

    public class EnggUpdateProfile
    {
        public int Id { get; set; }
        public string CategoryName { get;set; }
    }

    public class ApiResponseEnggUpdate
    {
        public List<EnggUpdateProfile> Table {  get; set; }
    }
    public class OuterResponseEnggUpdate
    {
        public string Data { get; set; }
    }


}
