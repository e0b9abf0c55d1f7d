/*
 * Models a firm dropdown item, Id and Comname, and the two wrappers that EnggUpdateViewModel and
 * FirmNameViewModel unwrap in turn.
 */
namespace MauiApp1.Models
{
    public class FirmName
    {
        public  int Id { get; set; }
        public  string Comname { get; set; }
        }

    public class ApiResponseFirmName
    {
        public List<FirmName> Table { get; set; }
    }
    public class OuterResponseFirmName
    {
        public string Data { get; set; }
    }

}
