using System;
using System.Linq;
using System.Xml;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	internal class QATUtil
	{
		private const string s_RootName = "Root";
		private const string s_ContentNodeName = "Content";
		private const string s_ItemsNodeName = "Items";

		public static void CreateUnloadedCommands(Autodesk.Windows.ToolBars.QuickAccessToolBarSource qat, string qatXml, QatPersistentObjectSource persistenceOverride, string ribbonId)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement(s_RootName));
			if(doc.DocumentElement != null)
			{
				doc.DocumentElement.InnerXml = qatXml;
				XmlNode items = GetFirstChildNode(GetFirstChildNode(doc.DocumentElement, s_ContentNodeName), s_ItemsNodeName);
				int i = -1;
				foreach(XmlNode n in items)
				{
					++i;
					string cookie = string.Empty;
					if(n.Attributes != null)
					{
						XmlAttribute a = n.Attributes["Cookie"];
						if(a == null)
							continue;
						cookie = a.Value;
					}

					string tab; string panel; string item;
					tab = ""; panel = ""; item = ""; // Assume not in a panel (yet), so all three are empty to start
					InvFlowRibbonControl.ParseQATCookie(cookie, ref tab, ref panel, ref item); // this will put the item id in the item position
					if(string.IsNullOrEmpty(item))
						continue; // We couldn't parse the Cookie!

					// We want to only add the commands for unloaded add-ins.
					if(i < qat.Items.Count && string.Equals(qat.Items[i].Id, item))
						continue;

					QAT_UnloadedCommand qcmd = new QAT_UnloadedCommand(tab, panel, item, cookie);
					qat.Items.Insert(i, qcmd);
					persistenceOverride.Add(ribbonId, qcmd);
				}
			}
		}

		private static XmlNode GetFirstChildNode(XmlNode parentNode, string childNodeName)
		{
			return parentNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(node => node.Name == childNodeName);
		}
	}
}
