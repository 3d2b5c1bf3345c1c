using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace CloudWorx
{
    // reason of creation of this class:
    // - 2nd time generation all element names missing
    // user can not search what exactly was created by CW (done with FamilyInstances)
    // (with wall there is no issue because we create new walltype for each generated wall)
    // a string based on entityschema is for all FamilyInstances we create
    // if we save one fixed substring it will be easy to search for all ExtensibleStorage/Entity fields that contain the substring.
    // it also changes nothing if the element was modified afterwards. the entity is saved though the whole element is deleted

    internal static class StringEntityData
    {
        #region Properties
        private static Schema _Schema = null;
        #endregion

        #region Operations
        /// <summary>
        /// The schema is built once per session and cached. A second Finish with the same GUID in
        /// one session is what the cache avoids.
        /// </summary>
        private static Schema GetSchema()
        {
            if (_Schema != null)
            {
                return _Schema;
            }

            //documentation https://knowledge.autodesk.com/search-result/caas/simplecontent/content/schemabuilder-class.html#
            // GUID is generated in that URL as well
            var schemaGuid = new Guid("2E453C22-B8FF-466B-A76D-AB25EF8E32E2");
            _Schema = Schema.Lookup(schemaGuid);
            if (_Schema != null)
            {
                return _Schema;
            }

            var builder = new SchemaBuilder(schemaGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            // The schema and field name must stay unchanged, together with the GUID, or entities
            // already stored in documents become unreadable by this code.
            builder.SetSchemaName("CwEntityName");
            builder.AddSimpleField("CwEntityName", typeof(string))
                .SetDocumentation("A label name for CloudWorx created elements.");

            _Schema = builder.Finish();

            return _Schema;
        }

        /// <summary>
        /// Failures are swallowed, so labelling never blocks element creation. The element must be
        /// modifiable inside an open transaction, or the write silently does nothing.
        /// </summary>
        public static void SetEntityName(this Element element, string value)
        {
            try
            {
                var schema = GetSchema();

                Entity entity = new Entity(schema);
                var fieldDimension = schema.GetField("CwEntityName");
                entity.Set<string>(fieldDimension, value);

                element.SetEntity(entity);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Returns "" both for an unlabelled element and for any read error, so callers cannot tell
        /// those two cases apart.
        /// </summary>
        public static string GetEntityName(Element element)
        {
            try
            {
                var schema = GetSchema();
                Entity volumeEntity = element.GetEntity(schema);
                if (volumeEntity == null)
                {
                    return "";
                }

                var fieldDimension = schema.GetField("CwEntityName");

                return volumeEntity.Get<string>(fieldDimension);
            }
            catch (Exception)
            { }

            return "";
        }
        #endregion
    }
}
