/*
 * Subclass of the stock entry handler that adds no behavior.
 */
using Microsoft.Maui.Handlers;

namespace MauiApp1.Platforms.Android
{
    public class MyEntryHandler : Microsoft.Maui.Handlers.EntryHandler
    {
        public MyEntryHandler()
        {
        }
    }
}
