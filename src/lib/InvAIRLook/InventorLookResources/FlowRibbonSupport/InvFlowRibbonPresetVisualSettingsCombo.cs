/*
 * A preset visual settings combo that reports an update as needed on every check, hides item
 * labels in its list after each update, and has a NaN width instead of a fixed one.
 */
namespace Autodesk.Inventor.InvAIRLookResources
{
    using Autodesk.Windows;

    public class InvFlowRibbonPresetVisualSettingsCombo : InvFlowRibbonImageCombo
    {
        public InvFlowRibbonPresetVisualSettingsCombo() : base()
        {
            this.Width = double.NaN;
        }

        internal override bool NeedsUpdate()
        {
            return true;
        }

        protected override void _PostUpdate()
        {
            ShowLabelInList = false;
        }
    }
}
