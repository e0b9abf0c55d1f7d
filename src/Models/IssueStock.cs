/*
 * Holds an issue quantity for a complaint along with coordinates, engineer and token fields, plus
 * wrappers in which the outer type carries a token beside the Data string holding the JSON Table
 * list.
 */
namespace MauiApp1.Models
{
    public class IssueStock
    {
        public string Id {  get; set; }
        public int IssueQuantity { get; set; }
        public Double Latitude { get; set; }
        public Double Longitude { get; set; }
        public string EnggId {  get; set; }
        public int ComplaintID { get; set; }
        public string token { get; set; }
}

    public class ApiResponseIssueStock
    {
        public List<IssueStock> Table { get; set; }
    }

    public class OuterResponseIssueStock
    {
        public string Data { get; set; } // inner serialized JSON string
        public string token { get;set; }
    }

}
