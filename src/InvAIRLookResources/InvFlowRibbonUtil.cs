/*
 * Sets up, reloads and highlights ribbon items, and writes diagnostic listings of the ribbon
 * commands. An image is resolved from the item's image id: the id attached through InvControls
 * comes first, then the Module.Resources entry keyed by the item Id. That id becomes an icon path
 * chosen by theme and size, and the file is loaded as a BitmapImage. InitButtons walks every tab,
 * panel and row panel, passes each item to InitializeButton and hooks panel events. The events
 * feed HighlightRibbon, which caches a per-control "rendered" flag that those events clear. Static
 * fields are shared by all calls: the current ribbon, tab and panel names and the list-button flag
 * used by both listing paths, the command handler set through MessageDispatcher, and the item
 * waiting for a progressive tooltip.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;   // For CollectionChangedEventArgs
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Autodesk.Inventor.InvAIRLookResources.Util;
using Autodesk.Inventor.InvIntegration;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{	
    /// <summary>
    /// Static-only helper class, so every ribbon and every caller shares the same static state
    /// below.
    /// </summary>
    public class InvFlowRibbonUtil
    {
#region Debug
        /// <summary>
        /// Opened by OutputTable(bool, bool) and closed in its finally block; the other Output
        /// methods write through it and need it open.
        /// </summary>
        private static StreamWriter m_StreamWriter = null;
        /// <summary>
        /// Ribbon, tab and panel names of the node being walked, used as the prefix of listing
        /// lines. OutputTable always sets them; InitButtons sets them only while
        /// s_bOutputCommandTable is true.
        /// </summary>
        private static String s_CurrentRibbon;
        private static String s_CurrentTab;
        private static String s_CurrentPanel;
        /// <summary>
        /// When true, InitializeButton traces every item with an id and InitButtons traces a ribbon
        /// heading. It starts as false.
        /// </summary>
        private static bool s_bOutputCommandTable = false;
        /// <summary>
        /// True while the children of a list button are being listed or initialized, so their lines
        /// show True in the list-button column. It is reset to false afterwards rather than
        /// restored, so a nested list button clears it for the rest of its parent's children.
        /// </summary>
        private static bool s_bInListButton = false;

        /// <summary>
        /// Writes a comma-separated listing of every InvFlowRibbonControl and of the application
        /// menu to a text file. If the file cannot be created it returns without writing anything.
        /// outputTitles adds heading lines and indents data lines; outputForDoc leaves out the icon
        /// column.
        /// </summary>
        public static void OutputTable(bool outputTitles, bool outputForDoc)
        {
            try
            {
                // Example: TEMP set to "D:\Tmp" gives "D:\Tmp\" plus the file name; TEMP unset or
                // empty gives "C:\" plus the file name.
                String sPath = Environment.GetEnvironmentVariable("TEMP");
                if (sPath == null || sPath.Length == 0)
                    sPath = "C:";
                sPath += "\\InventorRibbonData.txt";

                FileInfo fileInfo = new FileInfo(sPath);
                // CreateText replaces any existing file, so each run starts a fresh listing.
                m_StreamWriter = fileInfo.CreateText();
            }
            catch (Exception)
            {
                return;
            }
            
            // The finally block closes the writer even when walking a ribbon throws, but the
            // exception still reaches the caller.
            try
            {
                foreach	(FlowRibbonControl oRibbon in	FlowRibbonControl.Ribbons())	
                {
                    // Ribbons of any other type are skipped.
                    if(oRibbon is InvFlowRibbonControl)
                        OutputTable((InvFlowRibbonControl)oRibbon, outputTitles, outputForDoc);
                }

                // The application menu is listed after all ribbons, so its lines end the file.
                OutputTableAppMenu(outputTitles, outputForDoc);
            }
            finally
            {
                m_StreamWriter.Close();
            }
        }     
        
        /// <summary>
        /// Lists one ribbon tab by tab and panel by panel. This overload uses m_StreamWriter
        /// directly, so it works only while OutputTable(bool, bool) has the writer open.
        /// </summary>
        public static void OutputTable(InvFlowRibbonControl control, bool outputTitles, bool outputForDoc)
        {
            s_CurrentRibbon = control.Id;
            if (outputTitles)
            {
                m_StreamWriter.WriteLine("\n\n\n===========  Ribbon : " + s_CurrentRibbon);
            }
            foreach (RibbonTab oTab in control.Tabs)
            {
	            s_CurrentTab = oTab.Title;
	            if (outputTitles)
                    m_StreamWriter.WriteLine("===> Tab: " + s_CurrentTab); 
                        
	            foreach (RibbonPanel panel in oTab.Panels)
	            {
                    RibbonPanelSource source = panel.Source;
		            RibbonItemCollection items = source.Items;
		            s_CurrentPanel = source.Title;
		            // The per-panel prefix of every data line. With titles on it starts with five
		            // spaces, so data lines sit indented under the panel heading.
		            String outHeader = "";
                    if (outputTitles)
		            {
                        m_StreamWriter.WriteLine("   -->Panel: " + s_CurrentPanel);
			            outHeader += "     ";
		            }
		            // Example: ribbon "R", tab "T" and panel "P" give the prefix "R, T, P, ".
		            outHeader += s_CurrentRibbon + ", " + s_CurrentTab + ", " + s_CurrentPanel + ", ";
                    OutputTableItems(items, outHeader, outputForDoc);
	            }
            }
        }

        /// <summary>
        /// Flattens row panels recursively, so items inside a row are listed with the same panel
        /// prefix. The row panel itself gets no line.
        /// </summary>
        public static void OutputTableItems(RibbonItemCollection items, String header, bool outputForDoc)
        {
	        foreach (RibbonItem item in items)
            {
		        if ( item is RibbonRowPanel)
                    OutputTableItems(((RibbonRowPanel)item).Items, header, outputForDoc);
		        else
                    OutputTableItem(item, header, outputForDoc);
            }
        }

        /// <summary>
        /// Check if a tech pub tool tip is available for the item.
        /// </summary>
        /// <returns> True if a tech pub tool tip is available. False otherwise. </returns>
        private static bool HasTechPubToolTip(RibbonItem item)
        {
            // An id ending in "WrapperCmd" is first mapped to the command it wraps and checked
            // under that name. If that check fails, it falls back to checking the wrapper's own
            // id. Both paths go through the command handler, so MessageDispatcher must be set.
            string cmdName = item.Id;
            if (!string.IsNullOrEmpty(cmdName) && cmdName.EndsWith("WrapperCmd"))
            {
                string wrappedCmd = "";
                MessageDispatcher.GetWrappedCommandName(cmdName, ref wrappedCmd);
                if (!string.IsNullOrEmpty(wrappedCmd) && InvToolTipContentProvider.Provider.HasToolTip(wrappedCmd))
                {
                    return true;
                }
            }

            return InvToolTipContentProvider.Provider.HasToolTip(cmdName);
        }

        /// <summary>
        /// Writes one line for an item that has an id, then descends into the children of a list
        /// button. Columns: prefix, id, wrapped command name, icon info (left out for doc output),
        /// list-button flag, title, ribbon tooltip flag, tech-pub tooltip flag.
        /// </summary>
        public static void OutputTableItem(RibbonItem item, String header, bool outputForDoc)
        {
            String internalName;
            String iconName;
            String commandName;
	        String title;
            String rLong;

	        internalName = item.Id;
	        // Items with a null id produce no line, but the list-button walk below still runs for
	        // them.
	        if (internalName != null)
	        {
                title = item.Text;
                if (title != null)
                {
                    // Carriage returns in multi-line titles would break the line-per-record
                    // layout, so they become spaces.
                    title = title.Replace('\r', ' ');
                }
                else
                {
                    title = "{null}";
                }

                // A null lookup result means the id has no Module.Resources entry, which is
                // reported as a missing internal command name.
                iconName = (String) Module.Resources[internalName];
                if (iconName == null)
                {
                    iconName = "Error_MissingInternalCommandName";
                }
                else if ( Image(item, false) == null)
                {
                    iconName += ": Error_MissingIcon";
                }

                commandName = "";
                MessageDispatcher.GetWrappedCommandName(internalName, ref commandName);

                // When the wrapped name equals the id, the column is left empty, so only real
                // wrappers show a second name.
                if (internalName == commandName)
                {
                    commandName = "";
                }

                rLong = "";

                // Wrapper commands are reported as having no ribbon tooltip even when ToolTip is
                // set, because their help comes from the wrapped command.
                if (item.ToolTip == null || (!String.IsNullOrEmpty(item.Id) && item.Id.EndsWith("WrapperCmd")))
                {
                    rLong += ", NoRibbonToolTip, ";
                }
                else
                {
                    rLong += ", HasRibbonToolTip, ";
                }

                if (HasTechPubToolTip(item))
                {
                    rLong += "HasTechPubToolTip";
                }
                else
                {
                    rLong += "NoTechPubToolTip";
                }

		        if( outputForDoc)
                    m_StreamWriter.WriteLine(header + internalName + ", " + commandName + ", " + s_bInListButton.ToString() + ", " + title + rLong);
		        else
                    m_StreamWriter.WriteLine(header + internalName + ", " + commandName + ", " + iconName + ", " + s_bInListButton.ToString() + ", " + title + rLong);
	        }
	        
            // Children of a list button get the same prefix; the flag set first makes their
            // list-button column read True.
            if( item is RibbonListButton)
	        {
                RibbonListButton  oButton = (RibbonListButton) item;
                s_bInListButton = true;
		        foreach (RibbonItem items in oButton.Items)
		        {
                    OutputTableItem(items, header, outputForDoc);
		        }
                s_bInListButton = false;
	        }
        }
        
        /// <summary>
        /// Lists the application menu's top-level items and their direct children. Deeper levels
        /// are not visited. Every line starts with "AppMenu,," followed by the top-level item's
        /// text.
        /// </summary>
        private static void OutputTableAppMenu(bool outputTitles, bool outputForDoc)
        {
            if (outputTitles)
            {
                m_StreamWriter.WriteLine("\n\n\n===========  App Menu ");
            }
            ApplicationMenu appMenu = ComponentManager.ApplicationMenu;
            // A missing menu or menu content writes a warning line instead of throwing.
            if( appMenu == null || appMenu.MenuContent == null)
            {
                m_StreamWriter.WriteLine("Warning ! NULL App Menu object!");
                return;
            }

            foreach ( RibbonItem oItem in appMenu.MenuContent.Items)
	        {
		        if( oItem is ApplicationMenuItem)
		        {
                    ApplicationMenuItem rootItem = oItem as ApplicationMenuItem;
			        if( rootItem !=	null)
			        {
				        // find the full path
                        String fname = rootItem.LargeImage?.ToString();
				        if(fname != null)
				        {
					        // find the last "\"
					        int slash = fname.LastIndexOf('\\');
					        if(slash == -1)
						        slash = fname.LastIndexOf('/');
					        if(slash != -1)					
						        fname = fname.Substring(slash+1);
				        }
				        // In doc output, a top-level item is written only when its UID is
				        // non-empty, while children are always written. The flag column reads
				        // False for top-level items and True for children.
				        if( outputForDoc)
				        {
                            // Earlier it was outputing every single node.  Now it just outputs the leaf nodes
                            // that have valid UID.
                            if (rootItem.UID != null && rootItem.UID.Length > 0)
                            {
                                m_StreamWriter.WriteLine("AppMenu,," + rootItem.Text.Replace('\r',' ') + "," + rootItem.UID + ",False," + rootItem.Text.Replace('\r',' '));
                            }
				        }
				        else
                            m_StreamWriter.WriteLine("AppMenu,," + rootItem.Text.Replace('\r',' ') + "," + rootItem.UID + ",0," + fname + ",False," + rootItem.Text.Replace('\r',' '));

			            // Only direct children that are ApplicationMenuItem are listed; other item
			            // types are skipped.
			            if (rootItem.Items != null)
			            {
				            foreach ( RibbonItem item in rootItem.Items)
				            {
                                if (item is ApplicationMenuItem)
					            {
                                    ApplicationMenuItem menuItem = item as ApplicationMenuItem;
						            if( menuItem != null)
						            {
							            fname = menuItem.LargeImage?.ToString();
							            if(fname != null)
							            {
								            // find the last "\"
								            int slash = fname.LastIndexOf('\\');
								            if(slash == -1)
									            slash = fname.LastIndexOf('/');
								            if(slash != -1)					
									            fname = fname.Substring(slash+1);
							            }
							            if( outputForDoc)
								                m_StreamWriter.WriteLine("AppMenu,," + rootItem.Text.Replace('\r',' ') + "," + menuItem.UID + ",True," + menuItem.Text.Replace('\r',' '));
							            else
								            m_StreamWriter.WriteLine("AppMenu,," + rootItem.Text.Replace('\r',' ') + "," + menuItem.UID + ",0," + fname + ",True," + menuItem.Text.Replace('\r',' '));
						            }
					            }
				            }
			            }
			        }
		        }
	        }
        }
#endregion  // Debug

        /// <summary>
        /// Traces one item through Trace during InitializeButton, using the current ribbon, tab and
        /// panel names as its prefix. The tooltip text is dropped when it equals the title, to
        /// avoid printing it twice.
        /// </summary>
        private static void _OutputRibbonItem(RibbonItem button)
        {
            String title = button.Text;
            String headerInfo = s_CurrentRibbon + ", " + s_CurrentTab + ", " + s_CurrentPanel + ", ";
            String text = "";
            if (button.ToolTip != null)
            {
                text = button.ToolTip.ToString();
            }

            if (title != null)
            {
                title = title.Replace('\r', ' ');
                // Example: title "Line" and tooltip "Line" give an empty tooltip column; tooltip
                // "Draw a line" would be kept.
                if (title == text)
                {
                    text = "";
                }
            }
            else
            {
                title = "{null}";
            }

            // A null image id is reported as a missing internal command name; an id whose icon
            // file fails to load is reported as a missing icon.
            String icon = GetImageId(button);
            if (icon == null)
            {
                icon = "Error_MissingInternalCommandName";
            }
            else if ( Image(button, false) == null)
            {
                icon += ": Error_MissingIcon";
            }
	        
	        Trace.WriteLine("  ;" + headerInfo + button.Id + ", " + icon + ", " + s_bInListButton.ToString() + ", " + title + ", " + text);
        }

        public static bool OutputCommandTable()
        {
            return s_bOutputCommandTable;
        }

        /// <summary>
        /// Prepares one item. Separators are left alone. Items with an id get their icons, and any
        /// icon still missing becomes the error icon so no button shows blank. Items that already
        /// have Image keep both images as they are. List buttons, combos and lists then get their
        /// own setup, whether or not they have an id.
        /// </summary>
        public static void InitializeButton(RibbonItem button, bool makeLargeImage)
        {
            if (button is RibbonSeparator)
            {
                return;
            }

            if (!string.IsNullOrEmpty(button.Id))
            {
                if (s_bOutputCommandTable)
                {
                    _OutputRibbonItem(button);
                }

                // List buttons are excluded because _InitializeRibbonListButton takes their image
                // from their own id or from their first child.
                if (button.Image == null && !(button is RibbonListButton))
                {
                    _SetupRibbonItemImages(button);
                    if (button.Image == null)
                    {
                        button.Image = ErrorImage(false);
                    }

                    if (button.LargeImage == null)
                    {
                        button.LargeImage = ErrorImage(true);
                    }
                }
            }

            // This runs after the image setup above, so a list button's children are initialized
            // after the button itself.
            if (button is RibbonListButton)
            {
                _InitializeRibbonListButton((RibbonListButton)button);
            }

            if (button is FlowRibbonCombo)
            {
                _SetupFlowRibbonComboWidth((FlowRibbonCombo)button);
            }

            if (button is RibbonList)
            {
                _InitializeRibbonListItems((RibbonList)button);
            }
        }

        /// <summary>
        /// Overwrites both images with whatever Image resolves, which can be null when the icon
        /// file cannot be loaded.
        /// </summary>
        private static void _SetupRibbonItemImages(RibbonItem item)
        {
            // NOTE: Setting the images at initialization is required to avoid slow ribbon item click response.
            // For example, InvThemeManager.InventorTheme property is computed at every ribbon item click
            // because the Inventor engine is not initialized yet. We may fix this slowdown by finding out
            // a better way to determine the Inventor theme instead of the registry.
            item.Image = Image(item, false);
            item.LargeImage = Image(item, true);
        }

        /// <summary>
        /// Only InvFlowRibbonCommandItem entries without an image are set up; other objects in the
        /// list are skipped.
        /// </summary>
        private static void _InitializeRibbonListItems(RibbonList button)
        {
            foreach (object item in button.Items)
            {
                InvFlowRibbonCommandItem commandItem = item as InvFlowRibbonCommandItem;
                if (commandItem != null && commandItem.Image == null)
                {
                    // NOTE: Setting the images at initialization is required to avoid slow ribbon item click response.
                    // For example, InvThemeManager.InventorTheme property is computed at every ribbon item click
                    // because the Inventor engine is not initialized yet. We may fix this slowdown by finding out
                    // a better way to determine the Inventor theme instead of the registry.
                    _SetupRibbonItemImages(commandItem);
                }
            }
        }

        /// <summary>
        /// A negative FlowWidth leaves Width untouched. Example: FlowWidth 120 sets Width to 120,
        /// and -1 changes nothing. Zero is copied.
        /// </summary>
        private static void _SetupFlowRibbonComboWidth(FlowRibbonCombo combo)
        {
            if (combo.FlowWidth >= 0)
            {
                combo.Width = combo.FlowWidth;
            }
        }

        /// <summary>
        /// Set the flow ribbon list button whether to show a drop down for the list buttons or render
        /// them directly. For the case a drop down is rendered:
        ///     User can optionally set a default text, tool tip or image for the list button.
        ///     If no default text, tool tip or icon is set, the first button is used as default button and
        ///     whenever user invokes the list button, the first button command is executed.
        /// </summary>
        private static void _InitializeRibbonListButton(RibbonListButton button)
        {
            // The image of the list button itself is not specified by user
            if (button.Image == null && !button.IsSynchronizedWithCurrentItem)
            {
                // NOTE: Setting the images at initialization is required to avoid slow ribbon item click response.
                // For example, InvThemeManager.InventorTheme property is computed at every ribbon item click
                // because the Inventor engine is not initialized yet. We may fix this slowdown by finding out
                // a better way to determine the Inventor theme instead of the registry.
                _SetupRibbonItemImages(button);
            }

            // Marks the first child that is neither a separator nor a container. InitializeButton
            // runs on that child before its images are copied, so they are already loaded.
            bool bFirstButtonUsedAsDefault = true;
            s_bInListButton = true;
            foreach (RibbonItem item in button.Items)
            {
                // Separators and IInvFlowRibbonItemContainer children are neither initialized here
                // nor considered for the default.
                if (!IsSeparator(item) && !(item is IInvFlowRibbonItemContainer))
                {
                    InitializeButton(item, true);

                    // Set the first button in list as default
                    if (bFirstButtonUsedAsDefault)
                    {
                        bFirstButtonUsedAsDefault = false;
                        // Only a synchronized button copies from the first child. Images are
                        // always overwritten, while text and tooltip are copied only when empty,
                        // so defaults set by the user are kept. On a non-synchronized button the
                        // first child still uses up the flag.
                        if (button.IsSynchronizedWithCurrentItem)
                        {
                            button.Image = item.Image;
                            button.LargeImage = item.LargeImage;

                            if (string.IsNullOrEmpty(button.Text))
                            {
                                button.Text = item.Text;
                            }

                            if (button.ToolTip == null)
                            {
                                button.ToolTip = item.ToolTip;
                            }
                        }
                    }
                }
            }
            // Drop-down events are forwarded to the command handler and do nothing while no
            // handler is set.
            button.DropDownOpened += listButton_DropDownOpened;
            button.DropDownClosed += listButton_DropDownClosed;
            s_bInListButton = false;
        }

        /// <summary>
        /// Sets images across a menu item tree from each item's attached image id, always as the
        /// small icon. Non-menu children are not visited, and items without an attached id keep
        /// their image.
        /// </summary>
        public static void InitializeImage(InvFlowRibbonMenuItem item)
        {
            if (InvControls.GetImageId(item) != null)
            {
                BitmapImage btnImage = new BitmapImage(new Uri(
                    BuildFileIconName(InvControls.GetImageId(item), false),
                    UriKind.Absolute));
                item.Image = btnImage;
            }
            foreach (RibbonItem menuItem in item.Items)
            {
                if (menuItem is InvFlowRibbonMenuItem)
                {
                    InitializeImage((InvFlowRibbonMenuItem)menuItem);
                }
            }
        }

        /// <summary>
        /// Items without a key tip get the first two letters of their text in upper case. Example:
        /// "Sketch" gives "SK". Text shorter than two characters gives an empty key tip. Different
        /// items may get the same tip, because nothing here checks for uniqueness.
        /// </summary>
        public static void InitializeKeyTips(RibbonItemCollection items)
        {
            foreach (RibbonItem item in items)
            {
                if (item != null && string.IsNullOrEmpty(item.KeyTip))
                {
                    item.KeyTip = GenerateKeyTip(item.Text, 2);
                }
            }
        }
        
        /// <summary>
        /// Tabs without a key tip get the first letter of their title in upper case. Example:
        /// "Tools" gives "T".
        /// </summary>
        public static void InitializeKeyTips(Collection<RibbonTab> tabs)
        {
            foreach (RibbonTab tab in tabs)
            {
                if (tab != null && string.IsNullOrEmpty(tab.KeyTip))
                {
                    tab.KeyTip = GenerateKeyTip(tab.Title, 1);
                }
            }
        }

        private static string GenerateKeyTip(string text, int chars)
        {
            String ret = string.Empty;

            // Null or empty text, a negative count, or a count longer than the text all give
            // string.Empty. Example: "A" with 2 gives "".
            if (!string.IsNullOrEmpty(text) && 0 <= chars && chars <= text.Length)
            {
                ret = text.Substring(0, chars);
                // ToUpper uses the current culture.
                ret = ret.ToUpper();
            }

            return ret;
        }

        /// <summary>
        /// True when Module.Resources gives a non-null image id for the command name.
        /// </summary>
        public static bool IsInternalItem(String strInternalCommandName)
        {
            string imageId = (string)Module.Resources[strInternalCommandName];
            return imageId != null;
        }

        /// <summary>
        /// Resolves the icon path for the item in the Normal state and loads it. The result is null
        /// when the file cannot be loaded.
        /// </summary>
        public static BitmapSource Image(RibbonItem item, bool large)
        {
            string fileName = IconFileName(item, large, ImageState.Normal);
            if (fileName != null)
            {
                return Image(fileName);
            }
            return null;
        }

        /// <summary>
        /// Same as above, but for a chosen ImageState; only Pressed changes the file name.
        /// </summary>
        public static BitmapSource Image(RibbonItem item, bool bLarge, ImageState imgState)
        {
            string fileName = IconFileName(item, bLarge, imgState);
            if (fileName != null)
            {
                return Image(fileName);
            }
            return null;
        }

        /// <summary>
        /// Get ribbon item image source by command id.
        /// </summary>
        /// <param name="commandId">Command id.</param>
        /// <param name="bLarge">true to get large image, false to get small image.</param>
        /// <returns>The image source.</returns>
        public static BitmapSource Image(string commandId, bool bLarge, bool bForceUseLightIcon = false)
        {
            // The Module.Resources image is tried first. If the command has no entry or its file
            // fails to load, the image cached by APIRibbonItemImages for that command and size is
            // used.
            BitmapSource retVal = null;

            if (IsImageAvailable(commandId))
            {
                // IsImageAvailable checks for the key only, so a key present with a null value
                // arrives here as null and is turned into the missing-command icon name.
                string iconFileName = IconFileName((string)Module.Resources[commandId], bLarge, ImageState.Normal, bForceUseLightIcon);
                if (iconFileName != null)
                {
                    retVal = Image(iconFileName);
                }
            }

            // Get image from cache
            if (retVal == null)
            {
                retVal = APIRibbonItemImages.GetCachedRibbonImages(commandId, bLarge);
            }

            return retVal;
        }

		/// <summary>
		/// Returns the icon path for a command, or "" if building it throws.
		/// </summary>
		public static string CommandImageFileName(string commandId, bool bLarge)
        {
			try
			{
				return IconFileName((string)Module.Resources[commandId], bLarge, ImageState.Normal);
			}
			catch
			{}
		
			return "";
		}
		
        public static bool IsImageAvailable(String commandId)
        {
            return Module.Resources.Contains(commandId);
        }
        
        /// <summary>
        /// Loads the error icon through the command-id path, so it depends on "Error_MissingIcon"
        /// being a Module.Resources key or on the cache. It is null if neither has it.
        /// </summary>
        public static BitmapSource ErrorImage(bool bLarge)
        {
            return Image("Error_MissingIcon", bLarge);
        }

        /// <summary>
        /// The image id comes from GetImageId, so an attached id wins over the resource entry.
        /// </summary>
        public static string IconFileName(RibbonItem item, bool large, ImageState imgState)
        {
            return IconFileName(GetImageId(item), large, imgState);
        }

        /// <summary>
        /// A null id falls back to the missing-command icon name, and Pressed appends "_Pressed"
        /// before the size suffix. Example: "Save", Pressed and large give the theme path plus
        /// "Save_Pressed_32x32.ico". Every other state gives the Normal name.
        /// </summary>
        private static string IconFileName(string imageId, bool large, ImageState imgState, bool bForceUseLightIcon = false)
        {
            if (imageId == null)
            {
                imageId = "Error_MissingInternalCommandName";
            }

            if (imgState == ImageState.Pressed)
            {
                imageId += "_Pressed";
            }

            return BuildFileIconName(imageId, large, bForceUseLightIcon);
        }

        /// <summary>
        /// Example: "Save", small, dark theme gives the theme image path + "Ribbon/" +
        /// "Save_16x16.ico".
        /// </summary>
        public static string BuildFileIconName(string fileName, bool large, bool bForceUseLightIcon = false)
        {
            string rv = GetRibbonIconPath(fileName, false, bForceUseLightIcon);
            rv += fileName;

            if( large)
                rv += "_32x32.ico";
            else
                rv += "_16x16.ico";
            return rv;
        }

        /// <summary>
        /// For a name that already has its size and extension; only the folder is chosen, and the
        /// name is appended unchanged.
        /// </summary>
        public static string BuildFileIconName(string fileNameWithExt)
        {
            return GetRibbonIconPath(fileNameWithExt, true) + fileNameWithExt;
        }

        /// <summary>
        /// Picks the icon folder. With the light theme and color icons on, names listed in
        /// InvColorImageDictionary use the color-icon resource folder and all others use the light
        /// theme folder. In any other case the theme folder is used, forced to light when
        /// bForceUseLightIcon is true.
        /// </summary>
        public static string GetRibbonIconPath(string fileName, bool bFileNameWithExt, bool bForceUseLightIcon = false)
        {
            // Use color icons if the flag is on and the theme is light theme.
            if (InvThemeManager.Instance.CurrentThemeType == InvThemeType.LightTheme && InvFlowRibbonControl.UseColorIcons())
            {
                //// NOTE: fileName can be a full name with extension (.ico) or without the extension.
                //// When it has the extension, strip it off.
                if (bFileNameWithExt)
                {
                    // The dictionary is keyed without the size suffix, so a full name is cut at
                    // its last underscore. Example: "Save_16x16.ico" is looked up as "Save", and
                    // "A_B_16x16.ico" as "A_B".
                    int iUnderscorePos = fileName.LastIndexOf('_');  // find name cut point
                    if (iUnderscorePos != -1)
                    {
                        fileName = fileName.Substring(0, iUnderscorePos);// strip the _16x16 stuff
                    }
                }

                // Check the dictionary and use the color icon path if it's in the dictionary.
                if (InvColorImageDictionary.Instance.Contains(fileName))
                {
                    return "pack://application:,,,/InvAIRLookColorImages;component/Resources/ColorIcons/";
                }
                else
                {
                    return GetRibbonThemeIconPath(true);
                }
            }

            return GetRibbonThemeIconPath(bForceUseLightIcon);
        }

        /// <summary>
        /// The theme's image root plus the "Ribbon/" subfolder.
        /// </summary>
        public static string GetRibbonThemeIconPath(bool bForceUseLightIcon = false)
        {
            return InvThemeManager.Instance.GetThemeImagePath(bForceUseLightIcon) + "Ribbon/";
        }

        /// <summary>
        /// Loads a bitmap from an absolute URI. OnLoad caching reads the whole image during
        /// EndInit, so nothing holds the source open afterwards. A relative path, a missing file or
        /// a decode error throws inside the try, and the method returns null. The shared
        /// _BitmapCreateOptions applies to every load.
        /// </summary>
        public static BitmapSource Image(string fileFullPath)
        {
            try
            {
                BitmapImage btnImage = new BitmapImage();
                btnImage.BeginInit();
                btnImage.CacheOption = BitmapCacheOption.OnLoad;

                btnImage.CreateOptions = _BitmapCreateOptions;
                btnImage.UriSource = new Uri(fileFullPath, UriKind.Absolute);
                btnImage.EndInit();

                return btnImage;
            }
            catch (Exception)
            {
            }
            return null;
        }

#region Debug button
        /// <summary>
        /// Initializes one ribbon: tab key tips, then the items, collapse image and event hooks of
        /// every panel. The name fields are updated only while the command-table trace is on,
        /// because only that trace reads them.
        /// </summary>
        public static void InitButtons(InvFlowRibbonControl control)
        {
	        s_CurrentRibbon = control.Id;
            if (s_bOutputCommandTable)
            {
                Trace.WriteLine("\n\n\n===========  Ribbon : " + s_CurrentRibbon);
            }

            InitializeKeyTips(control.Tabs);
            foreach (RibbonTab tab in control.Tabs)
            {
                if (s_bOutputCommandTable)
                {
                    s_CurrentTab = tab.Title;
                }

                foreach (RibbonPanel panel in tab.Panels)
                {
                    RibbonPanelSource source = panel.Source;
                    RibbonItemCollection items = null;
                    if (source is FlowRibbonPanelSource)
                    {
                        // Flow panel sources are walked through OriginalItems rather than Items.
                        items = ((FlowRibbonPanelSource)source).OriginalItems;
                    }
                    else
                    {
                        items = source.Items;
                    }

                    if (s_bOutputCommandTable)
                    {
                        s_CurrentPanel = source.Title;
                    }

                    InitButtonsItems(items);

                    // Every panel is checked, including panels whose items end up empty.
                    SetupPanelCollapseImage(control, panel as FlowRibbonPanel);
                    // A visibility change or item change in any panel triggers
                    // HighlightRibbon(true), which clears the rendered flags and highlights the
                    // current ribbon again.
                    panel.IsVisibleChanged += InvalidateHighlightNewDueToPanelIsVisibleChanged;
                    items.CollectionChanged += InvalidateHighlightNewDueToPanelItemsChanged;
                }
            }
        }

        // There are several ways to get the command ID associated with an item:
        //	 1) Originally, it was stored in the Id property for the item, then that was switched it to the Tag property.
        //	 2) FileSave, FileOpen and a couple of others just happened to have the same ID as the command they work with.
        //	 3) List items (such as those in the list button drop down) have no Id.
        // Item.Tag has the Image Id.
        private static string GetImageId(RibbonItem item)
        {
            // A null item has no image id. Otherwise an empty or null attached id counts as
            // absent, and the Module.Resources entry for the item's Id is used instead.
            if (item == null)
            {
                return null;
            }

            string imageId = InvControls.GetImageId(item);

            if (!string.IsNullOrEmpty(imageId))
            {
                return imageId;
            }
            else
            {
                return (string)Module.Resources[item.Id];
            }
        }

        /// <summary>
        /// Key tips are assigned to this collection, row panels included, before its items are
        /// walked; a row panel's own items get theirs in the recursive call.
        /// </summary>
        private static void InitButtonsItems(RibbonItemCollection items)
        {
            InitializeKeyTips(items);

            foreach (RibbonItem item in items)
            {
                if (item is RibbonRowPanel)
                {
                    InitButtonsItems(((RibbonRowPanel)item).Items);
                }
                else
                {
                    // An empty-string tooltip is replaced by null, so it counts as having no
                    // ribbon tooltip.
                    if (item.ToolTip != null && item.ToolTip is string && ((string)item.ToolTip).Length == 0)
                    {
                        item.ToolTip = null;   // To display it as empty in the debug ribbon listing
                    }

                    InitializeButton(item, false);
                }
            }
        }

        /// <summary>
        /// Reload the images of the items of all ribbons.
        /// </summary>
        public static void ReLoadButtonImages()
        {
            foreach (FlowRibbonControl oRibbon in FlowRibbonControl.Ribbons())
            {
                ReLoadButtonImages((InvFlowRibbonControl)oRibbon);
            }
        }

        // Preserve this for debugging.
        // Alt-apps may be in the flowribbon control that we do not care to log.
        // Currently, it is the Add-ins ribbon tab.
        private static void ReLoadButtonImages(InvFlowRibbonControl control)
        {
            foreach (RibbonTab tab in control.Tabs)
            {
                // Tabs titled exactly "Add-Ins" are skipped, using a case-sensitive string
                // comparison.
                if (tab.Title != "Add-Ins")
                {
                    foreach (RibbonPanel panel in tab.Panels)
                    {
                        RibbonItemCollection items = null;
                        // Only an InvFlowRibbonPanelSource is read through OriginalItems here;
                        // other sources use Items.
                        InvFlowRibbonPanelSource invSource = panel.Source as InvFlowRibbonPanelSource;
                        if (invSource != null)
                        {
                            items = invSource.OriginalItems;
                        }
                        else
                        {
                            items = panel.Source.Items;
                        }

                        ReLoadButtonImages(items);
                        SetupPanelCollapseImage(control, panel as FlowRibbonPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens row panels recursively so every leaf item gets its images reloaded.
        /// </summary>
        public static void ReLoadButtonImages(RibbonItemCollection items)
        {
            foreach (RibbonItem item in items)
            {
                if (item is RibbonRowPanel)
                {
                    ReLoadButtonImages(((RibbonRowPanel)item).Items);
                }
                else
                {
                    ReLoadButtonImage(item);
                }
            }
        }

        /// <summary>
        /// Sets a panel's collapsed image from its CollapseImageFileName, a name that includes its
        /// extension. A load failure keeps the current image. A panel with no such name that is
        /// visible but has no items is reflowed instead. A null panel is ignored.
        /// </summary>
        private static void SetupPanelCollapseImage(InvFlowRibbonControl ctrl, FlowRibbonPanel panel)
        {
            // As such, no actual ribbon command exists, but a panel collapse "command" is programmatically created. That is why no entry appears in the command table for those panels.
            if (panel != null && !string.IsNullOrEmpty(panel.CollapseImageFileName))
            {
                BitmapSource image = Image(BuildFileIconName(panel.CollapseImageFileName));
                if (image != null)
                {
                    panel.CollapsedPanelImage = image;
                }
            }
            else if (panel != null)
            {
                // This is a workaround to fix the display issue for the panel title when copying a panel contains
                // only buttons without the corresponding peeling order data in the FBD file to a ribbon that already has panels.
                if (panel.IsVisible && panel.Source.Items.Count == 0)
                {
                    ctrl.ReflowPanel(panel, false);
                }
            }
        }

        /// <summary>
        /// Uses the item's Id as the command id for the fallback lookup.
        /// </summary>
        public static void ReLoadButtonImage(RibbonItem item)
        {
            ReLoadButtonImage(item, item.Id);
        }

        /// <summary>
        /// Reload the image and large image of the item and of its child items.
        /// </summary>
        public static void ReLoadButtonImage(RibbonItem item, String uid)
        {
            // Images built from native handles (InteropBitmap, as InitializeFileNewItem makes) are
            // never replaced. A null uid skips the item's own reload, but its children below are
            // still reloaded.
            ImageSource imageSource = item.Image;
            if (uid != null && !(imageSource is InteropBitmap))
            {
                string imageId = GetImageId(item);
                BitmapSource btnImage = null;
                BitmapSource btnLargeImage = null;

                // Items with an image id reload from it; others fall back to the command-id
                // lookup, which may return a cached image.
                if (imageId != null)
                {
                    btnImage = Image(item, false);
                    btnLargeImage = Image(item, true);
                }
                else
                {
                    btnImage = Image(uid, false);
                    btnLargeImage = Image(uid, true);
                }

                // A failed load leaves the existing image in place instead of clearing it.
                if (btnImage != null)
                {
                    item.Image = btnImage;
                }

                if (btnLargeImage != null)
                {
                    item.LargeImage = btnLargeImage;
                }
            }

            if (item is RibbonListButton)
            {
                RibbonListButton  oButton = item as RibbonListButton;

                // Note that the initial item synchronization is required if IsSynchronizedWithCurrentItem=true
                bool bFirst = true;
                // Children are reloaded before the parent copies from them. A synchronized list
                // button takes both images from the first child in Items, whatever that child's
                // type.
                foreach (RibbonItem current in oButton.Items)
                {
                    ReLoadButtonImage(current);
                    if (bFirst && oButton.IsSynchronizedWithCurrentItem == true)
                    {
                        bFirst = false;
                        item.Image = current.Image;
                        item.LargeImage = current.LargeImage;
                    }
                }
            }


            // Menu items and galleries reload their children recursively, so nested menus are
            // covered.
            if (item is RibbonMenuItem)
            {
                foreach (RibbonItem children in (item as RibbonMenuItem).Items)
                {
                    ReLoadButtonImage(children);
                }
            }

            if (item is RibbonGallery)
            {
                foreach (RibbonItem current in (item as RibbonGallery).Items)
                {
                    ReLoadButtonImage(current);
                }
            }
        }
#endregion // Debug button

#region File New Ribbon Item

        /// <summary>
        /// Sets up a File New item from a type key and two native icon handles. An image found
        /// under "FileNew_" + typeKey in Module.Resources comes first; handles fill only images
        /// still null. Both handles are destroyed here when non-zero, whether used or not, so the
        /// caller must not use or destroy them afterwards.
        /// </summary>
        public static void InitializeFileNewItem(RibbonItem item, String typeKey,
                                                     String text, String uid,
                                                     IntPtr hIcon, IntPtr hLargeIcon)
    	{
            item.Text = text;
            item.Id = uid;

            string iconId = _BuildFileNewIconId(typeKey);
            string bFoundIconID = Module.Resources[iconId] as string;
            // Example: typeKey "X" looks up "FileNew_X"; when found, the value becomes the item's
            // attached image id, so later reloads resolve it through GetImageId.
            if (bFoundIconID != null)
            {
				InvControls.SetImageId(item, bFoundIconID);

                item.Image = Image(item, false);
                item.LargeImage = Image(item, true);
            }

            // Reached when there is no resource entry or the resource icon failed to load; a zero
            // handle leaves the image null.
            if (item.Image == null)
            {
                BitmapSource btnImage = null;
                if (hIcon != IntPtr.Zero)
                {
                    btnImage = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                item.Image = btnImage;
            }
            if (hIcon != IntPtr.Zero)
                InvUtil.DestroyIcon(hIcon);

            if (item.LargeImage == null)
            {
                BitmapSource btnLargeImage = null;
                if (hLargeIcon != IntPtr.Zero)
                {
                    btnLargeImage = Imaging.CreateBitmapSourceFromHIcon(hLargeIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                item.LargeImage = btnLargeImage;
            }
            if (hLargeIcon != IntPtr.Zero)
                InvUtil.DestroyIcon(hLargeIcon);
	    }

        /// <summary>
        /// Example: "Part" gives "FileNew_Part".
        /// </summary>
        private static String _BuildFileNewIconId(String typeKey)
        {
            return "FileNew_" + typeKey;
        }
#endregion  // File New Ribbon Item

        /// <summary>
        /// Item waiting for progressive tooltip content. OnProgressiveToolTipOpened sets it, and
        /// the next SetToolTipProperties or SetToolTipPropertiesUri call fills it and clears it.
        /// Only one item can wait at a time; a later open replaces an earlier one.
        /// </summary>
        private static RibbonItem mItemToShowProgressiveToolTip = null;

        /// <summary>
        /// Without a command handler nothing is recorded and false is returned; otherwise the
        /// handler's answer for the item's id is returned.
        /// </summary>
        public static bool OnProgressiveToolTipOpened(RibbonItem ribbonItem)
        {
            if (mCommandHandler != null)
            {
                mItemToShowProgressiveToolTip = ribbonItem;

                return mCommandHandler.OnProgressiveToolTipOpened(ribbonItem.Id);
            }

            return false;
        }

        /// <summary>
        /// Only non-empty strings are assigned, so empty arguments leave the tooltip's defaults in
        /// place.
        /// </summary>
        private static void SetToolTipCommonProperties(RibbonToolTip ribbonToolTip, String strTitle, String strContent, String strShortcut, String strExpandedContent)
        {
            if (ribbonToolTip != null)
            {
                if (!string.IsNullOrEmpty(strTitle))
                {
                    ribbonToolTip.Title = strTitle;
                }
                if (!string.IsNullOrEmpty(strContent))
                {
                    ribbonToolTip.Content = strContent;
                }
                if (!string.IsNullOrEmpty(strShortcut))
                {
                    ribbonToolTip.Shortcut = strShortcut;
                }
                if (!string.IsNullOrEmpty(strExpandedContent))
                {
                    ribbonToolTip.ExpandedContent = strExpandedContent;
                }
            }
        }

        /// <summary>
        /// Set the properties for the tool tip. The image is specified by its handle.
        /// </summary>
        public static void SetToolTipProperties(String strTitle, String strContent, String strShortcut, String strExpandedContent, IntPtr hExpandedImage)
        {
            // Does nothing when no tooltip is waiting, for example when called twice for one open.
            // Otherwise a new tooltip replaces the item's current one.
            if (mItemToShowProgressiveToolTip != null)
            {
                RibbonToolTip ribbonToolTip = new RibbonToolTip();

                SetToolTipCommonProperties(ribbonToolTip, strTitle, strContent, strShortcut, strExpandedContent);

                if (hExpandedImage != IntPtr.Zero)
                {
                    // A failed bitmap conversion is dropped, and the tooltip is set without the
                    // expanded image.
                    try
                    {
                        ribbonToolTip.ExpandedImage = InvUtil.GetBitmapSourceFromHBitmap(hExpandedImage);
                    }
                    catch (Exception)
                    {
                    }
                }

                mItemToShowProgressiveToolTip.ToolTip = ribbonToolTip;

                mItemToShowProgressiveToolTip = null;
            }
        }

        /// <summary>
        /// Set the properties for the tool tip. The image is specified by its path (URI) which
        /// could an relative path (relative to the install folder).
        /// </summary>
        public static void SetToolTipPropertiesUri(String strTitle, String strContent, String strShortcut, String strExpandedContent, String strExpandedImageUri)
        {
            // Same flow as SetToolTipProperties, but the expanded image comes from a URI string
            // that may be relative. An error creating the URI or the image is dropped, and the
            // tooltip is set without it.
            if (mItemToShowProgressiveToolTip != null)
            {
                RibbonToolTip ribbonToolTip = new RibbonToolTip();

                SetToolTipCommonProperties(ribbonToolTip, strTitle, strContent, strShortcut, strExpandedContent);

                if (!string.IsNullOrEmpty(strExpandedImageUri))
                {
                    try
                    {
                        Uri expandedImageUri = new Uri(strExpandedImageUri, UriKind.RelativeOrAbsolute);
                        ribbonToolTip.ExpandedImage = new BitmapImage(expandedImageUri);
                    }
                    catch (Exception)
                    {
                    }
                }

                mItemToShowProgressiveToolTip.ToolTip = ribbonToolTip;

                mItemToShowProgressiveToolTip = null;
            }
        }

        // Event handlers.
        private static void listButton_DropDownOpened(object sender, EventArgs e)
        {
            RibbonListButton button = sender as RibbonListButton;
            if (button != null && mCommandHandler != null)
            {
                mCommandHandler.RibbonListButtonDropDownOpened(button);
            }
        }

        private static void listButton_DropDownClosed(object sender, EventArgs e)
        {
            RibbonListButton button = sender as RibbonListButton;
            if (button != null && mCommandHandler != null)
            {
                mCommandHandler.RibbonListButtonDropDownClosed(button);
            }
        }

        /// <summary>
        /// The command handler that every handler-dependent call here goes through; setting it to
        /// null turns those calls into no-ops or false results.
        /// </summary>
        public static InvInternalCmdHandler MessageDispatcher
        {
            get
            {
                return mCommandHandler;
            }
            set
            {
                mCommandHandler = value;
            }
        }

        private static InvInternalCmdHandler mCommandHandler = null;

        /// <summary>
        /// Availability answers cached after the first successful query; null means not yet asked.
        /// With no handler the methods return false without caching, so a later call asks again.
        /// Once cached, an answer is never refreshed, even if the handler changes.
        /// </summary>
        private static bool? bIsAssemblyAvailable;
        private static bool? bIsDrawingAvailable;

        public static bool IsAssemblyAvailable()
        {
            if (bIsAssemblyAvailable == null)
            {
                if (mCommandHandler == null)
                    return false;
                bIsAssemblyAvailable = mCommandHandler.IsAssemblyAvailable();
            }
            return bIsAssemblyAvailable == true;
        }

        public static bool IsDrawingAvailable()
        {
            if (bIsDrawingAvailable == null)
            {
                if (mCommandHandler == null)
                    return false;
                bIsDrawingAvailable = mCommandHandler.IsDrawingAvailable();
            }
            return bIsDrawingAvailable == true;
        }

        /// <summary>
        /// Unlike the flags above, this one is asked from the handler on every call.
        /// </summary>
        public static bool GetConstructionEnvironmentEnabledFlag()
        {
            if (mCommandHandler == null)
                return false;
            return mCommandHandler.GetConstructionEnvironmentEnabledFlag();
        }

        // Get the availability of Primary Addin.
        private static bool? bHavePrimaryAddin;
        /// <summary>
        /// Cached the same way as the assembly and drawing flags.
        /// </summary>
        public static bool HavePrimaryAddin()
        {
            if (bHavePrimaryAddin == null)
            {
                if (mCommandHandler == null)
                    return false;
                bHavePrimaryAddin = mCommandHandler.HavePrimaryAddin();
            }
            return bHavePrimaryAddin == true;
        }

        /// <summary>
        /// Treats separators, panel breaks and row breaks alike as non-command items.
        /// </summary>
        public static bool IsSeparator(RibbonItem item)
        {
            return (item is RibbonSeparator) || (item is RibbonPanelBreak) || (item is RibbonRowBreak);
        }
        
        /// <summary>
        /// True for a control once its highlights are applied. InvalidateRibbonHighlightNew clears
        /// all controls at once, and the dictionary keeps a reference to every control it has seen.
        /// </summary>
        private static Dictionary<InvFlowRibbonControl, bool> _RibbonHighlighNewRendered = new Dictionary<InvFlowRibbonControl, bool>();

        /// <summary>
        /// Create options applied by Image(string) to every later bitmap load; a change affects
        /// only loads made after it.
        /// </summary>
        private static BitmapCreateOptions _BitmapCreateOptions = BitmapCreateOptions.None;

        public static void SetBitmapCreateOptions(BitmapCreateOptions options)
        {
            _BitmapCreateOptions = options;
        }

        public static void InvalidateHighlightNewDueToPanelItemsChanged(object sender,
                                                                        NotifyCollectionChangedEventArgs e)
        {
            HighlightRibbon(true);
        }

        public static void InvalidateHighlightNewDueToPanelIsVisibleChanged(object sender, EventArgs e)
        {
            HighlightRibbon(true);
        }

        /// <summary>
        /// Sets and returns an item's highlight mode, recursing into children. A leaf, or any item
        /// whose own mode is not None, takes the manager's mode, and an expanded item gets it too.
        /// A container whose own mode is None takes the highest child mode, compared by integer
        /// value. Example: child modes None and one with value 2 give 2. Invisible items and
        /// separators return None and are not changed.
        /// </summary>
        private static HighlightMode _SetupHighlightNew(RibbonItem button)
        {
            if (!button.IsVisible)
            {
                return HighlightMode.None;
            }

            if (button is RibbonSeparator)
            {
                return HighlightMode.None;
            }

            RibbonItemCollection childItems = InvChildItems.GetChildItems(button);
            InvFlowRibbonItem item = InvControls.GetInvFlowRibbonItem(button);
            if (item != null)
            {
                // Whether the command takes part is asked once and then cached on the item.
                if (!item.InvolveInHighlightNew.HasValue)
                {
                    item.InvolveInHighlightNew =
                        HighlightNewManager.Instance.IsCmdInvolveInHighlightNew(button.Id);
                }
                
                // A leaf that does not take part returns None without touching its Highlight, so
                // an earlier highlight is not cleared here.
                if (item.InvolveInHighlightNew == false && childItems == null)   // Don't highlight non-new command
                {
                    return HighlightMode.None;
                }
            }

            HighlightMode mode = HighlightNewManager.Instance.GetCmdHighlightMode(button.Id);
            if (childItems == null || mode != HighlightMode.None)
            {
                button.Highlight = mode;
                if (button is IFlowRibbonExpandedCommandItem &&
                    ((IFlowRibbonExpandedCommandItem)button).ExpandedItem != null)
                {
                    ((IFlowRibbonExpandedCommandItem)button).ExpandedItem.Highlight = mode;
                }
                return mode;
            }

            HighlightMode childMode = HighlightMode.None;
            // Every child is visited even after the highest mode is found, because each call also
            // sets that child's own highlight.
            foreach (RibbonItem childItem in childItems)
            {
                childMode = _SetupHighlightNew(childItem);

                if ((int)childMode > (int)mode)
                {
                    mode = childMode;
                }
            }

            // For split button, ribbon does not highlight the whole button.
            // It seems it highlights the drop down button and the text.
            // Thus, we should set up the highlight mode for them.
            RibbonListButton listButton = button as RibbonListButton;
            // A list button gets the child result on its drop-down part. Its main Highlight is
            // cleared only when the result is None; otherwise it is left as it was.
            if (listButton != null)
            {
                listButton.HighlightDropDown = mode;   // Highlight dropdown. It should be highlight for the case there are
                // new items in the collection.

                if (mode == HighlightMode.None)
                {
                    listButton.Highlight = HighlightMode.None;  // Don't highlight anything if all child items
                    // are not new.
                }
            }
            else
            {
                button.Highlight = mode;
            }

            return mode;
        }
        /// <summary>
        /// Records the auto-hide state for the command, then forces a full refresh so the change
        /// shows.
        /// </summary>
        public static void HighlightNewRibbonAutoHide(String internalName)
        {
            HighlightNewManager.Instance.RegisterAutoHideCmdState(internalName);

            HighlightRibbon(true);
        }

        /// <summary>
        /// Rebuilds the version list and reselects the current comparison version before the
        /// refresh.
        /// </summary>
        public static void RestoreHighlightRibbon()
        {
            // Clear the stored state.
            HighlightNewManager.Instance.BuildHighlightNewVersionItems();

            // Restore the selected state.
            HighlightNewManager.Instance.SelectComparisonVersion(HighlightNewManager.Instance.SelectedVersion);

            HighlightRibbon(true);
        }

        /// <summary>
        /// Applies highlights to the current ribbon once, until invalidated. Command info is
        /// initialized on every call, even when cached. With invalidate the flags of all controls
        /// are cleared first. The Quick Access Toolbar is updated only when the ribbon was
        /// processed in this call.
        /// </summary>
        public static void HighlightRibbon(bool invalidate = false)
        {
            if (HighlightNewManager.Instance == null)
                return ;

            HighlightNewManager.Instance.InitializeCmdUpdateInfos();

            InvFlowRibbonControl control = FlowRibbonControl.CurrentRibbon() as InvFlowRibbonControl;
            if (control == null)
            {
                return ;
            }

            if (invalidate)
            {
                InvalidateRibbonHighlightNew();
            }

            if (GetRibbonHighlightNewRendered(control))
            {
                return;
            }

            foreach (RibbonTab tab in control.Tabs)
            {
                HighlightNewTab(tab);
            }

            SetRibbonHighlightNewRendered(control, true);

            // Update Quick Access Toolbar
            foreach (RibbonItem item in ComponentManager.QuickAccessToolBar.Items)
            {
                _SetupHighlightNew(item);
            }
        }

        /// <summary>
        /// The tab takes the highest mode of its visible panels. Hidden panels are skipped, and
        /// their items' highlights are left unchanged.
        /// </summary>
        public static void HighlightNewTab(RibbonTab tab)
        {
            HighlightMode mode = HighlightMode.None;
            HighlightMode panelMode = HighlightMode.None;

            foreach (RibbonPanel panel in tab.Panels)
            {
                if (panel.IsVisible)
                {
                    panelMode = HighlightNewPanel(panel);
                    if ((int)panelMode > (int)mode)
                    {
                        mode = panelMode;
                    }
                }
            }

            tab.Highlight = mode;
        }

        /// <summary>
        /// Walks the panel's items in flow order. advHighMode is the highest mode of all items and
        /// drives the collapsed-panel highlight. hbrMode covers only items from the first panel
        /// break onwards, the break included, and drives the title-bar highlight. Example: a new
        /// item only before the break highlights the collapsed panel but not the title bar.
        /// </summary>
        private static HighlightMode HighlightNewPanel(RibbonPanel panel)
        {
            HighlightMode advHighMode = HighlightMode.None;

            HighlightMode mode;
            HighlightMode rowMode = HighlightMode.None;
            bool startPanelBreakFound = false;
            HighlightMode hbrMode = HighlightMode.None;
            foreach (RibbonItem item in FlowRibbonPanelSource.GetFlowItemEnumerator(panel.Source))
            {
                mode = _SetupHighlightNew(item);
                if ((int)mode > (int)advHighMode)
                {
                    advHighMode = mode;
                }

                if (item is RibbonPanelBreak)
                {
                    startPanelBreakFound = true;
                }
                if (startPanelBreakFound)
                {
                    if ((int)mode > (int)hbrMode)
                    {
                        hbrMode = mode;
                    }
                }
            }

            panel.HighlightWhenCollapsed = advHighMode != HighlightMode.None;
            panel.HighlightPanelTitleBar = hbrMode != HighlightMode.None;

            return advHighMode;
        }

        private static bool GetRibbonHighlightNewRendered(InvFlowRibbonControl control)
        {
            bool rendered = false;
            // A control with no entry counts as not rendered, because TryGetValue leaves the
            // default false.
            _RibbonHighlighNewRendered.TryGetValue(control, out rendered);
            return rendered;
        }

        private static void SetRibbonHighlightNewRendered(InvFlowRibbonControl control, bool isRendered)
        {
            _RibbonHighlighNewRendered[control] = isRendered;
        }

        private static void InvalidateRibbonHighlightNew()
        {
            _RibbonHighlighNewRendered.Clear();
        }
    }
}
