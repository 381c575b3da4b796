/*
 * Registers the plugin's commands and preferences and adds its menu entries to the master
 * desktop's menu bar. Initialise returns three commands: one opens the ProjectTool module and two
 * are tied to ProjectToolOutputWindow. It then registers preferences and calls Load. On every
 * license change it runs Unload followed by Load, which rebuilds the menu entries. Load and Unload
 * are paired through the LayoutIDs "ProjectTool" and "ProjectToolOutput", which Unload uses to
 * remove the entries Load added.
 */
namespace ProjectTool;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using CorePlugins;
using CorePlugins.Attributes;
using System.Collections.Generic;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.GUI;
using SolbeTec.Plugins;
using SolbeTec.Plugins.Menu;
using SolbeTec;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Layout;

public class ProjectToolPlugin : IPlugin
{
	public string Name => "ProjectTool";
	public string FeatureFlag => "";

	public void Initialise(out List<PluginFunction> pluginCommands)
	{
		pluginCommands = new List<PluginFunction>();
		pluginCommands.Add(new PluginFunction("open_project_tool", "", "Open the project tool", "create", typeof(ProjectTool)));
	
		//Create Output Window Plugin
		pluginCommands.Add(new PluginFunction("open_pt_output_view", ProjectToolOutputWindow.OpenPTOutputPanel, "Open the Project Tool Output panel", "create", typeof(ProjectToolOutputWindow)));

		// Also add commands for showing the output view
		pluginCommands.Add(new PluginFunction("yy_popup_project_tool_output",
			"popup_project_tool_output",
			"Show Project Tool Output",
			"create",
			typeof(ProjectToolOutputWindow)));
	
		// Register Preferences

		ProjectToolOutputWindow.InitialisePreferences();

		PreferencesManager.Register(typeof(ProjectToolPreferences));
		IDE.OnLicenseChanged.DoEveryTime(() =>
		{
			Unload();
			Load();
		});
		Load();
	}

	public void Load()
	{
		PreferencesManager.Register(typeof(ProjectToolPreferences));

		DesktopDetails Details = IDE.WindowManager.GetDesktopDetails(IDE.MasterDesktopID);
		// Menus are only touched when the master desktop has chrome; without it, neither Load nor
		// Unload changes them.
		if (Details.HasChrome())
		{
			MenuBar MenuStrip = Details.MasterMenuBar;

			MenuBarEntry? toolMenu = MenuStrip.FindGadget("bar_tools") as MenuBarEntry;

			// Null-conditional calls quietly skip the entry if the Tools menu is missing or is not
			// a MenuBarEntry.
			MenuBarEntry? projectToolMenu = toolMenu?.ContextMenu.AddLocalisedEntry("Project Tool", delegate ()
			{
				Command.execute("open_project_tool");
			});
			projectToolMenu?.MenuEntryID = new LayoutID("ProjectTool");

			MenuBarEntry? viewMenu = MenuStrip.FindGadget("bar_views") as MenuBarEntry;

			MenuBarEntry? outputMenu = viewMenu?.ContextMenu.AddLocalisedEntry("Project Tool Output", () =>
			{
				Command.execute("popup_project_tool_output");
			});
			outputMenu?.MenuEntryID = new LayoutID("ProjectToolOutput");
		}
	}

	public void Unload()
	{
		PreferencesManager.Unregister(typeof(ProjectToolPreferences));

		DesktopDetails Details = IDE.WindowManager.GetDesktopDetails(IDE.MasterDesktopID);
		if (Details.HasChrome())
		{
			MenuBar MenuStrip = Details.MasterMenuBar;

			MenuBarEntry? toolMenu = MenuStrip.FindGadget("bar_tools") as MenuBarEntry;
			// Entries are removed by the IDs that Load set as MenuEntryID.
			toolMenu?.ContextMenu.RemoveEntry("ProjectTool");

			MenuBarEntry? viewMenu = MenuStrip.FindGadget("bar_views") as MenuBarEntry;
			viewMenu?.ContextMenu.RemoveEntry("ProjectToolOutput");
		}
	}
}
