using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// Manages InvEdition attached properties
	/// </summary>

	public static class InvEditions
	{
		/// <summary>
		/// Gets the InvEdition that specifies the edition or editions that
		/// this item should be included in.  This method gets the "Include" attribute
		/// of an R2009 type workspace description
		/// </summary>
		public static InvEdition GetInclude(Object uiElement)
		{
			if (mIncludes.Keys.Contains(uiElement))
			{
				return mIncludes[uiElement];
			}
			else
			{
				// Default value is all editions
				return InvEdition.ALL;
			}
		}

		/// <summary>
		/// Sets the InvEdition that specifies the edition or editions that
		/// this item should be included in.  This method sets the "Include" attribute
		/// of an R2009 type workspace description
		/// </summary>
		public static void SetInclude(Object uiElement, InvEdition es)
		{
			mIncludes[uiElement] = es;
		}

		/// <summary>
		/// Gets the InvEdition that specifies the edition or editions that
		/// this item should not be included in.  This method gets the "Exclude" attribute
		/// of an R2009 type workspace description
		/// </summary>
		public static InvEdition GetExclude(Object uiElement)
		{
			if (mExcludes.Keys.Contains(uiElement))
			{
				return mExcludes[uiElement];
			}
			else
			{
				// Default value is no editions
				return InvEdition.NONE;
			}
		}

		/// <summary>
		/// Sets the InvEdition that specifies the edition or editions that
		/// this item should not be included in.  This method sets the "Exclude" attribute
		/// of an R2009 type workspace description
		/// </summary>
		public static void SetExclude(Object uiElement, InvEdition es)
		{
			mExcludes[uiElement] = es;
		}

		public static bool ShouldAppearInCurEdition(this Object uiElement)
		{
			bool bInclude = mIncludes.Keys.Contains(uiElement);
			bool bExclude = mExcludes.Keys.Contains(uiElement);


			// One or the other of these must have been specified in the UI Xml
			// If neither are there, we'll just assume the element is to be included in this
			// edition, even though this will probably not be the case in the "official" code.
			if (!bInclude && !bExclude)
			{
				// Default is to include the element in this edition.
				return true;
			}

			// Use the entry for Include only if it exists.
			// Otherwise use the entry for Exclude
			if (bInclude)
			{
				return IsCurEditionContainedIn(mIncludes[uiElement]);
			}
			else
			{
				return !IsCurEditionContainedIn(mExcludes[uiElement]);
			}
		}

		public static void RemoveInvEditionData(this Object uiElement)
		{
			mIncludes.Remove(uiElement);
			mExcludes.Remove(uiElement);
		}

		public static void RemoveNonEditionItems(this RibbonItemCollection coll)
		{
			if (coll == null)
			{
				return;
			}
			List<RibbonItem> lToRemove = new List<RibbonItem>();
			foreach (RibbonItem rb in coll)
			{
				if (rb != null)
				{
					if (!rb.ShouldAppearInCurEdition())
					{
						lToRemove.Add(rb);
					}

					//R2009
					rb.RemoveInvEditionData();
				}
			}

			lToRemove.ForEach(x => coll.Remove(x));
		}

		#region private methods


		//R2009
		/// <summary>
		/// Given an InvEdition attribute value, returns whether or not the current
		/// edition is contained in that attribute.
		/// </summary>
		/// <param name="es"></param>
		/// <returns></returns>
		private static bool IsCurEditionContainedIn(InvEdition es)
		{
			switch (InvApplicationType.Type)
			{
				case ApplicationType.eAppTypeInventorRO:
					return ((es & InvEdition.DESKTOP_VIEWER) != 0);
				case ApplicationType.eAppTypeInventorOEM:
					// Some OEM products
					if ((es & InvEdition.ALL_OEM) != 0)
						return true;
					// New Drawing Manager OEM edition
					if (InvFlowRibbonUtil.IsDrawingAvailable() && (es & InvEdition.DM_OEM) != 0) 
						return true;
					// New Assembly Manager OEM edition
					if (InvFlowRibbonUtil.IsAssemblyAvailable() && (es & InvEdition.AM_OEM) != 0) 
						return true;
					// New Part Manager OEM edition
					if ((es & InvEdition.PM_OEM) != 0) 
						return true;

					return false;
				case ApplicationType.eAppTypeInventorMSDN:
				case ApplicationType.eAppTypeInventor:
				default:
					return ((es & InvEdition.INVENTOR) != 0);

			}
		}
		#endregion private methods

		#region private members

		//R2009
		private static Dictionary<object, InvEdition> mIncludes = new Dictionary<object, InvEdition>();
		private static Dictionary<object, InvEdition> mExcludes = new Dictionary<object, InvEdition>();

		#endregion private members
	}


}
