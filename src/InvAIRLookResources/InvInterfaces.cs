using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>Marks the Inventor-specific objects attached to flow ribbon items.</summary>
    public interface IInvFlowRibbonType
    {
    }

    /// <summary>A ribbon element that carries an InvFlowRibbonItemContainer.</summary>
    public interface IInvFlowRibbonItemContainer
    {
        InvFlowRibbonItemContainer InvFlowItemContainer { get; }
    }

    /// <summary>A ribbon element whose state is refreshed from the host.</summary>
    public interface IInvFlowRibbonUpdateUI
    {
        bool DoUpdate(bool maintainHiddenItems, bool firstTime);
    }

    /// <summary>Marks a ribbon button that toggles its image with the state of its items.</summary>
    public interface IInvToggleButton
    {
    }

    /// <summary>Source of the rich tooltips of the ribbon commands.</summary>
    public interface IInvToolTipLoader
    {
        RibbonToolTip GetToolTip(string toolTipKey);
        bool HasToolTip(string toolTipKey);
        bool SetupImage(string itemId, RibbonToolTip tooltip);
        void Cleanup();
    }

    public delegate void RibbonPersistEventHandler(object sender, RibbonPersistEventArgs e);
}
