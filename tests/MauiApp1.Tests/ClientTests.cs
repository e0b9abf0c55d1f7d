/*
 * Exercises the client role end to end: registration with its field rules, the home carousel and
 * navigation, raising complaints, listing them, changing the password and giving feedback on a
 * solved complaint. Most tests seed the Store through WithClient (firm 1 Acme Ltd, client 10 Asha,
 * optional complaint 1) and then change the Store between steps. This shows the app reading server
 * state afresh and relaying server errors in ResultLabel.
 */
using MauiApp1.Client;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace MauiApp1.Tests;

public class ClientTests
{
    /// <summary>
    /// Each step fills one registration field from the login page; the final step types the
    /// password, so slicing it off leaves a form with no password.
    /// </summary>
    static readonly string[] Registration =
    [
        "tap Don't have an account? Register here",
        "type EntryFirstName Ravi", "type EntryLastName Kumar", "type EntryCompanyName Bolt Works",
        "type EntryCompanyAddress 4 Mill Lane", "type EntryContactNo 9123456780",
        "type EntryEmailaddress ravi@bolt.in", "type EntryEmailpassword secret",
    ];

    [Fact]
    public void Register_CreatesTheClientAndOpensClientHome()
    {
        using var session = new Session();

        session.Do(Registration);
        Assert.Contains("!! Alert Success: Your Profile Update successfully. [OK]", session.Do("tap Create New User"));

        Assert.StartsWith("=== ClientMainPage", session.Do("tap OK"));
        var user = session.Store.Users.Single(u => u.Email == "ravi@bolt.in");
        // The contact person name is first and last name joined by a space.
        Assert.Equal(("client", "Ravi Kumar", "9123456780", "secret"), (user.Role, user.Conpersonname, user.Contactpernumber, user.Password));
        // Registration also creates a firm from the company fields, and the new user's FirmId
        // points to it.
        Assert.Contains(session.Store.Firms, f => f.Id == user.FirmId && f.Comname == "Bolt Works" && f.ComAddress == "4 Mill Lane");
    }

    [Fact]
    public void Register_FieldRules()
    {
        using var session = new Session();
        session.Do(Registration[..^1]);

        // Without a password nothing is created, so no user has the client role yet.
        Assert.Contains("Label ResultLabel: Please enter both email and password.", session.Do("tap Create New User"));
        Assert.DoesNotContain(session.Store.Users, u => u.Role == "client");
        // This address belongs to the seeded engineer, so the server refuses the duplicate and its
        // message is shown.
        session.Do("type EntryEmailpassword secret", "type EntryEmailaddress engg@servicedesk.test");
        Assert.Contains("Label ResultLabel: Error: The e-mail engg@servicedesk.test is taken.", session.Do("tap Create New User"));

        var page = (ClientNewProfile)session.Phone.Top;
        var contact = page.FindByName<Entry>("EntryContactNo");
        var email = page.FindByName<Entry>("EntryEmailaddress");
        // The contact entry drops every non-digit as it is typed, so 98-76a5 becomes 98765.
        session.Do("type EntryContactNo 98-76a5");
        Assert.Equal("98765", contact.Text);
        session.Do("type EntryEmailaddress ravi@bolt");
        Assert.Equal(Colors.Red, email.TextColor);
        session.Do("type EntryEmailaddress ravi@bolt.in");
        Assert.Equal(Colors.Black, email.TextColor);
        session.Do($"type EntryEmailaddress {new string('r', 45)}@bolt.in");
        Assert.Equal(Colors.Red, email.TextColor);
    }

    [Fact]
    public void ClientHome_CarouselCardsLogoutAndBack()
    {
        using var session = new Session().WithClient();
        var screen = session.LogIn("asha@acme.in", "pw1");
        Assert.Contains("Label WelcomeLabel: Welcome, Asha!", screen);

        // Position 2 is zero-based, so the third image is centred at full size and its neighbours
        // are drawn at scale 0.8.
        screen = session.Do("swipe carouselView 2");
        Assert.Contains("  3. com_third.png", screen);
        Assert.Contains("  2. scale 0.8 | com_second.png", screen);
        Assert.Contains("  4. scale 0.8 | com_four.png", screen);

        Assert.StartsWith("=== ClientMainPage", session.Do("back"));
        Assert.StartsWith("=== RegisterComplaint", session.Do("tap Create New Complaint"));
        Assert.StartsWith("=== ShowComplaint", session.Do("tap Home", "tap Show Complaint"));
        Assert.StartsWith("=== ClientProfileUpdate", session.Do("tap Home", "tap Update Profile"));
        Assert.StartsWith("=== ClientFeedbackView", session.Do("tap Home", "tap Complaint Feedback View"));
        // Logout clears the UserName preference, and back from the login page stays there.
        Assert.StartsWith("=== LoginPage", session.Do("tap Home", "tap Logout"));
        Assert.StartsWith("=== LoginPage", session.Do("back"));
        Assert.False(Preferences.ContainsKey("UserName"));
    }

    [Fact]
    public void RaiseComplaint_SavesItAndShowsItsNumber()
    {
        using var session = new Session().WithClient();
        session.LogIn("asha@acme.in", "pw1");
        var screen = session.Do("tap Create New Complaint");
        Assert.Contains("Picker categoryPicker \"Select Category\": Hardware | Software | Network | Printer", screen);

        session.Do("pick categoryPicker Hardware", "type descriptionEditor Disk is failing");
        // Picking Hardware loads its subcategories into the page.
        Assert.Equal(["General Service", "Hard Disk"], ((RegisterComplaint)session.Phone.Top).ComplaintSubCategories.Select(s => s.SubCategoryName));
        // The Store starts with no complaints, so the first one gets number 1.
        Assert.Contains("Complaint No. is: 1", session.Do("tap Submit Complaint"));

        Assert.StartsWith("=== ClientMainPage", session.Do("tap OK"));
        var complaint = Assert.Single(session.Store.Complaints);
        // UserID 10 and FirmId 1 come from the logged-in client, and a new complaint starts as
        // Pending.
        Assert.Equal((1, 3, "Disk is failing", 10, 1, "Pending"),
            (complaint.CategoryID, complaint.SubCategoryID, complaint.Com_Remarks, complaint.UserID, complaint.FirmId, complaint.Com_Status));
    }

    [Fact]
    public void RaiseComplaint_MissingInput_IsRefused_AndHomeReturns()
    {
        using var session = new Session().WithClient();
        session.LogIn("asha@acme.in", "pw1");
        session.Do("tap Create New Complaint", "type descriptionEditor Disk is failing");

        Assert.Contains("Label ResultLabel: Please select a category.", session.Do("tap Submit Complaint"));
        // Clearing the description is refused with the message asserted below, before any server
        // call.
        session.Do("pick categoryPicker Printer", "type descriptionEditor");
        Assert.Contains("Label ResultLabel: Please enter both email and password.", session.Do("tap Submit Complaint"));
        // Deleting user 10 from the Store after login makes the server refuse the complaint, and
        // its error reaches ResultLabel.
        session.Store.Users.RemoveAll(u => u.Id == 10);
        Assert.Contains("Label ResultLabel: Error: No user 10.", session.Do("type descriptionEditor Toner empty", "tap Submit Complaint"));
        Assert.Empty(session.Store.Complaints);
        Assert.StartsWith("=== ClientMainPage", session.Do("tap Home"));
    }

    [Fact]
    public void ShowComplaint_ListsOwnComplaintsWithTheirStatus()
    {
        using var session = new Session().WithClient("Pending");
        // Complaint 2 belongs to user 99, so the list holds only Asha's complaint 1.
        session.Store.Complaints.Add(new ServiceApi.Complaint(2, 9, 14, "Someone else's", DateTime.Now, 99, 1));
        session.LogIn("asha@acme.in", "pw1");

        var screen = session.Do("tap Show Complaint");
        Assert.Contains("CollectionView ComplaintList: 1 items", screen);
        Assert.Matches(@"1\. ID \| 1 \| Date \| .+ \| Category \| Network \| Status \| Pending \| Remarks \| Router keeps dropping", screen);

        // The status is changed straight in the Store, and reopening the page shows it, so the
        // list is fetched again on each visit.
        session.Store.Complaints[0].Com_Status = "In Progress";
        Assert.Contains("Status | In Progress", session.Do("tap Home", "tap Show Complaint"));
    }

    [Fact]
    public void ClientPassword_MustMatch_ThenLogsIn()
    {
        using var session = new Session().WithClient();
        session.LogIn("asha@acme.in", "pw1");
        var screen = session.Do("tap Update Profile");
        Assert.Contains("Entry EntryEmailID \"Enter Email\": asha@acme.in", screen);

        // An untouched form is refused with the same mismatch alert.
        Assert.Contains("Confirm password should be Same.", session.Do("tap Update Password"));
        screen = session.Do("tap OK", "type EntryPasword new1", "type EntryConfirmPasword new2", "tap Update Password");
        Assert.Contains("Confirm password should be Same.", screen);
        // The mismatched attempt left the stored password unchanged.
        Assert.Equal("pw1", session.Store.Users.Single(u => u.Id == 10).Password);

        screen = session.Do("tap OK", "type EntryConfirmPasword new1", "tap Update Password");
        Assert.Contains("Your Password update successfully!.", screen);
        Assert.StartsWith("=== ClientMainPage", session.Do("tap OK"));
        session.Do("tap Logout");
        // Logging in with the new password reaching ClientMainPage proves the change reached the
        // server.
        Assert.StartsWith("=== ClientMainPage", session.LogIn("asha@acme.in", "new1"));
    }

    [Fact]
    public void Feedback_ClosesTheSolvedComplaint()
    {
        using var session = new Session().WithClient("Solved");
        session.LogIn("asha@acme.in", "pw1");
        var screen = session.Do("tap Complaint Feedback View");
        Assert.Contains("1. ID | 1 | CompanyName | Acme Ltd | Address | 12 Park Road | SubCategoryID | Router", screen);

        // Item 1 is complaint 1, Solved through WithClient, and tapping it asks before opening the
        // feedback form.
        Assert.Contains("!! Alert Confirmation: Do you want to feedback this complaint [Yes] [No]", session.Do("item 1"));
        screen = session.Do("tap Yes");
        Assert.StartsWith("=== ClientFeedback", screen);
        Assert.Contains("Feedback for Complaint No. 1", screen);

        screen = session.Do("type EntryRating 6", "type EditorRemarks Quick fix", "tap Submit Feedback");
        // A rating of 6 is outside 1 to 5 and is refused first; then empty remarks are refused,
        // and the complaint stays Solved.
        Assert.Contains("Label ResultLabel: Please enter a rating from 1 to 5.", screen);
        screen = session.Do("type EntryRating 4", "type EditorRemarks", "tap Submit Feedback");
        Assert.Contains("Label ResultLabel: Please enter your remarks.", screen);
        Assert.Equal("Solved", session.Store.Complaints[0].Com_Status);

        var complaint = session.Store.Complaints[0];
        // With the complaint gone the server answers No complaint 1; the same object goes back so
        // the final assertions can read it.
        session.Store.Complaints.Clear();
        Assert.Contains("Label ResultLabel: Error: No complaint 1.", session.Do("type EditorRemarks Quick fix", "tap Submit Feedback"));
        session.Store.Complaints.Add(complaint);
        // The form still holds rating 4 and remarks Quick fix, so only the submit is repeated.
        session.Do("tap Submit Feedback");
        Assert.StartsWith("=== ClientMainPage", session.Do("tap OK"));
        Assert.Equal(("Closed", 4.0, "Quick fix"), (complaint.Com_Status, complaint.Rating, complaint.FeedbackRemarks));
        // A Closed complaint drops out of the feedback list.
        Assert.Contains("ListView: 0 items", session.Do("tap Complaint Feedback View"));
    }
}
