/*
 * Describes a pending complaint row bound in ForwardComplaintViewModel: ID, creation date,
 * Comname, address, subcategory, remarks and status. The outer Data string holds JSON with a Table
 * list of these, parsed in a second pass.
 */
namespace MauiApp1.Models
{
    public class ForwardComplaint
    {
        public int ComplaintID { get ; set; }
        public DateTime CreatedDate { get; set; }
        public string Comname { get; set; }
        public string ComAddress { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }
        public string Com_Status { get; set; }
    }

    public class ApiResponseForwardComplaint
    {
        public List<ForwardComplaint> Table { get; set; }
    }

    public class OuterResponseForwardComplaint
    {
        public string Data { get; set; } // inner serialized JSON string
    }

    }
