/*
 * Reads tooltips straight from a XAML file on disk, for use outside production when that file
 * exists. Every lookup reloads the XML and selects the InvRibbonToolTip element whose CommandId
 * matches the key, so edits to the file appear on the next call. GetToolTip adds the assembly name
 * to the element's default namespace so XamlReader can resolve the type, then converts the result
 * with InvRibbonToolTipConverter. SetupImage reads the element's ExpandedImage attribute, opens
 * that PNG from the image folder, and keeps the stream until the next image or Cleanup.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using Autodesk.Windows;
using Autodesk.Inventor.InvRibbonUIResources.ToolTip;
using Autodesk.Inventor.InvRibbonUIResources;

namespace Autodesk.Inventor.InvAIRLookResources
{
    // Provider for dynamic tooltips
    class InvDynamicToolTipLoader : IInvToolTipLoader
    {
        /// <summary>
        /// This is the namespace the tooltip file declares. The next two strings are the xmlns text
        /// as written in the file and the same text with ";assembly=" and the assembly name added.
        /// </summary>
        static readonly string INVRIBBONTOOLTIP_NAMESPACE = "clr-namespace:" + typeof(InvRibbonToolTip).Namespace;
        static readonly string INVRIBBONTOOLTIP_NAMESPACE_DEFINE = "xmlns=\"" + INVRIBBONTOOLTIP_NAMESPACE + "\"";
        static readonly string INVRIBBONTOOLTIP_NAMESPACE_DEFINE_WITH_ASSEMBLY = "xmlns=\"" + INVRIBBONTOOLTIP_NAMESPACE + ";assembly=" + typeof(InvRibbonToolTip).Assembly.GetName().Name + "\"";

        const string mToolTipFileName = @"R:\AppSupport\AIRLook\InvRibbonUIResources\Resources\tooltips.xaml";
        const string mToolTipImageFolder = @"R:\AppSupport\AIRLook\InvAIRLookToolTipImages\Resources";

        /// <summary>
        /// Caches whether the dynamic tooltip provider is enabled.
        /// It is disabled in production; otherwise it depends on whether the tooltip file exists.
        /// </summary>
        static bool? _IsEnabled = null;

        /// <summary>
        /// Holds the stream opened by the last successful SetupImage. It is disposed before the
        /// next file is opened and by Cleanup.
        /// </summary>
        Stream mImageFileStream;

        internal static bool IsEnabled()
        {
            // Computed on the first call only. Production builds short-circuit to false without
            // touching the file system.
            if (!_IsEnabled.HasValue)
            {
                if (InvFlowRibbonUtil.MessageDispatcher.IsProduction())
                {
                    _IsEnabled = false;
                }
                else
                {
                    try
                    {
                        _IsEnabled = File.Exists(mToolTipFileName);
                    }
                    catch
                    {
                        _IsEnabled = false;
                    }
                }
            }
            return _IsEnabled.Value;
        }

        static XmlNode GetToolTipNode(string toolTipKey)
        {
            var document = new XmlDocument();
            // The file is loaded fresh on every call. A missing or unreadable file throws, and the
            // exception propagates to HasToolTip, GetToolTip and SetupImage.
            document.Load(mToolTipFileName);

            var nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("t", INVRIBBONTOOLTIP_NAMESPACE);

            // For example, the key "AppOpenCmd" gives t:InvRibbonToolTip[@CommandId='AppOpenCmd'],
            // matched among the root's children; only the first match is returned.
            string xpath = String.Format("t:InvRibbonToolTip[@CommandId='{0}']", toolTipKey);
            XmlNode tooltip = document.DocumentElement.SelectSingleNode(xpath, nsmgr);

            return tooltip;
        }

        public bool HasToolTip(string toolTipKey)
        {
            return GetToolTipNode(toolTipKey) != null;
        }

        public RibbonToolTip GetToolTip(string toolTipKey)
        {
            XmlNode tooltip = GetToolTipNode(toolTipKey);
            if (tooltip != null)
            {
                // The as cast yields null when the parsed object is not an InvRibbonToolTip, and
                // the method then returns null.
                var templateObject = XamlReader.Parse(tooltip.OuterXml.Replace(INVRIBBONTOOLTIP_NAMESPACE_DEFINE, INVRIBBONTOOLTIP_NAMESPACE_DEFINE_WITH_ASSEMBLY)) as InvRibbonToolTip;
                if (templateObject != null)
                    return InvRibbonToolTipConverter.Convert(templateObject);
            }
            return null;
        }

        void CloseImageFile()
        {
            if (mImageFileStream != null)
            {
                mImageFileStream.Dispose();
                mImageFileStream = null;
            }
        }

        public bool SetupImage(string itemId, RibbonToolTip tooltip)
        {
            XmlNode tooltipNode = GetToolTipNode(itemId);
            if (tooltipNode != null)
            {
                XmlAttribute attr = tooltipNode.Attributes["ExpandedImage"];
                // A missing attribute gives null, which is handled the same way as an empty value.
                string imageFileName = attr?.Value;
                if (!String.IsNullOrEmpty(imageFileName))
                {
                    // If imageFileName is an absolute path, Path.Combine returns it unchanged and
                    // the image folder is ignored.
                    string imagePath = System.IO.Path.Combine(mToolTipImageFolder, imageFileName);
                    if (File.Exists(imagePath))
                    {
                        // The previous stream is released first, so at most one image file stays
                        // open.
                        CloseImageFile();
                        mImageFileStream = File.OpenRead(imagePath);
                        if (mImageFileStream != null)
                        {
                            PngBitmapDecoder decoder = new PngBitmapDecoder(mImageFileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                            // Only the first frame of the PNG is used.
                            BitmapSource source = decoder.Frames[0];
                            tooltip.ExpandedImage = source;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void Cleanup()
        {
            // Releases the stream opened by the last SetupImage.
            CloseImageFile();
        }
    }
}
