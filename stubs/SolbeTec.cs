// Plain stand-in for the SolbeTec IDE's plug-in API, a host program that no registry serves: its
// GUI is in-memory objects with no renderer, localisation keys are shown as they are, and
// ProjectManager.CallProjectTool writes its command to the ProjectTool output stream in place of
// the external project converter, which is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CorePlugins;
using CorePlugins.Attributes;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.GUI.Layout;
using SolbeTec.GUI.RenderData;
using SolbeTec.GUI.Styles;
using SolbeTec.Plugins;
using SolbeTec.Plugins.EventFeed;
using SolbeTec.Plugins.Menu;
using SolbeTec.Plugins.MiscPlugins.OutputWindows;
using SolbeTec.TextEditor;
using SolbeTec.TextEditor.Preferences;

namespace SolbeTec
{
	public class EventBase<T> where T : Delegate
	{
		List<T> m_everyTime = new List<T>();
		List<T> m_once = new List<T>();

		public void DoEveryTime(T _handler) => m_everyTime.Add(_handler);
		public void DoOnce(T _handler) => m_once.Add(_handler);

		public void Remove(T _handler)
		{
			m_everyTime.Remove(_handler);
			m_once.Remove(_handler);
		}

		protected void Fire(Action<T> _call)
		{
			List<T> once = m_once;
			m_once = new List<T>();
			foreach (T handler in m_everyTime.ToList().Concat(once))
			{
				_call(handler);
			}
		}
	}

	public class Event : EventBase<Action>
	{
		public void Invoke() => Fire(_handler => _handler());
	}

	public class Event<T> : EventBase<Action<T>>
	{
		public void Invoke(T _arg) => Fire(_handler => _handler(_arg));
	}

	public class Event<T1, T2> : EventBase<Action<T1, T2>>
	{
		public void Invoke(T1 _arg1, T2 _arg2) => Fire(_handler => _handler(_arg1, _arg2));
	}

	public static class IDE
	{
		public const int MasterDesktopID = 0;
		public static WindowManager WindowManager { get; } = new WindowManager();
		public static Event OnLicenseChanged { get; } = new Event();
	}

	public class ModulePackage
	{
		public WindowManager WindowManager => IDE.WindowManager;
	}

	public static class ProjectManager
	{
		public static void CallProjectTool(string _arguments)
		{
			OutputWindowBase.GetStreamDocument(eOutputStream.ProjectTool).Text += _arguments + "\n";
		}
	}

	public static class User
	{
		public static class UserPrefs
		{
			public static class ProjectLayout
			{
				static HashSet<string> ms_commands = new HashSet<string>();

				public static void RegisterForSave(Window _window, object _owner, Action _save, string _command) => ms_commands.Add(_command);

				// The IDE restoring a saved layout.
				public static void Restore()
				{
					foreach (string command in ms_commands.ToList())
					{
						Command.execute(command);
					}
				}
			}
		}
	}
}

namespace SolbeTec.Core.Utils
{
	public static class FileIO
	{
		public static string GetExtension(string _path) => Path.GetExtension(_path);
	}
}

namespace SolbeTec.Core.Utils.Preferences
{
	public enum ePrefType
	{
		TextStyle,
	}

	public class Prefs : Attribute
	{
		public string Path { get; }
		public string ID { get; }

		public Prefs(string _path, string _name, string _id, ePrefType _type)
		{
			Path = _path;
			ID = _id;
		}
	}

	public static class PreferencesManager
	{
		static Dictionary<Type, object> ms_preferences = new Dictionary<Type, object>();
		public static Event<List<string>> OnChange { get; } = new Event<List<string>>();

		public static void Register(Type _type)
		{
			if (!ms_preferences.ContainsKey(_type))
			{
				ms_preferences[_type] = Activator.CreateInstance(_type, true);
			}
		}

		public static void Unregister(Type _type) => ms_preferences.Remove(_type);
		public static T Get<T>() => (T)ms_preferences[typeof(T)];

		// The user changing the preference with this id.
		public static void Change(string _id, object _value)
		{
			foreach (object preferences in ms_preferences.Values.ToList())
			{
				foreach (PropertyInfo property in preferences.GetType().GetProperties())
				{
					Prefs pref = property.GetCustomAttribute<Prefs>();
					if (pref?.ID == _id)
					{
						property.SetValue(preferences, _value);
						OnChange.Invoke(new List<string> { pref.Path + "." + _id });
					}
				}
			}
		}
	}
}

namespace SolbeTec.GUI
{
	public class GUIBase
	{
		public string Name { get; set; }
		public List<GUIBase> Children { get; } = new List<GUIBase>();

		public GUIBase FindGadget(string _name)
		{
			foreach (GUIBase child in Children)
			{
				GUIBase found = child.Name == _name ? child : child.FindGadget(_name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T FindGadget<T>(string _name) where T : GUIBase => FindGadget(_name) as T;

		public virtual void Render(TimeSpan _deltaTime)
		{
			foreach (GUIBase child in Children)
			{
				child.Render(_deltaTime);
			}
		}
	}

	public class Window : GUIBase
	{
		public string LocaliseTitle { get; set; }
		public Event<GUIBase> OnDestroyed { get; } = new Event<GUIBase>();

		public void Close()
		{
			IDE.WindowManager.Windows.Remove(this);
			OnDestroyed.Invoke(this);
		}
	}

	public class WindowManager
	{
		public static Event OnPostLayout { get; } = new Event();
		public List<Window> Windows { get; } = new List<Window>();
		public Window Focused { get; private set; }
		public GUIBase PannedTo { get; private set; }
		DesktopDetails m_masterDesktop = new DesktopDetails();

		public GUIBase[] CreateLayout(string _name)
		{
			return new[] { Build(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Layouts", _name + ".xml"))) };
		}

		static GUIBase Build(XElement _element)
		{
			Type type = typeof(GUIBase).Assembly.GetTypes().Single(_type => _type.Name == _element.Name.LocalName);
			GUIBase gadget = (GUIBase)Activator.CreateInstance(type);
			gadget.Name = (string)_element.Attribute("name");
			gadget.Children.AddRange(_element.Elements().Select(Build));
			return gadget;
		}

		public void AddWindow(Window _window, bool _focus) => Windows.Add(_window);
		public void SetFocus(Window _window) => Focused = _window;
		public void PanToGadget(GUIBase _gadget) => PannedTo = _gadget;
		public DesktopDetails GetDesktopDetails(int _desktopID) => m_masterDesktop;

		public void Layout() => OnPostLayout.Invoke();

		public void Render(TimeSpan _deltaTime)
		{
			foreach (Window window in Windows.ToList())
			{
				window.Render(_deltaTime);
			}
		}
	}
}

namespace SolbeTec.GUI.Drawing
{
	public class Label : GUIBase
	{
		public string Caption { get; }

		public Label(string _caption) => Caption = _caption;
	}
}

namespace SolbeTec.GUI.Gadgets
{
	public class Button : GUIBase
	{
		public Event OnButtonClick { get; } = new Event();

		public void Click() => OnButtonClick.Invoke();
	}

	public class CheckBox : GUIBase
	{
		public bool Checked { get; set; }
	}

	public class ListBox : GUIBase
	{
		public List<GUIBase> Items { get; } = new List<GUIBase>();
		public int ItemCount => Items.Count;
		public int SelectedIndex { get; set; } = -1;

		public void SelectLastItem() => SelectedIndex = ItemCount - 1;
	}

	public class ComboBox : GUIBase
	{
		public ListBox SelectionListBox { get; } = new ListBox();

		public void AddItem(GUIBase _item) => SelectionListBox.Items.Add(_item);
		public int GetSelectedItemIndex() => SelectionListBox.SelectedIndex;
	}

	public class FileInputGadget : GUIBase
	{
		public string Text { get; set; } = "";
		public string FilterName { get; private set; }
		public string Filter { get; private set; }

		public void SetFilterType(string _name, string _filter)
		{
			FilterName = _name;
			Filter = _filter;
		}
	}

	public class FileOutputGadget : FileInputGadget
	{
	}
}

namespace SolbeTec.GUI.Gadgets.TextEditor
{
	public class TextEditorPanel : GUIBase
	{
		public DocumentView DocumentView { get; set; }
		public Event<TimeSpan, rect> OnPostRender { get; } = new Event<TimeSpan, rect>();

		// Nothing to lay out again without a renderer.
		public void DirtyLayout()
		{
		}

		public override void Render(TimeSpan _deltaTime)
		{
			base.Render(_deltaTime);
			OnPostRender.Invoke(_deltaTime, new rect());
		}
	}
}

namespace SolbeTec.GUI.Layout
{
	public record LayoutID(string Name);

	public class DesktopDetails
	{
		public MenuBar MasterMenuBar { get; } = new MenuBar();

		public bool HasChrome() => true;
	}
}

namespace SolbeTec.GUI.RenderData
{
#pragma warning disable CS8981
	public record struct rect(float X, float Y, float Width, float Height);
}

namespace SolbeTec.GUI.Styles
{
	public record Colour(uint RGBA)
	{
		public static Colour White { get; } = new Colour(0xFFFFFFFF);
	}

	public record TextStyle(Colour Colour, string Font, int Style, int Size, int AntiAlias);

	public static class StyleManager
	{
		static Dictionary<string, TextStyle> ms_styles = new Dictionary<string, TextStyle>();

		public static void Set(TextStyle _style, string _name) => ms_styles[_name] = _style;
	}
}

namespace SolbeTec.KeyboardShortcuts
{
	public interface IShortcutContext
	{
	}
}

namespace SolbeTec.Resources
{
	public static class MessageDialog
	{
		public static string LastWarning { get; set; }

		public static void ShowWarning(string _title, string _key)
		{
			LastWarning = _key;
			Console.WriteLine(_title + ": " + _key);
		}
	}
}

namespace SolbeTec.TextEditor
{
	public class Document
	{
		public string Text { get; set; } = "";
		public TextEditorSettings Settings { get; set; }
	}

	public class DocumentView
	{
		Document m_document;
		public int Cursor { get; private set; }

		public DocumentView(Document _document) => m_document = _document;

		public Document GetDocument() => m_document;
		public void SetCursorToEnd() => Cursor = m_document.Text.Length;
	}

	public class TextEditorManager
	{
		public static TextEditorManager TheCodeEditor { get; } = new TextEditorManager();

		public DocumentView AddDocumentView(Document _document, GUIBase _parent, bool _hidden) => new DocumentView(_document);
		public void UpdateDocumentSettings(Document _document, TextEditorSettings _settings) => _document.Settings = _settings;
	}
}

namespace SolbeTec.TextEditor.Preferences
{
	public record TextEditorSettings(TextStyle Style);
}

namespace SolbeTec.Plugins
{
	public interface IProvideIDE
	{
		void Initialise(ModulePackage _ide);
	}

	public class ResourceEditorManager
	{
		public List<object> ActiveModules { get; } = new List<object>();

		public void DeactivateModule(Type _type, object _module) => ActiveModules.Remove(_module);
	}

	public static class PluginManager
	{
		public static ResourceEditorManager ResourceEditorManager { get; } = new ResourceEditorManager();
		public static List<PluginFunction> Functions { get; } = new List<PluginFunction>();

		// The IDE loading a plug-in.
		public static void Load(IPlugin _plugin)
		{
			_plugin.Initialise(out List<PluginFunction> functions);
			Functions.AddRange(functions);
		}
	}

	public static class Command
	{
		static ModulePackage ms_package = new ModulePackage();

		public static void execute(string _name)
		{
			List<object> active = PluginManager.ResourceEditorManager.ActiveModules;
			foreach (PluginFunction function in PluginManager.Functions.Where(_function => _function.Is(_name, "create")).ToList())
			{
				IProvideIDE module = (IProvideIDE)Activator.CreateInstance(function.ModuleType, true);
				active.Add(module);
				module.Initialise(ms_package);
			}
			foreach (Type type in PluginManager.Functions.Select(_function => _function.ModuleType).Distinct().ToList())
			{
				foreach (MethodInfo method in type.GetMethods())
				{
					object module = active.FirstOrDefault(_module => _module.GetType() == type);
					if (module != null && method.GetCustomAttribute<PluginFunction>()?.Is(_name, "command") == true)
					{
						method.Invoke(module, null);
					}
				}
			}
		}
	}
}

namespace SolbeTec.Plugins.EventFeed
{
	public enum eOutputStream
	{
		ProjectTool,
	}
}

namespace SolbeTec.Plugins.Menu
{
	public class MenuBar : GUIBase
	{
		public MenuBar()
		{
			Children.Add(new MenuBarEntry { Name = "bar_tools" });
			Children.Add(new MenuBarEntry { Name = "bar_views" });
		}

		// The user clicking an entry of a menu on the bar.
		public void Click(string _menu, string _entry) => FindGadget<MenuBarEntry>(_menu).ContextMenu.FindGadget<Button>(_entry).Click();
	}

	public class MenuBarEntry : Button
	{
		public ContextMenu ContextMenu { get; } = new ContextMenu();
		public LayoutID MenuEntryID { get; set; }
	}

	public class ContextMenu : GUIBase
	{
		public MenuBarEntry AddLocalisedEntry(string _caption, Action _action)
		{
			MenuBarEntry entry = new MenuBarEntry { Name = _caption };
			entry.OnButtonClick.DoEveryTime(_action);
			Children.Add(entry);
			return entry;
		}

		public void RemoveEntry(string _id) => Children.RemoveAll(_entry => (_entry as MenuBarEntry)?.MenuEntryID == new LayoutID(_id));
	}
}

namespace SolbeTec.Plugins.MiscPlugins.OutputWindows
{
	public abstract class OutputWindowBase
	{
		static Dictionary<eOutputStream, Document> ms_streams = new Dictionary<eOutputStream, Document>();
		protected ModulePackage m_ide;
		protected bool disposed;
		eOutputStream m_stream;

		public static Document GetStreamDocument(eOutputStream _stream)
		{
			ms_streams.TryAdd(_stream, new Document());
			return ms_streams[_stream];
		}

		protected bool Init(ModulePackage _ide, eOutputStream _stream, ref Window _window, GUIBase _dockTarget)
		{
			m_ide = _ide;
			m_stream = _stream;
			if (_window != null)
			{
				return false;
			}
			_window = new Window();
			_window.OnDestroyed.DoEveryTime(_ => Shutdown());
			_ide.WindowManager.AddWindow(_window, true);
			return true;
		}

		protected void CreateTextEditorPanel(Window _window, TextStyle _style, Document _document)
		{
			Document document = _document ?? GetStreamDocument(m_stream);
			document.Settings = GetTextEditorSettings(_style);
			_window.Children.Add(new TextEditorPanel { Name = "output_panel", DocumentView = new DocumentView(document) });
		}

		protected TextEditorSettings GetTextEditorSettings(TextStyle _style) => new TextEditorSettings(_style);

		// Nothing to save: the stand-in keeps no layout file.
		protected void SaveLayout()
		{
		}

		protected virtual void Shutdown()
		{
		}
	}
}

namespace YYCodeEditor
{
	public static class CodeEditorColours
	{
		public const string UseDefaultFont = "";
		public const int UseDefaultStyle = -1;
		public const int UseDefaultSize = -1;
		public const int UseDefaultAA = -1;
	}
}

namespace CorePlugins
{
	public interface IPlugin
	{
		void Initialise(out List<PluginFunction> _pluginCommands);
	}
}

namespace CorePlugins.Attributes
{
	public class Module : Attribute
	{
		public Module(string _name, string _description)
		{
		}
	}

	public class PluginFunction : Attribute
	{
		public string Name { get; }
		public string Command { get; }
		public string Kind { get; }
		public Type ModuleType { get; }

		public PluginFunction(string _name, string _command, string _description, string _kind, Type _moduleType = null)
		{
			Name = _name;
			Command = _command;
			Kind = _kind;
			ModuleType = _moduleType;
		}

		public bool Is(string _name, string _kind) => (Name == _name || Command == _name) && Kind == _kind;
	}
}
