using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The saved layout of a ribbon (tabs, panels and their flags), as FlowRibbonControl.SaveState wrote it.
    public class RibbonStateCache : CacheBase
    {
        private string m_stateXml;

        public RibbonStateCache(string ribbonId)
            : base(ribbonId)
        {
        }

        public void Cache(string stateXml)
        {
            m_stateXml = stateXml;
        }

        public override void ApplyChanges()
        {
            if (string.IsNullOrWhiteSpace(m_stateXml))
                return;

            FlowRibbonControl ribbon = FlowRibbonControl.GetRibbonById(RibbonId);
            if (ribbon != null)
                ribbon.LoadState(m_stateXml);
        }
    }
}
