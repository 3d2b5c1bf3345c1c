// Stand-in of the host's API (Autodesk.Revit.DB.ExtensibleStorage): schemas of named, typed
// fields, and entities holding values for them that an element stores (Element.SetEntity and
// GetEntity keep one entity per schema GUID).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }

    public class Field : IDisposable
    {
        internal Field(Schema schema, string name, Type valueType, string documentation)
        {
            Schema = schema;
            FieldName = name;
            ValueType = valueType;
            Documentation = documentation;
        }

        public Schema Schema { get; }

        public string FieldName { get; }

        internal Type ValueType { get; }

        internal string Documentation { get; }

        public void Dispose()
        {
        }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string name, Type valueType)
        {
            Name = name;
            ValueType = valueType;
        }

        internal string Name { get; }

        internal Type ValueType { get; }

        internal string Documentation { get; private set; }

        public FieldBuilder SetDocumentation(string documentation)
        {
            Documentation = documentation;
            return this;
        }
    }

    public class Schema : IDisposable
    {
        // Schemas live for the session, as in the host; a GUID can be finished only once.
        private static readonly Dictionary<Guid, Schema> s_schemas = new Dictionary<Guid, Schema>();

        private readonly List<Field> m_fields = new List<Field>();

        private Schema(Guid guid, string name, AccessLevel read, AccessLevel write)
        {
            GUID = guid;
            SchemaName = name;
            ReadAccessLevel = read;
            WriteAccessLevel = write;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        /// <summary>
        /// Read and write access levels are only stored here and never checked by Entity or
        /// Element; the host limits who may read or write by them and also needs a vendor id when a
        /// level is Vendor or Application.
        /// </summary>
        internal AccessLevel ReadAccessLevel { get; }

        internal AccessLevel WriteAccessLevel { get; }

        public Field GetField(string name)
        {
            return m_fields.Find(f => f.FieldName == name);
        }

        public void Dispose()
        {
        }

        public static Schema Lookup(Guid guid)
        {
            lock (s_schemas)
                return s_schemas.TryGetValue(guid, out Schema schema) ? schema : null;
        }

        internal static Schema Register(SchemaBuilder builder)
        {
            lock (s_schemas)
            {
                if (s_schemas.ContainsKey(builder.Guid))
                    throw new InvalidOperationException("A schema with GUID " + builder.Guid + " already exists.");
                var schema = new Schema(builder.Guid, builder.Name, builder.ReadAccess, builder.WriteAccess);
                foreach (FieldBuilder f in builder.Fields)
                    schema.m_fields.Add(new Field(schema, f.Name, f.ValueType, f.Documentation));
                s_schemas.Add(schema.GUID, schema);
                return schema;
            }
        }
    }

    public class SchemaBuilder : IDisposable
    {
        /// <summary>
        /// The host also accepts UV fields, which this list rejects.
        /// </summary>
        private static readonly Type[] s_simpleTypes =
        {
            typeof(string), typeof(int), typeof(short), typeof(byte), typeof(double), typeof(float),
            typeof(bool), typeof(Guid), typeof(ElementId), typeof(XYZ)
        };

        private bool m_finished;

        public SchemaBuilder(Guid guid)
        {
            Guid = guid;
            ReadAccess = AccessLevel.Public;
            WriteAccess = AccessLevel.Vendor;
        }

        internal Guid Guid { get; }

        internal string Name { get; private set; }

        internal AccessLevel ReadAccess { get; private set; }

        internal AccessLevel WriteAccess { get; private set; }

        internal List<FieldBuilder> Fields { get; } = new List<FieldBuilder>();

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            ReadAccess = readAccessLevel;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            WriteAccess = writeAccessLevel;
            return this;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            Name = schemaName;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            // Only an empty name is refused here; the host also rejects a field name that is not
            // an acceptable identifier.
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentException("The field name is empty.", nameof(fieldName));
            if (Array.IndexOf(s_simpleTypes, fieldType) < 0)
                throw new ArgumentException("Type " + fieldType + " is not a simple field type.", nameof(fieldType));
            if (Fields.Exists(f => f.Name == fieldName))
                throw new ArgumentException("Field " + fieldName + " already exists.", nameof(fieldName));
            var builder = new FieldBuilder(fieldName, fieldType);
            Fields.Add(builder);
            return builder;
        }

        public Schema Finish()
        {
            if (m_finished)
                throw new InvalidOperationException("The schema is already finished.");
            // Only a missing name stops Finish here; the host also refuses a schema name that is
            // not an acceptable identifier.
            if (string.IsNullOrEmpty(Name))
                throw new InvalidOperationException("The schema has no name.");
            Schema schema = Schema.Register(this);
            m_finished = true;
            return schema;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Values of a schema's fields. An element stores a copy of the entity it is given.</summary>
    public class Entity : IDisposable
    {
        private readonly Dictionary<string, object> m_values;

        public Entity(Schema schema)
        {
            Schema = schema;
            m_values = new Dictionary<string, object>();
        }

        private Entity(Schema schema, Dictionary<string, object> values)
        {
            Schema = schema;
            m_values = new Dictionary<string, object>(values);
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public void Set<FieldType>(Field field, FieldType value)
        {
            Check(field, typeof(FieldType));
            m_values[field.FieldName] = value;
        }

        /// <summary>The stored value, or the type's default (empty string for strings) when none was set.</summary>
        public FieldType Get<FieldType>(Field field)
        {
            Check(field, typeof(FieldType));
            if (m_values.TryGetValue(field.FieldName, out object value))
                return (FieldType)value;
            if (typeof(FieldType) == typeof(string))
                return (FieldType)(object)"";
            return default(FieldType);
        }

        public void Dispose()
        {
        }

        /// <summary>The copy an element keeps (values are immutable, so a shallow copy is enough).</summary>
        internal Entity Copy() => new Entity(Schema, m_values);

        private void Check(Field field, Type type)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            if (field.Schema != Schema)
                throw new ArgumentException("Field " + field.FieldName + " is not of this entity's schema.", nameof(field));
            if (field.ValueType != type)
                throw new ArgumentException("Field " + field.FieldName + " holds " + field.ValueType + ", not " + type + ".", nameof(field));
        }
    }
}
