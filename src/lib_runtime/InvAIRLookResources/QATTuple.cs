namespace Autodesk.Inventor.InvAIRLookResources
{
    using System;
    using Autodesk.Windows;

    /// <summary>QAT item - Tuple of ribbon content ID and Item ID for cookie<Item1, Item2></summary>
    public class QATTuple : Tuple<string, int>
    {
        /// <summary>Constructor for QAT item</summary>
        /// <param name="text">Item's content ID</param>
        /// <param name="ID">Item's ID</param>
        public QATTuple(string text, int ID)
            : base(text, ID) { }

        /// <summary>Constructor for QAT item</summary>
        /// <param name="item">QATTuple to use</param>
        public QATTuple(QATTuple item)
            : base(item.Item1, item.Item2) { }

        /// <summary>Constructor for QAT item</summary>
        /// <param name="item">Tuple<string, int> to use</param>
        public QATTuple(Tuple<string, int> item)
            : base(item.Item1, item.Item2) { }

        /// <summary>Override ToString() to return Content ID</summary>
        /// <returns>Item1</returns>
        public override string ToString()
        {
            return this.Item1;
        }
    }
}
