// Plays the runtime's part on the stubs/ stand-in so that the screen can be run from the command
// line: dotnet run --project example -- TAG VALUE USER ACTION...
using System;
using System.Collections.Generic;
using System.Linq;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.AppClient;
using Kernel.Logic;
using Kernel.Tag;
using PHIFunctionLibrary.Libs;
using SmartView.CustomLogic;

// Tag, value and user are all required; with fewer arguments nothing is written and the exit code
// is 2.
if (args.Length < 3)
{
	Console.Error.WriteLine("usage: dotnet run --project example -- TAG VALUE USER [type=TEXT|sign|refuse|clear|cancel]...");
	return 2;
}
const string ScreenPath = "ScrTemplates\\ScrCFRSetValueTpl02";
string tagName = args[0];
// Both tags are created in the store before the screen binds to them, and the tag's starting value
// is what the screen later shows as the old value.
ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript = args[2];
ViewerTagManager.GetTagProperty(tagName, true).ValueScript = args[1];

ILogicalUnit unit = new LogicalUnit();
GDocumentWrapper document = GDocumentWrapper.Load(ScreenPath);
ITextBox textBox1 = (ITextBox)document.getScriptGraphicObjectByName("TextBox1");
// text, screens, events and clients record what Report has already printed, so that each change is
// printed once.
string text = textBox1.Text;
List<Screen> screens = new List<Screen>();
int events = 0, clients = 0;

// The screen goes into the screen manager with its three bindings, and the two flag tags get fixed
// names under "Example/".
SVGraphics.Open(ScreenPath, new Dictionary<string, string> { ["tValue"] = tagName, ["bESign"] = "Example/bESign", ["bESignEnd"] = "Example/bESignEnd" });
ScrCFRSetValueTpl02 screen = new ScrCFRSetValueTpl02 { Document = document };
// The bindings are read back from the screen just opened, which is last in OpenScreens, so the
// screen is bound exactly as the manager holds it.
foreach (KeyValuePair<string, string> parameter in SVGraphics.OpenScreens.Last().Parameters)
	screen.setScreenTag(parameter.Key, new ScriptTagWrapper(parameter.Value));
screen.Startup(unit);
screen.OnOpen(unit);
Report();

foreach (string action in args.Skip(3))
{
	// Once the screen has closed, after cancel or a finished signature, the actions that are left
	// are not carried out.
	if (!SVGraphics.OpenScreens.Any(open => open.Path == ScreenPath))
		break;
	Console.WriteLine("> " + action);
	if (action.StartsWith("type="))
		textBox1.Text = action.Substring("type=".Length);
	else if (action == "sign" || action == "refuse")
	{
		// Button2 opens the signature screen, and the operator's answer is written straight into
		// the flag tags named in its parameters, after which that screen is closed.
		screen.Button2_MouseUp(unit);
		Report();
		// The operator answers on the signature screen, which sets the flag tags it was given.
		Screen signature = SVGraphics.OpenScreens.Last();
		// A refusal sets both flags, and the tests show that the next cycle then logs "SetValue
		// Failed" and keeps the value; sign sets only eSignOK, so the value is written.
		if (action == "refuse")
			ViewerTagManager.GetTagProperty(signature.Parameters["eSignEnd"], true).ValueScript = true;
		ViewerTagManager.GetTagProperty(signature.Parameters["eSignOK"], true).ValueScript = true;
		SVGraphics.Close(signature.Path);
		Report();
	}
	else if (action == "clear")
		screen.Button8_MouseUp(unit);
	else if (action == "cancel")
		screen.Button9_MouseUp(unit);
	else
	{
		Console.WriteLine("unknown action, skipped");
		// No cycle or report runs after an unknown action.
		continue;
	}
	// Each known action is followed by one cycle, so that flag changes made by a signature are
	// acted on before the next action.
	screen.OnWhile(unit);
	Report();
}
Console.WriteLine(tagName + " = " + ViewerTagManager.GetTagProperty(tagName, true).ValueScript);
return 0;

// Prints what changed since the last report.
void Report()
{
	// New screens, a changed text box, events and service clients past the counts already printed,
	// and closed screens are each printed once, and then the snapshots move forward.
	foreach (Screen opened in SVGraphics.OpenScreens.Except(screens))
		Console.WriteLine("opened " + opened.Path + " (" + string.Join(", ", opened.Parameters.Select(p => p.Key + "=" + p.Value)) + ")");
	if (textBox1.Text != text)
		Console.WriteLine("TextBox1: \"" + textBox1.Text + "\"");
	text = textBox1.Text;
	foreach ((string type, string message) in SVEvent.Events.Skip(events))
		Console.WriteLine("event " + type + ": " + message);
	events = SVEvent.Events.Count;
	foreach (string client in RunServiceClientHelper.Ran.Skip(clients))
		Console.WriteLine("service client run: " + client);
	clients = RunServiceClientHelper.Ran.Count;
	foreach (Screen closed in screens.Except(SVGraphics.OpenScreens))
		Console.WriteLine("closed " + closed.Path);
	screens = SVGraphics.OpenScreens.ToList();
}
