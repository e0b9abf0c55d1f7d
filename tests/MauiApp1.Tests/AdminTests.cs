/*
 * Drives the admin role through the shared Session, which runs the service API and the app
 * together with fresh preferences, logs in with the admin account the Store already holds, and
 * checks screens by their text dump. Covers dashboard navigation and logout, the pending-complaint
 * list, and the password change that writes to the Store.
 */
using Microsoft.Maui.Storage;

namespace MauiApp1.Tests;

public class AdminTests
{
    [Fact]
    public void AdminHome_ButtonsLogoutAndBack()
    {
        using var session = new Session();
        var screen = session.LogIn("admin@servicedesk.test", "admin123");
        Assert.Contains("Label WelcomeLabel: Welcome, Admin!", screen);

        // Going back from the dashboard leaves it in place, so the dashboard is the root after
        // login.
        Assert.StartsWith("=== AdminDashboard", session.Do("back"));
        Assert.StartsWith("=== ForwardComplaint", session.Do("tap Forward Complaint"));
        Assert.StartsWith("=== AdminProfileUpdate", session.Do("tap Home", "tap Profile Update"));
        // The #2 suffix picks the second control captioned Logout on the dashboard.
        Assert.StartsWith("=== LoginPage", session.Do("tap Home", "tap Logout#2"));
        // Going back after logout stays on LoginPage, and the saved Id preference is gone.
        Assert.StartsWith("=== LoginPage", session.Do("back"));
        Assert.False(Preferences.ContainsKey("Id"));
    }

    [Fact]
    public void PendingComplaints_ListsEveryUnsolvedComplaint()
    {
        using var session = new Session().WithClient("In Progress");
        session.Store.Complaints.Add(new ServiceApi.Complaint(2, 9, 14, "Toner empty", new DateTime(2026, 12, 1, 9, 30, 0), 10, 1));
        // Complaint 3 is Solved and must not be listed, so the two items are the In Progress
        // complaint 1 from WithClient and the Pending complaint 2.
        session.Store.Complaints.Add(new ServiceApi.Complaint(3, 2, 6, "Done already", DateTime.Now, 10, 1) { Com_Status = "Solved" });
        session.LogIn("admin@servicedesk.test", "admin123");

        var screen = session.Do("tap Forward Complaint");
        Assert.Contains("ListView: 2 items", screen);
        // The expected date is built from the same DateTime through the same interpolation, so the
        // assertion holds under any culture; the row reads number, id, date, firm, subcategory,
        // remarks, status.
        Assert.Contains($"2. 2 | {new DateTime(2026, 12, 1, 9, 30, 0)} | Acme Ltd | Toner | Toner empty | Pending", screen);
        Assert.Contains("Router keeps dropping | In Progress", screen);
    }

    [Fact]
    public void AdminPassword_MustMatch_ThenReturnsToAdminHome()
    {
        using var session = new Session();
        session.LogIn("admin@servicedesk.test", "admin123");
        // Mismatched fields must raise the alert and leave the stored password alone; only the
        // matching retry below changes user 1.
        var screen = session.Do("tap Profile Update", "type EntryPasword root1", "type EntryConfirmPasword root2", "tap Update Password");
        Assert.Contains("Confirm password should be Same.", screen);

        screen = session.Do("tap OK", "type EntryConfirmPasword root1", "tap Update Password");
        Assert.Contains("Your Password update successfully!.", screen);
        Assert.StartsWith("=== AdminDashboard", session.Do("tap OK"));
        Assert.Equal("root1", session.Store.Users.Single(u => u.Id == 1).Password);
    }
}
