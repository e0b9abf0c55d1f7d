namespace MauiApp1.Services
{
    // The ServiceDesk API's base address: SERVICEDESK_API, else the production host.
    public static class ApiConfig
    {
        public static string BaseUrl => Environment.GetEnvironmentVariable("SERVICEDESK_API") ?? "https://complaints.example";
    }
}
