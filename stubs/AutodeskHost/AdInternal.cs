// Host stand-in for Autodesk AdWindows internals (Autodesk.Internal.Windows: the tooltip control, badges) and the
// UI-automation support (Autodesk.UiaSupport, AdUiaSupport.Uia). Only the members the library calls.
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Autodesk.Internal.Windows
{
    // The tooltip control the ribbon shows; its DataContext is the ribbon item it explains.
    public class ToolTip : System.Windows.Controls.ToolTip
    {
    }

    public static class Badge
    {
        public static bool UseCustomAdorners { get; set; }
    }
}

namespace Autodesk.UiaSupport
{
    public static class UIASupport
    {
        // Set by the host while a UI-automation recorder listens.
        public static bool IsUIARecordingEnabled { get; set; }

        public static void RaiseValueChangeEvent(UIElement element, string oldValue, string newValue)
        {
            if (!IsUIARecordingEnabled || element == null)
                return;
            var peer = UIElementAutomationPeer.FromElement(element) ?? UIElementAutomationPeer.CreatePeerForElement(element);
            peer?.RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
        }
    }
}

namespace AdUiaSupport.Uia
{
    public enum UiaElementSerializationVisibility { Hidden, Visible }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class UiaElementSerializationVisibilityAttribute : Attribute
    {
        public UiaElementSerializationVisibilityAttribute(UiaElementSerializationVisibility visibility)
        {
            Visibility = visibility;
        }

        public UiaElementSerializationVisibility Visibility { get; }
    }
}
