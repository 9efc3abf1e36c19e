/*
 * Makes a TextBlock count as a control element for UI Automation by returning a nested
 * TextBlockAutomationPeer subclass whose IsControlElementCore always answers true, overriding
 * whatever the base peer would decide.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DTClient.View.Controls
{
    internal class AutomatableTextBlock : TextBlock
    {
        #region Overrides
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AutomatableTextBlockAutomationPeer(this);
        }
        #endregion Overrides

        private class AutomatableTextBlockAutomationPeer : TextBlockAutomationPeer
        {
            public AutomatableTextBlockAutomationPeer(TextBlock owner)  : base(owner) { }
            protected override bool IsControlElementCore() { return true; }
        }
    }
}
