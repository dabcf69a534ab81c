/*
 * Caliburn.Micro window manager that creates non-topmost popups, sets settings on them by
 * reflection, and otherwise places them at the mouse with transparency on.
 */
using ZENSAVIK.Common.Controls;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace ZENSAVIK.Common
{
	public sealed class LANLETRAWindowManager : WindowManager
	{
		protected override Popup CreatePopup(object rootModel, IDictionary<string, object> settings)
		{
			Popup popup = new NonTopmostPopup();
			if (ApplySettings(popup, settings))
			{
				// Mouse placement is used only when neither a target nor a mode is given, so an
				// explicit target keeps its own placement.
				if (!settings.ContainsKey("PlacementTarget") && !settings.ContainsKey("Placement"))
				{
					popup.Placement = PlacementMode.MousePoint;
				}
				if (!settings.ContainsKey("AllowsTransparency"))
				{
					popup.AllowsTransparency = true;
				}
			}
			else
			{
				popup.AllowsTransparency = true;
				popup.Placement = PlacementMode.MousePoint;
			}

			return popup;
		}

		/// <summary>
		/// Returns false only for null settings; keys with no matching property are skipped.
		/// </summary>
		private bool ApplySettings(object target, IEnumerable<KeyValuePair<string, object>> settings)
		{
			if (settings == null)
			{
				return false;
			}

			Type type = target.GetType();
			foreach (KeyValuePair<string, object> setting in settings)
			{
				var propertyInfo = type.GetProperty(setting.Key);
				if (propertyInfo != null)
				{
					propertyInfo.SetValue(target, setting.Value, null);
				}
			}

			return true;
		}
	}
}
