// Stand-in for the ServiceDesk REST API server (and its sign-in side): the endpoints the app calls, under the
// app's own paths, query and body names, working on users, companies, categories, stock and complaints kept in memory.
// Lists answer {"data": "<JSON of {\"Table\": [rows]}>"}, other successes {"data": <int>}, refusals a 4xx with a message.
// Start: dotnet run --project stubs/ServiceApi --urls http://127.0.0.1:5080
using System.Text.Json;

ServiceApi.Server.Create(args).Run();

namespace ServiceApi
{
    public record User(int Id, string Email, string Role, string Conpersonname, string Contactpernumber, int FirmId)
    {
        public string Password { get; set; }
        public int? CategoryId { get; set; }
        public int? ProfileFirmId { get; set; }
    }

    public record Firm(int Id, string Comname, string ComAddress);

    public record Category(int CategoryID, string CategoryName);

    public record SubCategory(int SubCategoryID, string SubCategoryName, int CategoryID)
    {
        public int bal { get; set; }
    }

    public record Complaint(int ComplaintID, int CategoryID, int SubCategoryID, string Com_Remarks, DateTime CreatedDate, int UserID, int FirmId)
    {
        public string Com_Status { get; set; } = "Pending";
        public int? EnggId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Rating { get; set; }
        public string FeedbackRemarks { get; set; }
    }

    public record Login(string email, string passowrd);
    public record NewPassword(string CleintID, string CPassword);
    public record NewClient(string FirstName, string LastName, string CompanyName, string CompanyAddress, string FullName, string ContactNo, string Email, string Password);
    public record NewComplaint(int CategoryID, int SubCategoryID, string Description, string CreatedBy);
    public record IssueStock(int Id, int IssueQuantity, double Latitude, double Longitude, int EnggId, int ComplaintID);
    public record Feedback(int ComplaintId, double rating, string Remarks);

    // The server's data, seeded with the categories the app maps, their stock, one admin and one engineer.
    public class Store
    {
        public List<User> Users { get; } =
        [
            new(1, "admin@servicedesk.test", "admin", "Admin", "9000000001", 0) { Password = "admin123" },
            new(2, "engg@servicedesk.test", "engg", "Engineer", "9000000002", 0) { Password = "engg123" },
        ];
        public List<Firm> Firms { get; } = [];
        public List<Category> Categories { get; } =
            [new(1, "Hardware"), new(2, "Software"), new(3, "Network"), new(9, "Printer"), new(10, "Electrical"), new(11, "Air Conditioner"), new(12, "CCTV")];
        public List<SubCategory> SubCategories { get; } =
        [
            new(1, "General Service", 1) { bal = 10 }, new(3, "Hard Disk", 1) { bal = 5 }, new(6, "OS Install", 2) { bal = 20 },
            new(7, "Router", 3) { bal = 4 }, new(14, "Toner", 9) { bal = 8 }, new(15, "Wiring", 10) { bal = 30 },
            new(16, "Gas Refill", 11) { bal = 6 }, new(17, "Camera", 12) { bal = 3 },
        ];
        public List<Complaint> Complaints { get; } = [];

        object Row(Complaint c) => new
        {
            c.ComplaintID,
            Comname = Firms.FirstOrDefault(f => f.Id == c.FirmId)?.Comname,
            ComAddress = Firms.FirstOrDefault(f => f.Id == c.FirmId)?.ComAddress,
            SubCategoryName = SubCategories.First(s => s.SubCategoryID == c.SubCategoryID).SubCategoryName,
            c.Com_Remarks,
            c.CreatedDate,
            c.Com_Status,
            CategoryName = Categories.First(k => k.CategoryID == c.CategoryID).CategoryName,
            EnggName = Users.FirstOrDefault(u => u.Id == c.EnggId)?.Conpersonname,
            c.UserID,
        };

        public IEnumerable<object> Rows(Func<Complaint, bool> which) => Complaints.Where(which).Select(Row).ToList();
    }

    public static class Server
    {
        static IResult Table(IEnumerable<object> rows, string token = null) =>
            Results.Json(new { data = JsonSerializer.Serialize(new { Table = rows }), token });

        static IResult Data(int value) => Results.Json(new { data = value });

        static IResult Refuse(int status, string message) => Results.Text(message, statusCode: status);

        public static WebApplication Create(string[] args, Store store = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            store ??= new Store();
            var api = app.MapGroup("/API").AddEndpointFilter(async (context, next) => { lock (store) return next(context).AsTask().Result; });

            api.MapPost("GetLoginAuth", (Login login) =>
                store.Users.FirstOrDefault(u => u.Email == login.email && u.Password == login.passowrd) is { } user
                    ? Table([user], Guid.NewGuid().ToString("N"))
                    : Refuse(401, "Wrong e-mail or password."));

            api.MapPost("InesrtClientLogin", (NewClient client) =>
            {
                if (store.Users.Any(u => u.Email == client.Email))
                    return Refuse(409, $"The e-mail {client.Email} is taken.");
                var firm = new Firm(store.Firms.Count + 1, client.CompanyName, client.CompanyAddress);
                var user = new User(store.Users.Max(u => u.Id) + 1, client.Email, "client", client.FullName, client.ContactNo, firm.Id) { Password = client.Password };
                store.Firms.Add(firm);
                store.Users.Add(user);
                return Data(user.Id);
            });

            api.MapPost("UpdateClientLogin", (NewPassword password) =>
            {
                if (store.Users.FirstOrDefault(u => u.Id.ToString() == password.CleintID) is not { } user)
                    return Refuse(404, $"No user {password.CleintID}.");
                user.Password = password.CPassword;
                return Data(user.Id);
            });

            api.MapGet("BindComplaintCategory", () => Table(store.Categories));
            api.MapGet("BindComplaintSubCategory", (string CategoryName) =>
                Table(store.SubCategories.Where(s => store.Categories.Any(c => c.CategoryID == s.CategoryID && c.CategoryName == CategoryName))));
            api.MapGet("GetAllComplaintSubCategory", () => Table(store.SubCategories));
            api.MapGet("GetSubCategoryBalance", (int SubCategoryID) => Table(store.SubCategories.Where(s => s.SubCategoryID == SubCategoryID)));
            api.MapGet("GetFirmDropdown", () => Table(store.Firms));

            api.MapPost("SaveClientComplaint", (NewComplaint complaint) =>
            {
                if (store.Users.FirstOrDefault(u => u.Id.ToString() == complaint.CreatedBy) is not { } user)
                    return Refuse(404, $"No user {complaint.CreatedBy}.");
                var saved = new Complaint(store.Complaints.Count + 1, complaint.CategoryID, complaint.SubCategoryID, complaint.Description, DateTime.Now, user.Id, user.FirmId);
                store.Complaints.Add(saved);
                return Data(saved.ComplaintID);
            });

            api.MapGet("BindComplaintInfo", (int UserID) => Table(store.Rows(c => c.UserID == UserID)));
            api.MapGet("BindPendingComplaintGrid", () => Table(store.Rows(c => c.Com_Status is "Pending" or "In Progress")));
            api.MapGet("BindSolvedComplaintforFeedback", (int UserID) => Table(store.Rows(c => c.UserID == UserID && c.Com_Status == "Solved")));
            api.MapGet("GetEnggInProgressComplaint", (int Id) => Table(store.Rows(c => c.EnggId == Id && c.Com_Status == "In Progress")));
            api.MapGet("GetEnggAcceptComplaint", (int Id) =>
            {
                var engg = store.Users.FirstOrDefault(u => u.Id == Id);
                return Table(store.Rows(c => c.Com_Status == "Pending"
                    && (engg?.CategoryId == null || engg.CategoryId == c.CategoryID)
                    && (engg?.ProfileFirmId == null || engg.ProfileFirmId == c.FirmId)));
            });

            api.MapGet("AcceptComplaint", (int ComplaintID, int EnggID) =>
            {
                if (store.Complaints.FirstOrDefault(c => c.ComplaintID == ComplaintID) is not { } complaint)
                    return Refuse(404, $"No complaint {ComplaintID}.");
                if (complaint.Com_Status != "Pending")
                    return Refuse(409, $"Complaint {ComplaintID} is {complaint.Com_Status}, no longer Pending.");
                complaint.EnggId = EnggID;
                complaint.Com_Status = "In Progress";
                return Data(ComplaintID);
            });

            api.MapGet("UpdateEnggProfile", (int EnggID, int CategoryID, int FirmID) =>
            {
                if (store.Users.FirstOrDefault(u => u.Id == EnggID) is not { } engg)
                    return Refuse(404, $"No engineer {EnggID}.");
                engg.CategoryId = CategoryID;
                engg.ProfileFirmId = FirmID == 0 ? null : FirmID;
                return Table([new { engg.Id, store.Categories.FirstOrDefault(c => c.CategoryID == CategoryID)?.CategoryName }]);
            });

            api.MapPost("InsertIssueStock", (List<IssueStock> issues) =>
            {
                if (issues.Count == 0)
                    return Refuse(400, "No stock to issue.");
                foreach (var issue in issues)
                {
                    var stock = store.SubCategories.FirstOrDefault(s => s.SubCategoryID == issue.Id);
                    if (stock == null)
                        return Refuse(400, $"Unknown stock type {issue.Id}.");
                    if (issues.Where(i => i.Id == issue.Id).Sum(i => i.IssueQuantity) > stock.bal)
                        return Refuse(400, $"{stock.SubCategoryName}: only {stock.bal} in stock.");
                }
                if (store.Complaints.FirstOrDefault(c => c.ComplaintID == issues[0].ComplaintID) is not { } complaint)
                    return Refuse(404, $"No complaint {issues[0].ComplaintID}.");
                foreach (var issue in issues)
                    store.SubCategories.First(s => s.SubCategoryID == issue.Id).bal -= issue.IssueQuantity;
                (complaint.Latitude, complaint.Longitude, complaint.EnggId) = (issues[0].Latitude, issues[0].Longitude, issues[0].EnggId);
                complaint.Com_Status = "Solved";
                return Data(complaint.ComplaintID);
            });

            api.MapPost("SaveComplaintFeedback", (Feedback feedback) =>
            {
                if (store.Complaints.FirstOrDefault(c => c.ComplaintID == feedback.ComplaintId) is not { } complaint)
                    return Refuse(404, $"No complaint {feedback.ComplaintId}.");
                (complaint.Rating, complaint.FeedbackRemarks) = (feedback.rating, feedback.Remarks);
                complaint.Com_Status = "Closed";
                return Data(complaint.ComplaintID);
            });

            return app;
        }
    }
}
