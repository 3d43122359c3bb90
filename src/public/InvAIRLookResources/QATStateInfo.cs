namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>QAT State Information</summary>
    internal sealed class QATStateInfo
    {
        /// <summary>Constructor</summary>
        /// <param name="strLoc">QAT location (upper or lower)</param>
        /// <param name="strXml">XML content</param>
        public QATStateInfo(string strLoc, string strXml)
        {
            QATLocation = strLoc;
            QATInnerXml = strXml;
        }

        /// <summary>Gets or sets QAT location</summary>
        public string QATLocation { get; set; }

        /// <summary>Gets or sets XML Inner Content</summary>
        public string QATInnerXml { get; set; }
    }
}
