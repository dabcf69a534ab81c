/*
 * Shows modal error dialogs owned by the window passed to SetMainWindow; before that call they
 * have no owner.
 */
using ZENSAVIK.Common.Controls;
using System.Windows;

namespace ZENSAVIK.Common
{
	public static class LANLETRAMessageBox
	{
		private static Window _owner;

		public static void SetMainWindow(Window mainWindow)
		{
			Validator.NotNull(mainWindow, "mainWindow");
			_owner = mainWindow;
		}

		public static void Error(string message)
		{
			ErrorDialog errorDialog = new ErrorDialog
			{
				Owner = _owner,
				Message = message
			};
			errorDialog.ShowDialog();
		}
	}
}
