/*
 * Tracks, for each ribbon command, the version that created it and the version that last updated
 * it, and decides whether its ribbon item should be highlighted as new or updated against a chosen
 * comparison version. Initialize creates the single instance, builds the comparison version list,
 * adds version menu items under the AppHighlightNewSplit button of every ribbon that has one, and
 * selects the default comparison version. InitializeCmdUpdateInfos then loads XAML update-info
 * resources into one dictionary keyed by plain internal name or by "ribbonId.internalName";
 * lookups try the ribbon-prefixed key first. Picking a version menu item runs VersionItemCommand,
 * which reselects the version, refreshes ribbon highlighting and notifies the host application.
 * The SelectedVersion, IsHighlightRibbon and IsAutoHide setters push changes to the ribbon and to
 * PanelUpdater.
 */
using Autodesk.Inventor.InvRibbonUIResources;
using Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling;
using Autodesk.Internal.Windows;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>
    /// Process-wide singleton reached through Instance; its private constructor means the only way
    /// to create it is Initialize.
    /// </summary>
    public class HighlightNewManager
    {
        #region public
        /// <summary>
        /// Stays null until Initialize runs, so Instance and the menu item command depend on
        /// Initialize having been called first.
        /// </summary>
        private static HighlightNewManager _Instance;
        public static HighlightNewManager Instance { get { return _Instance; } }

        /// <summary>
        /// Only the first call builds the instance; later calls ignore resourcePath and change
        /// nothing. It returns true even when _InitializeVersions fails, because that failure is
        /// only logged. resourcePath is joined directly to resource names such as
        /// "CommonCmdUpdateInfos.xaml", so it must carry any trailing separator itself. The path is
        /// stored before _InitializeVersions runs.
        /// </summary>
        public static bool Initialize(string resourcePath)
        {
            if (_Instance == null)
            {
                _Instance = new HighlightNewManager();
                _Instance._HighlightNewResPath = resourcePath;
                _Instance._InitializeVersions();

                Badge.UseCustomAdorners = true;
            }
            return true;
        }

        public delegate void UpdatePanel();
        /// <summary>
        /// Invoked when SelectedVersion or IsAutoHide actually changes value, so a host panel can
        /// redraw.
        /// </summary>
        public UpdatePanel PanelUpdater;

        /// <summary>
        /// Loads the commands' update info of the common area and of every ribbon.
        /// </summary>
        public bool InitializeCmdUpdateInfos()
        {
            // When highlighting is off, nothing is loaded and the loaded flag stays false, so a
            // later call after enabling highlighting will still load.
            if (!IsHighlightRibbon)
                return false;
            //No need to initialize it more times
            if (_IsCmdUpdateInfoLoaded)
                return true;
            // Any exception aborts loading, for example a ribbon with no matching resource file,
            // and false is returned. Entries already added are kept. Because the flag is not set,
            // the next call retries, and the ContainsKey guards stop duplicate-key exceptions on
            // that retry.
            try
            {
                //load the info both on common area
                CmdUpdateInfos commonCmdUpdateInfos = (CmdUpdateInfos)(System.Windows.Application.LoadComponent(new Uri((_HighlightNewResPath + "CommonCmdUpdateInfos" + HighlightNewResFileExt), UriKind.RelativeOrAbsolute)));
                // If a name appears twice in the common file, the first entry wins.
                foreach (CmdUpdateInfo cmdUpdateInfo in commonCmdUpdateInfos.Items)
                {
                    string keyStr = cmdUpdateInfo.InternalName;
                    if (!_CommonCmdUpdateInfos.ContainsKey(keyStr))
                        _CommonCmdUpdateInfos.Add(keyStr, new CmdVersionInfo(cmdUpdateInfo.CreatedVersion, cmdUpdateInfo.UpdatedVersion));
                }
                //load the specific info on ribbon
                foreach (FlowRibbonControl ctrl in FlowRibbonControl.Ribbons())
                {
                    // Each ribbon needs its own resource file. For example, a ribbon with id
                    // "Part" loads resourcePath + "PartCmdUpdateInfos.xaml".
                    CmdUpdateInfos cmdUpdateInfos = (CmdUpdateInfos)System.Windows.Application.LoadComponent(new Uri(_HighlightNewResPath + ctrl.Id + "CmdUpdateInfos" + HighlightNewResFileExt, UriKind.RelativeOrAbsolute));
                    foreach (CmdUpdateInfo cmdUpdateInfo in cmdUpdateInfos.Items)
                    {
                        //if there is the common item on the specific lists, the common item will just be overriden as it should
                        string keyStr = ctrl.Id + "." + cmdUpdateInfo.InternalName;
                        // The ribbon-prefixed key sits next to any plain key for the same command.
                        // FindCmdVersionInfo checks the prefixed key first, which is how the
                        // ribbon-specific entry takes precedence.
                        if (!_CommonCmdUpdateInfos.ContainsKey(keyStr))
                            _CommonCmdUpdateInfos.Add(keyStr, new CmdVersionInfo(cmdUpdateInfo.CreatedVersion, cmdUpdateInfo.UpdatedVersion));
                    }
                }
                _IsCmdUpdateInfoLoaded = true;
                // Passes every collected key, both plain and ribbon-prefixed, to the command-state
                // store. This happens after the loaded flag is set.
                HighlightNewCmdStates.Initialize(UIGlobal.UICustomizationFolder, _CommonCmdUpdateInfos.Keys.ToArray());
            }
            catch (Exception e)
            {
                AssertUtil.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Register the cmd if its auto hide is set to true
        /// </summary>
        public void RegisterAutoHideCmdState(string internalName)
        {
            // The command is registered under the prefixed key when the current ribbon has a
            // specific entry, and under the plain name otherwise. This mirrors how
            // GetCmdHighlightMode looks up the launched state.
            if (!IsHighlightRibbon || !IsAutoHide)
                return;
            string keyStr = FlowRibbonControl.CurrentRibbon().Id + "." + internalName;
            CmdVersionInfo cmdVersionInfo = null;
            if (_CommonCmdUpdateInfos.TryGetValue(keyStr, out cmdVersionInfo))
                HighlightNewCmdStates.Instance.Register(keyStr, true);
            else
                HighlightNewCmdStates.Instance.Register(internalName, true);
        }

        public List<string> GetAvailableComparisonVersions()
        {
            // The comparison versions' Value strings are taken in list order, and the current
            // software version is then put first. With current "2025" and items "2024" and "2023",
            // the result is 2025, 2024, 2023.
            List<string> availableVersionValues = _ComparisonVersions.Items.Select(x => x.Value).ToList();
            // Should always in current software version
            availableVersionValues.Insert(0, _ComparisonVersions.CurrentSoftwareVersion);
            return availableVersionValues;
        }

        /// <summary>
        /// Passing a version value if it's known by the UI
        /// </summary>
        /// <param name="selectedVersionString"></param>
        public bool SelectComparisonVersion(string selectedVersionString)
        {
            // Parses the string and defers to the VersionInfo overload for validation and the menu
            // update.
            VersionInfo selectedVersion = VersionInfo.ParseVersion(selectedVersionString);
            return SelectComparisonVersion(selectedVersion);
        }

        /// <summary>
        /// Only the current software version or a version in the comparison list is accepted. Any
        /// other version returns false before any menu item or SelectedVersion changes.
        /// </summary>
        public bool SelectComparisonVersion(VersionInfo selectedVersion)
        {
            // The current software version is not in the list; any other should be a valid comparison version in the list, otherwise it's a failed start up
            if (VersionInfo.Compare(selectedVersion, _ComparisonVersions.CurrentSoftwareVersionInfo) != 0
                && !_ComparisonVersions.Items.Select(x => x.VersionInfo).Contains(selectedVersion, VersionInfo.Comparer))
                return false;
            //update the status icon of the items in the checklist
            foreach (InvFlowRibbonChecklistButton cachedBtn in _CachedButtons)
            {
                foreach (RibbonItem item in cachedBtn.Items)
                {
                    InvFlowRibbonVersionMenuItem child = item as InvFlowRibbonVersionMenuItem;
                    if (child != null)
                    {
                        //check if this item is an active version, an inactive version or a default version (means the current version)
                        int cmpResult = VersionInfo.Compare(child.InvVersionValue, selectedVersion);
                        if (cmpResult > 0)
                        {
                            child.IsChecked = true;
                            child.Image = InvFlowRibbonUtil.Image("AppHighlightNewActiveIcon", false, false);
                            child.ToolTip = string.Format((string)ResourceModules.StringResources["HighlightNewActive"], child.Name);
                        }
                        else if (cmpResult == 0)
                        {
                            child.IsChecked = true;
                            child.Image = InvFlowRibbonUtil.Image("AppHighlightNewDefaultIcon", false, false);
                            child.ToolTip = string.Format((string)ResourceModules.StringResources["HighlightNewDefault"], child.Name);
                        }
                        else
                        {
                            child.IsChecked = false;
                            child.Image = InvFlowRibbonUtil.Image("AppHighlightNewInactiveIcon", false, false);
                            child.ToolTip = string.Format((string)ResourceModules.StringResources["HighlightNewInactive"], child.Name);
                        }
                    }
                }
            }
            // Assigning through the property fires PanelUpdater only when the version really
            // differs from the current one.
            SelectedVersion = selectedVersion;
            return true;
        }

        /// <summary>
        /// Rebuilds the cached button list from scratch. For every InvFlowRibbonControl that
        /// contains an AppHighlightNewSplit checklist button, it appends one menu item per
        /// comparison version, in list order. The current software version gets no menu item.
        /// layoutName and tabName only receive the search's ref outputs.
        /// </summary>
        public void BuildHighlightNewVersionItems()
        {
            string layoutName = "";
            string tabName = "";
            _CachedButtons.Clear();
            foreach(FlowRibbonControl ctrlBase in FlowRibbonControl.Ribbons())
            {
                InvFlowRibbonControl ctrl = ctrlBase as InvFlowRibbonControl;
                if (ctrl != null)
                {
                    InvFlowRibbonChecklistButton cachedBtn = ctrl.FindRibbonItemById("AppHighlightNewSplit", ref layoutName, ref tabName) as InvFlowRibbonChecklistButton;
                    if (cachedBtn != null)
                    {
                        for (int i = 0; i < _ComparisonVersions.Items.Count; i++)
                        {
                            ComparisonVersion comparisonVersion = _ComparisonVersions.Items[i];
                            InvFlowRibbonVersionMenuItem comparisonItem = new InvFlowRibbonVersionMenuItem();
                            comparisonItem.Name = comparisonVersion.DisplayName;
                            //have to set to true to make the radio button working ok
                            comparisonItem.IsCheckable = true;
                            // Links the item back to its owning checklist button. The item also
                            // stores its VersionInfo, which the command compares against the
                            // selection when it runs.
                            comparisonItem.ParentItem = cachedBtn;
                            comparisonItem.InvVersionValue = comparisonVersion.VersionInfo;
                            //Customization of HighlightNew items in the button's list (AppHighlightNewSplit) are not allowed.
                            comparisonItem.AllowCustomized = false;
                            comparisonItem.IsToolTipEnabled = true;
                            cachedBtn.Items.Add(comparisonItem);
                        }
                        _CachedButtons.Add(cachedBtn);
                    }
                }
            }
        }

        /// <summary>
        /// to find the cmd info from the ribbonItem, the ribbon id is considered first
        /// </summary>
        public CmdVersionInfo FindCmdVersionInfo(string cmdId)
        {
            // Tries "currentRibbonId.cmdId" and then plain cmdId, and returns null if neither
            // exists. For example, on ribbon "Part" the lookup for "Extrude" checks "Part.Extrude"
            // and then "Extrude".
            CmdVersionInfo rtnUpdateInfo = null;
            string keyStr = FlowRibbonControl.CurrentRibbon().Id + "." + cmdId;
            if (_CommonCmdUpdateInfos.TryGetValue(keyStr, out rtnUpdateInfo))
                return rtnUpdateInfo;
            _CommonCmdUpdateInfos.TryGetValue(cmdId, out rtnUpdateInfo);
            return rtnUpdateInfo;
        }

        /// <summary>
        /// Marks the command's ribbon item as taking part in highlighting again, on every ribbon
        /// where the item is found, so that cached highlight state is recomputed.
        /// </summary>
        private void ResetCachedFlag(string cmdId)
        {
            //loop all the ribbons to find the cmd (ribbonItem might not be launched in this session)
            string layoutName = "";
            string tabName = "";
            foreach (FlowRibbonControl ribbon in FlowRibbonControl.Ribbons())
            {
                InvFlowRibbonControl ctrl = ribbon as InvFlowRibbonControl;
                if (ctrl != null)
                {
                    RibbonItem ribbonItem = ctrl.FindRibbonItemById(cmdId, ref layoutName, ref tabName);
                    if (ribbonItem != null)
                    {
                        InvFlowRibbonItem cachedButton = InvControls.GetInvFlowRibbonItem(ribbonItem);
                        if (cachedButton != null)
                            cachedButton.InvolveInHighlightNew = true; //reset the cached flag
                        //no break, loop all the ribbon to make sure the flag are also cache in all the ribbon
                    }
                }
            }
        }

        /// <summary>
        /// cmdId is used as the dictionary key exactly as given, with no ribbon prefix added. An
        /// existing entry is changed in place, and an unchanged version returns early without
        /// touching the ribbon. A new entry has only its created version set and is also registered
        /// with the command-state store.
        /// </summary>
        public void AddCmdCreatedVersion(string cmdId, string createdVersion)
        {
            CmdVersionInfo cmdVersionInfo = null;
            _CommonCmdUpdateInfos.TryGetValue(cmdId, out cmdVersionInfo);
            if (cmdVersionInfo != null)
            {
                VersionInfo createdVersionInfo = VersionInfo.ParseVersion(createdVersion);
                if (VersionInfo.Compare(createdVersionInfo, cmdVersionInfo.CreatedVersion) == 0)
                    return;
                cmdVersionInfo.CreatedVersion = createdVersionInfo;
            }
            else
            {
                cmdVersionInfo = new CmdVersionInfo();
                cmdVersionInfo.CreatedVersion = VersionInfo.ParseVersion(createdVersion);
                _CommonCmdUpdateInfos.Add(cmdId, cmdVersionInfo);
                HighlightNewCmdStates.Instance.AddCmdStates(cmdId);
            }
            ResetCachedFlag(cmdId);
        }

        /// <summary>
        /// Same flow as AddCmdCreatedVersion, applied to the updated version. A new entry's created
        /// version keeps the CmdVersionInfo constructor default.
        /// </summary>
        public void AddCmdUpdatedVersion(string cmdId, string updatedVersion)
        {
            CmdVersionInfo cmdVersionInfo = null;
            _CommonCmdUpdateInfos.TryGetValue(cmdId, out cmdVersionInfo);
            if (cmdVersionInfo != null)
            {
                VersionInfo updatedVersionInfo = VersionInfo.ParseVersion(updatedVersion);
                if (VersionInfo.Compare(updatedVersionInfo, cmdVersionInfo.UpdatedVersion) == 0)
                    return;
                cmdVersionInfo.UpdatedVersion = updatedVersionInfo;
            }
            else
            {
                cmdVersionInfo = new CmdVersionInfo();
                cmdVersionInfo.UpdatedVersion = VersionInfo.ParseVersion(updatedVersion);
                _CommonCmdUpdateInfos.Add(cmdId, cmdVersionInfo);
                HighlightNewCmdStates.Instance.AddCmdStates(cmdId);
            }
            ResetCachedFlag(cmdId);
        }

        /// <summary>
        /// Only return null if the update infos are not loaded.
        /// </summary>
        public bool? IsCmdInvolveInHighlightNew(string cmdId)
        {
            // Null means the update infos are not loaded yet, which is different from false,
            // meaning the command has no entry.
            if (!_IsCmdUpdateInfoLoaded)
                return null;
            CmdVersionInfo cmdVersionInfo = FindCmdVersionInfo(cmdId);
            return cmdVersionInfo != null;
        }

        /// <summary>
        /// Returns None when highlighting is off, or when auto hide is on and the command has
        /// already been launched. Otherwise the created version is checked before the updated one,
        /// so "new" beats "updated". With 2022 selected: created 2023 and updated 2024 gives
        /// NewCommand; created 2020 and updated 2023 gives UpdatedCommand; created 2020 and updated
        /// 2021 gives None. A command with no entry also gives None.
        /// </summary>
        public HighlightMode GetCmdHighlightMode(string cmdId)
        {
            if (!IsHighlightRibbon)
                return HighlightMode.None;
            //set the active mode if the auto hide option is enabled and the command has been launched
            if (IsAutoHide)
            {
                string keyStr = FlowRibbonControl.CurrentRibbon().Id + "." + cmdId;
                bool isLaunched = false;
                CmdVersionInfo cmdVersionInfo = null;
                // The launched state is read under the same key choice RegisterAutoHideCmdState
                // used, so that registration and lookup stay consistent.
                if (_CommonCmdUpdateInfos.TryGetValue(keyStr, out cmdVersionInfo))
                    isLaunched = HighlightNewCmdStates.Instance.IsCmdLaunched(keyStr);
                else
                    isLaunched = HighlightNewCmdStates.Instance.IsCmdLaunched(cmdId);

                if (isLaunched)
                    return HighlightMode.None;
            }
            //then find if a highlight mode should be applied
            VersionInfo selectedVersion = _SelectedVersion;
            CmdVersionInfo commonCmdInfo = FindCmdVersionInfo(cmdId);
            if (commonCmdInfo != null)
            {
                //new command if the command is created after the comparison version
                if (VersionInfo.Compare(commonCmdInfo.CreatedVersion, selectedVersion) > 0)
                    return HighlightMode.NewCommand;
                //updated command if the command is updated after the comparison version
                else if (VersionInfo.Compare(commonCmdInfo.UpdatedVersion, selectedVersion) > 0)
                    return HighlightMode.UpdatedCommand;
            }
            return HighlightMode.None;
        }

        #endregion

        #region Implementation
        //Caching the ribbon's button to refresh the children items' status while comparison version changed
        private List<InvFlowRibbonChecklistButton> _CachedButtons = new List<InvFlowRibbonChecklistButton>();

        /// <summary>
        /// Prefix for every update-info resource URI; it is set once by Initialize.
        /// </summary>
        private string _HighlightNewResPath = string.Empty;

        private bool _IsHighlightRibbon;
        private bool _IsAutoHide;

        /// <summary>
        /// Stays Empty if the default comparison version is rejected during _InitializeVersions.
        /// </summary>
        private VersionInfo _SelectedVersion = VersionInfo.Empty;
        private ComparisonVersions _ComparisonVersions;

        /// <summary>
        /// Keys are plain internal names or "ribbonId.internalName". The Add methods mutate the
        /// values in place.
        /// </summary>
        private Dictionary<string, CmdVersionInfo> _CommonCmdUpdateInfos = new Dictionary<string, CmdVersionInfo>();

        private HighlightNewManager() { }

        /// <summary>
        /// The menu items are built before the default version is selected, so that
        /// SelectComparisonVersion has cached buttons whose icons and check states it can set.
        /// Exceptions are logged and reported as false.
        /// </summary>
        private bool _InitializeVersions()
        {
            try
            {
                _ComparisonVersions = new ComparisonVersions();
                _ComparisonVersions.SetupVersionInfo();
                BuildHighlightNewVersionItems();
                SelectComparisonVersion(_ComparisonVersions.DefaultCompareVersionInfo);
            }
            catch (Exception e)
            {
                AssertUtil.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        //unique internal name for resources
        private const string HiglightNewButtonId = "AppHighlightNewSplit";
        /// <summary>
        /// Id of the separator in the checklist button that RefreshHighlightButtons shows or hides
        /// together with the version items.
        /// </summary>
        private const string VersionMenuItemSeparator = "VersionMenuItemSeparator";
        private const string _CmdUpdateInfosName = "CmdUpdateInfos";
        private const string _ComparisonVersionsName = "ComparisonVersions";
        public const string HighlightNewResFileExt = ".xaml";

        /// <summary>
        /// Set only after every update-info file has been read without an exception. It gates both
        /// reloading and IsCmdInvolveInHighlightNew.
        /// </summary>
        private bool _IsCmdUpdateInfoLoaded;

        /// <summary>
        /// Makes the version menu items and the named separator in every cached button visible only
        /// while ribbon highlighting is on. Other items in the button keep their visibility.
        /// </summary>
        private void RefreshHighlightButtons()
        {
            foreach (InvFlowRibbonChecklistButton cachedBtn in _CachedButtons)
            {
                foreach (RibbonItem item in cachedBtn.Items)
                {
                    if (item is InvFlowRibbonVersionMenuItem)
                    {
                        item.IsVisible = IsHighlightRibbon;
                    }
                    else if (item.Id == VersionMenuItemSeparator)
                    {
                        FlowRibbonSeparator separator = item as FlowRibbonSeparator;
                        if (separator != null)
                            separator.IsVisible = IsHighlightRibbon;
                    }
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter compares with VersionInfo.Compare, so an equal but distinct VersionInfo
        /// instance does not trigger PanelUpdater.
        /// </summary>
        public VersionInfo SelectedVersion
        {
            get { return _SelectedVersion; }
            set
            {
                if (VersionInfo.Compare(_SelectedVersion, value) != 0)
                {
                    _SelectedVersion = value;
                    if (PanelUpdater != null)
                        PanelUpdater();
                }
            }
        }

        /// <summary>
        /// Turning highlighting off clears all recorded command states. A real change also asks the
        /// ribbon to recompute highlight modes. The button list is refreshed on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsHighlightRibbon
        {
            get { return _IsHighlightRibbon; }
            set
            {
                if (_IsHighlightRibbon != value)
                {
                    _IsHighlightRibbon = value;
                    if (!value)
                        HighlightNewCmdStates.Instance.Clear();
                    //Notify items to update their highlight mode
                    InvFlowRibbonUtil.HighlightRibbon(true);
                }
                //update the button list
                RefreshHighlightButtons();
            }
        }

        /// <summary>
        /// A change reapplies ribbon highlighting, because GetCmdHighlightMode hides launched
        /// commands only while auto hide is on, and then calls PanelUpdater.
        /// </summary>
        public bool IsAutoHide
        {
            get { return _IsAutoHide; }
            set
            {
                if (_IsAutoHide != value)
                {
                    _IsAutoHide = value;
                    //Notify items to update their highlight mode
                    InvFlowRibbonUtil.HighlightRibbon(true);
                    //Update the highlight panel
                    if (PanelUpdater != null)
                        PanelUpdater();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Ribbon menu item that stands for one comparison version. Each item gets its own command
    /// instance and passes itself as the command parameter, so Execute can read its version.
    /// </summary>
    class InvFlowRibbonVersionMenuItem : InvFlowRibbonMenuItem
    {
        public VersionInfo InvVersionValue { get; set; } = VersionInfo.Empty;

        public InvFlowRibbonVersionMenuItem()
        {
            CommandHandler = new VersionItemCommand();
            CommandParameter = this;
            // Tooltips start disabled; BuildHighlightNewVersionItems turns them on for the items
            // it creates.
            IsToolTipEnabled = false;
        }

        internal class VersionItemCommand : System.Windows.Input.ICommand
        {
            public event EventHandler CanExecuteChanged;
            /// <summary>
            /// The command can always execute; all checks happen inside Execute.
            /// </summary>
            public bool CanExecute(object parameter) => true;
            /// <summary>
            /// Relies on HighlightNewManager.Instance already being initialized. Re-picking the
            /// version that is already selected does nothing. Otherwise the steps run in order:
            /// reselect the version, which updates the menu icons, then recompute ribbon highlight
            /// modes, then send the version's raw string to the host.
            /// </summary>
            public void Execute(object parameter)
            {
                InvFlowRibbonVersionMenuItem item = parameter as InvFlowRibbonVersionMenuItem;
                if (item == null)
                    return;
                //if the version is selected already, we don't need to repeat the process
                if (VersionInfo.Compare(HighlightNewManager.Instance.SelectedVersion, item.InvVersionValue) == 0)
                    return;
                HighlightNewManager.Instance.SelectComparisonVersion(item.InvVersionValue);
                //Notify items to update their highlight mode
                InvFlowRibbonUtil.HighlightRibbon(true);
                //notify the client app (Inventor) to persist the version and update the panel
                InvFlowRibbonUtil.MessageDispatcher.OnHighlightNewSelectVersion(item.InvVersionValue.RawVersionString);
            }
        }

    }
}
