using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon.Primitives;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonItemContainer : IInvFlowRibbonType
	{
		private string mClientId = "";
		private bool mIsAPICreated = false;	// Whether or not the UI element is created from Inventor API.
		private bool mForcedOff = false;

		// Client Id is used for coordinate the resolving of ComLib command from command name.
		// Generally ClientId is the same as clientDocumentType define in ComLib.
		public string ClientId
		{
			get { return mClientId; }
			set { mClientId = value; }
		}

		public bool IsAPICreated
		{
			get { return mIsAPICreated; }
			set { mIsAPICreated = value; }
		}

		public bool ForcedOff
		{
			get { return mForcedOff; }
			set { mForcedOff = value; }
		}
	}
}
