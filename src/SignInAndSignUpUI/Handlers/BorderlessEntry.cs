/*
 * Declares an Entry subtype that adds no members of its own, so it behaves exactly like Entry.
 */
using Microsoft.Maui.Controls;

namespace SignInAndSignUpUI.Handlers;

public class BorderlessEntry : Entry
{
    public BorderlessEntry()
    {
    }
}
