// Stand-in for the HMI runtime's tag store, script values, screen manager, event log, service
// clients and logical units. The real runtime is a host program that cannot be had here; this one
// keeps what the screen does so that it can be read back.
using System.Collections.Generic;

namespace Kernel.Tag
{
	/// <summary>The scripts' variant value: a bool, a string or nothing.</summary>
	public class ScriptVar
	{
		public ScriptVar(object value)
		{
			Value = value;
		}

		public object Value { get; }

		public static implicit operator ScriptVar(bool value) => new ScriptVar(value);
		public static implicit operator ScriptVar(string value) => new ScriptVar(value);
		/// <summary>Throws InvalidCastException when the value is not a string.</summary>
		public static explicit operator string(ScriptVar var) => (string)var?.Value;
		public static bool operator ==(ScriptVar var, bool value) => Equals(var?.Value, value);
		public static bool operator !=(ScriptVar var, bool value) => !(var == value);
		public override bool Equals(object other) => other is ScriptVar var && Equals(var.Value, Value);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
		public override string ToString() => Value?.ToString();
	}

	public interface ITagProperty
	{
		ScriptVar ValueScript { get; set; }
	}

	public class TagProperty : ITagProperty
	{
		public ScriptVar ValueScript { get; set; }
	}

	/// <summary>The tag store: one property per name. "CURRENTUSER;0" holds the logged-in user's name.</summary>
	public static class ViewerTagManager
	{
		private static readonly Dictionary<string, ITagProperty> tags = new Dictionary<string, ITagProperty>();

		public static ITagProperty GetTagProperty(string name, bool create)
		{
			if (!tags.TryGetValue(name, out ITagProperty property) && create)
				tags[name] = property = new TagProperty();
			return property;
		}
	}
}

namespace Kernel.Logic
{
	/// <summary>The sender the host passes to every script entry.</summary>
	public interface ILogicalUnit
	{
	}

	public class LogicalUnit : ILogicalUnit
	{
	}
}

namespace Kernel.AppClient
{
	public static class RunServiceClientHelper
	{
		/// <summary>The names of the service clients run, in order.</summary>
		public static readonly List<string> Ran = new List<string>();

		public static void RunServiceClient(string name) => Ran.Add(name);
	}
}

namespace PHIFunctionLibrary.Libs
{
	public record Screen(string Path, Dictionary<string, string> Parameters);

	/// <summary>The screen manager: the open screens with their parameters, the current one last.</summary>
	public static class SVGraphics
	{
		public static readonly List<Screen> OpenScreens = new List<Screen>();

		public static void Open(string path, Dictionary<string, string> parameters) => OpenScreens.Add(new Screen(path, parameters));

		public static void Close(string path) => OpenScreens.RemoveAll(screen => screen.Path == path);

		public static void Close()
		{
			if (OpenScreens.Count > 0)
				OpenScreens.RemoveAt(OpenScreens.Count - 1);
		}
	}

	/// <summary>The event log (the audit trail).</summary>
	public static class SVEvent
	{
		public static readonly List<(string Type, string Message)> Events = new List<(string Type, string Message)>();

		public static void Send(string type, string message) => Events.Add((type, message));
	}
}
