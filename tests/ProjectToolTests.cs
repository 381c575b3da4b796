using System;
using System.Collections.Generic;
using System.Linq;
using ProjectTool;
using SolbeTec;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.GUI;
using SolbeTec.GUI.Drawing;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.GUI.Styles;
using SolbeTec.Plugins;
using SolbeTec.Plugins.EventFeed;
using SolbeTec.Plugins.Menu;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using SolbeTec.Resources;
using SolbeTec.TextEditor;
using SolbeTec.TextEditor.Preferences;
using Xunit;

// The IDE's state is static: the plug-in is loaded once and each test closes what it opens.
public class ProjectToolTests
{
	/// <summary>
	/// A static constructor runs once before any test, so the plug-in's functions are registered a
	/// single time however many tests run.
	/// </summary>
	static ProjectToolTests() => PluginManager.Load(new ProjectToolPlugin());

	static Document Output => OutputWindowBase.GetStreamDocument(eOutputStream.ProjectTool);

	static int Active(string _module) => PluginManager.ResourceEditorManager.ActiveModules.Count(_active => _active.GetType().Name == _module);

	// Returns what Convert handed to the project tool, else the warning shown after the layout pass.
	static string Convert(string _form)
	{
		string before = Output.Text;
		MessageDialog.LastWarning = null;
		Window window = Program.Fill(Program.OpenTool(), _form.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		window.FindGadget<Button>("convert").Click();
		// Checked here so that the click alone is proven to show no warning.
		Assert.Null(MessageDialog.LastWarning);
		IDE.WindowManager.Layout();
		window.Close();
		string sent = Output.Text.Substring(before.Length).TrimEnd('\n');
		return sent == "" ? MessageDialog.LastWarning : sent + MessageDialog.LastWarning;
	}

	[Fact]
	public void Loading_RegistersCommandsAndPreferencesAndAddsTheMenuEntriesOnce()
	{
		Assert.Equal(new[] { "open_project_tool", "open_pt_output_view", "yy_popup_project_tool_output" }, PluginManager.Functions.Select(_function => _function.Name));
		List<GUIBase> menus = Program.Menus.Children.ToList();
		Program.Menus.Children.Clear();
		// Fires the license change once with both bars detached and once with them back. The
		// Single checks below then show that no duplicate menu entry is left.
		IDE.OnLicenseChanged.Invoke();
		Program.Menus.Children.AddRange(menus);
		IDE.OnLicenseChanged.Invoke();
		Assert.NotNull(PreferencesManager.Get<ProjectToolPreferences>());
		Assert.Single(Program.Menus.FindGadget<MenuBarEntry>("bar_tools").ContextMenu.Children, _entry => _entry.Name == "Project Tool");
		Assert.Single(Program.Menus.FindGadget<MenuBarEntry>("bar_views").ContextMenu.Children, _entry => _entry.Name == "Project Tool Output");
	}

	[Fact]
	public void ProjectTool_OpensOneWindowBuiltFromTheLayout()
	{
		Window window = Program.OpenTool();
		ListBox formats = window.FindGadget<ComboBox>("format").SelectionListBox;
		Assert.Equal(new[] { "LTS22", "NOV23", "DEFAULT" }, formats.Items.Select(_item => ((Label)_item).Caption));
		// Index 1 is NOV23, the format that Convert_HandsTheCommandToTheProjectTool expects when
		// none is given.
		Assert.Equal(1, formats.SelectedIndex);
		FileInputGadget source = window.FindGadget<FileInputGadget>("source");
		Assert.Equal(("FileFilters_AllSupported", "*.project.gmx;*.gmz;*.gmz;*.yyz;*.yyp;*.yymp;*.yymps"), (source.FilterName, source.Filter));
		FileOutputGadget dest = window.FindGadget<FileOutputGadget>("dest");
		Assert.Equal(("FileFilter_YYP", "*.yyp"), (dest.FilterName, dest.Filter));
		Assert.Same(window, Program.OpenTool());
		Assert.Same(window, IDE.WindowManager.Focused);
		Assert.Equal(1, Active("ProjectTool"));
		window.Close();
		Window next = Program.OpenTool();
		Assert.NotSame(window, next);
		next.Close();
		Assert.Equal(0, Active("ProjectTool"));
	}

	[Fact]
	public void Convert_HandsTheCommandToTheProjectTool()
	{
		Assert.Equal("PROJECT SAVE SOURCE=\"a.yyz\" DESTINATION=\"b.yyp\" FORMAT=\"NOV23\" CLEANUP=False", Convert("source=a.yyz dest=b.yyp"));
	}

	[Theory]
	[InlineData("source=a.yyz dest=b.yyp format=DEFAULT", "PROJECT SAVE SOURCE=\"a.yyz\" DESTINATION=\"b.yyp\"  CLEANUP=False")]
	[InlineData("source=a.yyz dest=b.yyp format=LTS22 CleanCONV ForceVERS0", "PROJECT SAVE SOURCE=\"a.yyz\" DESTINATION=\"b.yyp\" FORMAT=\"LTS22\" CLEANUP=True FORCEVERS0=TRUE")]
	[InlineData("source=a.yyp", "PROJECT SAVE SOURCE=\"a.yyp\"  FORMAT=\"NOV23\" CLEANUP=False")]
	[InlineData("source=a.yyz dest=a.yyz", "PROJECT SAVE SOURCE=\"a.yyz\"  FORMAT=\"NOV23\" CLEANUP=False")]
	[InlineData("dest=b.yyp", "ProjectTool_NoSourceProject")]
	[InlineData("source=a.yyz", "ProjectTool_NoDestinationProject")]
	public void Convert_FollowsTheRulesOfTheForm(string _form, string _expected)
	{
		// DEFAULT leaves an empty FORMAT field, hence the two spaces. A .yyp source with no
		// destination, or a destination equal to the source, drops DESTINATION. A missing source,
		// or a .yyz with no destination, yields only the warning key.
		Assert.Equal(_expected, Convert(_form));
	}

	[Fact]
	public void OutputPanel_ShowsTheCommandsAndPopsUpAtTheEnd()
	{
		string command = Convert("source=a.yyp");
		Window window = Program.OpenOutput();
		DocumentView view = window.FindGadget<TextEditorPanel>("output_panel").DocumentView;
		Assert.EndsWith(command + "\n", view.GetDocument().Text);
		Assert.Same(window, Program.OpenOutput());
		Assert.Equal(1, Active("ProjectToolOutputWindow"));
		Assert.Same(window, IDE.WindowManager.Focused);
		Assert.Same(window, IDE.WindowManager.PannedTo);
		// A render pass fires the panel's post-render event, after which the cursor must sit at
		// the end of the stream text.
		IDE.WindowManager.Render(TimeSpan.Zero);
		Assert.Equal(Output.Text.Length, view.Cursor);
		window.Close();
		// Restore replays the registered layout commands and reopens the output panel. It is found
		// by title and closed so that no window outlives the test.
		User.UserPrefs.ProjectLayout.Restore();
		IDE.WindowManager.Windows.Single(_window => _window.LocaliseTitle == "OutputPanel_ProjectTool").Close();
	}

	[Fact]
	public void OutputPanel_RestylesWhenItsTextStyleChanges()
	{
		Window window = Program.OpenOutput();
		TextStyle style = new TextStyle(Colour.White, "Mono", 1, 12, 1);
		// Change sets each preferences property tagged with this id and fires OnChange, and the
		// open panel answers by taking the new style.
		PreferencesManager.Change("ProjectToolTextSettings", style);
		Assert.Same(style, window.FindGadget<TextEditorPanel>("output_panel").DocumentView.GetDocument().Settings.Style);
		window.Close();
	}

	[Fact]
	public void OutputPanel_ClosingShutsItDown()
	{
		string command = Convert("source=a.yyp");
		Window window = Program.OpenOutput();
		window.Close();
		TextEditorSettings settings = Output.Settings;
		PreferencesManager.Change("ProjectToolTextSettings", new TextStyle(Colour.White, "Mono", 1, 14, 1));
		// After shutdown the panel no longer follows preference changes, so the stream document
		// keeps its old settings object.
		Assert.Same(settings, Output.Settings);
		Assert.Equal(0, Active("ProjectToolOutputWindow"));
		Window next = Program.OpenOutput();
		Assert.NotSame(window, next);
		// The command survives closing the window, so a fresh panel still shows it.
		Assert.EndsWith(command + "\n", next.FindGadget<TextEditorPanel>("output_panel").DocumentView.GetDocument().Text);
		next.Close();
	}
}
