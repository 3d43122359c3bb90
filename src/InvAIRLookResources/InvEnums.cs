using System;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>Kind of Inventor application, as the host's GetApplicationType reports it.</summary>
    public enum ApplicationType
    {
        eAppTypeInventor = 0,
        eAppTypeInventorRO = 1,
        eAppTypeInventorOEM = 2,
        eAppTypeInventorMSDN = 3
    }

    /// <summary>Visibility class of a ribbon element: Normal elements always show, the others only when the host enables that type.</summary>
    public enum DebugVisibilityType
    {
        Normal,
        Debug
    }

    /// <summary>State of a command icon; selects the icon file.</summary>
    public enum ImageState
    {
        Normal,
        Pressed
    }

    /// <summary>Editions an element is included in or excluded from (Include/Exclude attributes).</summary>
    [Flags]
    public enum InvEdition
    {
        NONE = 0,
        INVENTOR = 1,
        DESKTOP_VIEWER = 2,
        ALL_OEM = 4,
        DM_OEM = 8,
        AM_OEM = 16,
        PM_OEM = 32,
        ALL = INVENTOR | DESKTOP_VIEWER | ALL_OEM | DM_OEM | AM_OEM | PM_OEM
    }
}
