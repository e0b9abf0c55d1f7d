/*
 * Shapes subcategory results: an outer Data string whose inner JSON holds a Table list of
 * subcategories, each with an id and a name.
 */
using System.Collections.Generic;

namespace MauiApp1.Models
{
    public class ComplaintSubCategory
    {
        public int SubCategoryID { get; set; }
        public string SubCategoryName { get; set; }
        /// <summary>
        /// Nullable, so a JSON null stays null instead of becoming 0.
        /// </summary>
        public int? bal { get; set; }
    }
    public class ApiResponseSubCategory
    {
        public List<ComplaintSubCategory> Table { get; set; }
    }
    public class OuterResponseSubCategory
    {
        public string Data { get; set; } // inner serialized JSON string
    }

}
