// The phone's part: makes the app's [Application] class as Android does, starts its launcher
// activity, then reads one command a line from standard input and prints the screen after each.
// The commands are listed in README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

static class Program
{
    /// <summary>
    /// Maps each constant of the app's Resource.Id class to its field name, so the screen is
    /// printed and searched by id name; ToDictionary throws at startup if two ids share a value.
    /// </summary>
    static readonly Dictionary<int, string> ids = typeof(MELBETOR.Resource.Id).GetFields().ToDictionary(f => (int)f.GetRawConstantValue(), f => f.Name);
    /// <summary>
    /// Set by the upload command and read by a later pick, so a pick needs an upload before it.
    /// </summary>
    static FileInput fileInput;

    static void Main()
    {
        var types = typeof(MELBETOR.Resource).Assembly.GetTypes();
        var appType = types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
        ((Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)).OnCreate();
        // Picks the first type whose [Activity] has MainLauncher set; First throws if the app
        // declares none.
        var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Application.Context.StartActivity(new Intent(Application.Context, launcher));
        PrintScreen();
        string line;
        // Activity.Top is checked before reading, so no more input is read once the last activity
        // leaves the back stack.
        while (Activity.Top != null && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // Splitting into at most three words keeps spaces in the text: "type name Ann Lee"
            // gives type, name and "Ann Lee".
            try { Run(line.Trim().Split(' ', 3)); }
            catch (Exception e) { Console.WriteLine("! " + e.GetType().Name + ": " + e.Message); }
            PrintScreen();
        }
    }

    static void Run(string[] words)
    {
        var top = Activity.Top;
        // Null when the screen has no visible WebView; link, upload and permission then throw, and
        // Main reports it.
        var webView = Visible(top.ContentView).OfType<WebView>().FirstOrDefault();
        switch (words[0])
        {
            case "tap": Find(words[1]).PerformClick(); break;
            case "type": ((TextView)Find(words[1])).Text = words.Length > 2 ? words[2] : ""; break;
            case "select":
                // Rows and items count from 1 in commands: "select list 2" gives n = 1, the second
                // row, passed as both position and id.
                int n = int.Parse(words[2]) - 1;
                if (Find(words[1]) is Spinner spinner) spinner.SetSelection(n);
                else { var list = (ListView)Find(words[1]); list.PerformItemClick(list.GetChildAt(n), n, n); }
                break;
            case "dialog": ((AlertDialog)Dialog.Showing).Press(words[1] == "yes"); break;
            case "link": webView.FollowLink(words[1]); break;
            case "upload": fileInput = webView.OpenFileInput(); break;
            case "pick":
                // Answers the top activity's last StartActivityForResult: cancel gives Canceled
                // with no data, camera gives Ok with no data, and a URI gives Ok with a VIEW
                // intent holding it.
                if (words[1] == "cancel") top.AnswerResult(Result.Canceled, null);
                else top.AnswerResult(Result.Ok, words[1] == "camera" ? null : new Intent(Intent.ActionView, Android.Net.Uri.Parse(words[1])));
                var value = fileInput.Value as Android.Net.Uri[];
                Console.WriteLine("the page got: " + (value == null ? "null" : string.Join(", ", value.Select(u => u.ToString()))));
                break;
            case "permission":
                var request = webView.AskPermission(words[1]);
                Console.WriteLine(request.Denied ? "camera denied" : "camera granted: " + string.Join(", ", request.Granted));
                break;
            case "back": top.OnBackPressed(); break;
            default: Console.WriteLine("commands: tap ID[#N], type ID TEXT, select ID N, dialog yes|no, link URL, upload, pick URI|camera|cancel, permission ORIGIN, back"); break;
        }
    }

    /// <summary>The Nth visible view of that id (ID#N, from 1).</summary>
    static View Find(string name)
    {
        var parts = name.Split('#');
        // "name#2" gives n = 2, the second visible view with id name; without # it is the first.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        // ElementAtOrDefault gives null when fewer views match, and the ?? turns that into an
        // exception.
        return Visible(Activity.Top.ContentView).Where(v => ids.TryGetValue(v.Id, out var id) && id == parts[0]).ElementAtOrDefault(n - 1)
            ?? throw new ArgumentException("no visible view " + name);
    }

    static IEnumerable<View> Visible(View view)
    {
        // Any state but Visible, Invisible included, hides the view and its whole subtree; the
        // walk is depth first, parent before children.
        if (view == null || view.Visibility != ViewStates.Visible) yield break;
        yield return view;
        if (view is ViewGroup group)
            foreach (var child in group.Children.SelectMany(Visible)) yield return child;
    }

    static void PrintScreen()
    {
        var top = Activity.Top;
        Console.WriteLine("[" + (top == null ? "no screen: the app is closed" : top.GetType().Name) + "]");
        foreach (var view in Visible(top?.ContentView))
        {
            string text = view is TextView t ? " \"" + t.Text + "\"" : "";
            // Later checks overwrite text: a Switch puts its state before the text, while a
            // Spinner, ListView or WebView replaces it.
            if (view is Switch s) text = (s.Checked ? " [on]" : " [off]") + text;
            if (view is Spinner sp) text = " " + sp.SelectedItem + " (of " + string.Join(", ", Enumerable.Range(0, sp.Adapter?.Count ?? 0).Select(i => sp.Adapter.GetItem(i))) + ")";
            if (view is ListView list) text = " " + list.Count + " rows";
            if (view is WebView web) text = " " + web.Url;
            if (!view.Enabled) text += " (disabled)";
            // Views whose id is not in Resource.Id, the default 0 included, are not printed,
            // though their visible children still are.
            if (ids.TryGetValue(view.Id, out var id)) Console.WriteLine("  " + id + text);
        }
        foreach (var toast in Toast.Shown) Console.WriteLine("toast: " + toast);
        // Toasts, handed-on intents and asked permissions are cleared once printed, so each
        // appears after one command only.
        Toast.Shown.Clear();
        if (Dialog.Showing is AlertDialog dialog)
            Console.WriteLine("dialog: " + dialog.Message + "  [yes: " + dialog.PositiveText + "] [no: " + dialog.NegativeText + "]");
        foreach (var intent in Context.HandedOn)
            Console.WriteLine("handed to another app: " + Describe(intent));
        Context.HandedOn.Clear();
        if (top?.ResultRequest != null) Console.WriteLine("waiting for a result: " + Describe(top.ResultRequest));
        foreach (var permission in ActivityCompat.Asked) Console.WriteLine("permission asked: " + permission);
        ActivityCompat.Asked.Clear();
    }

    static string Describe(Intent intent)
    {
        // Extras print recursively: an intent value as {…} and an array as […] with any intents in
        // it described in turn, so a chooser shows its target inside.
        var extras = intent.Extras.Select(e => e.Key + "=" + (e.Value is Array a ? "[" + string.Join(", ", a.Cast<object>().Select(o => o is Intent i ? Describe(i) : o)) + "]" : e.Value is Intent i ? "{" + Describe(i) + "}" : e.Value));
        // Missing parts are dropped, and flags show only when set.
        return string.Join(" ", new[] { intent.Action, intent.DataString, intent.Type, intent.Flags == 0 ? null : intent.Flags.ToString() }.Where(x => x != null).Concat(extras));
    }
}
