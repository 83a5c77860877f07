/*
 * Turns fixed page templates into HTML strings and shows text on a plain Android screen. RazorView
 * and RazorReading each emit their markup through their own base class, which holds a TextWriter
 * only while Generate runs, so Execute has to be reached through Generate or GenerateString.
 * RazorView writes a page whose three buttons run a script that sends every form value, plus the
 * editable intro's HTML, to a "hybrid:" URL. RazorReading writes a page whose textarea holds
 * Model.Text, HTML-encoded, so Model must be set first. TextReader shows the "text_to_read" intent
 * extra in an editable field.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text;
using System.Timers;
using System.IO;


using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Database;
using Android.Database.Sqlite;
using Android.Locations;
using Android.Webkit;

using Android.Speech.Tts;

using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Content.PM;


namespace Draverel
{
    /// <summary>
    /// Carries the text that RazorReading writes into its textarea.
    /// </summary>
    public class Model1
    {
        public string Text { get; set; }
    }


    /// <summary>
    /// Writes a fixed start page; the output comes only from literals, so every call yields the
    /// same markup.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "2.6.0.0")]
    public class RazorView
        : RazorViewBase
    {
#line hidden
        public Model1 Model { get; set; }

        /// <summary>
        /// Emits the literals in order through WriteLiteral, which writes to the base class's
        /// writer, so this only works while Generate has that writer set.
        /// </summary>
        public override void Execute()
        {
            WriteLiteral("<html>\n\t<head>\n\t\t<link");
WriteLiteral(" rel=\"stylesheet\"");
WriteLiteral(" href=\"style.css\"");
WriteLiteral(" />\n\t\n\t\t<script");
WriteLiteral(" type=\"text/javascript\"");
// The script joins each form element as name=value with '&', appends intro= with the intro div's
// innerHTML, drops the leading '&', and navigates to "hybrid:" plus the clicked button's name. For
// example, pressing Read with the three buttons gives
// hybrid:submit?submit=Read&stop=Stop&close=Close&intro=... .
WriteLiteral(">// src=\"http://code.jquery.com/jquery-latest.min.js\" charset=\"utf-8\">\n\n\t\t\t\t// This javascript method calls C# by setting the browser \n\t\t\t// to a URL with a custom scheme that is registered in C#.  \n\t\t\t// All values are sent to C# as part of the querystring  \n\t\t\tfunction InvokeCSharpWithFormValues(elm) {\n\t\t\t\tvar qs = \"\";\n\t\t\t\tvar elms = elm.form.elements;\n\n\t\t\t\tfor (var i = 0; i < elms.length;i++) {\n\t\t\t\t\tqs += \"&\" + elms[i].name + \"=\" + elms[i].value;\n\t\t\t\t}\n\n\t\t\t\tqs += \"&\" + \"intro=\" + document.getElementById(\'intro\').innerHTML;\n\t\t\t\tif (elms.length > 0) \n\t\t\t\t\tqs = qs.substring(1);\n\n\t\t\t\tlocation.href = \"hybrid:\" + elm.name + \"?\" + qs;\n\t\t\t}\n\n\t\t\t// This javascript method is called from C#\n\t\t\tfunction SetLabelText(text) {\n\t\t\t\tvar elm = document.getElementById(\'label\');\n\t\t\t\telm.innerHTML = text;\n\t\t\t}\n\t\t\t// jQuery\n\t\t\t//$(document).ready( function () {\n\t\t\t//  InvokeCSharpWithFormValues(document.getElementById(\"start\"));\n\t\t\t//}\n\t\t\t</script>\n\t</head>\n\t\t<body>\n\n\t\t<div");
WriteLiteral(" data-role=\"page\"");
WriteLiteral(" data-theme=\"b\"");
WriteLiteral(">\n\n\t\t\t<form>\n\t\t\t\t <div");
WriteLiteral(" data-role=\"content\"");
WriteLiteral(">\n\t\t\t <table>\n\t\t\t\t<tr>\n\n\t\t\t\t<td><input");
WriteLiteral(" type=\"button\"");
WriteLiteral(" id=\"start\"");
WriteLiteral(" class=\"google button blue\"");
WriteLiteral(" name=\"submit\"");
WriteLiteral(" value=\"Read\"");
// Passing the button itself lets the script use its name attribute (submit, stop or close) as the
// path after "hybrid:".
WriteLiteral(" onclick=\"InvokeCSharpWithFormValues(this);\"");
WriteLiteral(" /></td>\n\t\t\t\t<td><input");
WriteLiteral(" type=\"button\"");
WriteLiteral("  id=");
WriteLiteral(" \"stop\" class=\"google button blue\" name=\"stop\" value=\"Stop\" onclick=\"InvokeCSharpWithFormValues(this);\" /></td>\n\t\t\t\t<td><input");
WriteLiteral(" type=\"button\"");
WriteLiteral("  id=");
WriteLiteral(" \"stop\" class=\"google button blue\" name=\"close\" value=\"Close\" onclick=\"InvokeCSharpWithFormValues(this);\" /></td>\n\n\t\t\t\t</tr>\n\t\t\t\t</table>\n\t\t\t\n\t\t\t\t\n\t\t\t\t  <div");
WriteLiteral(" id=\"intro\"");
// Because the intro is editable and the script sends its innerHTML, whatever the user types there
// goes along with every button press.
WriteLiteral(" contenteditable=\"true\"");
WriteLiteral(">Hello, my name is <i><b>Draverel</b></i>. <p>I am a talking browser capable of speaking up to 4,000 characters at a time. \n\t\t\t\t  I can stop, start, and pause while reading articles and have been optimized for Reuters, CNN, Wikipedia and Amerikanki.</p>\n\n\t\t\t\t  <p>It is my goal to eventually have 1 million optimized sites. That is where I need your help. \n\t\t\t\t  Send an email to <a");
WriteLiteral(" href=\"mailto:sites@mail.example\"");
WriteLiteral(" target=\"_top\"");
WriteLiteral(">sites@mail.example</a> with a list of sites that you want optimized for reading. \n\t\t\t\t  This can include blogs, news sites, books are anything you want and I will get my developer to add them to the list of future optimized sites. </p>\n\n\t\t\t\t  <p>This beta light free version of me also has a text view feature that allows you preview exactly what will be read. \n\t\t\t\t  You can also type whatever you want into the text view control and have it read back to you! \n\t\t\t\t  The full version of me will include bookmarking articles along with audio for offline listening, the ability to listen to entire articles and books regardless of the number of characters, and with your help, a million optimized sites! \n\t\t\t\t  Look for it in the Google Play Store soon!</p>\n\n\t\t\t\t  <p>Please enjoy this beta light version of me and remember if you find any issues be sure to email my Developer <a");
WriteLiteral(" href=\"mailto:developer@mail.example\"");
WriteLiteral(" target=\"_top\"");
WriteLiteral(">developer@mail.example</a>  and he will fix me as soon as possible.</p>\n\n\t\t\t\t  <p>Your Talking Browser, </p>\n\n\t\t\t\t  <p>Draverel</p>\n\t\t\t\t  </div>\n  </div>\n\t\t\t</form>\n\t\t</div>\n\n\n\n\t</body>\n\n</html>\t\n");
        }
    }

    /// <summary>
    /// Holds the writer for one Generate call and supplies the write helpers that the generated
    /// Execute bodies use.
    /// </summary>
    public abstract class RazorViewBase
    {
        /// <summary>
        /// Set only for the span of Generate; null before and after it.
        /// </summary>
        private TextWriter __razor_writer;

        public abstract void Execute();

        /// <summary>
        /// Renders into a fresh StringWriter and returns what Execute wrote; the writer is disposed
        /// when the method returns.
        /// </summary>
        public string GenerateString()
        {
            using (var writer = new StringWriter())
            {
                this.Generate(writer);

                return writer.ToString();
            }
        }

        /// <summary>
        /// Sets the writer, runs Execute and then clears the writer, so the helpers below have a
        /// target only during this call.
        /// </summary>
        public void Generate(TextWriter writer)
        {
            this.__razor_writer = writer;

            this.Execute();

            this.__razor_writer = null;
        }

        /// <summary>
        /// Writes the text unchanged, with no HTML encoding, unlike Write.
        /// </summary>
        protected void WriteLiteral(string value)
        {
            this.__razor_writer.Write(value);
        }

        protected static void WriteLiteralTo(TextWriter writer, string value)
        {
            writer.Write(value);
        }

        protected void Write(object value)
        {
            WriteTo(this.__razor_writer, value);
        }

        /// <summary>
        /// Null writes nothing. An Action&lt;TextWriter&gt; is run against the writer, so nested
        /// content writes straight into the same output. Any other value is turned into a string
        /// and HTML-encoded, so "&lt;b&gt;" comes out as "&amp;lt;b&amp;gt;".
        /// </summary>
        protected static void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
                return;

            var action = value as Action<TextWriter>;

            if (action != null)
            {
                action(writer);
            }
            else
            {
                writer.Write(WebUtility.HtmlEncode(value.ToString()));
            }
        }

        protected void WriteAttribute(string name, string prefix, string suffix, params global::System.Tuple<string,object,bool>[] values)
        {
            WriteAttributeTo(this.__razor_writer, name, prefix, suffix, values);
        }

        /// <summary>
        /// Builds one attribute from fragments, where each tuple holds the separator to write
        /// before a later fragment, the value, and whether the value is written raw.
        /// </summary>
        protected static void WriteAttributeTo(TextWriter writer, string name, string prefix, string suffix, params global::System.Tuple<string,object,bool>[] values)
        {
            var first = true;

            // With no fragments the prefix and suffix are still written, which gives an attribute
            // with an empty value.
            if (values.Length == 0)
            {
                writer.Write(prefix);
                writer.Write(suffix);

                return;
            }

            var wroteSomething = false;

            foreach (var tuple in values)
            {
                var value = tuple.Item2;

                // Null values add nothing and do not count as written.
                if (value == null)
                    continue;

                string s;

                // A true bool writes the attribute's own name as its value; for name "checked"
                // this yields checked="checked".
                if ((value is bool || value is bool?)
                    && (bool)value == true)
                {
                    s = name;
                }
                else if ((value is bool || value is bool?)
                      && (bool)value == false)
                {
                    // A false bool is skipped, so when every fragment is null or false, nothing is
                    // written and the attribute is left out entirely.
                    continue;
                }
                else
                {
                    s = value as string;
                }

                // The first fragment that is written is preceded by the prefix instead of its own
                // separator; later ones are preceded by their Item1.
                if (first)
                {
                    writer.Write(prefix);
                    first = false;
                }
                else
                {
                    writer.Write(tuple.Item1);
                }

                // Item3 true writes the value raw; otherwise it goes through WriteTo and is
                // encoded or invoked.
                if (tuple.Item3)
                {
                    writer.Write(s ?? value);
                }
                else
                {
                    RazorViewBase.WriteTo(writer, s ?? value);
                }

                wroteSomething = true;
            }

            // The suffix is written only if the prefix was, so the two always appear as a pair.
            if (wroteSomething)
            {
                writer.Write(suffix);
            }
        }
    }


    /// <summary>
    /// Writes a page whose only content is a textarea that holds the model's text.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "2.6.0.0")]
    public class RazorReading
        : RazorReadingBase
    {
#line hidden
        public Model1 Model { get; set; }

        /// <summary>
        /// Reads Model.Text, so Model must be non-null before Generate or GenerateString is called.
        /// </summary>
        public override void Execute()
        {
            WriteLiteral("<html>\n\t<head>\n\t\t<link");
WriteLiteral(" rel=\"stylesheet\"");
WriteLiteral(" href=\"style.css\"");
WriteLiteral(" />\n\t\n\t\t<script");
WriteLiteral(" type=\"text/javascript\"");
WriteLiteral(">// src=\"http://code.jquery.com/jquery-latest.min.js\" charset=\"utf-8\">\n\n\t\t\t\t// This javascript method calls C# by setting the browser \n\t\t\t// to a URL with a custom scheme that is registered in C#.  \n\t\t\t// All values are sent to C# as part of the querystring  \n\t\t\tfunction InvokeCSharpWithFormValues(elm) {\n\t\t\t\tvar qs = \"\";\n\t\t\t\tvar elms = elm.form.elements;\n\n\t\t\t\tfor (var i = 0; i < elms.length;i++) {\n\t\t\t\t\tqs += \"&\" + elms[i].name + \"=\" + elms[i].value;\n\t\t\t\t}\n\n\t\t\t\tqs += \"&\" + \"intro=\" + document.getElementById(\'intro\').innerHTML;\n\t\t\t\tif (elms.length > 0) \n\t\t\t\t\tqs = qs.substring(1);\n\n\t\t\t\tlocation.href = \"hybrid:\" + elm.name + \"?\" + qs;\n\t\t\t}\n\n\t\t\t// This javascript method is called from C#\n\t\t\tfunction SetLabelText(text) {\n\t\t\t\tvar elm = document.getElementById(\'label\');\n\t\t\t\telm.innerHTML = text;\n\t\t\t}\n\t\t\t// jQuery\n\t\t\t//$(document).ready( function () {\n\t\t\t//  InvokeCSharpWithFormValues(document.getElementById(\"start\"));\n\t\t\t//}\n\t\t\t</script>\n\t</head>\n\t\t<body>\n\n\t\t<div");
WriteLiteral(" data-role=\"page\"");
WriteLiteral(" data-theme=\"b\"");
WriteLiteral(">\n\n\t\t\t<form>\n\t\t\t\t <div");
WriteLiteral(" data-role=\"content\"");
WriteLiteral(">\n\t\t\t\n\t\t\t\t\n\t\t\t\t <textarea>");
           // Write HTML-encodes the text, so markup in it shows up as characters instead of ending
           // the textarea: "a</textarea>" becomes "a&lt;/textarea&gt;". A space is written after
           // it, before the closing tag.
           Write(Model.Text);
WriteLiteral(" </textarea>\n  </div>\n\t\t\t</form>\n\t\t</div>\n\n\n\n\t</body>\n\n</html>\t\n");
        }
    }

    /// <summary>
    /// Behaves like RazorViewBase but keeps its own writer field, so generating one view class
    /// never touches the other's state, and a change here does not reach RazorView.
    /// </summary>
    public abstract class RazorReadingBase
    {
        private TextWriter __razor_writer;

        public abstract void Execute();

        public string GenerateString()
        {
            using (var writer = new StringWriter())
            {
                this.Generate(writer);

                return writer.ToString();
            }
        }

        public void Generate(TextWriter writer)
        {
            this.__razor_writer = writer;

            this.Execute();

            this.__razor_writer = null;
        }

        protected void WriteLiteral(string value)
        {
            this.__razor_writer.Write(value);
        }

        protected static void WriteLiteralTo(TextWriter writer, string value)
        {
            writer.Write(value);
        }

        protected void Write(object value)
        {
            WriteTo(this.__razor_writer, value);
        }

        protected static void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
                return;

            var action = value as Action<TextWriter>;

            if (action != null)
            {
                action(writer);
            }
            else
            {
                writer.Write(WebUtility.HtmlEncode(value.ToString()));
            }
        }

        protected void WriteAttribute(string name, string prefix, string suffix, params global::System.Tuple<string,object,bool>[] values)
        {
            WriteAttributeTo(this.__razor_writer, name, prefix, suffix, values);
        }

        protected static void WriteAttributeTo(TextWriter writer, string name, string prefix, string suffix, params global::System.Tuple<string,object,bool>[] values)
        {
            var first = true;

            if (values.Length == 0)
            {
                writer.Write(prefix);
                writer.Write(suffix);

                return;
            }

            var wroteSomething = false;

            foreach (var tuple in values)
            {
                var value = tuple.Item2;

                if (value == null)
                    continue;

                string s;

                if ((value is bool || value is bool?)
                    && (bool)value == true)
                {
                    s = name;
                }
                else if ((value is bool || value is bool?)
                      && (bool)value == false)
                {
                    continue;
                }
                else
                {
                    s = value as string;
                }

                if (first)
                {
                    writer.Write(prefix);
                    first = false;
                }
                else
                {
                    writer.Write(tuple.Item1);
                }

                if (tuple.Item3)
                {
                    writer.Write(s ?? value);
                }
                else
                {
                    // Calls this class's own WriteTo, so the encoding rules here are set only by
                    // this class.
                    RazorReadingBase.WriteTo(writer, s ?? value);
                }

                wroteSomething = true;
            }

            if (wroteSomething)
            {
                writer.Write(suffix);
            }
        }
    }

    /// <summary>
    /// Shows the text handed over in the starting intent so the user can see and edit it.
    /// </summary>
    [Activity(Label = "TextReader")]
    public class TextReader : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


            // Extras is used without a check, so the starting intent must carry extras; a missing
            // "text_to_read" entry shows "0".
            var stringParameter = Intent.Extras.GetString("text_to_read") ?? "0";

                // The field uses the application context, while the layout uses the activity. The
                // text is black on white at 20sp, a size that scales with the user's font setting.
                EditText textcontrol = new EditText(Application.Context);
                textcontrol.SetTextColor(Android.Graphics.Color.Black);
				textcontrol.SetBackgroundColor(Android.Graphics.Color.White);
				textcontrol.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
                textcontrol.Text = stringParameter;

				// A vertical layout holds the single field, and SetContentView makes it the
				// activity's whole screen.
				LinearLayout ll = new LinearLayout(this);
				ll.Orientation = Orientation.Vertical;
				ll.AddView(textcontrol);

                SetContentView(ll);
        }
    }

}
