// Stand-in for Sirenix.Serialization DataFormat and SerializationUtility (Odin Serializer): a value to bytes and back, for the shapes PlayerData holds, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Only Binary is declared here; Odin's DataFormat also has JSON and Nodes.
    /// </summary>
    public enum DataFormat
    {
        Binary,
    }

    /// <summary>
    /// Binary round trip by reflection over the serialized fields (public non-readonly fields
    /// without [NonSerialized], and any [SerializeField]/[SerializeReference] field, base classes
    /// included), for the shapes PlayerData holds: primitives, strings, enums, structs, classes and
    /// lists. A class is written as its declared type and in full wherever it is met, so a shared
    /// reference comes back as separate copies. Delegates and engine objects (UnityEngine.Object)
    /// are written as null, as bytes cannot hold them.
    /// </summary>
    public static class SerializationUtility
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The format argument is ignored here and in DeserializeValue. The bytes are this stub's
        /// own layout: a presence flag before each reference-type value, then fields in declaration
        /// order. They are not Odin's binary format, so data written here does not read back with
        /// Odin's SerializationUtility, and Odin's bytes do not read back here.
        /// </summary>
        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                Write(writer, value, typeof(T));
            }

            return stream.ToArray();
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            using BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            return (T)Read(reader, typeof(T));
        }

        private static void Write(BinaryWriter writer, object value, Type declared)
        {
            if (!declared.IsValueType)
            {
                bool present = value != null && !(value is Delegate) && !(value is UnityEngine.Object);
                writer.Write(present);
                if (!present)
                {
                    return;
                }
            }

            WriteBody(writer, value, declared);
        }

        private static void WriteBody(BinaryWriter writer, object value, Type type)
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
            else if (value is IList list && type.GetInterface("IList`1") != null)
            {
                Type elementType = type.GetInterface("IList`1").GetGenericArguments()[0];
                writer.Write(list.Count);
                foreach (object element in list)
                {
                    Write(writer, element, elementType);
                }
            }
            else
            {
                foreach (FieldInfo field in SerializedFields(type))
                {
                    Write(writer, field.GetValue(value), field.FieldType);
                }
            }
        }

        private static object Read(BinaryReader reader, Type declared)
        {
            if (!declared.IsValueType && !reader.ReadBoolean())
            {
                return null;
            }

            return ReadBody(reader, declared);
        }

        private static object ReadBody(BinaryReader reader, Type type)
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

            object instance = Create(type);
            if (instance is IList list && type.GetInterface("IList`1") != null)
            {
                Type elementType = type.GetInterface("IList`1").GetGenericArguments()[0];
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(Read(reader, elementType));
                }
            }
            else
            {
                // On a boxed struct SetValue writes into the box that is returned.
                foreach (FieldInfo field in SerializedFields(type))
                {
                    field.SetValue(instance, Read(reader, field.FieldType));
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
