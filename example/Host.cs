// Plays MicroStation: loads an add-in and runs key-ins through its commands.xml.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.MstnPlatformNET;

/// <summary>
/// Reads key-ins from standard input and answers each like a host: "mdl load X" loads assembly X,
/// runs its add-in and prints the active file's schema names. Any other key-in is dispatched
/// through the add-in's embedded commands.xml. The selected elements are printed after every line.
/// </summary>
class Host
{
    /// <summary>
    /// Each argument becomes one selected element with that Type, and it stays selected for the
    /// whole session.
    /// </summary>
    static void Main(string[] elementTypes)
    {
        Session.Instance.ActiveDgnFile = new DgnFile();
        SelectionSetManager.Selected.AddRange(elementTypes.Select(type => new Element { Type = type }));
        Type addIn = null;
        for (string keyin; (keyin = Console.ReadLine()) != null;)
        {
            if (keyin.StartsWith("mdl load "))
            {
                addIn = Assembly.Load(keyin.Substring(9)).GetTypes().First(t => t.IsDefined(typeof(AddInAttribute)));
                var flags = BindingFlags.Instance | BindingFlags.NonPublic;
                // The constructor and Run are non-public, hence NonPublic binding, with a zero
                // descriptor and an empty command line.
                addIn.GetMethod("Run", flags).Invoke(Activator.CreateInstance(addIn, flags, null, new object[] { IntPtr.Zero }, null), new object[] { new string[0] });
                Console.WriteLine(string.Join(" ", DgnECManager.Manager.DiscoverSchemas(Session.Instance.ActiveDgnFile, ReferencedModelScopeOption.Self, true)));
            }
            else if (!((addIn == null ? null : XDocument.Load(addIn.Assembly.GetManifestResourceStream(addIn, "commands.xml")).Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "KeyinHandler" && (keyin + " ").StartsWith(e.Attribute("Keyin").Value + " "))) is XElement handler))
                Console.WriteLine("Unknown command: " + keyin);
            else
            {
                // Appending a space to both sides means key-in "ab x" matches Keyin "ab" but "abc"
                // does not.
                string function = handler.Attribute("Function").Value;
                int dot = function.LastIndexOf('.');
                // "A.B.Cmd" splits at the last dot into type "A.B" and method "Cmd", which gets
                // the trimmed text after the Keyin.
                addIn.Assembly.GetType(function.Remove(dot)).GetMethod(function.Substring(dot + 1)).Invoke(null, new object[] { keyin.Substring(handler.Attribute("Keyin").Value.Length).Trim() });
            }
            foreach (var element in SelectionSetManager.Selected) Console.WriteLine(element);
        }
    }
}
