/*
 * Holds a complaint's rating and remarks, plus a Table list wrapper and an outer type whose Data
 * string carries that wrapper as JSON.
 */
namespace MauiApp1.Models
{
    public class ComplaintFeedback
    {
        public string ComplaintId { get; set; }
        public double rating { get; set; }
        public string Remarks { get; set; }

    }

    public class ApiResponseComplaintFeedback
    {
        public List<ComplaintFeedback> Table { get; set; }
    }

    public class OuterResponseComplaintFeedback
    {
        public string Data { get; set; } // inner serialized JSON string
    }



}
