using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class is intended to hold the values needed to build a button in an add-in's when that
	/// add-in is NOT loaded.  Since this class is under Windows, we may come
	/// here in some shutdown circumstances even when an add-in isn't loaded.  This
	/// button is used while saving the QAT, and while putting up the customize dialog.
	/// While saving the QAT, we want to put the commands into the XML, even if the add-in
	/// isn't loaded.  This is temporary RibbonButton that's used only during that save.
	/// While putting up the customize dialog, because it's using COM for the command data,
	/// ALL the commands, even bogus 3rd party commands, have to be in the IApplication handler,
	/// even if the add-in isn't loaded.  So this is a temporary RibbonButton
	/// that is used only while COM for the command data is loaded with all the commands.
	/// In either of these cases, this button should never been seen by the user.
	/// </summary>
	public class QAT_UnloadedCommand : InvFlowRibbonButton
	{
		public QAT_UnloadedCommand(string tab, string panel, string item, string cookie) : base()
		{
			TabId = tab;
			PanelId = panel;
			Id = item;
			UnloadedCookie = cookie;
			IsVisible = false;
			IsEnabled = false;
		}
		public string TabId { get; private set; }
		public string PanelId { get; private set; }
		public string UnloadedCookie { get; private set; }
	}
}
