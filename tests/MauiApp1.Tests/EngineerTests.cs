/*
 * Drives the engineer role: dashboard navigation and logout, accepting a pending complaint,
 * opening an in-progress one as solved, issuing stock against it, and choosing the category and
 * firm he serves. EngineerWith seeds Asha's complaint 1 (Network / Router) in a given status and
 * logs in as the seeded engineer, id 2. AtComplaintSolved goes on to the ComplaintSolved page.
 * Stock tests check subcategory balances in the Store after submission, with Router (7) starting
 * at 4.
 */
using Microsoft.Maui.Storage;

namespace MauiApp1.Tests;

public class EngineerTests
{
    static Session EngineerWith(string complaintStatus)
    {
        var session = new Session().WithClient(complaintStatus);
        session.LogIn("engg@servicedesk.test", "engg123");
        return session;
    }

    [Fact]
    public void EngineerHome_CardsLogoutAndBack()
    {
        // A null status seeds the client but no complaint.
        using var session = EngineerWith(null);
        Assert.Contains("Label WelcomeLabel: Welcome, Engineer!", session.Screen);

        Assert.StartsWith("=== enggDashboard", session.Do("back"));
        Assert.StartsWith("=== enggReceviedComplaint", session.Do("tap Accept Complaint"));
        Assert.StartsWith("=== enggInProgressComplaint", session.Do("tap Home", "tap Complaint Action"));
        Assert.StartsWith("=== enggProfileUpdate", session.Do("tap Home", "tap Profile Update"));
        Assert.StartsWith("=== LoginPage", session.Do("tap Home", "tap Logout"));
        Assert.StartsWith("=== LoginPage", session.Do("back"));
        // Logout sets IsLoggedIn to false, and back from the login page stays there.
        Assert.False(Preferences.Get("IsLoggedIn", false));
    }

    [Fact]
    public void AcceptComplaint_MovesItToHisInProgressList()
    {
        using var session = EngineerWith("Pending");
        var screen = session.Do("tap Accept Complaint");
        Assert.Contains("1. ID | 1 | CompanyName | Acme Ltd | Address | 12 Park Road | SubCategory | Router | Remarks | Router keeps dropping", screen);

        Assert.Contains("!! Alert Confirmation: Do you want to accept this complaint? [Yes] [No]", session.Do("item 1"));
        Assert.Contains("!! Alert Success: Complaint No. 1 accepted. [OK]", session.Do("tap Yes"));
        Assert.StartsWith("=== enggDashboard", session.Do("tap OK"));
        // Accepting sets the status to In Progress and assigns engineer 2.
        Assert.Equal(("In Progress", 2), (session.Store.Complaints[0].Com_Status, session.Store.Complaints[0].EnggId));

        // The complaint is no longer Pending, so it leaves the accept list and shows up under
        // Complaint Action.
        Assert.Contains("ListView: 0 items", session.Do("tap Accept Complaint"));
        Assert.Contains("1. ID | 1 | CompanyName | Acme Ltd", session.Do("tap Home", "tap Complaint Action"));
    }

    [Fact]
    public void AcceptComplaint_NoLongerPending_IsRefused()
    {
        using var session = EngineerWith("Pending");
        session.Do("tap Accept Complaint", "item 1");
        // The status changes in the Store while the confirmation is open, so the server refuses
        // the accept; after OK the engineer stays on the received list.
        session.Store.Complaints[0].Com_Status = "In Progress";

        var screen = session.Do("tap Yes");
        Assert.Contains("!! Alert Error: Failed to accept the complaint.", screen);
        Assert.Contains("no longer Pending", screen);
        Assert.StartsWith("=== enggReceviedComplaint", session.Do("tap OK"));
    }

    [Fact]
    public void InProgress_Tap_OpensComplaintSolvedForIt()
    {
        using var session = EngineerWith("In Progress");
        session.Do("tap Complaint Action");

        Assert.Contains("Do you want to mark the complaint as 'Solved'? [Yes] [No]", session.Do("item 1"));
        Assert.StartsWith("=== enggComplaintSolved", session.Do("tap Yes"));
        // Choosing Yes stores the complaint id as a string in preferences.
        Assert.Equal("1", Preferences.Get("ComplaintID", ""));
    }

    static Session AtComplaintSolved()
    {
        var session = EngineerWith("In Progress");
        session.Do("tap Complaint Action", "item 1", "tap Yes");
        return session;
    }

    [Fact]
    public void IssueStock_TakesStockAndSolvesTheComplaintWithThePosition()
    {
        using var session = AtComplaintSolved();
        // The location comes from the position Session gives the Phone, 12.5,77.25, which fills
        // both the map address and the label.
        Assert.Contains("WebView MapWebView: https://maps.google.com/maps?q=12.5,77.25&z=15&output=embed\nLabel lblLocation: Latitude: 12.5, Longitude: 77.25", session.Screen);
        var screen = session.Do("pick Select Type Router", "type Enter Stock Quantity 3", "enter Enter Stock Quantity");
        // Pressing enter checks the quantity against the balance on the device: 3 is within
        // Router's 4.
        Assert.Contains("!! Alert Success: Stock quantity accepted: 3. [OK]", screen);

        screen = session.Do("tap OK", "tap Add More");
        Assert.Contains("Button: Remove", screen);
        // The second row added by Add More is addressed with the #2 suffix.
        session.Do("pick Select Type#2 Toner", "type Enter Stock Quantity#2 2");

        Assert.Contains("!! Alert Success: Stock entries inserted successfully! [OK]", session.Do("tap Complaint Submit"));
        Assert.StartsWith("=== enggDashboard", session.Do("tap OK"));
        var complaint = session.Store.Complaints[0];
        Assert.Equal(("Solved", 12.5, 77.25, 2), (complaint.Com_Status, complaint.Latitude, complaint.Longitude, complaint.EnggId));
        // Router 7 goes from 4 to 1 after issuing 3, and Toner 14 ends at 6 after issuing 2; the
        // solved complaint keeps the phone's position and engineer 2.
        Assert.Equal((1, 6), (session.Store.SubCategories.Single(s => s.SubCategoryID == 7).bal, session.Store.SubCategories.Single(s => s.SubCategoryID == 14).bal));
    }

    [Fact]
    public void IssueStock_QuantityRules_AndRemovedRows()
    {
        using var session = AtComplaintSolved();
        session.Do("pick Select Type Router");

        var screen = session.Do("type Enter Stock Quantity 5", "enter Enter Stock Quantity");
        // Router's balance is 4, so 5 is refused when enter is pressed.
        Assert.Contains("!! Alert Invalid Input: Stock quantity cannot exceed the balance (4). [OK]", screen);
        // Dismissing the alert empties the quantity entry.
        Assert.Contains("Entry \"Enter Stock Quantity\":  (", session.Do("tap OK"));
        screen = session.Do("type Enter Stock Quantity two", "enter Enter Stock Quantity");
        Assert.Contains("!! Alert Invalid Input: Please enter a valid numeric stock quantity. [OK]", screen);

        // The quantity 4 goes into the first row, Router; the Camera row gets 2 and is removed
        // before submission.
        session.Do("tap OK", "tap Add More", "pick Select Type#2 Camera", "type Enter Stock Quantity 4");
        Assert.Contains("!! Alert Success: Stock quantity accepted: 4. [OK]", session.Do("enter Enter Stock Quantity"));
        session.Do("tap OK", "type Enter Stock Quantity#2 2");
        // Only the added row has a Remove button, so no Remove remains once it is gone.
        Assert.DoesNotContain("Remove", session.Do("tap Remove"));
        screen = session.Do("type Enter Stock Quantity 5", "tap Complaint Submit");
        // Submission checks every remaining row again, so Router's 5 is refused and the complaint
        // stays In Progress.
        Assert.Contains("!! Alert Invalid Input: Router: enter a whole stock quantity within the balance (4). [OK]", screen);
        Assert.Equal("In Progress", session.Store.Complaints[0].Com_Status);
        session.Do("tap OK", "type Enter Stock Quantity 4", "tap Complaint Submit", "tap OK");
        // Router is drawn down from 4 to 0; subcategory 17 is checked for the Camera row that was
        // removed before submission.
        Assert.Equal((0, 3), (session.Store.SubCategories.Single(s => s.SubCategoryID == 7).bal, session.Store.SubCategories.Single(s => s.SubCategoryID == 17).bal));
    }

    [Fact]
    public void IssueStock_RefusedByTheServer_IsShown()
    {
        using var session = AtComplaintSolved();
        session.Do("pick Select Type Router", "type Enter Stock Quantity 3");
        // The balance drops below the typed 3 without pressing enter, so only the server can
        // refuse, and its reason is appended to the error alert.
        session.Store.SubCategories.Single(s => s.SubCategoryID == 7).bal = 2;

        var screen = session.Do("tap Complaint Submit");
        Assert.Contains("!! Alert Error: Failed to insert stock entries.\nRouter: only 2 in stock.", screen);
        Assert.Equal("In Progress", session.Store.Complaints[0].Com_Status);
    }

    [Fact]
    public void EngineerProfile_ChoosesWhatIsOfferedToHim()
    {
        using var session = EngineerWith("Pending");
        session.Store.Complaints.Add(new ServiceApi.Complaint(2, 9, 14, "Toner empty", DateTime.Now, 10, 1));
        var screen = session.Do("tap Profile Update");
        // Printer is not offered, and only firm Acme Ltd is.
        Assert.Contains("Picker categoryPicker \"Select Category\": Hardware | Software | Network", screen);
        Assert.Contains("Picker firmPicker \"Select Firm\": Acme Ltd", screen);

        Assert.Contains("Label ResultLabel: Please select a category.", session.Do("tap Update Profile"));
        session.Do("pick categoryPicker Printer", "pick firmPicker Acme Ltd");
        var engineer = session.Store.Users.Single(u => u.Id == 2);
        // The engineer is removed from the Store so the update gets the server's No engineer 2
        // error, then put back.
        session.Store.Users.Remove(engineer);
        Assert.Contains("Label ResultLabel: Error: No engineer 2.", session.Do("tap Update Profile"));
        session.Store.Users.Add(engineer);
        Assert.Contains("!! Alert Success: Your profile now serves Printer. [OK]", session.Do("tap Update Profile"));
        Assert.StartsWith("=== enggDashboard", session.Do("tap OK"));

        screen = session.Do("tap Accept Complaint");
        Assert.Contains("ListView: 1 items", screen);
        // After switching to Printer, only complaint 2 is on offer, so complaint 1 (Network) drops
        // out of the accept list.
        Assert.Contains("1. ID | 2 |", screen);
    }
}
