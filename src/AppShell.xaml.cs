/*
 * Registers the "RegisterComplaint" route so that Shell navigation by that name opens a
 * RegisterComplaint page.
 */
using MauiApp1.Client;

namespace MauiApp1
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Register routes
            Routing.RegisterRoute("RegisterComplaint", typeof(RegisterComplaint));
        }
    }
}
