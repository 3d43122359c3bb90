/*
 * Picks one tooltip loader for the whole process and returns that single instance: the dynamic
 * file-based loader when it is enabled, otherwise the built-in one.
 */
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    static class InvToolTipContentProvider
    {
        static IInvToolTipLoader mToolTipLoader;

        static void _CreateLoader()
        {
            if (mToolTipLoader == null)
            {
                // Use the dynamic tooltip loader if it's enabled, otherwise the built-in one
                if (InvDynamicToolTipLoader.IsEnabled())
                    mToolTipLoader = new InvDynamicToolTipLoader();
                else
                    mToolTipLoader = new InvDefaultToolTipLoader();
            }
        }

        /// <summary>
        /// Created on first read. The choice never changes afterward, because IsEnabled also caches
        /// its answer.
        /// </summary>
        public static IInvToolTipLoader Provider
        {
            get
            {
                if (mToolTipLoader == null)
                    _CreateLoader();
                return mToolTipLoader;
            }
        }

    }
}
