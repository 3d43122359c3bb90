/*
 * Serves built-in tooltips. On first use it loads a tooltip root from a packaged XAML resource
 * into a static dictionary keyed by command id, converting each entry through
 * InvRibbonToolTipConverter; later lookups only read that dictionary. Expanded images come from a
 * FileImage next to the executing assembly. SetupImage decodes the PNG stream stored for an item
 * id into the tooltip and returns false whenever the file, the item or the decode fails.
 */
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Inventor.InvAIRLookResources.ToolTip;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Autodesk.Inventor.InvAIRLookResources
{
    class InvDefaultToolTipLoader : IInvToolTipLoader
    {
        /// <summary>
        /// Opened by the first SetupImage. It stays null while opening fails, so every later call
        /// tries again.
        /// </summary>
        FileImage mImageImage;
        const string mImageCompoundFilePath = "ToolTipImage.png";
        const string mToolTipPath = "/InvRibbonUIResources;component/Resources/tooltips.xaml";

        /// <summary>
        /// Shared by all instances and filled once for the process.
        /// </summary>
        static Dictionary<string, RibbonToolTip> mToolTipResourceDictionary;

        public RibbonToolTip GetToolTip(string toolTipKey)
        {
            RibbonToolTip tooltip;
            if (ToolTipResources.TryGetValue(toolTipKey, out tooltip))
                return tooltip;
            return null;
        }

        public bool HasToolTip(string toolTipKey)
        {
            return ToolTipResources.ContainsKey(toolTipKey);
        }

        public bool SetupImage(string itemId, RibbonToolTip tooltip)
        {
            if (mImageImage == null)
            {
                try
                {
                    string currentDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // The path is the folder of the executing assembly joined with the image file
                    // name.
                    mImageImage = new FileImage(Path.GetDirectoryName(currentDirectory) + "\\" + mImageCompoundFilePath);
                }
                catch (Exception)
                {
                    // Suppress exception. Some applications don't use Inventor installation folder which makes it impossible to calculate compound file path here.
                    return false;
                }
            }

            try
            {
                // A null stream means the item has no image, and the method falls through to
                // return false.
                Stream memoryImageFile = mImageImage.GetMemoryFile(itemId);
                if (memoryImageFile != null)
                {
                    PngBitmapDecoder decoder = new PngBitmapDecoder(memoryImageFile, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                    // Only the first frame of the PNG is used as the expanded image.
                    BitmapSource source = decoder.Frames[0];
                    tooltip.ExpandedImage = source;

                    return true;
                }
            }
            catch (Exception)
            {
                // Suppress exception
            }
            return false;
        }

        /// <summary>
        /// No stream is kept between calls, so there is nothing to release.
        /// </summary>
        public void Cleanup()
        {
            return;
        }

        static Dictionary<string, RibbonToolTip> ToolTipResources
        {
            get
            {
                // The field is assigned before filling. If Add throws on a duplicate CommandId,
                // later reads return only the entries added before that point.
                if (mToolTipResourceDictionary == null)
                {
                    mToolTipResourceDictionary = new Dictionary<string, RibbonToolTip>();
                    var toolTipRoot = Module.LoadObject<Autodesk.Inventor.InvRibbonUIResources.ToolTip.InvRibbonToolTipRoot>(mToolTipPath);
                    if (toolTipRoot != null)
                    {
                        foreach (Autodesk.Inventor.InvRibbonUIResources.ToolTip.InvRibbonToolTip tt in toolTipRoot.Items)
                        {
                            mToolTipResourceDictionary.Add(tt.CommandId, InvRibbonToolTipConverter.Convert(tt));
                        }
                    }
                }
                return mToolTipResourceDictionary;
            }
        }
    }
}
