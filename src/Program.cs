/*
 * On load, the add-in makes sure the active design file holds a schema named MyECSchema, and
 * builds and imports one if no discovered schema has that base name. The built schema has one
 * class with one string property. When version 1.0 of DgnCustomAttributes is found, the class also
 * gets an ItemIdentifiesHost attribute with ShouldIdentifyHost set to false. TestFun then locates
 * the schema, takes the first selected element and attaches an instance of the class to it with
 * the property filled in. TestFun does nothing unless the schema is already in the file.
 */
using System;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.MstnPlatformNET;

namespace DisableECName
{
    [AddIn(MdlTaskID = "DisableECName")]
    sealed class Program : AddIn
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed add-in.
        /// </summary>
        public static Program Addin;
        private Program(IntPtr mdlDesc) : base(mdlDesc)
        {
            Addin = this;
        }

        protected override int Run(string[] commandLine)
        {
            // Run returns 0 whatever this check reports, including a failed import.
            KeyinCommands.CheckECSchema();
            return 0;
        }
    }

    class KeyinCommands
    {
        static string NameECSchema = "MyECSchema";
        static string NameECClass = "MyECClass";
        static string NameProp = "Prop1";
        public static ECSchema CreateECSchema()
        {
            ECSchema ecSchema = new ECSchema(NameECSchema, 1, 0, "Sample");

            IECClass ecClass = ecSchema.AddClass(NameECClass, null, false);
            IECProperty ecProp = ecClass.AddProperty(NameProp, ECObjects.StringType);

            int myMajorVersion = 1;
            int myMinorVersion = 0;
            FindInstancesScope scope = FindInstancesScope.CreateScope(Session.Instance.GetActiveDgnFile(), new FindInstancesScopeOption());
            // The match is exact, so only version 1.0 qualifies; if it is absent, the class is
            // imported without the custom attribute.
            IECSchema customAttributesSchema = DgnECManager.Manager.LocateSchemaInScope(scope, "DgnCustomAttributes", myMajorVersion, myMinorVersion, SchemaMatchType.Exact);
            if (null != customAttributesSchema)
            {
                IECClass caDefinition = customAttributesSchema.GetClass("ItemIdentifiesHost");
                IECInstance customAttribute = caDefinition.CreateInstance();
                customAttribute.SetBoolean("ShouldIdentifyHost",false);
                ecClass.SetCustomAttribute(customAttribute);
            }

            return ecSchema;

        }

        public static bool CheckECSchema()
        {
            DgnECManager manager = DgnECManager.Manager;
            var schemaNames = manager.DiscoverSchemas(Session.Instance.GetActiveDgnFile(), ReferencedModelScopeOption.Self, true);

            foreach(string name in schemaNames)
            {
                // Only the text before the first dot is compared, so a name such as
                // MyECSchema.01.00 still counts as present.
                if(name.Split('.')[0] == NameECSchema)
                {
                    return true;
                }
            }

            ECSchema schema = CreateECSchema();
            if (null == schema)
                return false;

            // Import happens only when no discovered name matched, so repeated loads do not import
            // the schema again.
            SchemaImportStatus status = manager.ImportSchema(schema, Session.Instance.GetActiveDgnFile(), new ImportSchemaOptions());
            if (SchemaImportStatus.Success != status)
            {
              //Failed
                return false;
            }

            return true;
        }

        public static IECSchema GetECSchema()
        {
            FindInstancesScope scope = FindInstancesScope.CreateScope(Session.Instance.GetActiveDgnFile(), new FindInstancesScopeOption()) ;
            int myMajorVersion = 1;
            int myMinorVersion = 0;
            // LatestReadCompatible can return a newer compatible version than 1.0.
            IECSchema ecSchema = DgnECManager.Manager.LocateSchemaInScope(scope, NameECSchema, myMajorVersion, myMinorVersion, SchemaMatchType.LatestReadCompatible);
            return ecSchema;
        }

        public static void TestFun(String unparsed)
        {
            ElementAgenda agenda = new ElementAgenda();
            SelectionSetManager.BuildAgenda(ref agenda);

            // An empty selection ends the call, and with several selected elements only the first
            // is used.
            if (agenda.GetCount() < 1)
                return;

            var element = agenda.GetEntry(0);


            var ecSchema = GetECSchema();
            if (null == ecSchema)
                return;
            IECClass ecClass = ecSchema.GetClass(NameECClass);
            DgnECInstanceEnabler enabler = DgnECManager.Manager.ObtainInstanceEnabler(Session.Instance.GetActiveDgnFile(),ecClass);
            StandaloneECDInstance enablerInstance = enabler.SharedWipInstance;

            // The value goes on the enabler's shared working instance, from which
            // CreateInstanceOnElement builds the element's instance.
            enablerInstance.SetString(NameProp, "MyVal");
            enabler.CreateInstanceOnElement(element, enablerInstance, false);
        }


    }
}
