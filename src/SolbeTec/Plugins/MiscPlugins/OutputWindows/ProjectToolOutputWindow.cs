/*
 * Provides the output panel for the ProjectTool output stream, a text editor window whose text
 * style is a registered preference. InitialisePreferences must run before Initialise so that
 * PreferencesManager can supply OutputWindowSettings. Initialise opens the window through the base
 * Init and builds the text editor panel. On the first open it captures the panel's document into
 * the static ProjectToolDoc, which later Initialise calls pass back to CreateTextEditorPanel. A
 * preference-change handler restyles the panel, Popup focuses it and scrolls to the end, and
 * Shutdown clears the shared window and unhooks the handler.
 */
using System;
using System.Collections.Generic;
using CorePlugins.Attributes;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.GUI.RenderData;
using SolbeTec.GUI.Styles;
using SolbeTec.TextEditor;
using SolbeTec.TextEditor.Preferences;
using SolbeTec.KeyboardShortcuts;
using SolbeTec.Plugins;
using SolbeTec.Plugins.EventFeed;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using YYCodeEditor;

namespace SolbeTec.Plugins.MiscPlugins.OutputWindows;

[Module("ProjectTool Output Window", "")]
class ProjectToolOutputWindow : OutputWindowBase, IProvideIDE, IDisposable, IShortcutContext
{
	public static Document ProjectToolDoc = null;
	public static DocumentView ProjectToolDocView = null;
	public const string OpenPTOutputPanel = "open_pt_output_panel";
	private static Window ms_window;
	/// <summary>
	/// Replaced by the PreferencesManager instance in Initialise and again whenever the text style
	/// preference changes.
	/// </summary>
	private static OutputWindowSettings Settings = new OutputWindowSettings();
	private const string TextSettingsPref = "cloud.General Settings.Output Windows.Project Tool";

	class OutputWindowSettings
	{
		[Prefs("cloud.General Settings.Output Windows.Project Tool",
			"Project Tool Output Window Text Style",
			"ProjectToolTextSettings",
			ePrefType.TextStyle)]
		public TextStyle TextSettings { get; set; }

		public OutputWindowSettings()
		{
			// Defaults to white text with the code editor's default font, style, size and
			// antialiasing, and publishes it under the style name "projecttool_output_default".
			TextSettings = new TextStyle(Colour.White,
				CodeEditorColours.UseDefaultFont,
				CodeEditorColours.UseDefaultStyle,
				CodeEditorColours.UseDefaultSize,
				CodeEditorColours.UseDefaultAA);

			StyleManager.Set(TextSettings, "projecttool_output_default");
		}
	}

	public static void InitialisePreferences()
	{
		PreferencesManager.Register(typeof(OutputWindowSettings));
	}

	public void Initialise(ModulePackage _ide)
	{
		// If Init fails, this module instance deactivates and nothing else is set up.
		if (!Init(_ide, eOutputStream.ProjectTool, ref ms_window, null))
		{
			PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
			return;
		}

		Settings = PreferencesManager.Get<OutputWindowSettings>();
		PreferencesManager.OnChange.DoEveryTime(OnPreferencesChanged);

		ms_window.LocaliseTitle = "OutputPanel_ProjectTool";

		CreateTextEditorPanel(ms_window, Settings.TextSettings, ProjectToolDoc);

		//	Get the settings again as the panel will have created a new set.
		Settings = PreferencesManager.Get<OutputWindowSettings>();

		// Get the output panel
		TextEditorPanel outputPanel = ms_window.FindGadget<TextEditorPanel>("output_panel");
		// Only the first successful open fills ProjectToolDoc and adds a document view for it;
		// later opens leave both unchanged.
		if (outputPanel != null && outputPanel.DocumentView != null && ProjectToolDoc == null)
		{
			ProjectToolDoc = outputPanel.DocumentView.GetDocument();
			ProjectToolDocView = TextEditorManager.TheCodeEditor.AddDocumentView(ProjectToolDoc, null, true);
		}
		
		// Register for closing/saving using the UserPrefs
		User.UserPrefs.ProjectLayout.RegisterForSave(ms_window, this, SaveLayout, OpenPTOutputPanel);
	}

	private void OnPreferencesChanged(List<string> _changes)
	{
		foreach(string change in _changes)
		{
			// Change names are matched by substring against the preference path, so any key under
			// the Project Tool output settings triggers a restyle.
			if (change.Contains(TextSettingsPref))
			{
				Settings = PreferencesManager.Get<OutputWindowSettings>();

				TextEditorPanel outputPanel = ms_window.FindGadget<TextEditorPanel>("output_panel");
				if (outputPanel == null || outputPanel.DocumentView == null)
				{
					// Without a panel or a document there is nothing to restyle, so the loop
					// stops.
					break;
				}
				Document document = outputPanel.DocumentView.GetDocument();
				if (document == null)
				{
					break;
				}
				TextEditorManager.TheCodeEditor.UpdateDocumentSettings(document, GetTextEditorSettings(Settings.TextSettings));
				outputPanel.DirtyLayout();
				return;
			}
		}
	}
#region Commands
	[PluginFunction("yy_popup_project_tool_output", "popup_project_tool_output", "Popup the Project Tool output", "command")]
	public void Popup()
	{
		m_ide.WindowManager.SetFocus(ms_window);
		m_ide.WindowManager.PanToGadget(ms_window);

		// Once the layout has settled, scroll to the end
		TextEditorPanel textPanel = ms_window.FindGadget<TextEditorPanel>("output_panel");
		if (textPanel != null)
		{
			textPanel.OnPostRender.DoOnce(delegate(TimeSpan _deltatime, rect _contentArea)
			{
				textPanel.DocumentView.SetCursorToEnd();
			});
		}
	}
#endregion

	#region	Boilerplate cleanup ===============================================
	override protected void	Shutdown()
	{
		base.Shutdown();

		ms_window = null;
		// Unhooking the handler stops OnPreferencesChanged from calling FindGadget on the now null
		// ms_window.
		PreferencesManager.OnChange.Remove(OnPreferencesChanged);

		PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
	}

	//Implementation of IDisposible
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	protected virtual void Dispose(bool disposing)
	{
		if( !disposed )
		{
			disposed = true;
		}
	}
	~ProjectToolOutputWindow()
	{
		Dispose(false);
	}
#endregion	Boilerplate cleanup
}
