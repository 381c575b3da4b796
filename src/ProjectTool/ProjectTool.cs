/*
 * Builds the Project Tool window from the "ProjectToolUI" layout and turns its gadgets into one
 * PROJECT SAVE command for ProjectManager.CallProjectTool. Initialise must run first. It stores
 * the module package, caches the gadgets in static fields and hooks the convert button to Convert.
 * Because these fields are static, every instance shares one window. A repeated Initialise only
 * refocuses that window, and the window's destroy handler clears mWindow so that a later call can
 * build it again.
 */
namespace ProjectTool;
using System;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using CorePlugins.Attributes;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.Plugins;
using SolbeTec.GUI.Gadgets;
using SolbeTec;
using SolbeTec.Plugins.Menu;
using SolbeTec.Resources;
using SolbeTec.KeyboardShortcuts;
using SolbeTec.GUI;
using SolbeTec.GUI.Layout;
using SolbeTec.GUI.Drawing;
using SolbeTec.Core.Utils;

#region - ProjectTool -
[Module("ProjectTool", "Plugin to drive ProjectTool")]
public class ProjectTool : IProvideIDE, IDisposable, IShortcutContext
{
	public static ProjectToolPreferences Preferences { get; private set; } = new ProjectToolPreferences();
	public ModulePackage Package => mIde;

	static ModulePackage mIde;

	static Window mWindow;
	static ComboBox mFormatList;
	static Button mConvert;
	static FileInputGadget mSource;
	static FileOutputGadget mDest;
	static CheckBox mConvClean;
	static CheckBox mForceVERS0;

	public void Initialise(ModulePackage _ide)
	{
		// A second open request while the window exists only focuses it and deactivates this new
		// module instance.
		if (mWindow != null)
		{
			_ide.WindowManager.SetFocus(mWindow);
			PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
			return;
		}

		mIde = _ide;

		GUIBase[] UI = mIde.WindowManager.CreateLayout("ProjectToolUI");
		mWindow = UI[0] as Window;

		// The layout's first element must be a Window; otherwise the module deactivates before any
		// gadget is looked up.
		if (mWindow == null)
		{
			PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
			return;
		}

		mFormatList = mWindow.FindGadget<ComboBox>("format");
		mConvert = mWindow.FindGadget<Button>("convert");
		mSource = mWindow.FindGadget<FileInputGadget>("source");
		mDest = mWindow.FindGadget<FileOutputGadget>("dest");
		mConvClean = mWindow.FindGadget<CheckBox>("CleanCONV");
		mForceVERS0 = mWindow.FindGadget<CheckBox>("ForceVERS0");
		mFormatList.AddItem(new Label("LTS22"));
		mFormatList.AddItem(new Label("NOV23"));
		// Selecting before DEFAULT is added leaves NOV23 as the initial choice. DEFAULT is the
		// last item, which Convert treats as sending no FORMAT.
		mFormatList.SelectionListBox.SelectLastItem();
		mFormatList.AddItem(new Label("DEFAULT"));

		mConvert.OnButtonClick.DoEveryTime(Convert);

		//Set up filters for source file
		//Always filter to Source Project File Types
		mSource.SetFilterType("FileFilters_AllSupported", "*.project.gmx;*.gmz;*.gmz;*.yyz;*.yyp;*.yymp;*.yymps");

		//Set up filters for destination file
		mDest.SetFilterType("FileFilter_YYP", "*.yyp");

		mWindow.OnDestroyed.DoEveryTime(delegate (GUIBase _)
		{
			mWindow = null;
			PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
		});

		IDE.WindowManager.AddWindow(mWindow, false);
	}

	/// <summary>
	/// Checks the paths, then builds KEY="value" arguments. For example, source a.yyz, destination
	/// b.yyp, NOV23 selected and cleanup unticked give PROJECT SAVE SOURCE="a.yyz"
	/// DESTINATION="b.yyp" FORMAT="NOV23" CLEANUP=False.
	/// </summary>
	public void Convert()
	{
		if (string.IsNullOrWhiteSpace(mSource.Text))
		{
			// The warning is shown once, after the next layout pass.
			WindowManager.OnPostLayout.DoOnce(delegate ()
			{
				MessageDialog.ShowWarning("Project Tool", "ProjectTool_NoSourceProject");
			});
			return;
		}
		else
		{
			// source and output text could be set manually and could be the same, this is not ok so can reset it
			if (string.IsNullOrWhiteSpace(mDest.Text)
				&& ".YYP" != FileIO.GetExtension(mSource.Text).ToUpper())
			{
				WindowManager.OnPostLayout.DoOnce(delegate ()
				{
					MessageDialog.ShowWarning("Project Tool", "ProjectTool_NoDestinationProject");
				});
				return;
			}
			// When both paths match, the destination is blanked, so the command carries no
			// DESTINATION argument.
			if (mSource.Text == mDest.Text)
			{
				mDest.Text = "";
			}

		}

		string source = "SOURCE=\"" + mSource.Text + "\"";
		string destination = !string.IsNullOrWhiteSpace(mDest.Text) ? "DESTINATION=\"" + mDest.Text + "\"" : "";

		string format = "";
		// With three items, ItemCount - 1 is 2. Index 0 or 1 adds FORMAT="LTS22" or
		// FORMAT="NOV23", while index 2 (DEFAULT) leaves format empty.
		if ((mFormatList.SelectionListBox.ItemCount - 1) > mFormatList.GetSelectedItemIndex())
		{
			format = "FORMAT=\"" + ((Label)mFormatList.SelectionListBox.Items[mFormatList.GetSelectedItemIndex()]).Caption + "\"";
		}

		string OtherParameters = string.Empty;
		// Checked is a bool, so this appends CLEANUP=True or CLEANUP=False on every call.
		OtherParameters += " CLEANUP=" + mConvClean.Checked;

		if (mForceVERS0.Checked)
		{
			OtherParameters += " FORCEVERS0=TRUE";
		}

		ProjectManager.CallProjectTool("PROJECT SAVE " + source + " " + destination + " " + format + OtherParameters);
	}
#region	Boilerplate cleanup ===============================================
	//Implementation of IDisposable
	private bool disposed = false; // To detect redundant calls

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	// Protected implementation of Dispose pattern.
	protected virtual void Dispose(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
		}
	}

	~ProjectTool()
	{
		Dispose(false);
	}

	#endregion Boilerplate cleanup
}
#endregion
