/*
 * Describes a complaint record with its ID, Comname, address, subcategory and remarks, plus the
 * Table and Data wrapper types that carry a list of them as nested JSON.
 */
namespace MauiApp1.Models
{
    public class EnggAcceptComplaint
    {
        public int ComplaintID { get; set; }
        public string Comname { get; set; }
        public string ComAddress { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }

    }

    public class ApiResponseEnggAcceptComplaint
    {
        public List<EnggAcceptComplaint> Table { get; set; }
    }

    public class OuterResponseEnggAcceptComplaint
    {
        public string Data { get; set; } // inner serialized JSON string
    }

}
