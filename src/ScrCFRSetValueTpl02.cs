/*
 * Runs a dialog that lets a user edit the value of a bound tag, and writes the new value only
 * after a separate e-signature screen reports a result. OnOpen copies the tag's current string
 * into TextBox1 and clears the two flag tags bESign and bESignEnd. Button2 clears the flags again
 * and opens the signature screen, passing it the names of those flag tags. OnWhile waits for
 * bESign to become true. It then either writes the text box into tValue and sends a SetValue
 * event, or, when bESignEnd is also true, sends a failure event without writing; either way it
 * clears both flags and closes the dialog. The three screen tags are rebound through setScreenTag,
 * which raises changing and changed events around each swap, and each GetTags/GetScreenTags pair
 * lists the tag properties one script block reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using PHIFunctionLibrary.Libs;

namespace SmartView.CustomLogic
{
	public class ScrCFRSetValueTpl02 : IDocumentLogic
	{
		private static bool IsRunningWeb = false;
		#region SCRIPT OBJECTS 

		/// <summary>
		/// Static, so every instance shares the window set by the most recent Document assignment.
		/// The window helpers below throw NullReferenceException until Document has been set.
		/// </summary>
		private static IGWindow m_oWindow;
		private ScriptTagWrapper m_tValue = ScriptTagWrapper.Default;
		private ScriptTagWrapper m_bESign = ScriptTagWrapper.Default;
		private ScriptTagWrapper m_bESignEnd = ScriptTagWrapper.Default;
		private ITextBox m_TextBox1;
		private IButton m_Button2;
		private IButton m_Button8;
		private IButton m_Button9;
		
		public IGDocumentWrapper Document
		{
			set
			{
				// Looks up each control by its name in the document; a control of the wrong type
				// makes the cast throw InvalidCastException.
				m_oWindow = value.getWindow();
m_TextBox1 = (ITextBox)value.getScriptGraphicObjectByName("TextBox1");
m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
m_Button8 = (IButton)value.getScriptGraphicObjectByName("Button8");
m_Button9 = (IButton)value.getScriptGraphicObjectByName("Button9");
			}
		}

		private static IGWindow Window
		{
			get{ return m_oWindow; }
		}

		private static double Width
		{
			get{ return m_oWindow.Width; }
			set{ m_oWindow.Width=value; }
		}

		private static double Height
		{
			get{ return m_oWindow.Height; }
			set{ m_oWindow.Height=value; }
		}

		private static double Left
		{
			get{ return m_oWindow.Left; }
			set{ m_oWindow.Left=value; }
		}

		private static double Top
		{
			get{ return m_oWindow.Top; }
			set{ m_oWindow.Top=value; }
		}

		private static string Title
		{
			get{ return m_oWindow.Title; }
			set{ m_oWindow.Title=value; }
		}

		private static void Maximize()
		{
			m_oWindow.Maximize();
		}

		private static void Minimize()
		{
			m_oWindow.Minimize();
		}

		private static void Restore()
		{
			m_oWindow.Restore();
		}

		private static void Close()
		{
			m_oWindow.Close();
		}

		private static void Print(string title)
		{
			m_oWindow.Print(title);
		}
        
		private ITextBox TextBox1
		{
			get { return m_TextBox1; }
		}

		private IButton Button2
		{
			get { return m_Button2; }
		}

		private IButton Button8
		{
			get { return m_Button8; }
		}

		private IButton Button9
		{
			get { return m_Button9; }
		}


		#endregion

		#region SCREEN TAGS

		private ScriptTagWrapper tValue
		{
			get{ return m_tValue; }
            set
			{
				// Tags are compared by _Name only, so assigning a different wrapper with the same
				// name is ignored and raises no events. On a real change, listeners see Changing
				// before the field is replaced and Changed after.
				if (m_tValue._Name!= value._Name)
				{
					OnScreenTagChanging("tValue");
					m_tValue = value;
					OnScreenTagChanged("tValue");
				}
			}
		}
		private ScriptTagWrapper bESign
		{
			get{ return m_bESign; }
            set
			{
				if (m_bESign._Name!= value._Name)
				{
					OnScreenTagChanging("bESign");
					m_bESign = value;
					OnScreenTagChanged("bESign");
				}
			}
		}
		private ScriptTagWrapper bESignEnd
		{
			get{ return m_bESignEnd; }
            set
			{
				if (m_bESignEnd._Name!= value._Name)
				{
					OnScreenTagChanging("bESignEnd");
					m_bESignEnd = value;
					OnScreenTagChanged("bESignEnd");
				}
			}
		}

		/// <summary>
		/// Matching is case-insensitive through ToUpper, so "tvalue" and "TValue" both bind tValue;
		/// an unknown name is silently ignored.
		/// </summary>
		public void setScreenTag(string varName, ScriptTagWrapper tag)
		{
			switch (varName.ToUpper())
			{
				case "TVALUE":
					tValue = tag;
					break;
				case "BESIGN":
					bESign = tag;
					break;
				case "BESIGNEND":
					bESignEnd = tag;
					break;
			}
		}
        /// <summary>
        /// Returns null for an unknown name, which getScreenTagValue depends on to fall into its
        /// catch.
        /// </summary>
        public ScriptTagWrapper getScreenTag(string varName)
        {
            switch (varName.ToUpper())
            {
                case "TVALUE":
                	return tValue;
                case "BESIGN":
                	return bESign;
                case "BESIGNEND":
                	return bESignEnd;
            }
       		return null;
        }

        /// <summary>
        /// Turns an expression such as "#tValue.Name" into a runtime tag path. For example, if
        /// tValue is bound to a tag whose _Name is "Area/Tank1", the result is built from
        /// "Tank1.Name".
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                string[] splited = new string[] { screenTagExpr };
                if (screenTagExpr.Contains('.')){ splited = screenTagExpr.Split('.'); }

                // Only the first segment names a screen tag, and any '#' in it is removed. An
                // unknown name gives null here, so reading _Name throws and the method returns
                // null.
                string baseTagName = getScreenTag(splited[0].Replace("#", ""))._Name;
                // Keeps only the part after the last '/', dropping the folder path of the bound
                // tag.
                string tagName = baseTagName.Split('/').Last();
                if (splited.Length > 1)
                {
                    for (int i = 1; i < splited.Length; i++)
                    {
                        tagName += "." + splited[i];
                    }
                }

                // Any failure in lookup or normalisation is swallowed, so callers must treat null
                // as "not resolvable".
                return ScreenTagItem.NormalizeRuntimeCall(tagName);
            }
            catch { }
            return null;
        }

        public event ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// Removes every existing copy of the same method on the same target before adding it, so
        /// repeated registration leaves the handler subscribed exactly once.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (this.ScreenTagChanging == null)
                this.ScreenTagChanging += handler;
            else
            {
                this.UnregisterOnScreenTagChanging(handler);
                this.ScreenTagChanging += handler;
            }
        }
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (this.ScreenTagChanging != null)
            {
                // GetInvocationList returns a snapshot array, so removing entries from the event
                // during the loop does not disturb the iteration.
                foreach (Delegate del in this.ScreenTagChanging.GetInvocationList())
                {
                    // Matches on method and target rather than delegate identity, so a new
                    // delegate built for the same instance method still removes the old one.
                    if ((del.Method == handler.Method) && (del.Target == handler.Target))
                    {
                        ScreenTagChanging -= (ScreenTagChangingHandler)del;
                    }
                }
            }
        }
        private void OnScreenTagChanging(string screenTag)
        {
            if (this.ScreenTagChanging != null)
                this.ScreenTagChanging(screenTag);

        }
        
        public event ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Works like RegisterOnScreenTagChanging, keeping at most one subscription per method and
        /// target.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (this.ScreenTagChanged == null)
                this.ScreenTagChanged += handler;
            else
            {
                this.UnregisterOnScreenTagChanged(handler);
                this.ScreenTagChanged += handler;
            }
        }
        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (this.ScreenTagChanged != null)
            {
                foreach (Delegate del in this.ScreenTagChanged.GetInvocationList())
                {
                    if ((del.Method == handler.Method) && (del.Target == handler.Target))
                    {
                        ScreenTagChanged -= (ScreenTagChangedHandler)del;
                    }
                }
            }
        }
        private void OnScreenTagChanged(string screenTag)
        {
            if (this.ScreenTagChanged != null)
                this.ScreenTagChanged(screenTag);

        }
		

            
		#endregion


		public void OnOpen(Kernel.Logic.ILogicalUnit sender)
		{
			// Expects tValue to hold a string; any other value type makes this cast throw before
			// the flags are reset.
			string oldValue = (string)tValue.Value;
			// Both flags are cleared on open because OnWhile acts as soon as bESign is true; a
			// flag left true from an earlier session would commit immediately.
			bESign.Value=false;
			bESignEnd.Value=false;
			TextBox1.Text=oldValue;
		}

		//Script CR_FR ad02fd3c-bb2f-48e8-9c89-45df662f32d9  Begin
		public ITagProperty[] GetTagsad02fd3c_bb2f_48e8_9c89_45df662f32d9()
		{
			ITagProperty[] tags = new ITagProperty[0];
			return tags;
		}

		public ITagProperty[] GetScreenTagsad02fd3c_bb2f_48e8_9c89_45df662f32d9()
		{
			// Lists the three screen tags OnWhile reads. If one lookup throws, that slot and the
			// later ones stay null and the partly filled array is still returned.
			ITagProperty[] screenTags = new ITagProperty[3];
			try
			{
				screenTags[0]=tValue.GetSubscribedProperty(0);
					screenTags[1]=bESign.GetSubscribedProperty(0);
					screenTags[2]=bESignEnd.GetSubscribedProperty(0);
			}
			catch (Exception)
			{
			}
			return screenTags;
		}
		/// <summary>
		/// Does nothing until bESign is true; bESignEnd then chooses between the commit path and
		/// the failure path.
		/// </summary>
		public void OnWhile(Kernel.Logic.ILogicalUnit sender)
		{
			if (bESign.Value==true)
					{
					//Script CR_FR f6636ead-8d35-4a16-b3cb-f268c53993be  Begin
					string oldValue = (string)tValue.Value;
					// bESignEnd false with bESign true is the only case that writes the new value.
					if (bESignEnd.Value==false)
					{
					tValue.Value=TextBox1.Text;
					// The audit text combines the current user, the bound tag's Name member, the
					// value read at the start of this block and the text box contents.
					SVEvent.Send("SetValue",  "User: " + ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript + " - Tag: " + tValue.GetMember(".Name").Value + " - Old Value: " + oldValue  + " - New Value: " + TextBox1.Text);
					}
					else
						{
						// On the failure path tValue is left unchanged, but the event still
						// records the value that was attempted.
						SVEvent.Send("SetValue",  "SetValue Failed - User: " + ViewerTagManager.GetTagProperty("CURRENTUSER;0", true).ValueScript + " - Tag: " + tValue.GetMember(".Name").Value + " - Old Value: " + oldValue  + " - New Value: " + TextBox1.Text);
						}
					
					// Flags are cleared before closing so that a stale true value cannot retrigger
					// this block.
					bESign.Value=false;
					bESignEnd.Value=false;
					// Closes this dialog by its screen path, unlike Button9, which calls Close
					// with no argument.
					SVGraphics.Close("ScrTemplates\\ScrCFRSetValueTpl02");
					//Script CR_FR f6636ead-8d35-4a16-b3cb-f268c53993be  End
			}
		}
		//Script CR_FR ad02fd3c-bb2f-48e8-9c89-45df662f32d9  End
		//Script CR_FR 3868ad48-fab1-4924-baad-0122e95bbee1  Begin
		public ITagProperty[] GetTags3868ad48_fab1_4924_baad_0122e95bbee1()
		{
			ITagProperty[] tags = new ITagProperty[1];
			try
			{
				// CURRENTUSER;0 is the user tag quoted in the SetValue event text.
				tags[0]=ViewerTagManager.GetTagProperty("CURRENTUSER;0", true);
			}
			catch (Exception)
			{
			}
			return tags;
		}

		public ITagProperty[] GetScreenTags3868ad48_fab1_4924_baad_0122e95bbee1()
		{
			// Includes tValue's Name member because the event text reads it. As elsewhere, a
			// lookup failure leaves null slots from that point on.
			ITagProperty[] screenTags = new ITagProperty[4];
			try
			{
				screenTags[0]=bESign.GetSubscribedProperty(0);
					screenTags[1]=tValue.GetSubscribedProperty(0);
					screenTags[2]=bESignEnd.GetSubscribedProperty(0);
					screenTags[3]=tValue.GetMember(".Name").GetSubscribedProperty(0);
			}
			catch (Exception)
			{
			}
			return screenTags;
		}
		/// <summary>
		/// Clears both flags first, so OnWhile reacts only to a result produced by the signature
		/// screen opened here.
		/// </summary>
		public void Button2_MouseUp(Kernel.Logic.ILogicalUnit sender)
		{
			//Script CR_FR d2df987a-f24e-4d95-ab0a-2f55420f6b95  Begin
			bESign.Value=false;
			bESignEnd.Value=false;
			//Script CR_FR 87f88cb6-f0d5-4b50-9806-4926aaa51ed1  Begin
			
Dictionary<string, string> screenParameters = new Dictionary<string, string>();
// Passes the names of the flag tags, not their values, under the keys eSignOK and eSignEnd.
screenParameters.Add("eSignOK",(string)bESign.GetMember(".Name").Value);
screenParameters.Add("eSignEnd",(string)bESignEnd.GetMember(".Name").Value);
SVGraphics.Open("ScrTemplates\\ScrCFRESignTpl02",screenParameters);
//Script CR_FR 87f88cb6-f0d5-4b50-9806-4926aaa51ed1  End
//Script CR_FR d2df987a-f24e-4d95-ab0a-2f55420f6b95  End
		}
		//Script CR_FR 3868ad48-fab1-4924-baad-0122e95bbee1  End
		//Script CR_FR d2df987a-f24e-4d95-ab0a-2f55420f6b95  Begin
		public ITagProperty[] GetTagsad20d955_ba73_49d0_b967_5397299d203c()
		{
			ITagProperty[] tags = new ITagProperty[0];
			return tags;
		}

		public ITagProperty[] GetScreenTagsad20d955_ba73_49d0_b967_5397299d203c()
		{
			// Covers the flag tags and their Name members, which Button2_MouseUp reads to build
			// the screen parameters.
			ITagProperty[] screenTags = new ITagProperty[4];
			try
			{
				screenTags[0]=bESign.GetSubscribedProperty(0);
					screenTags[1]=bESignEnd.GetSubscribedProperty(0);
					screenTags[2]=bESign.GetMember(".Name").GetSubscribedProperty(0);
					screenTags[3]=bESignEnd.GetMember(".Name").GetSubscribedProperty(0);
			}
			catch (Exception)
			{
			}
			return screenTags;
		}
		//Script CR_FR ad20d955-ba73-49d0-b967-5397299d203c  End
		//Script MOUSE_UP b1246255-c0cf-43b4-9400-6dcd09639b74  Begin
		public void Button8_MouseUp(Kernel.Logic.ILogicalUnit sender)
		{
			//Script MOUSE_UP b1246255-c0cf-43b4-9400-6dcd09639b74  Begin
			TextBox1.Text="";
			//Script MOUSE_UP b1246255-c0cf-43b4-9400-6dcd09639b74  End
		}
		//Script MOUSE_UP b1246255-c0cf-43b4-9400-6dcd09639b74  End
		//Script MOUSE_UP 11af11bc-209a-4c05-ba7b-ab5e32b27b3e  Begin
		public void Button9_MouseUp(Kernel.Logic.ILogicalUnit sender)
		{
			//Script MOUSE_UP 11af11bc-209a-4c05-ba7b-ab5e32b27b3e  Begin
			SVGraphics.Close();
			//Script MOUSE_UP 11af11bc-209a-4c05-ba7b-ab5e32b27b3e  End
		}
		//Script MOUSE_UP 11af11bc-209a-4c05-ba7b-ab5e32b27b3e  End
		//Script CR_FR e1f224ec-8631-41b1-87bd-de9b9d73f796  Begin
		public ITagProperty[] GetTagse1f224ec_8631_41b1_87bd_de9b9d73f796()
		{
			// This script block uses no tags, so both lists are empty arrays rather than null.
			ITagProperty[] tags = new ITagProperty[0];
			return tags;
		}

		public ITagProperty[] GetScreenTagse1f224ec_8631_41b1_87bd_de9b9d73f796()
		{
			ITagProperty[] screenTags = new ITagProperty[0];
			return screenTags;
		}
		//Script CR_FR e1f224ec-8631-41b1-87bd-de9b9d73f796  End
		//Script STARTUP 35e04ae7-ce5c-466e-a84f-2f996768b342  Begin
		public void Startup(Kernel.Logic.ILogicalUnit sender)
		{
			//Script STARTUP 35e04ae7-ce5c-466e-a84f-2f996768b342  Begin
			Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
			//Script STARTUP 35e04ae7-ce5c-466e-a84f-2f996768b342  End
		}
		//Script STARTUP 35e04ae7-ce5c-466e-a84f-2f996768b342  End
	}
}
