/*
 * Shows a dialog that the user can only close through its buttons, with a localized confirm button
 * and, only when a cancel handler is given, a localized cancel button.
 */
using Android.App;
using Android.Content;
using System;

namespace TelbeLia
{
	public static class DialogHelper
	{
		public static void ShowMessageDialog(this Context context, string title, string message,
			EventHandler<DialogClickEventArgs> okButtonHandler,
			EventHandler<DialogClickEventArgs> cancelButtonHandler = null)
		{
			var builder = new AlertDialog.Builder(context).SetTitle(title)
				.SetMessage(message)
				.SetPositiveButton(context.Resources.GetString(Resource.String.confirm), okButtonHandler);
			if (cancelButtonHandler != null)
			{
				builder.SetNegativeButton(context.Resources.GetString(Resource.String.cancel), cancelButtonHandler);
			}

			// Back presses and taps outside cannot dismiss the dialog.
			builder.SetCancelable(false);
			builder.Create();
			builder.Show();

		}

	}
}
