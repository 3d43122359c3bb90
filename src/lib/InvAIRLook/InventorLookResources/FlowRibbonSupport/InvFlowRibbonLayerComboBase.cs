/*
 * Base class for layer combos that get their contents from a host. On each idle update it asks the
 * subclass for a LayerState snapshot and, when that snapshot says an update is needed, rebuilds
 * the whole item list from it and applies the selected index. Toggling, applying edits and the
 * update check go through protected hooks, so subclasses supply only the host calls.
 */
using Autodesk.Windows;
using Autodesk.Inventor.InvAIRLookResources.Util;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public abstract class InvFlowRibbonLayerComboBase : InvFlowRibbonImageCombo
    {
        #region Layer State Data

        /// <summary>
        /// Filled by _GetLayerStateCore: Items lists the rows in display order, and SelectedItem is
        /// an index into them, with -1 for no selection.
        /// </summary>
        protected class LayerState
        {
            public class ItemData
            {
                public string Name;
                public System.Windows.Media.Color Color;
                public bool IsVisible;
                public bool IsRealLayer;
                /// <summary>
                /// A GDI bitmap handle, or IntPtr.Zero for no image; AddNewItem deletes the handle
                /// after converting it.
                /// </summary>
                public System.IntPtr Image;
            }

            public bool NeedsUpdate;
            public int SelectedItem;
            public ItemData[] Items;
        }

        protected abstract void _ToggleLayerVisibilityCore(InvFlowRibbonLayerComboItem item);
        protected abstract void _ApplyEditsCore();
        protected abstract void _GetLayerStateCore(LayerState state);

        #endregion

        protected override void _DoIdleUpdateContent()
        {
            int nSelectIndex = -1;

            // These defaults ask for a rebuild with no items and no selection, so a core that
            // fills nothing empties the list.
            var updateState = new LayerState()
            {
                NeedsUpdate = true,
                SelectedItem = -1,
                Items = new LayerState.ItemData[0]
            };

            _GetLayerState(updateState);
            nSelectIndex = updateState.SelectedItem;

            // When no update is needed, the existing items and selection stay, and the returned
            // index is ignored.
            if (updateState.NeedsUpdate == true)
            {
                Items.Clear();
                foreach (var itemData in updateState.Items)
                {
                    AddNewItem(itemData);
                }
                // An index outside the rebuilt list, including -1, clears the selection.
                SetCurSel(nSelectIndex);
            }
        }

        protected void _GetLayerState(LayerState state)
        {
            _GetLayerStateCore(state);
        }

        protected void AddNewItem(LayerState.ItemData itemData)
        {
            // Every item takes the combo's ItemUID as its Id.
            var item = new InvFlowRibbonLayerComboItem(this)
            {
                Name = itemData.Name,
                IsLayerVisible = itemData.IsVisible,
                LayerColor = itemData.Color,
                IsRealLayer = itemData.IsRealLayer,
                Id = ItemUID
            };
            // The handle is consumed here: it is deleted right after conversion, so the caller
            // must not use or delete it again.
            if(itemData.Image != System.IntPtr.Zero)
            {
                item.Image = InvUtil.GetBitmapSourceFromHBitmap(itemData.Image);
                // Must delete managed bimap or else it "leaks" real bad.
                InvUtil.DeleteGdiObject(itemData.Image);
            }
            InvFlowRibbonUtil.InitializeButton(item, false);
            
            Items.Add(item);
        }

        public void ToggleLayerVisibility(InvFlowRibbonLayerComboItem item)
        {
            _ToggleLayerVisibilityCore(item);
        }

        protected sealed override void ApplyEdits()
        {
            _ApplyEditsCore();
        }

        /// <summary>
        /// Sealed, so subclasses of this base change the check only through _NeedsUpdateCore, which
        /// by default keeps the combo box's own check.
        /// </summary>
        internal sealed override bool NeedsUpdate()
        {
            return _NeedsUpdateCore();
        }

        protected virtual bool _NeedsUpdateCore()
        {
            return base.NeedsUpdate();
        }
    }
}
