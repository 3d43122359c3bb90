/*
 * A layer row in a layer combo, exposing the layer's visibility, its color and whether it is a
 * real layer; these properties notify bindings only when the value actually changes. The toggle
 * command does not change IsLayerVisible itself. It hands the item to the parent combo, whose
 * ToggleLayerVisibility passes it to the subclass hook, and the new state appears when the combo
 * rebuilds its items from the host.
 */
using Autodesk.Inventor.InvAIRLookResources.MvvmFoundation;
using Autodesk.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonLayerComboItem : InvFlowRibbonComboBoxItem
    {
        /// <summary>
        /// Internal, so items are created only within this assembly and always together with their
        /// owning combo, as AddNewItem does.
        /// </summary>
        internal InvFlowRibbonLayerComboItem(InvFlowRibbonLayerComboBase parent)
        {
            m_parent = parent;
        }

        #region Commands 

        /// <summary>
        /// This command toggles the current layer visibility. 
        /// </summary>
        public ICommand ToggleVisibilityCommand
        {
            // A new RelayCommand is returned on every get.
            get { return new RelayCommand(OnToggleVisibilityCommand); }
        }
        private void OnToggleVisibilityCommand()
        {
            m_parent.ToggleLayerVisibility(this);
        }

        #endregion

        private readonly InvFlowRibbonLayerComboBase m_parent;
        private bool m_bIsRealLayer = true;

        public bool IsLayerVisible
        {
            get { return m_IsLayerVisible; }
            set
            {
                if (m_IsLayerVisible == value)
                    return;

                m_IsLayerVisible = value;
                NotifyPropertyChanged("IsLayerVisible");
            }
        }
        private bool m_IsLayerVisible = true;

        public Color LayerColor
        {
            get { return m_LayerColor; }
            set
            {
                if (m_LayerColor == value)
                    return;

                m_LayerColor = value;
                NotifyPropertyChanged("LayerColor");
            }
        }
        /// <summary>
        /// Black until the combo assigns the layer's color; visibility and the real-layer flag
        /// likewise start as true.
        /// </summary>
        private Color m_LayerColor = Colors.Black;

        public bool IsRealLayer
        {
            get { return m_bIsRealLayer; }
            set
            {
                if (m_bIsRealLayer == value)
                    return;

                m_bIsRealLayer = value;
                NotifyPropertyChanged("IsRealLayer");
            }
        }
    }
}
