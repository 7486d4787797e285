using System.Collections.Generic;
using Aurora.Common.Abstracts;
using Aurora.Interfaces;

using System.Windows;
using Aurora.Tools.Utility;
using Aurora.Tools;

namespace Aurora.Common.Commands
{
	public class CutCommand : AbstractCommand
	{
		public List<DependencyObject> DependencyObjectList = new List<DependencyObject>();
		public IAuroraDocument AuroraDocument = null;
		private IDataObject _previousClipData = null;
		private List<DependencyObject> _Parents = new List<DependencyObject>();

		public CutCommand()
		{
			_DisplayName = "Cut To Clipboard";
		}

		public override bool Do()
		{
			bool bNotCancelled = base.Do();
			if (!bNotCancelled)
				return false;

			string strClipBoardData = SerializerHelper.CreateXAMLStringForClipBoard(DependencyObjectList, true);

			// Clipboard failures are shown to the user but do not stop the removal below.
			if (strClipBoardData.Length > 0)
			{
				try
				{
					// The earlier clipboard contents are kept before being overwritten.
					_previousClipData = Clipboard.GetDataObject();        //save previous clipboard
					Clipboard.SetDataObject(strClipBoardData, true);
				}
				catch (System.Exception ex)
				{
					Aurora.Tools.MessageBox.Show(ex.Message);
				}
			}

			// Elements are removed even when serialization produced an empty string.
			// AuroraDocument must be set before Do. The removals run inside this command and are not
			// recorded on their own, so each parent is kept for Undo.
			_Parents.Clear();
			foreach (DependencyObject depDeletObject in DependencyObjectList)
			{
				_Parents.Add(AuroraParent.GetAuroraParent(depDeletObject));
				AuroraDocument.RemoveElement(depDeletObject);
			}

			return true;
		}

		public override void Undo()
		{
			base.Undo();
			for (int i = 0; i < DependencyObjectList.Count; i++)
				AuroraDocument.AddElement(_Parents[i], DependencyObjectList[i], true, false);
		}


	}
}
