/*
 * Refreshes the sketch line combo from the host on every idle update, since NeedsUpdate always
 * returns true. The first update of any instance triggers the host's one-time sketch combo
 * initialization. Items arrive as names with optional bitmap handles, possibly over several calls,
 * and the list is rebuilt when the host asks for it; the host's selected index is then applied.
 */
using System;
using Autodesk.Inventor.InvAIRLookResources.Util;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonSketchLineCombo : InvFlowRibbonImageCombo
    {
        /// <summary>
        /// Static, so it is shared by all instances, and DoInitializeSketchCombos runs once for all
        /// of them rather than once per combo.
        /// </summary>
        private static bool _bSketchComboInitialized;

        internal override bool NeedsUpdate()
        {
            return true;
        }

        protected override void _DoIdleUpdateContent()
        {
            if (!_bSketchComboInitialized)
            {
                InvFlowRibbonUtil.MessageDispatcher.DoInitializeSketchCombos();
                _bSketchComboInitialized = true;
            }

            bool bNeedsUpdate = true;
            int nSelectIndex = -1;

            int nTotalItems = 0;

            string[] names = null;
            IntPtr[] bitmaps = null;

            InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonLineComboUI(Id, out bNeedsUpdate, out names, out bitmaps, ref nTotalItems, out nSelectIndex);

            if (bNeedsUpdate == true)
            {
                Items.Clear();
                // The first pass uses the arrays from the call above. Each pass then nulls them,
                // so every later pass fetches a new batch, until the host leaves nTotalItems at 0;
                // one list is built from all the batches.
                do
                {
                    if( bitmaps == null && names == null )
                        InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonLineComboUI(Id, out bNeedsUpdate, out names, out bitmaps, ref nTotalItems, out nSelectIndex);

                    int nItemCount = 0;
                    foreach (string str in names)
                    {
                        InvFlowRibbonComboBoxItem item = new InvFlowRibbonComboBoxItem();
                        if (bitmaps != null)
                        {
                            // Each handle is converted and then deleted, so the host's bitmap
                            // handles are consumed here.
                            item.Image = InvUtil.GetBitmapSourceFromHBitmap(bitmaps[nItemCount]);
                            // Must delete managed bimap or else it "leaks" real bad.
                            InvUtil.DeleteGdiObject(bitmaps[nItemCount]);
                        }
                        item.Name = str;
                        item.Id = ItemUID;
                        InvFlowRibbonUtil.InitializeButton(item, false);

                        Items.Add(item);
                        nItemCount++;
                    }
                    bNeedsUpdate = true;
                    names = null;
                    bitmaps = null;
                } while (nTotalItems != 0);

                SetCurSel(nSelectIndex);
            }

            // Applied even when the list was not rebuilt, so the selection follows the host; -1
            // leaves the current selection as it is.
            if (nSelectIndex != -1)
            {
                SetCurSel(nSelectIndex);
            }
        }
    }
}
