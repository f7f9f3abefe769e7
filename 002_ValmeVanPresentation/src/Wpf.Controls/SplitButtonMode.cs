/*
 * Lists three modes, Split, Dropdown and Button, for a split button.
 */
namespace Wpf.Controls
{
    public enum SplitButtonMode
    {
        Split,

        Dropdown,

        Button
    }
}
