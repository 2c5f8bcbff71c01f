/*
 * ScrCFRSetValueTpl02 is tested by binding its screen tags, calling its script entries and then
 * reading the tag store, open screens, event log and service-client list. Those stores are static
 * and shared between tests. The constructor empties the screens, events and clients and resets the
 * user. Tag values are never cleared, so tests that depend on the flags set them themselves. The
 * main path runs from open, through typing a value and answering the signature, to the cycle that
 * writes or keeps the value and logs the outcome.
 */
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
using Xunit;

public class ScrCFRSetValueTpl02Tests
{
	private const string ScreenPath = "ScrTemplates\\ScrCFRSetValueTpl02";
	private readonly ILogicalUnit unit = new LogicalUnit();
	/// <summary>
	/// Each test gets a new instance, and with it a new document whose TextBox1 starts empty.
	/// </summary>
	private readonly GDocumentWrapper document = GDocumentWrapper.Load(ScreenPath);
	private readonly ScrCFRSetValueTpl02 screen = new ScrCFRSetValueTpl02();

	public ScrCFRSetValueTpl02Tests()
	{
		SVGraphics.OpenScreens.Clear();
		SVEvent.Events.Clear();
		RunServiceClientHelper.Ran.Clear();
		// The log messages checked below expect this user name.
		Tag("CURRENTUSER;0").ValueScript = "ann";
		screen.Document = document;
	}

	private static ITagProperty Tag(string name) => ViewerTagManager.GetTagProperty(name, true);

	private ITextBox TextBox1 => (ITextBox)document.getScriptGraphicObjectByName("TextBox1");

	/// <summary>Opens the screen as the host does, on tag Line/Speed holding "10".</summary>
	private void Open()
	{
		Tag("Line/Speed").ValueScript = "10";
		screen.setScreenTag("tValue", new ScriptTagWrapper("Line/Speed"));
		screen.setScreenTag("bESign", new ScriptTagWrapper("Flags/OK"));
		screen.setScreenTag("bESignEnd", new ScriptTagWrapper("Flags/End"));
		// Open registers the screen without calling Startup, so the service-client list stays
		// empty, and the screen counts as open so that closing it can be seen.
		SVGraphics.Open(ScreenPath, new Dictionary<string, string>());
		screen.OnOpen(unit);
	}

	/// <summary>
	/// ScriptVar's == against a bool is false for a null or a string, so this passes only when both
	/// flags hold the bool false.
	/// </summary>
	private static void AssertBothFlagsFalse() => Assert.True(Tag("Flags/OK").ValueScript == false && Tag("Flags/End").ValueScript == false);

	[Fact]
	public void OpenShowsTheValueAndClearsBothFlags()
	{
		Tag("Flags/OK").ValueScript = true;
		Tag("Flags/End").ValueScript = true;
		Open();
		Assert.Equal("10", TextBox1.Text);
		AssertBothFlagsFalse();

		Tag("Line/Speed").ValueScript = true;
		// The tag's value must be a string, because a bool makes OnOpen throw
		// InvalidCastException.
		Assert.Throws<InvalidCastException>(() => screen.OnOpen(unit));
	}

	[Fact]
	public void ScreenTagsBindByNameInAnyCaseAndRaiseEventsOnlyOnAChange()
	{
		List<string> changing = new List<string>(), changed = new List<string>();
		screen.RegisterOnScreenTagChanging(changing.Add);
		screen.RegisterOnScreenTagChanged(changed.Add);
		ScriptTagWrapper tag = new ScriptTagWrapper("A/B/X");
		// Names match in any case and are reported in the spelling "tValue". A second binding to
		// the same tag name raises no events and keeps the first wrapper, and an unknown name is
		// ignored and reads back as null.
		screen.setScreenTag("TVALUE", tag);
		screen.setScreenTag("tvalue", new ScriptTagWrapper("A/B/X"));
		screen.setScreenTag("unknown", new ScriptTagWrapper("A/B/Y"));
		Assert.Equal(new[] { "tValue" }, changing);
		Assert.Equal(new[] { "tValue" }, changed);
		Assert.Same(tag, screen.getScreenTag("TValue"));
		Assert.Null(screen.getScreenTag("unknown"));
	}

	[Fact]
	public void AHandlerRegisteredTwiceIsCalledOnceAndUnregisteringRemovesIt()
	{
		List<string> changing = new List<string>(), changed = new List<string>();
		screen.RegisterOnScreenTagChanging(changing.Add);
		// A handler registered twice still records one call, and a single Unregister removes it,
		// so the rebinding to "H/2" records nothing.
		screen.RegisterOnScreenTagChanging(changing.Add);
		screen.RegisterOnScreenTagChanged(changed.Add);
		screen.RegisterOnScreenTagChanged(changed.Add);
		screen.setScreenTag("bESign", new ScriptTagWrapper("H/1"));
		screen.UnregisterOnScreenTagChanging(changing.Add);
		screen.UnregisterOnScreenTagChanged(changed.Add);
		screen.setScreenTag("bESign", new ScriptTagWrapper("H/2"));
		Assert.Equal(new[] { "bESign" }, changing);
		Assert.Equal(new[] { "bESign" }, changed);
	}

	[Fact]
	public void ScreenTagValueGivesTheLastSegmentOfTheTagWithItsMembers()
	{
		screen.setScreenTag("tValue", new ScriptTagWrapper("A/B/X"));
		// With the tag "A/B/X", "#tValue.Sub" gives "X.Sub", that is, the last segment plus the
		// member, and an unbound screen tag gives null.
		Assert.Equal("X.Sub", screen.getScreenTagValue("#tValue.Sub"));
		Assert.Equal("X", screen.getScreenTagValue("#tValue"));
		Assert.Null(screen.getScreenTagValue("#unknown.Sub"));
	}

	[Fact]
	public void SignOpensTheSignatureScreenWithTheFlagTagNames()
	{
		Open();
		// Both flags are set true beforehand to show that Button2 clears them before it opens the
		// signature screen.
		Tag("Flags/OK").ValueScript = true;
		Tag("Flags/End").ValueScript = true;
		screen.Button2_MouseUp(unit);
		AssertBothFlagsFalse();
		Screen signature = SVGraphics.OpenScreens.Last();
		Assert.Equal("ScrTemplates\\ScrCFRESignTpl02", signature.Path);
		Assert.Equal(new Dictionary<string, string> { ["eSignOK"] = "Flags/OK", ["eSignEnd"] = "Flags/End" }, signature.Parameters);
	}

	[Fact]
	public void ASignatureWritesTheValueLogsItAndCloses()
	{
		Open();
		TextBox1.Text = "25";
		// Typing alone does nothing, since with eSignOK false a cycle neither writes, logs nor
		// closes.
		screen.OnWhile(unit);
		Assert.Equal("10", (string)Tag("Line/Speed").ValueScript);
		Assert.Empty(SVEvent.Events);
		Assert.Single(SVGraphics.OpenScreens);

		// With OK true, the value goes from 10 to 25, one SetValue event is logged with the user,
		// tag and both values, and the flags are reset and the screen is closed.
		Tag("Flags/OK").ValueScript = true;
		screen.OnWhile(unit);
		Assert.Equal("25", (string)Tag("Line/Speed").ValueScript);
		Assert.Equal(("SetValue", "User: ann - Tag: Line/Speed - Old Value: 10 - New Value: 25"), SVEvent.Events.Single());
		AssertBothFlagsFalse();
		Assert.Empty(SVGraphics.OpenScreens);
	}

	[Fact]
	public void AFailedSignatureLogsTheFailureAndKeepsTheValue()
	{
		Open();
		TextBox1.Text = "25";
		// With End also true, the event gets the "SetValue Failed - " prefix and the tag keeps
		// "10".
		Tag("Flags/End").ValueScript = true;
		Tag("Flags/OK").ValueScript = true;
		screen.OnWhile(unit);
		Assert.Equal("10", (string)Tag("Line/Speed").ValueScript);
		Assert.Equal(("SetValue", "SetValue Failed - User: ann - Tag: Line/Speed - Old Value: 10 - New Value: 25"), SVEvent.Events.Single());
		AssertBothFlagsFalse();
		Assert.Empty(SVGraphics.OpenScreens);
	}

	[Fact]
	public void ClearEmptiesTheTextBox()
	{
		Open();
		screen.Button8_MouseUp(unit);
		Assert.Equal("", TextBox1.Text);
	}

	[Fact]
	public void CancelClosesTheScreen()
	{
		Open();
		screen.Button9_MouseUp(unit);
		Assert.Empty(SVGraphics.OpenScreens);
	}

	[Fact]
	public void StartupRunsTheStartupServiceClient()
	{
		screen.Startup(unit);
		Assert.Equal(new[] { "Startup" }, RunServiceClientHelper.Ran);
	}

	[Fact]
	public void SubscriptionsHoldWhatTheirScriptsRead()
	{
		Open();
		ITagProperty value = Tag("Line/Speed"), ok = Tag("Flags/OK"), end = Tag("Flags/End");
		// Each array lists the properties a script subscribes to, in order. The cycle's fourth
		// entry and the sign script's extra entries hold tag names rather than the tags
		// themselves.
		Assert.Equal(new[] { value, ok, end }, screen.GetScreenTagsad02fd3c_bb2f_48e8_9c89_45df662f32d9());
		Assert.Equal(new[] { Tag("CURRENTUSER;0") }, screen.GetTags3868ad48_fab1_4924_baad_0122e95bbee1());
		ITagProperty[] cycle = screen.GetScreenTags3868ad48_fab1_4924_baad_0122e95bbee1();
		Assert.Equal(new[] { ok, value, end }, cycle[..3]);
		Assert.Equal("Line/Speed", (string)cycle[3].ValueScript);
		ITagProperty[] sign = screen.GetScreenTagsad20d955_ba73_49d0_b967_5397299d203c();
		Assert.Equal(new[] { ok, end }, sign[..2]);
		Assert.Equal(new[] { "Flags/OK", "Flags/End" }, sign[2..].Select(name => (string)name.ValueScript));
	}
}
