// The start: does the IDE's part for the plug-in in the stand-in, converts the project that the
// arguments name and prints what the Project Tool Output panel shows.
using System;
using System.Linq;
using ProjectTool;
using SolbeTec;
using SolbeTec.GUI;
using SolbeTec.GUI.Drawing;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.Plugins;
using SolbeTec.Plugins.Menu;

public static class Program
{
	public static MenuBar Menus => IDE.WindowManager.GetDesktopDetails(IDE.MasterDesktopID).MasterMenuBar;

	public static void Main(string[] _args)
	{
		PluginManager.Load(new ProjectToolPlugin());
		Fill(OpenTool(), _args).FindGadget<Button>("convert").Click();
		IDE.WindowManager.Layout();
		Console.Write(OpenOutput().FindGadget<TextEditorPanel>("output_panel").DocumentView.GetDocument().Text);
	}

	public static Window OpenTool()
	{
		Menus.Click("bar_tools", "Project Tool");
		return IDE.WindowManager.Windows.Single(_window => _window.FindGadget("convert") != null);
	}

	public static Window OpenOutput()
	{
		Menus.Click("bar_views", "Project Tool Output");
		return IDE.WindowManager.Windows.Single(_window => _window.LocaliseTitle == "OutputPanel_ProjectTool");
	}

	// name=value sets the gadget of that name, format picking the item with that caption; a bare
	// name ticks that check box.
	public static Window Fill(Window _window, string[] _args)
	{
		foreach (string[] arg in _args.Select(_arg => _arg.Split('=', 2)))
		{
			if (arg.Length == 1)
			{
				_window.FindGadget<CheckBox>(arg[0]).Checked = true;
			}
			else if (arg[0] == "format")
			{
				ListBox formats = _window.FindGadget<ComboBox>("format").SelectionListBox;
				formats.SelectedIndex = formats.Items.FindIndex(_item => ((Label)_item).Caption == arg[1]);
			}
			else
			{
				_window.FindGadget<FileInputGadget>(arg[0]).Text = arg[1];
			}
		}
		return _window;
	}
}
