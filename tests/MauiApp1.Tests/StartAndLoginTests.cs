/*
 * Checks which page the app opens from saved login preferences and what a login stores or refuses.
 * Session runs one test at a time over shared Preferences, and start: false lets a test set them
 * before the app reads them.
 */
using Microsoft.Maui.Storage;

namespace MauiApp1.Tests;

public class StartAndLoginTests
{
    /// <summary>
    /// Logged out opens LoginPage whatever the role, and an unknown role such as guest also opens
    /// LoginPage.
    /// </summary>
    [Theory]
    [InlineData(false, "client", "=== LoginPage")]
    [InlineData(true, "engg", "=== enggDashboard")]
    [InlineData(true, "client", "=== ClientMainPage")]
    [InlineData(true, "admin", "=== AdminDashboard")]
    [InlineData(true, "guest", "=== LoginPage")]
    public void Start_OpensThePageOfTheSavedLogin(bool loggedIn, string role, string page)
    {
        using var session = new Session(start: false);
        Preferences.Set("IsLoggedIn", loggedIn);
        Preferences.Set("UserRole", role);

        Assert.StartsWith(page, session.Start());
    }

    [Fact]
    public void LogIn_SavesTheUserAndOpensTheRoleDashboard()
    {
        using var session = new Session().WithClient();

        var screen = session.LogIn("asha@acme.in", "pw1");

        Assert.StartsWith("=== ClientMainPage", screen);
        Assert.True(Preferences.Get("IsLoggedIn", false));
        // The user id is saved as the string 10, and a non-empty token is also stored.
        Assert.Equal(("Asha", "client", "asha@acme.in", "9876543210", "10"),
            (Preferences.Get("UserName", ""), Preferences.Get("UserRole", ""), Preferences.Get("Email", ""), Preferences.Get("Mobile", ""), Preferences.Get("Id", "")));
        Assert.NotEqual("", Preferences.Get("UserToken", ""));
    }

    [Theory]
    [InlineData("asha@acme.in", "", "Please enter both email and password.")]
    [InlineData("asha@acme.in", "wrong", "Login failed. Please check credentials.")]
    [InlineData("guest@acme.in", "pw2", "Invalid role. Please contact support.")]
    public void LogIn_Refused_SaysWhy(string email, string password, string message)
    {
        using var session = new Session().WithClient();
        // A user with role guest passes the credential check, so the role rule alone refuses him.
        session.Store.Users.Add(new ServiceApi.User(11, "guest@acme.in", "guest", "Guest", "1", 1) { Password = "pw2" });

        // The empty-password case types only the email and taps Login.
        var screen = password == "" ? session.Do($"type EmailEntry {email}", "tap Login") : session.LogIn(email, password);

        Assert.StartsWith("=== LoginPage", screen);
        Assert.Contains($"Label ResultLabel: {message}", screen);
    }
}
