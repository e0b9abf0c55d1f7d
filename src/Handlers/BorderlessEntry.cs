/*
 * Defines an Entry subclass that adds no members beyond Entry's own behaviour.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls;

namespace MauiApp1.Handlers
{
    public class BorderlessEntry : Entry
        {
        public BorderlessEntry()
        {
        }

        }
}
