/*
 * Holds no settings yet. The plugin registers this type with PreferencesManager in Load and
 * unregisters it in Unload.
 */
namespace ProjectTool;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using CorePlugins.Attributes;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.Plugins;
using SolbeTec.GUI.Gadgets;
using SolbeTec;
using SolbeTec.Plugins.Menu;
using SolbeTec.Resources;
using SolbeTec.KeyboardShortcuts;

#region - Preferences -
public class ProjectToolPreferences
{
	public ProjectToolPreferences()
	{
	}

}
#endregion
