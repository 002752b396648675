// Stand-in for Sirenix.Serialization DataFormat and SerializationUtility (Odin Serializer): a value to bytes and back, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary,
    }

    /// <summary>
    /// Binary round trip by reflection over the serialized fields (public non-readonly fields
    /// without [NonSerialized], and any [SerializeField]/[SerializeReference] field, base classes
    /// included): primitives, strings, enums, structs, nullable values, classes, arrays, lists and
    /// dictionaries. A shared or cyclic reference stays shared in the copy; an object of a subclass
    /// keeps its class. Delegates and engine objects (UnityEngine.Object) are written as null, as
    /// bytes cannot hold them.
    /// </summary>
    public static class SerializationUtility
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        private const byte NullTag = 0;
        private const byte ObjectTag = 1;
        private const byte ReferenceTag = 2;

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                Write(writer, value, typeof(T), new Dictionary<object, int>(ReferenceEqualityComparer.Instance));
            }

            return stream.ToArray();
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            using BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            return (T)Read(reader, typeof(T), new List<object>());
        }

        private static void Write(BinaryWriter writer, object value, Type declared, Dictionary<object, int> references)
        {
            Type nullableOf = Nullable.GetUnderlyingType(declared);
            if (nullableOf != null)
            {
                writer.Write(value != null);
                if (value != null)
                {
                    WriteBody(writer, value, nullableOf, references);
                }

                return;
            }

            if (declared.IsValueType)
            {
                WriteBody(writer, value, declared, references);
                return;
            }

            if (value == null || value is Delegate || value is UnityEngine.Object)
            {
                writer.Write(NullTag);
                return;
            }

            if (references.TryGetValue(value, out int id))
            {
                writer.Write(ReferenceTag);
                writer.Write(id);
                return;
            }

            Type actual = value.GetType();
            writer.Write(ObjectTag);
            writer.Write(actual != declared);
            if (actual != declared)
            {
                writer.Write(actual.AssemblyQualifiedName);
            }

            if (!actual.IsValueType && actual != typeof(string))
            {
                references.Add(value, references.Count);
            }

            WriteBody(writer, value, actual, references);
        }

        private static void WriteBody(BinaryWriter writer, object value, Type type, Dictionary<object, int> references)
        {
            if (type.IsEnum)
            {
                writer.Write(Convert.ToInt64(value));
            }
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                WritePrimitive(writer, value, type);
            }
            else if (type == typeof(string))
            {
                writer.Write((string)value);
            }
            else if (type.IsArray)
            {
                Array array = (Array)value;
                writer.Write(array.Length);
                foreach (object element in array)
                {
                    Write(writer, element, type.GetElementType(), references);
                }
            }
            else if (value is IList list && type.GetInterface("IList`1") != null)
            {
                Type elementType = type.GetInterface("IList`1").GetGenericArguments()[0];
                writer.Write(list.Count);
                foreach (object element in list)
                {
                    Write(writer, element, elementType, references);
                }
            }
            else if (value is IDictionary dictionary && type.GetInterface("IDictionary`2") != null)
            {
                Type[] arguments = type.GetInterface("IDictionary`2").GetGenericArguments();
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    Write(writer, entry.Key, arguments[0], references);
                    Write(writer, entry.Value, arguments[1], references);
                }
            }
            else
            {
                foreach (FieldInfo field in SerializedFields(type))
                {
                    Write(writer, field.GetValue(value), field.FieldType, references);
                }
            }
        }

        private static object Read(BinaryReader reader, Type declared, List<object> references)
        {
            Type nullableOf = Nullable.GetUnderlyingType(declared);
            if (nullableOf != null)
            {
                return reader.ReadBoolean() ? ReadBody(reader, nullableOf, references) : null;
            }

            if (declared.IsValueType)
            {
                return ReadBody(reader, declared, references);
            }

            byte tag = reader.ReadByte();
            if (tag == NullTag)
            {
                return null;
            }

            if (tag == ReferenceTag)
            {
                return references[reader.ReadInt32()];
            }

            Type actual = declared;
            if (reader.ReadBoolean())
            {
                string typeName = reader.ReadString();
                actual = Type.GetType(typeName) ?? throw new InvalidDataException($"SerializationUtility: type {typeName} not found");
            }

            return ReadBody(reader, actual, references);
        }

        private static object ReadBody(BinaryReader reader, Type type, List<object> references)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, reader.ReadInt64());
            }

            if (type.IsPrimitive || type == typeof(decimal))
            {
                return ReadPrimitive(reader, type);
            }

            if (type == typeof(string))
            {
                return reader.ReadString();
            }

            if (type.IsArray)
            {
                int length = reader.ReadInt32();
                Array array = Array.CreateInstance(type.GetElementType(), length);
                references.Add(array);
                for (int i = 0; i < length; i++)
                {
                    array.SetValue(Read(reader, type.GetElementType(), references), i);
                }

                return array;
            }

            object instance = Create(type);
            if (!type.IsValueType)
            {
                references.Add(instance);
            }

            if (instance is IList list && type.GetInterface("IList`1") != null)
            {
                Type elementType = type.GetInterface("IList`1").GetGenericArguments()[0];
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(Read(reader, elementType, references));
                }
            }
            else if (instance is IDictionary dictionary && type.GetInterface("IDictionary`2") != null)
            {
                Type[] arguments = type.GetInterface("IDictionary`2").GetGenericArguments();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    object key = Read(reader, arguments[0], references);
                    dictionary[key] = Read(reader, arguments[1], references);
                }
            }
            else
            {
                // On a boxed struct SetValue writes into the box that is returned.
                foreach (FieldInfo field in SerializedFields(type))
                {
                    field.SetValue(instance, Read(reader, field.FieldType, references));
                }
            }

            return instance;
        }

        /// <summary>Runs the parameterless constructor when there is one, as the fields' defaults come from it.</summary>
        private static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }

            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
            }

            List<Type> chain = new List<Type>();
            for (Type current = type; current != null && current != typeof(object) && current != typeof(ValueType); current = current.BaseType)
            {
                chain.Insert(0, current);
            }

            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type current in chain)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = HasAttribute(field, "SerializeField") || HasAttribute(field, "SerializeReference");
                    bool plainPublic = field.IsPublic && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false);
                    if (marked || plainPublic)
                    {
                        fields.Add(field);
                    }
                }
            }

            FieldInfo[] result = fields.ToArray();
            lock (FieldCache)
            {
                FieldCache[type] = result;
            }

            return result;
        }

        private static bool HasAttribute(FieldInfo field, string name)
        {
            foreach (CustomAttributeData attribute in field.CustomAttributes)
            {
                string attributeName = attribute.AttributeType.Name;
                if (attributeName == name || attributeName == name + "Attribute")
                {
                    return true;
                }
            }

            return false;
        }

        private static void WritePrimitive(BinaryWriter writer, object value, Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.Write((bool)value); break;
                case TypeCode.Char: writer.Write((char)value); break;
                case TypeCode.SByte: writer.Write((sbyte)value); break;
                case TypeCode.Byte: writer.Write((byte)value); break;
                case TypeCode.Int16: writer.Write((short)value); break;
                case TypeCode.UInt16: writer.Write((ushort)value); break;
                case TypeCode.Int32: writer.Write((int)value); break;
                case TypeCode.UInt32: writer.Write((uint)value); break;
                case TypeCode.Int64: writer.Write((long)value); break;
                case TypeCode.UInt64: writer.Write((ulong)value); break;
                case TypeCode.Single: writer.Write((float)value); break;
                case TypeCode.Double: writer.Write((double)value); break;
                case TypeCode.Decimal: writer.Write((decimal)value); break;
                default: throw new NotSupportedException($"SerializationUtility: cannot write {type}");
            }
        }

        private static object ReadPrimitive(BinaryReader reader, Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return reader.ReadBoolean();
                case TypeCode.Char: return reader.ReadChar();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Decimal: return reader.ReadDecimal();
                default: throw new NotSupportedException($"SerializationUtility: cannot read {type}");
            }
        }
    }
}
