// A plain stand-in for MicroStation's .NET assemblies, which are not rebuilt: only what src/Program.cs calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects
{
    /// <summary>
    /// Imitates the MicroStation classes the add-in calls: a DgnFile holds a list of schemas, a
    /// schema is a list of classes, and an instance is a dictionary of values that ToString prints.
    /// An element is a list of attached instances, and the selection set is one static list that
    /// BuildAgenda appends to an agenda.
    /// </summary>
    public static class ECObjects { public static string StringType = "string"; }
}

namespace Bentley.ECObjects.Schema
{
    public enum SchemaMatchType { Exact, LatestReadCompatible }
    public interface IECProperty { }
    public interface IECSchema { IECClass GetClass(string name); }
    public interface IECClass { IECProperty AddProperty(string name, string type); IECInstance CreateInstance(); void SetCustomAttribute(IECInstance customAttribute); }

    public class ECClass : IECClass
    {
        public string Name;
        public IECInstance CustomAttribute;
        /// <summary>
        /// In this stub AddProperty records nothing and returns null, unlike a real EC class, which
        /// gains the named property.
        /// </summary>
        public IECProperty AddProperty(string name, string type) => null;
        public IECInstance CreateInstance() => new StandaloneECDInstance { Class = this };
        public void SetCustomAttribute(IECInstance customAttribute) => CustomAttribute = customAttribute;
    }

    public class ECSchema : List<ECClass>, IECSchema
    {
        public string Name;
        public int Major, Minor;
        public ECSchema(string name, int major, int minor, string prefix) { Name = name; Major = major; Minor = minor; }
        public IECClass AddClass(string name, IECClass baseClass, bool isStruct) { var c = new ECClass { Name = name }; Add(c); return c; }
        public IECClass GetClass(string name) => Find(c => c.Name == name);
    }
}

namespace Bentley.ECObjects.Instance
{
    public interface IECInstance { void SetString(string name, string value); void SetBoolean(string name, bool value); }

    public class StandaloneECDInstance : IECInstance
    {
        public ECClass Class;
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public void SetString(string name, string value) => Values[name] = value;
        public void SetBoolean(string name, bool value) => Values[name] = value;
        public override string ToString() => Class.Name + string.Concat(Values.Select(v => $" {v.Key}={v.Value}"))
            + (Class.CustomAttribute == null ? "" : $" [{Class.CustomAttribute}]");
    }
}

namespace Bentley.DgnPlatformNET
{
    public class DgnFile
    {
        public List<ECSchema> Schemas = new List<ECSchema> { new ECSchema("DgnCustomAttributes", 1, 0, "") };
        public DgnFile() => Schemas[0].AddClass("ItemIdentifiesHost", null, false);
    }

    public class Element : List<IECInstance> { public string Type; public override string ToString() => Type + string.Concat(this.Select(r => ", " + r)); }

    public class ElementAgenda : List<Element> { public int GetCount() => Count; public Element GetEntry(int index) => this[index]; }
}

namespace Bentley.DgnPlatformNET.DgnEC
{
    public enum ReferencedModelScopeOption { Self }
    public enum SchemaImportStatus { Success }
    public class ImportSchemaOptions { }
    public class FindInstancesScopeOption { }
    public class FindInstancesScope { public DgnFile File; public static FindInstancesScope CreateScope(DgnFile file, FindInstancesScopeOption option) => new FindInstancesScope { File = file }; }

    public class DgnECInstanceEnabler
    {
        public StandaloneECDInstance SharedWipInstance;
        public void CreateInstanceOnElement(Element element, StandaloneECDInstance instance, bool isTransient) =>
            element.Add(new StandaloneECDInstance { Class = instance.Class, Values = new Dictionary<string, object>(instance.Values) });
    }

    public class DgnECManager
    {
        public static DgnECManager Manager = new DgnECManager();
        public IEnumerable<string> DiscoverSchemas(DgnFile file, ReferencedModelScopeOption option, bool includeCurrent) =>
            file.Schemas.Select(s => $"{s.Name}.{s.Major:00}.{s.Minor:00}");
        public IECSchema LocateSchemaInScope(FindInstancesScope scope, string name, int major, int minor, SchemaMatchType matchType) =>
            scope.File.Schemas.FirstOrDefault(s => s.Name == name && s.Major == major && (matchType == SchemaMatchType.Exact ? s.Minor == minor : s.Minor >= minor));
        /// <summary>
        /// In this stub every import just appends the schema and reports Success, with options
        /// ignored and no check for a duplicate.
        /// </summary>
        public SchemaImportStatus ImportSchema(ECSchema schema, DgnFile file, ImportSchemaOptions options) { file.Schemas.Add(schema); return SchemaImportStatus.Success; }
        public DgnECInstanceEnabler ObtainInstanceEnabler(DgnFile file, IECClass ecClass) => new DgnECInstanceEnabler { SharedWipInstance = new StandaloneECDInstance { Class = (ECClass)ecClass } };
    }
}

namespace Bentley.MstnPlatformNET
{
    public class AddInAttribute : Attribute { public string MdlTaskID; }
    public abstract class AddIn { protected AddIn(IntPtr mdlDesc) { } protected abstract int Run(string[] commandLine); }
    public class Session { public static Session Instance = new Session(); public DgnFile ActiveDgnFile; public DgnFile GetActiveDgnFile() => ActiveDgnFile; }
    public static class SelectionSetManager { public static List<Element> Selected = new List<Element>(); public static void BuildAgenda(ref ElementAgenda agenda) => agenda.AddRange(Selected); }
}
