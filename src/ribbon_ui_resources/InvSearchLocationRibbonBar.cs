using System.Windows.Media;

namespace Autodesk.Inventor.InvAIRLookResources
{
    partial class InvSearchLocationRibbonBar
    {
        private bool m_bHighlighted;

        /// <summary>
        /// Colours the title bar of the found item's panel while bHighlight is true; puts back what
        /// PreHighlight saved when it is false.
        /// </summary>
        public override void Highlight(bool bHighlight)
        {
            if (m_panel == null || bHighlight == m_bHighlighted)
                return;

            if (bHighlight)
            {
                m_panel.CustomPanelTitleBarBackground = Brushes.Gold;
                m_panel.IsContextualTabThemeIgnored = true; // otherwise the contextual tab theme hides the brush
            }
            else
            {
                m_panel.CustomPanelTitleBarBackground = m_oldPanelTitleBarBackground;
                m_panel.IsContextualTabThemeIgnored = m_OldIsContextualTabThemeIgnored;
            }
            m_bHighlighted = bHighlight;
        }
    }
}
