// Stand-in for the HMI runtime's graphics: screen documents loaded from a view file, their window,
// controls and screen tags. The real runtime is a host program that cannot be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics
{
	public delegate void ScreenTagChangingHandler(string screenTag);
	public delegate void ScreenTagChangedHandler(string screenTag);

	/// <summary>The host's view of a screen's logic.</summary>
	public interface IDocumentLogic
	{
		IGDocumentWrapper Document { set; }
		void setScreenTag(string varName, ScriptTagWrapper tag);
		ScriptTagWrapper getScreenTag(string varName);
		object getScreenTagValue(string screenTagExpr);
		void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler);
		void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler);
		void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler);
		void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler);
	}

	public interface IGDocumentWrapper
	{
		IGWindow getWindow();
		object getScriptGraphicObjectByName(string name);
	}

	public interface IGWindow
	{
		double Width { get; set; }
		double Height { get; set; }
		double Left { get; set; }
		double Top { get; set; }
		string Title { get; set; }
		void Maximize();
		void Minimize();
		void Restore();
		void Close();
		void Print(string title);
	}

	/// <summary>A window that only holds its size, place, title and state.</summary>
	public class GWindow : IGWindow
	{
		public double Width { get; set; }
		public double Height { get; set; }
		public double Left { get; set; }
		public double Top { get; set; }
		public string Title { get; set; }
		public string State { get; private set; } = "Normal";
		public void Maximize() => State = "Maximized";
		public void Minimize() => State = "Minimized";
		public void Restore() => State = "Normal";
		public void Close() => State = "Closed";
		public void Print(string title) => Console.WriteLine("print: " + title);
	}

	/// <summary>A screen's document, built from the view file named after the screen.</summary>
	public class GDocumentWrapper : IGDocumentWrapper
	{
		private readonly GWindow window = new GWindow();
		private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

		/// <summary>Loads the view of a screen path such as "ScrTemplates\Name" from Name.xml beside the program.</summary>
		public static GDocumentWrapper Load(string screenPath)
		{
			XElement view = XElement.Load(Path.Combine(AppContext.BaseDirectory, screenPath.Split('\\').Last() + ".xml"));
			GDocumentWrapper document = new GDocumentWrapper();
			document.window.Title = (string)view.Attribute("Title");
			document.window.Width = (double?)view.Attribute("Width") ?? 0;
			document.window.Height = (double?)view.Attribute("Height") ?? 0;
			foreach (XElement element in view.Elements())
			{
				document.objects[(string)element.Attribute("Name")] = element.Name.LocalName switch
				{
					"TextBox" => new TextBox(),
					"Button" => new Button(),
					string kind => throw new NotSupportedException("graphic object " + kind)
				};
			}
			return document;
		}

		public IGWindow getWindow() => window;

		public object getScriptGraphicObjectByName(string name) => objects.GetValueOrDefault(name);
	}
}

namespace Graphics.Objects.ScriptObjects
{
	public interface ITextBox
	{
		string Text { get; set; }
	}

	public interface IButton
	{
	}

	public class TextBox : ITextBox
	{
		public string Text { get; set; } = "";
	}

	public class Button : IButton
	{
	}

	/// <summary>A screen tag bound to a runtime tag by name.</summary>
	public class ScriptTagWrapper
	{
		/// <summary>The unbound wrapper every screen tag starts with; it holds its value on its own.</summary>
		public static readonly ScriptTagWrapper Default = new ScriptTagWrapper(null, new TagProperty());

		private readonly ITagProperty property;

		public ScriptTagWrapper(string name) : this(name, ViewerTagManager.GetTagProperty(name, true))
		{
		}

		private ScriptTagWrapper(string name, ITagProperty property)
		{
			_Name = name;
			this.property = property;
		}

		public string _Name { get; }

		public ScriptVar Value
		{
			get { return property.ValueScript; }
			set { property.ValueScript = value; }
		}

		public ITagProperty GetSubscribedProperty(int index) => property;

		/// <summary>".Name" gives the bound tag's name; any other member is the runtime tag of that name.</summary>
		public ScriptTagWrapper GetMember(string member)
		{
			if (member == ".Name")
				return new ScriptTagWrapper(_Name + member, new TagProperty { ValueScript = _Name });
			return new ScriptTagWrapper(_Name + member);
		}
	}

	public static class ScreenTagItem
	{
		/// <summary>The runtime's call for a tag expression; in this stand-in the expression itself.</summary>
		public static object NormalizeRuntimeCall(string call) => call;
	}
}
