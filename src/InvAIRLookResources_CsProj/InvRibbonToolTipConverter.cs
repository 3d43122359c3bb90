/*
 * Converts a loaded InvRibbonToolTip into a RibbonToolTip using only its Pro section. The title is
 * copied directly. The description and the expanded content each become a flow document viewer
 * when formatted text exists, otherwise a text block, otherwise null. Viewer styles come from one
 * resource dictionary that is loaded on first need and shared.
 */
using Autodesk.Inventor.InvRibbonUIResources.ToolTip;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.Inventor.InvAIRLookResources
{
    static class InvRibbonToolTipConverter
    {
        static ResourceDictionary mFlowDocumentResource;
        static ResourceDictionary FlowDocumentResource
        {
            get
            {
                // Loaded when formatted content first needs it, then shared by every viewer
                // created afterward.
                if (mFlowDocumentResource == null)
                    mFlowDocumentResource = Module.LoadResourceDirectionary("/InvRibbonUIResources;component/Resources/FlowDocumentResource.xaml");
                return mFlowDocumentResource;
            }
        }

        /// <summary>
        /// Both tt and tt.Pro must be non-null.
        /// </summary>
        internal static RibbonToolTip Convert(InvRibbonToolTip tt)
        {
            RibbonToolTip result = new RibbonToolTip();
            var pro = tt.Pro;

            result.Title = pro.Title;
            result.Content = GenerateToolTipContent(pro.Description, pro.FormattedDescription);
            result.ExpandedContent = GenerateToolTipContent(pro.ExpandedContent, pro.FormattedExpandedContent);
            return result;
        }

        /// <summary>
        /// Formatted text takes precedence over plain text. When the formatted text is null and the
        /// plain text is empty, null is returned and that content slot stays empty.
        /// </summary>
        static object GenerateToolTipContent(string text, FlowDocument formattedText)
        {
            object obj = null;
            if (formattedText != null)
            {
                FlowDocumentScrollViewer resultObj = new FlowDocumentScrollViewer();
                resultObj.Resources = FlowDocumentResource;
                resultObj.Document = formattedText;
                obj = resultObj;
            }
            else if (!string.IsNullOrEmpty(text))
            {
                TextBlock resultObj = new TextBlock();
                resultObj.Text = text;
                obj = resultObj;
            }
            return obj;
        }
    }
}
