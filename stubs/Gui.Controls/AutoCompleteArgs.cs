// Stand-in for Gui.Controls.AutoComplete.AutoCompleteArgs of the Gui.Controls library (not served):
// the argument an auto-complete box passes to its pattern-changed command; the command fills DataSource
// with the suggestions for Pattern, or sets CancelBinding to show none.
using System.Collections;

namespace Gui.Controls.AutoComplete
{
    public class AutoCompleteArgs
    {
        public AutoCompleteArgs(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; private set; }

        public IEnumerable DataSource { get; set; }

        public bool CancelBinding { get; set; }
    }
}
