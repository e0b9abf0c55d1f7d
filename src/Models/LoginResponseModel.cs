/*
 * Models the login response: the outer object carries a token beside a Data string whose inner
 * JSON holds a Table list of user records with id, email, password, role and contact fields.
 */
namespace MauiApp1.Models
{
    public class UserLoginResult
    {
        public int Id { set; get; }
        public string Email { set; get; }
        public string Password { set; get; }
        public string Role { set; get; }
        public string Conpersonname { get; set; }
        public string Contactpernumber { set; get; }
        public string token { set; get; }
    }

    public class ApiResponse
    {
        public  List<UserLoginResult> Table { get; set; }
    }

    public class OuterResponse
    {
        public string Data { get; set; } // inner serialized JSON
        public string token { get; set; }
    }


}
