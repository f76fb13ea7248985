/*
 * Writes small JScript blocks into an ASP.NET page to open, center, replace or close browser
 * windows, show an alert, set a dialog return value and define a __doPostBack function. Each
 * method builds its script as a string. Most methods write the script straight into the page
 * response; ShowModalDialog and AddDoPostbackScript register it as a named client script block
 * instead. The methods share no state, so each call depends only on the page it is given.
 */
using System.Web.UI;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DrameNo
{      
	public class WebUtils
	{
		/// <summary>
		/// Writes a window.open call that loads url in a new window with the browser's default
		/// features.
		/// </summary>
		public static void OpenWindow( string url, Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			script += "window.open('";
			script += url;
			script += "')";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}
		/// <summary>
		/// The fourth window.open argument is written as the bare literal true or false, which
		/// tells the browser whether the loaded page replaces the current history entry of the
		/// target window.
		/// </summary>
		public static void ReplaceWindow( string url, string target, bool historyReplace, Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			script += "window.open('";
			script += url;
			script += "', '";
			script += target;
			script += "', '', ";
			script += historyReplace? "true":"false";
			script += " )";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}
		public static void OpenWindow ( string url, int width, int height, bool scroll, bool resize, System.Web.UI.Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			// Centers the popup on the screen: for a screen 768 pixels high and a height of 400,
			// top = (768 - 400) / 2 = 184, and left is found the same way from the width.
			script += "var top = (this.screen.height-"+ height.ToString() +")/2;";
			script += "var left = (this.screen.width-"+ width.ToString() + ")/2;";
			script += "window.open('" ;
			script += url;
			script += "'";
			// The single-quoted features string opens here and closes after scrollbars. The left
			// and top script variables are spliced into it by ending and reopening the quote.
			script += string.Format( ", null, 'height={0}, width={1}",height,width);
			script += ", left='+left+', top='+top+'";
			// Each boolean becomes the 1 or 0 flag expected in the features string.
			script += ", resizable=" + (resize? "1":"0");
			script += ", scrollbars=" + (scroll? "1":"0") + "'";
			script += ")";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}

		/// <summary>
		/// Does the same centering as the overload above, but always turns on resizing and
		/// scrollbars.
		/// </summary>
		public static void OpenWindow ( string url, int width, int height, Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			script += "var top = (this.screen.height-"+ height.ToString() +")/2;";
			script += "var left = (this.screen.width-"+ width.ToString() + ")/2;";
			script += "window.open('" ;
			script += url;
			script += "'";
			script += string.Format(", null, 'height={0}, width={1}, left='+left+', top='+top+', resizable=1, scrollbars=1'",height,width);
			script += ")";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}

		public static void ShowModalDialog(string url, int width, int height, Page thePage)
		{
			string script="";
			script += "<SCRIPT LANGUAGE='JScript'>";
			script += "var top = (this.screen.height-"+ height.ToString() +")/2;";
			script += "var left = (this.screen.width-"+ width.ToString() + ")/2;";
			script += "showModalDialog('" ;
			script += url;
			script += "'";
			// Dialog features use CSS-style pixel values separated by semicolons, and scrolling is
			// switched off.
			script += string.Format(", null, 'dialogHeight: {0}px; dialogWidth: {1}px; dialogLeft: '+left+'px; dialogTop: '+top+'px; scroll: no'",height,width);
			script += ")";
			script += "</SCRIPT>";
			// The block is registered under the fixed key ShowModalDialog, so a second
			// registration with that key on the same page is not emitted again.
			thePage.RegisterClientScriptBlock("ShowModalDialog", script);
		}

		public static void CloseWindow( Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			script += "window.close();";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}

		public static void CloseParentWindow( Page thePage )
		{
			string script = "";
			script += "<SCRIPT LANGUAGE='JScript'>";
			// Closes the parent window, which is the frameset holding this page when it is loaded
			// in a frame.
			script += "parent.close();";
			script += "</SCRIPT>";
			thePage.Response.Write(script);	
		}

		public static void MessageBox( string message, Page thePage )
		{
			string script = "";
			// JavaScriptStringEncode escapes quotes and control characters, so the message cannot
			// end the double-quoted alert argument early.
			script += "<SCRIPT LANGUAGE='JScript'>window.alert( \""+System.Web.HttpUtility.JavaScriptStringEncode(message)+"\");</SCRIPT>";
			thePage.Response.Write(script);	
		}

		public static void SetWindowReturnValue( string retVal, Page thePage )
		{
			string script = "";
			// retVal is inserted as a script expression rather than a quoted string, so a text
			// result must bring its own quotes, for example "'done'".
			script += "<SCRIPT LANGUAGE='JScript'>window.returnValue=" + retVal + ";</SCRIPT>";
			thePage.Response.Write(script);	
		}

		public static void AddDoPostbackScript( string formName, Page thePage)
		{
			// These hidden fields carry the event target and argument that the generated function
			// fills in before it submits the form.
			thePage.RegisterHiddenField("__EVENTTARGET", "");
			thePage.RegisterHiddenField("__EVENTARGUMENT", "");
			string script = "";
			script += "<SCRIPT LANGUAGE='javascript'>";
			script += "function __doPostBack(eventTarget, eventArgument) {";
			script += "var theform;";
	        // When the browser reports a Netscape name, the form is looked up by name in
	        // document.forms; otherwise it is reached as a property of document.
	        script += "if (window.navigator.appName.toLowerCase().indexOf(\"netscape\") > -1) ";
            script += "{";
			script += "	theform = document.forms[\"" + formName + "\"];";
	        script += "}";
            script += "else ";
            script += "{";
			script += "	theform = document." + formName + ";";
	        script += "}";
            // Splits the target on "$" and rejoins the parts with ":", so "grid$row1" is posted as
            // "grid:row1".
            script += "theform.__EVENTTARGET.value = eventTarget.split(\"$\").join(\":\");";
            script += "theform.__EVENTARGUMENT.value = eventArgument;";
            script += "theform.submit();";
            script += "}";
            script += "</SCRIPT>";
			thePage.RegisterClientScriptBlock("__doPostBack", script);
		}
	}
}
