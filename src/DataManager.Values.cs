/*
 * Converts between text and object fields by reflection, in both directions. On the reading side,
 * createObjectFromDict walks the fields that getFields caches per type. It hands each one to
 * setFieldFromDict, which either reads a single key or, for a collection, gathers key, key1, key2
 * … with collectValues, and turns every piece of text into a typed value through tryConvert.
 * assignValueFromString takes the comma-joined text the editors show, packs it into a temporary
 * dictionary, and feeds it through that same path. On the writing side, toSaveString formats
 * values that the convert_*_toSaveString methods join into "name=value; " pairs that the reader
 * accepts again. The two static caches are filled on first use per type and never emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// Fields from text and back. A field is set from the key of the same name. Lists are written
    /// as the same key repeated (name=a; name=b;), which the reader stores as name, name1, name2
    /// ...; a dictionary entry is written as name=key,value;. TileCoord, Vector2 and Point are
    /// "x,y", Rectangle "x,y,w,h", Color "r,g,b[,a]" or a colour name, Formula its formula text.
    /// </summary>
    public sealed partial class DataManager
    {
        /// <summary>
        /// Maps each type to its settable instance fields by name, including inherited ones.
        /// getFields fills an entry the first time a type is asked for.
        /// </summary>
        static readonly Dictionary<Type, Dictionary<string, FieldInfo>> fieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
        /// <summary>
        /// Holds null for types that have no Data table, so such a type is searched only once.
        /// TryGetValue then succeeds and returns the cached null.
        /// </summary>
        static readonly Dictionary<Type, FieldInfo> dataTableOfType = new Dictionary<Type, FieldInfo>();

        #region Reading values into objects

        /// <summary>
        /// Sets every field of obj that v names, converting the text to the field's type. Lists,
        /// sets and dictionaries get the entries added; other fields are replaced. Keys that name
        /// no field are left for the caller.
        /// </summary>
        public static void createObjectFromDict<T>(T obj, Dictionary<string, string> v)
        {
            // A null object or dictionary does nothing and reports nothing.
            if (obj == null || v == null)
                return;
            // Uses the runtime type, so fields declared on a derived class are filled even when T
            // is a base type. Each field looks up only its own name, so keys that match no field
            // are ignored here.
            foreach (FieldInfo f in getFields(obj.GetType()).Values)
                setFieldFromDict(obj, f, v, f.Name);
        }

        /// <summary>
        /// Reads the key alias into the field fieldName, for data that uses another name for it
        /// (for example "special" for specialEffect).
        /// </summary>
        public static void assignAliasFromDict<T>(T obj, Dictionary<string, string> v, string fieldName, string alias)
        {
            if (obj == null || v == null)
                return;
            // Only settable fields are found, not properties or readonly fields; if there is no
            // such field, the call silently does nothing.
            FieldInfo f = getField(obj.GetType(), fieldName);
            if (f == null)
                return;
            // The alias replaces the name for collections too, so a list field is read from alias,
            // alias1, alias2 and so on.
            setFieldFromDict(obj, f, v, alias);
        }

        /// <summary>
        /// Sets one field (or property) from text, as the editors show it: lists as "a, b, c",
        /// colours as "r, g, b", flips as True or False. Returns whether it was set.
        /// </summary>
        public static bool assignValueFromString<T>(T obj, string fieldName, string value, bool showErrors = false)
        {
            if (obj == null)
            {
                if (showErrors) Game1.debug_error("Cannot set " + fieldName + ": there is no object.");
                return false;
            }
            // Null text is treated as empty. That clears a collection, gives null for a Nullable,
            // and an empty string for a string field.
            if (value == null) value = "";

            // Fields win over properties. The property lookup runs only when no settable field of
            // that name exists, which includes readonly fields, since getFields skips those.
            FieldInfo f = getField(obj.GetType(), fieldName);
            Type type;
            if (f != null)
                type = f.FieldType;
            else
            {
                // A property is always converted as one value by tryConvert, even if its type is a
                // list; only fields get the comma splitting below.
                PropertyInfo p = obj.GetType().GetProperty(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p == null || !p.CanWrite)
                {
                    if (showErrors) Game1.debug_error(obj.GetType().Name + " has no field " + fieldName + ".");
                    return false;
                }
                object pv;
                if (!tryConvert(value, p.PropertyType, out pv))
                {
                    if (showErrors) Game1.debug_error("\"" + value + "\" is not a " + p.PropertyType.Name + " for " + fieldName + ".");
                    return false;
                }
                p.SetValue(obj, pv);
                return true;
            }

            try
            {
                // Collection fields are rebuilt from the text instead of converted in one step.
                if (isCollection(type))
                {
                    // The editors show a list as its entries joined by ", ".
                    List<string> entries = new List<string>();
                    // Blank pieces are dropped, so "a, b,,c" gives the three entries a, b and c.
                    foreach (string s in value.Split(','))
                        if (s.Trim() != "")
                            entries.Add(s.Trim());
                    // setFieldFromDict adds to an existing list, set or dictionary, so it is
                    // cleared first to make the text replace the old contents. An array is skipped
                    // because setFieldFromDict builds a new one; another collection type is
                    // cleared through its public Clear method, if it has one.
                    object coll = f.GetValue(obj);
                    if (coll is IList list && !type.IsArray)
                        list.Clear();
                    else if (coll is IDictionary dict)
                        dict.Clear();
                    else if (coll != null && !type.IsArray)
                        type.GetMethod("Clear")?.Invoke(coll, null);
                    // The entries go into a throwaway key dictionary under fieldName so the same
                    // collection code that reads data files fills the field.
                    Dictionary<string, string> v = new Dictionary<string, string>();
                    foreach (string e in entries)
                        addValue(v, fieldName, e);
                    // With no entries the collection is left cleared, while an array keeps its old
                    // contents, because setFieldFromDict returns early when it finds no values.
                    setFieldFromDict(obj, f, v, fieldName);
                    return true;
                }

                object converted;
                if (!tryConvert(value, type, out converted))
                {
                    if (showErrors) Game1.debug_error("\"" + value + "\" is not a " + type.Name + " for " + fieldName + ".");
                    return false;
                }
                f.SetValue(obj, converted);
                return true;
            }
            catch (Exception e)
            {
                // Failures from reflection, Clear or setting the field end here as false, and are
                // logged only when showErrors is set.
                if (showErrors) Game1.debug_error("Cannot set " + fieldName + " to \"" + value + "\": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The value of the field or property called name, or null if obj has none.
        /// </summary>
        public static object getValueFromString<T>(T obj, string name)
        {
            // A null object or an empty name gives null, the same as a missing member, so callers
            // cannot tell the two apart from a field that is itself null.
            if (obj == null || string.IsNullOrEmpty(name))
                return null;
            FieldInfo f = getField(obj.GetType(), name);
            if (f != null)
                return f.GetValue(obj);
            PropertyInfo p = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Indexers are excluded because reading them needs index arguments.
            if (p != null && p.CanRead && p.GetIndexParameters().Length == 0)
                return p.GetValue(obj);
            return null;
        }

        /// <summary>
        /// Copies the scalar fields (numbers, bools, enums, strings and structs such as Color and
        /// Vector2) of source into target. Lists, formulas and other objects are not shared; the
        /// callers make their own copies of those.
        /// </summary>
        public static void clone<T>(T target, T source)
        {
            if (target == null || source == null)
                return;
            Type type = source.GetType();
            // If target is not an instance of source's runtime type, for example a base object
            // given a derived source, only the fields of T are copied.
            if (!type.IsInstanceOfType(target))
                type = typeof(T);
            foreach (FieldInfo f in getFields(type).Values)
            {
                // Structs such as Color, Vector2 and Nullable values are copied by value, and
                // strings cannot change, so target and source share no mutable state through these
                // fields.
                if (f.FieldType.IsValueType || f.FieldType == typeof(string))
                    f.SetValue(target, f.GetValue(source));
            }
        }

        /// <summary>
        /// A scalar field reads only the exact key, while a collection field reads key, key1, key2
        /// and so on. A bad value is logged and skipped instead of stopping the load.
        /// </summary>
        static void setFieldFromDict(object obj, FieldInfo f, Dictionary<string, string> v, string key)
        {
            Type type = f.FieldType;
            try
            {
                if (!isCollection(type))
                {
                    string s;
                    // A missing key leaves the field at its current value.
                    if (!v.TryGetValue(key, out s))
                        return;
                    object converted;
                    if (tryConvert(s, type, out converted))
                        f.SetValue(obj, converted);
                    else
                        reportBadValue(obj, key, s);
                    return;
                }

                List<string> values = collectValues(v, key);
                // With no values, a null collection stays null and an existing one is left as it
                // is.
                if (values.Count == 0)
                    return;

                // An array is always replaced as a whole. Entries that fail are dropped, so the
                // values "1", "x" and "3" for an int[] give {1, 3} and one report.
                if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    List<object> items = new List<object>();
                    foreach (string s in values)
                    {
                        object item;
                        if (tryConvert(s, elementType, out item)) items.Add(item);
                        else reportBadValue(obj, key, s);
                    }
                    Array array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    f.SetValue(obj, array);
                    return;
                }

                // Lists, sets and dictionaries are added to in place, and are created with their
                // parameterless constructor only when the field is null.
                object coll = f.GetValue(obj);
                if (coll == null)
                {
                    coll = Activator.CreateInstance(type);
                    f.SetValue(obj, coll);
                }
                Type def = type.GetGenericTypeDefinition();
                Type[] args = type.GetGenericArguments();

                if (def == typeof(Dictionary<,>))
                {
                    IDictionary dict = (IDictionary)coll;
                    foreach (string s in values)
                    {
                        // The text is split at the first comma only, so the value may hold commas
                        // itself: "pos,3,4" for a Dictionary<string, Vector2> gives the key "pos"
                        // and the value (3, 4).
                        int comma = s.IndexOf(',');
                        if (comma < 0) { reportBadValue(obj, key, s); continue; }
                        object dictKey, dictValue;
                        if (!tryConvert(s.Substring(0, comma).Trim(), args[0], out dictKey)) { reportBadValue(obj, key, s); continue; }
                        string valueText = s.Substring(comma + 1).Trim();
                        // For a dictionary of lists, each line adds one item to the list under its
                        // key. The lines "fire,2" and "fire,5" give fire → [2, 5].
                        if (isCollection(args[1]) && args[1].IsGenericType && args[1].GetGenericTypeDefinition() == typeof(List<>))
                        {
                            // A dictionary of lists gets one entry per line: key,value.
                            if (!dict.Contains(dictKey))
                                dict[dictKey] = Activator.CreateInstance(args[1]);
                            object listItem;
                            if (tryConvert(valueText, args[1].GetGenericArguments()[0], out listItem))
                                ((IList)dict[dictKey]).Add(listItem);
                            else reportBadValue(obj, key, s);
                            continue;
                        }
                        // A plain value overwrites any earlier entry with the same key, so the
                        // later line wins.
                        if (tryConvert(valueText, args[1], out dictValue))
                            dict[dictKey] = dictValue;
                        else reportBadValue(obj, key, s);
                    }
                    return;
                }

                // Add is looked up for the element type, which covers List<T> and HashSet<T>; a
                // HashSet silently ignores duplicate values.
                MethodInfo add = type.GetMethod("Add", new Type[] { args[0] });
                foreach (string s in values)
                {
                    object item;
                    if (tryConvert(s, args[0], out item))
                        add.Invoke(coll, new object[] { item });
                    else reportBadValue(obj, key, s);
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining values of this field, but items already added
                // stay in the collection.
                Game1.debug_error("Cannot read " + key + " of " + obj.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Only logs; the caller carries on with the next value.
        /// </summary>
        static void reportBadValue(object obj, string key, string value)
        {
            Game1.debug_error("Cannot read " + key + "=" + value + " for " + obj.GetType().Name + ".");
        }

        /// <summary>
        /// The values of key, key1, key2 ... in order.
        /// </summary>
        static List<string> collectValues(Dictionary<string, string> v, string key)
        {
            // The bare key is optional: key1 and key2 are still read when key is absent.
            List<string> values = new List<string>();
            string s;
            if (v.TryGetValue(key, out s))
                values.Add(s);
            int n = 1;
            // Counting stops at the first missing number, so with key, key1 and key3 present, key3
            // is never read.
            while (v.TryGetValue(key + n.ToString(), out s))
            {
                values.Add(s);
                n++;
            }
            return values;
        }

        static bool isCollection(Type type)
        {
            // Only one-dimensional arrays count as collections; other arrays go to tryConvert as
            // single values.
            if (type.IsArray)
                return type.GetArrayRank() == 1;
            if (!type.IsGenericType)
                return false;
            Type def = type.GetGenericTypeDefinition();
            // Only these exact generic types count, so a class derived from List<T> is treated as
            // a single value.
            return def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Dictionary<,>);
        }

        static Dictionary<string, FieldInfo> getFields(Type type)
        {
            Dictionary<string, FieldInfo> fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;

            fields = new Dictionary<string, FieldInfo>();
            // Walks from the type up to, but not including, object, so inherited private fields
            // are found as well.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields, constants and compiler-generated backing fields, whose
                    // names contain '<', can't be set from data. Auto-properties are therefore
                    // reached only through the property fallbacks.
                    if (f.IsInitOnly || f.IsLiteral || f.Name.Contains("<"))
                        continue;
                    // A field of a derived class hides the base field of the same name.
                    if (!fields.ContainsKey(f.Name))
                        fields.Add(f.Name, f);
                }
            }
            // The cached map is shared by every later call for this type, so it must not be
            // changed by callers.
            fieldCache[type] = fields;
            return fields;
        }

        static FieldInfo getField(Type type, string name)
        {
            FieldInfo f;
            getFields(type).TryGetValue(name, out f);
            return f;
        }

        #endregion

        #region Converting text

        /// <summary>
        /// Converts text to a value of the type. Objects that have a table in Data (actor values
        /// effects, AoEs, animations ...) are looked up there by ID.
        /// </summary>
        static bool tryConvert(string s, Type type, out object result)
        {
            result = null;
            // Only null fails at once. Empty text still reaches the type checks, where a string
            // accepts it and most other types reject it.
            if (s == null)
                return false;
            string t = s.Trim();

            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // A Nullable field takes empty text or "null" in any case as null, which counts as
                // success.
                if (t == "" || t.Equals("null", StringComparison.OrdinalIgnoreCase))
                    return true;
                type = underlying;
            }

            if (type == typeof(string) || type == typeof(object))
            {
                // Strings and object keep the untrimmed text, while every other type parses the
                // trimmed copy.
                result = s;
                return true;
            }
            if (type == typeof(bool))
            {
                bool b;
                // bool.TryParse accepts true and false in any case, and 1 and 0 are taken as well.
                if (bool.TryParse(t, out b)) { result = b; return true; }
                if (t == "1") { result = true; return true; }
                if (t == "0") { result = false; return true; }
                return false;
            }
            if (type == typeof(SpriteEffects))
            {
                bool b;
                // True means a horizontal flip and False means none. Any other text falls through
                // to parsing by enum name.
                if (bool.TryParse(t, out b)) { result = b ? SpriteEffects.FlipHorizontally : SpriteEffects.None; return true; }
            }
            if (type.IsEnum)
            {
                try
                {
                    // Case is ignored. Enum.Parse also accepts a number, and names joined by
                    // commas for flag enums.
                    result = Enum.Parse(type, t, true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                double d;
                // Every numeric type is first parsed as a double.
                if (!tryParseNumber(t, out d))
                    return false;
                try
                {
                    if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(sbyte))
                        d = Math.Round(d);
                    // A value outside the type's range, or a type such as char that ChangeType
                    // can't make from a double, throws here and yields false.
                    result = Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (type == typeof(Color))
            {
                Color c;
                if (!tryParseColor(t, out c)) return false;
                result = c;
                return true;
            }
            if (type == typeof(Vector2))
            {
                float[] n = parseNumbers(t);
                if (n == null || n.Length == 0) return false;
                // One number fills both components, so "3" gives (3, 3). Numbers after the second
                // are ignored.
                result = n.Length == 1 ? new Vector2(n[0]) : new Vector2(n[0], n[1]);
                return true;
            }
            if (type == typeof(Vector3))
            {
                float[] n = parseNumbers(t);
                if (n == null || n.Length < 3) return false;
                result = new Vector3(n[0], n[1], n[2]);
                return true;
            }
            if (type == typeof(Point))
            {
                float[] n = parseNumbers(t);
                if (n == null || n.Length < 2) return false;
                // The cast truncates toward zero, so "2.7,1" gives (2, 1), unlike TileCoord below,
                // which rounds.
                result = new Point((int)n[0], (int)n[1]);
                return true;
            }
            if (type == typeof(Rectangle))
            {
                float[] n = parseNumbers(t);
                if (n == null || n.Length < 4) return false;
                result = new Rectangle((int)n[0], (int)n[1], (int)n[2], (int)n[3]);
                return true;
            }
            if (type == typeof(TileCoord))
            {
                float[] n = parseNumbers(t);
                if (n == null || n.Length < 2) return false;
                result = new TileCoord((int)Math.Round(n[0]), (int)Math.Round(n[1]));
                return true;
            }
            if (type == typeof(Formula))
            {
                // The text is not checked here; any trimmed text becomes a Formula.
                result = new Formula(t);
                return true;
            }

            // An object kept in a Data table is given by its ID.
            FieldInfo table = getDataTableOfType(type);
            if (table != null)
            {
                IDictionary dict = table.GetValue(null) as IDictionary;
                // The ID must be a key of the table as its comparer sees it. An unknown ID fails
                // and is not passed on to the string constructor.
                if (dict != null && dict.Contains(t))
                {
                    result = dict[t];
                    return true;
                }
                return false;
            }

            // Last resort for other types: a public constructor that takes one string.
            ConstructorInfo ctor = type.GetConstructor(new Type[] { typeof(string) });
            if (ctor != null)
            {
                result = ctor.Invoke(new object[] { t });
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Data table (a static Dictionary&lt;string, type&gt;) that holds objects of the type, if
        /// there is one.
        /// </summary>
        static FieldInfo getDataTableOfType(Type type)
        {
            FieldInfo found;
            if (dataTableOfType.TryGetValue(type, out found))
                return found;
            found = null;
            // Only a dictionary whose value type is exactly this type matches; a table of a base
            // or derived type is not used.
            foreach (FieldInfo f in typeof(Data).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                    && ft.GetGenericArguments()[0] == typeof(string) && ft.GetGenericArguments()[1] == type)
                {
                    found = f;
                    break;
                }
            }
            dataTableOfType[type] = found;
            return found;
        }

        static bool tryParseNumber(string s, out double d)
        {
            // The current culture is tried first, then the invariant one. Where '.' is a group
            // separator, "1.5" fails the first attempt, because NumberStyles.Float allows no group
            // separators, and then parses as 1.5.
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return true;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        static bool tryParseFloat(string s, out float f)
        {
            double d;
            bool ok = tryParseNumber(s, out d);
            // On failure the result is 0, and the false return tells the caller to ignore it.
            f = (float)d;
            return ok;
        }

        /// <summary>
        /// The numbers of "1,2", "1, 2" or "{X:1 Y:2}".
        /// </summary>
        static float[] parseNumbers(string s)
        {
            string t = s.Trim();
            List<string> parts = new List<string>();
            // Accepts the brace form that the XNA types write with ToString: "{X:1 Y:2}" gives the
            // parts "1" and "2".
            if (t.StartsWith("{"))
            {
                foreach (string p in t.Trim('{', '}').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int colon = p.IndexOf(':');
                    parts.Add(colon >= 0 ? p.Substring(colon + 1) : p);
                }
            }
            else
                parts.AddRange(t.Split(','));

            // A single bad part rejects the whole text with null. Empty text splits into one empty
            // part and so gives null too.
            float[] numbers = new float[parts.Count];
            for (int i = 0; i < parts.Count; i++)
                if (!tryParseFloat(parts[i].Trim(), out numbers[i]))
                    return null;
            return numbers;
        }

        static bool tryParseColor(string s, out Color c)
        {
            c = Color.White;
            string t = s.Trim();
            if (t == "")
                return false;

            // Hex is read as #RRGGBB or #RRGGBBAA: "#FF8000" gives red 255, green 128, blue 0 and
            // full alpha.
            if (t.StartsWith("#") && (t.Length == 7 || t.Length == 9))
            {
                try
                {
                    uint hex = Convert.ToUInt32(t.Substring(1), 16);
                    if (t.Length == 7)
                        c = new Color((int)((hex >> 16) & 255), (int)((hex >> 8) & 255), (int)(hex & 255));
                    else
                        c = new Color((int)((hex >> 24) & 255), (int)((hex >> 16) & 255), (int)((hex >> 8) & 255), (int)(hex & 255));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            if (char.IsLetter(t[0]))
            {
                // A name is matched against the static Color properties, ignoring case, so "red"
                // gives Color.Red.
                PropertyInfo named = typeof(Color).GetProperty(t, BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
                if (named == null || named.PropertyType != typeof(Color))
                    return false;
                c = (Color)named.GetValue(null);
                return true;
            }

            float[] n = parseNumbers(t);
            if (n == null || n.Length < 3)
                return false;
            // The numbers are read as 0–1 fractions only if the text contains a '.' and the first
            // three are at most 1. "1, 1, 1" is therefore taken as bytes and comes out almost
            // black, while "1.0, 1.0, 1.0" is white.
            bool fractions = t.Contains(".") && n[0] <= 1 && n[1] <= 1 && n[2] <= 1;
            if (fractions)
                c = new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            else
                c = new Color((int)n[0], (int)n[1], (int)n[2], n.Length > 3 ? (int)n[3] : 255);
            return true;
        }

        #endregion

        #region Writing values

        /// <summary>
        /// "name=a; name=b; " for the entries of the list, read back into a list field by
        /// createObjectFromDict. An empty list writes nothing.
        /// </summary>
        public static string convert_List_toSaveString<T>(string name, List<T> list)
        {
            // Writing nothing for an empty list means the reader finds no key and leaves the field
            // as it was.
            if (list == null || list.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (T item in list)
            {
                sb.Append(name);
                sb.Append("=");
                sb.Append(toSaveString(item));
                sb.Append("; ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// "name=key,value; " for each entry, read back into a dictionary field by
        /// createObjectFromDict.
        /// </summary>
        public static string convert_Dictionary_toSaveString<T>(string name, Dictionary<string, T> dict)
        {
            if (dict == null || dict.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, T> kvp in dict)
            {
                sb.Append(name);
                sb.Append("=");
                // The reader splits each entry at its first comma, so values may contain commas,
                // for example a Vector2, but keys must not.
                sb.Append(kvp.Key);
                sb.Append(",");
                sb.Append(toSaveString(kvp.Value));
                sb.Append("; ");
            }
            return sb.ToString();
        }

        public static string convert_DictionaryStringFloat_toSaveString(string name, Dictionary<string, float> dict)
        {
            // Gives the float case its own non-generic name; it behaves exactly like the generic
            // method.
            return convert_Dictionary_toSaveString<float>(name, dict);
        }

        static string toSaveString(object o)
        {
            // Null is written as an empty value.
            if (o == null)
                return "";
            if (o is string str)
                return str;
            if (o is TileCoord tc)
                return tc.X.ToString() + "," + tc.Y.ToString();
            if (o is Vector2 v2)
                return v2.X.ToString() + "," + v2.Y.ToString();
            if (o is Point p)
                return p.X.ToString() + "," + p.Y.ToString();
            if (o is Rectangle r)
                return r.X.ToString() + "," + r.Y.ToString() + "," + r.Width.ToString() + "," + r.Height.ToString();
            // Alpha is always written, as four bytes without a '.', which tryParseColor reads back
            // in byte form.
            if (o is Color c)
                return c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString() + "," + c.A.ToString();
            // The formula text is written back, and tryConvert rebuilds the Formula from it.
            if (o is Formula f)
                return f.formulaString;
            // Everything else uses ToString. Enums write their names and bools write True or
            // False, both of which tryConvert accepts.
            return o.ToString();
        }

        #endregion
    }
}
