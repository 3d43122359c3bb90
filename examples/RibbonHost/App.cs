/*
 * Startup runs in a fixed order: OnStartup installs the library's statics (dispatcher, item
 * creator, icon ids), builds the ribbon through the Tab/Panel/Button/SplitButton factories, loads
 * it, then applies saved customization before the window exists. Once the window's content has
 * rendered, highlighting is switched on and the panel combos refresh. m_ribbon and m_qatSource are
 * shared: BuildContent and LoadCustomization need m_ribbon set first, and the QAT defaults
 * gathered at load are handed back to the persist manager by SaveCustomization on exit. Search
 * results flow from InvFlowRibbonSearcher into the ListBox through SearchResultList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Inventor.InvIntegration;
using Autodesk.Inventor.InvRibbonUIResources;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace RibbonHost
{
    /// <summary>
    /// The host's part, as Inventor plays it: hand the library its dispatcher and icon table, build the "Part" ribbon,
    /// initialise it through the library, show it with a search box, and load/save the user's ribbon customization.
    /// It also fills the application menu, drops what the running edition lacks and keeps the quick access toolbar.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Release written into the customization document when saving (CreateXmlDocument).
        /// </summary>
        private const string InventorVersion = "2025";
        /// <summary>
        /// Pack folder handed to HighlightNewManager.Initialize; the shipped ComparisonVersions and
        /// CmdUpdateInfos XAML files live under it.
        /// </summary>
        private const string HighlightNewPath = "/InvRibbonUIResources;component/Resources/HighlightNew/";

        // Command id -> image id; Inventor installs the icons (<image id>_16x16.ico, _32x32.ico) with its themes.
        private static readonly Dictionary<string, string> s_imageIds = new Dictionary<string, string>
        {
            ["PartExtrudeCmd"] = "PartExtrude",
            ["PartRevolveCmd"] = "PartRevolve",
            ["PartFilletCmd"] = "PartFillet",
            ["PartChamferCmd"] = "PartChamfer",
            ["PartShellCmd"] = "PartShell",
            ["PartDraftCmd"] = "PartDraft",
            ["AppMeasureDistanceCmd"] = "AppMeasureDistance",
            ["AppApplicationOptionsCmd"] = "AppApplicationOptions",
            [InventorCmdHandler.AppearanceComboId] = "PartAppearance",
            ["Error_MissingIcon"] = "Error_MissingIcon",   // InvFlowRibbonUtil.ErrorImage: the icon of commands without one
            // HighlightNewManager.SelectComparisonVersion: the status icons of the "Highlight New" release items
            ["AppHighlightNewActiveIcon"] = "AppHighlightNewActiveIcon",
            ["AppHighlightNewDefaultIcon"] = "AppHighlightNewDefaultIcon",
            ["AppHighlightNewInactiveIcon"] = "AppHighlightNewInactiveIcon",
        };

        /// <summary>
        /// Lives under UIGlobal.UICustomizationFolder, which nothing creates before
        /// SaveCustomization does.
        /// </summary>
        private static readonly string s_customizationFile =
            Path.Combine(UIGlobal.UICustomizationFolder, UISettingConsts.CUSTOMIZATIONFILENAME);

        // The ribbon's commands a new user finds on the quick access toolbar.
        private static readonly string[] s_qatCommandIds = { "PartExtrudeCmd", "PartShellCmd" };

        /// <summary>
        /// Filled with the default QAT commands in LoadCustomization and passed to the persist
        /// manager both on load and on save, so the defaults are known when the saved QAT is
        /// restored or written.
        /// </summary>
        private readonly QatPersistentObjectSource m_qatSource = new QatPersistentObjectSource();
        /// <summary>
        /// Set in OnStartup; BuildContent, LoadCustomization and SaveCustomization all read it, so
        /// they must run after BuildRibbon.
        /// </summary>
        private InvFlowRibbonControl m_ribbon;

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // These run before BuildRibbon, so every item built below is created with the
            // dispatcher and item creator already in place.
            InvFlowRibbonUtil.MessageDispatcher = new InventorCmdHandler();
            InvFlowRibbonItem.InstallFlowRibbonItemCreator();
            // Copies the command-to-image table into the shared Module.Resources; a key already
            // there is overwritten.
            foreach (KeyValuePair<string, string> entry in s_imageIds)
                Module.Resources[entry.Key] = entry.Value;
            new ToolTipHelpHandler();
            BuildApplicationMenu();

            m_ribbon = BuildRibbon();
            // Runs before InitButtons, so items dropped for the edition (such as the Markup button
            // marked for DESKTOP_VIEWER only) are never initialised.
            foreach (RibbonPanel panel in m_ribbon.Tabs.SelectMany(t => t.Panels))
                panel.Source.Items.RemoveNonEditionItems();
            InvFlowRibbonUtil.InitButtons(m_ribbon);
            m_ribbon.InitLoadedRibbon();
            // Comes after InitLoadedRibbon and before LoadCustomization, so highlight data is set
            // up on the loaded ribbon before saved settings are applied.
            HighlightNewManager.Initialize(HighlightNewPath);
            LoadCustomization();

            // BuildContent places m_ribbon in the window, which is why the ribbon is built first.
            MainWindow = new Window { Title = "RibbonHost", Width = 1000, Height = 500, Content = BuildContent() };
            // Highlighting is turned on only after the window's content has rendered, not during
            // startup.
            MainWindow.ContentRendered += (sender, args) =>
            {
                HighlightNewManager.Instance.IsHighlightRibbon = true;
                // Inventor refreshes its combos on idle, once its ribbon is current.
                foreach (RibbonPanel panel in m_ribbon.Tabs.SelectMany(t => t.Panels))
                {
                    // Only combos that are direct items of a panel source are refreshed; one
                    // nested in a split button would not be reached.
                    foreach (InvFlowRibbonComboBox combo in panel.Source.Items.OfType<InvFlowRibbonComboBox>())
                        combo.DoIdleUpdateContent();
                }
            };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Saved before base.OnExit, while the ribbon and QAT are still intact.
            SaveCustomization();
            base.OnExit(e);
        }

        private static InvFlowRibbonControl BuildRibbon()
        {
            var markup = Button("AppMarkupCmd", "Markup");
            // Include is set to DESKTOP_VIEWER alone, so this button belongs to no other edition.
            InvEditions.SetInclude(markup, InvEdition.DESKTOP_VIEWER);   // Inventor View's command: not in this edition
            // The id "Part" is also the key under which the QAT defaults and customization are
            // stored.
            var ribbon = new InvFlowRibbonControl { Id = "Part" };
            ribbon.Tabs.Add(Tab("id_TabModel", "3D Model",
                Panel("id_PanelP_ModelCreate", "Create",
                    Button("PartExtrudeCmd", "Extrude", true),
                    Button("PartRevolveCmd", "Revolve", true),
                    SplitButton("PartFilletSplit", Button("PartFilletCmd", "Fillet"), Button("PartChamferCmd", "Chamfer"))),
                Panel("id_PanelP_ModelModify", "Modify", Button("PartShellCmd", "Shell"), Button("PartDraftCmd", "Draft"))));
            ribbon.Tabs.Add(Tab("id_TabTools", "Tools",
                Panel("id_PanelP_ToolsMeasure", "Measure", Button("AppMeasureDistanceCmd", "Distance"), markup),
                Panel("id_PanelP_ToolsOptions", "Options", Button("AppApplicationOptionsCmd", "Application Options"),
                    new InvFlowRibbonComboBox { Id = InventorCmdHandler.AppearanceComboId, Text = "Appearance" },
                    new InvFlowRibbonChecklistButton { Id = "AppHighlightNewSplit", Text = "Highlight New" }),
                Panel("id_PanelP_ToolsFormat", "Format",
                    new InvFlowRibbonColorCombo { Id = InventorCmdHandler.ColorComboId, Text = "Color" },
                    new InvFlowRibbonLayerCombo { Id = InventorCmdHandler.LayerComboId, Text = "Layer" },
                    new InvFlowRibbonSketchLineCombo { Id = InventorCmdHandler.LineComboId, Text = "Line Type" },
                    new InvFlowRibbonLightingStyleCombo { Id = InventorCmdHandler.LightingStyleComboId, Text = "Lighting Style" },
                    new InvFlowRibbonComboBox { Id = InventorCmdHandler.MaterialComboId, Text = "Material", HasCheckList = true, CheckImage = "INV_Check" })));
            return ribbon;
        }

        private static InvFlowRibbonTab Tab(string id, string title, params RibbonPanel[] panels)
        {
            var tab = new InvFlowRibbonTab { Id = id, Title = title };
            foreach (RibbonPanel panel in panels)
                tab.Panels.Add(panel);
            return tab;
        }

        private static InvFlowRibbonPanel Panel(string id, string title, params RibbonItem[] items)
        {
            var source = new InvFlowRibbonPanelSource { Id = id, Title = title };
            foreach (RibbonItem item in items)
                source.Items.Add(item);
            return new InvFlowRibbonPanel { Source = source };
        }

        private static InvFlowRibbonButton Button(string id, string text, bool large = false)
        {
            // Every button shows its text; size is set only when large is requested, otherwise the
            // default is kept.
            var button = new InvFlowRibbonButton { Id = id, Text = text, ShowText = true };
            if (large)
                button.Size = RibbonItemSize.Large;
            return button;
        }

        private static InvFlowRibbonSplitButton SplitButton(string id, params RibbonItem[] items)
        {
            var split = new InvFlowRibbonSplitButton { Id = id };
            foreach (RibbonItem item in items)
                split.Items.Add(item);
            return split;
        }

        // The application menu, which the search looks through too; its items run through the host's command handler.
        private static void BuildApplicationMenu()
        {
            ApplicationMenu menu = ComponentManager.ApplicationMenu;
            var export = MenuItem("AppExportCmd", "Export");
            export.Items.Add(MenuItem("AppExportPdfCmd", "PDF"));
            menu.MenuContent.Items.Add(MenuItem("AppFileSaveCmd", "Save"));
            menu.MenuContent.Items.Add(export);
            // One InventorCommand instance serves both the menu and ComponentManager.
            menu.CommandHandler = ComponentManager.CommandHandler = new InventorCommand();
            // Giving the searcher the menu content is what makes search also return application
            // menu items.
            InvFlowRibbonSearcher.Inst.AppMenuContent = menu.MenuContent;
        }

        private static InvApplicationMenuItem MenuItem(string id, string text)
        {
            // UID is the same string as Id; the item's handler comes from
            // InvApplicationMenu.CommandHandler.
            var item = new InvApplicationMenuItem { Id = id, Text = text, UID = id, CommandHandler = InvApplicationMenu.CommandHandler };
            InvFlowRibbonUtil.InitializeButton(item, true);
            return item;
        }

        // The ribbon above the host's search box; picking a result shows where the command lives.
        private UIElement BuildContent()
        {
            var search = new TextBox();
            var results = new ListBox { DisplayMemberPath = "Path" };
            search.TextChanged += (sender, args) =>
            {
                // Cleared on every keystroke, so the list holds only results for the current text.
                results.Items.Clear();
                InvFlowRibbonSearcher.Inst.Search(search.Text, new SearchResultList(results));
            };
            // Null (after clearing) or a result of another type does nothing.
            results.SelectionChanged += (sender, args) => (results.SelectedItem as InventorSearchResult)?.ShowLocation();

            var content = new DockPanel();
            DockPanel.SetDock(m_ribbon, Dock.Top);
            DockPanel.SetDock(search, Dock.Top);
            content.Children.Add(m_ribbon);
            content.Children.Add(search);
            content.Children.Add(results);
            return content;
        }

        private void LoadCustomization()
        {
            QuickAccessToolBarSource qat = ComponentManager.QuickAccessToolBar;
            foreach (string id in s_qatCommandIds)
            {
                string tabId = "", panelId = "";
                m_qatSource.Add(m_ribbon.Id, m_ribbon.FindRibbonItemById(id, ref tabId, ref panelId));
            }
            // Without a saved file the default commands go straight onto the QAT; with one,
            // LoadQAT restores the QAT using the same defaults.
            if (!File.Exists(s_customizationFile))
            {
                foreach (RibbonItem item in m_qatSource.GetItems(m_ribbon.Id))
                    qat.Items.Add(item);
                return;
            }

            var doc = new XmlDocument();
            doc.Load(s_customizationFile);
            InvRibbonPersistMgr persist = InvRibbonPersistMgr.x;
            // Order kept: initialise against the ribbon, apply ribbon customization, restore the
            // QAT, then the general settings.
            persist.InitializeRibbonCustomization(doc, new[] { m_ribbon });
            persist.LoadRibbonCustomizationFromXmlString(doc, m_ribbon);
            persist.LoadQAT(doc, qat, m_ribbon.Id, m_qatSource);
            persist.LoadRibbonSettings(doc);
        }

        private void SaveCustomization()
        {
            InvRibbonPersistMgr persist = InvRibbonPersistMgr.x;
            // QAT state is recorded before CreateXmlDocument, then SaveRibbonCustomization builds
            // the document for the ribbon and QAT.
            persist.SaveQATState(ComponentManager.QuickAccessToolBar, m_ribbon.Id, m_qatSource);
            persist.CreateXmlDocument(InventorVersion);
            // The file is written only when SaveRibbonCustomization reports true; otherwise the
            // old file stays.
            if (persist.SaveRibbonCustomization(m_ribbon, ComponentManager.QuickAccessToolBar))
            {
                // The folder may not exist yet on a first run, so it is created right before
                // writing.
                Directory.CreateDirectory(Path.GetDirectoryName(s_customizationFile));
                File.WriteAllText(s_customizationFile, persist.SaveXMLDocumentToXmlString());
            }
            // Runs whether or not the file was written, releasing the document made at 696.
            persist.DestroyXmlDocument();
        }

        /// <summary>The host's search box: collects what the searcher reports into the result list.</summary>
        private class SearchResultList : ISearchResults
        {
            private readonly ListBox m_list;

            public SearchResultList(ListBox list)
            {
                m_list = list;
            }

            /// <summary>
            /// Always false, so the searcher is never asked to stop early.
            /// </summary>
            public bool IsCanceled => false;

            public void Add(RibbonItem result)
            {
                // Results go in as RibbonItem; the list shows each by its Path member (651) and
                // selection treats it as InventorSearchResult (657).
                m_list.Items.Add(result);
            }
        }
    }
}
