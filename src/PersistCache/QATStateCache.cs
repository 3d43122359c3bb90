namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The saved quick access toolbar of a ribbon. ApplyChanges hands it to InvRibbonPersistMgr,
    //     from which LoadQATFromCachedStates / LoadQAT load it into the toolbar.
    public class QATStateCache : CacheBase
    {
        private string m_qatXml;
        private string m_qatLocation;

        public QATStateCache(string ribbonId)
            : base(ribbonId)
        {
        }

        public void Cache(string qatXml, string qatLocation)
        {
            m_qatXml = qatXml;
            m_qatLocation = qatLocation ?? string.Empty;
        }

        public override void ApplyChanges()
        {
            if (string.IsNullOrEmpty(m_qatXml))
                return;

            InvRibbonPersistMgr.x.UpdateQATState(RibbonId, m_qatLocation, m_qatXml);
        }
    }
}
