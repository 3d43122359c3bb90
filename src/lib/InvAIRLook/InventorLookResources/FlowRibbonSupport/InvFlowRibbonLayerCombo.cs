/*
 * Connects the generic layer combo to the application through the message dispatcher: applying
 * edits reports that the list has closed, a visibility toggle reports the layer name, and a state
 * query fills a LayerState from parallel arrays returned by UpdateRibbonLayerComboUI.
 */
using Autodesk.Windows;
using Autodesk.Inventor.InvAIRLookResources.Util;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonLayerCombo : InvFlowRibbonLayerComboBase
    {
        protected override void _ApplyEditsCore()
        {
            InvFlowRibbonUtil.MessageDispatcher.OnCloseLayerComboList();
        }

        protected override void _ToggleLayerVisibilityCore(InvFlowRibbonLayerComboItem item)
        {
            InvFlowRibbonUtil.MessageDispatcher.LayerComboVisiblityChanged(item.Name);
        }

        protected override void _GetLayerStateCore(LayerState state)
        {
            string[] names = null;
            bool[] visible = null;
            System.Windows.Media.Color[] color = null;
            bool[] isRealLayer = null;
            System.IntPtr[] bitmaps = null;
            int nCount = -1;
           
            InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonLayerComboUI(
                Id, 
                out state.NeedsUpdate, 
                out nCount, 
                out visible, 
                out color, 
                out names, 
                out isRealLayer, 
                out state.SelectedItem);

            // The array is sized by nCount but filled by walking names, so names may hold no more
            // than nCount entries. The color, visibility and real-layer arrays must each be at
            // least as long as names, and element i of every array describes the same layer.
            state.Items = new LayerState.ItemData[nCount];
            
            int nItemCount = 0;
            foreach (string str in names)
            {
                state.Items[nItemCount] = new LayerState.ItemData
                {
                    Name = str,
                    Color = color[nItemCount],
                    IsVisible = visible[nItemCount],
                    IsRealLayer = isRealLayer[nItemCount],
                    Image = bitmaps == null ? System.IntPtr.Zero : bitmaps[nItemCount],
                };
                nItemCount++;
            }
        }
    }
}
