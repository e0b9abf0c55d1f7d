/*
 * Describes a complaint record with its ID, category and subcategory names, remarks, creation
 * date, status, engineer name and user ID. The other two types unwrap an outer Data string holding
 * JSON with a Table list of these records.
 */
using System;

namespace MauiApp1.Models
{
    public class ComplaintInformation
    {
        public int ComplaintID { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Com_Status { get; set; }
        public string EnggName { get; set; }

        public int UserID { get; set; }
    }

    public class ApiResponseCleintComplaintInfo
    {
        public List<ComplaintInformation> Table { get; set; }
    }

    public class OuterResponseCleintComplaintInfo
    {
        public string Data { get; set; } // inner serialized JSON string
    }
}
