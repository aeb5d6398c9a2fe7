/*
 * Reads text commands line by line and drives the running game through reflection. Each line is
 * split on spaces and dispatched on its first word. A target such as Player#2 becomes a live
 * component found in the scene, and members are looked up on that component's runtime type and its
 * base types. Text arguments are converted to parameter types, and results are printed in one text
 * form. Commands that advance time step Host by one sixtieth of a second per frame. Any exception
 * inside a command becomes one console error line, and reading continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The typed commands, one a line: wait, call, set, get, swipe and gui. A target is written
/// Type or Type#n, the n-th active component of that type in creation order.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Every simulated frame advances the host by this fixed step, so one second of waiting is 60
    /// frames.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// DeclaredOnly makes each GetMember call return the members of one type only; Members walks
    /// the base chain itself, so the nearest type's members come first and base-class privates are
    /// still reached.
    /// </summary>
    const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

    public static void Run(TextReader input)
    {
        string line;
        // Reads until the end of input. Blank or whitespace-only lines never reach Execute, where
        // an empty split would only produce an error line.
        while ((line = input.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Execute(line);
            }
        }
    }

    /// <summary>
    /// A failing command prints one error line and the session goes on.
    /// </summary>
    public static void Execute(string line)
    {
        // Runs of spaces collapse because empty entries are dropped, so an argument cannot hold a
        // space; set and gui rejoin their tail with Rest to allow it.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // A missing word, as in "get CellManager" with no member, throws
            // IndexOutOfRangeException, which the catch reports like any other failure.
            switch (words[0])
            {
                // Seconds use invariant culture, so "0.5" is read with a dot whatever the
                // machine's locale.
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "call": Call(words); break;
                case "set": Set(words); break;
                case "get": Console.WriteLine(Format(Get(words[1], words[2]))); break;
                case "swipe": Swipe(words[1]); break;
                // One frame after the click lets the UI react before the next command runs.
                case "gui": GUI.Click(Rest(words, 1)); Host.Frame(FrameTime); break;
                default: throw new Exception("unknown command");
            }
        }
        catch (Exception e)
        {
            // Reflection wraps the callee's exception, possibly several times; unwrapping prints
            // the game's own message instead of the generic invocation message.
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Console.WriteLine("error: " + line.Trim() + ": " + e.Message);
        }
    }

    public static void Wait(float seconds)
    {
        // Rounds up to whole frames, with a small allowance for float error. For example, 0.5
        // gives 29.999 and so 30 frames, 0.51 gives 30.599 and so 31 frames, and zero or a
        // negative value gives no frames.
        int frames = (int)Math.Ceiling(seconds * 60 - 0.001);
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(FrameTime);
        }
    }

    static void Call(string[] words)
    {
        Type type;
        // The target is null when no active instance exists; then only static methods can run.
        object target = Target(words[1], out type);
        // The words are "call", the target, the method name, then the arguments.
        string[] args = words.Skip(3).ToArray();
        // Tries each overload, nearest type first, and invokes the first whose parameters accept
        // the arguments; overloads that don't fit are skipped silently.
        foreach (MethodInfo m in Members(type, words[2]).OfType<MethodInfo>())
        {
            object[] values;
            if (!Arguments(m.GetParameters(), args, out values))
            {
                continue;
            }
            // Checked only after an overload matches, so a static overload still runs with no
            // instance present.
            if (!m.IsStatic && target == null)
            {
                throw new Exception("no active " + words[1]);
            }
            object result = m.Invoke(m.IsStatic ? null : target, values);
            // A coroutine method only returns an enumerator; starting it on the target lets its
            // steps run over later frames. Void methods print nothing.
            if (result is IEnumerator && target is MonoBehaviour)
            {
                ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            }
            else if (m.ReturnType != typeof(void))
            {
                Console.WriteLine(Format(result));
            }
            return;
        }
        // Reached when no method has that name, or none accepts this count and these types of
        // arguments.
        throw new Exception("no method " + words[2] + " taking " + args.Length + " argument(s)");
    }

    static void Set(string[] words)
    {
        // For "set CellManager mainPlayer.name Bob", the path before the last dot is read with
        // Get, and the last segment is assigned on the object that path yields.
        int dot = words[2].LastIndexOf('.');
        Type type;
        object target = Target(words[1], out type);
        if (dot >= 0)
        {
            // The member is then looked up on that object's runtime type; a null at the end of the
            // path makes GetType throw, which is reported as an error line.
            target = Get(words[1], words[2].Substring(0, dot));
            type = target.GetType();
        }
        // With no dot, dot is -1, so Substring(0) is the whole name.
        MemberInfo m = Member(type, words[2].Substring(dot + 1), target, words[1]);
        // The value is everything after the member, rejoined with single spaces, so a string value
        // can contain spaces.
        string value = Rest(words, 3);
        // Member returns only fields or properties, so the else branch is always a property.
        if (m is FieldInfo)
        {
            ((FieldInfo)m).SetValue(target, Parse(value, ((FieldInfo)m).FieldType));
        }
        else
        {
            ((PropertyInfo)m).SetValue(target, Parse(value, ((PropertyInfo)m).PropertyType));
        }
    }

    /// <summary>
    /// The member may be a path, as in "get CellManager mainPlayer.name".
    /// </summary>
    static object Get(string spec, string path)
    {
        Type type;
        object value = Target(spec, out type);
        // Each segment is resolved on the runtime type of the previous value, so members declared
        // in subclasses are found.
        foreach (string name in path.Split('.'))
        {
            MemberInfo m = Member(type, name, value, spec);
            value = m is FieldInfo ? ((FieldInfo)m).GetValue(value) : ((PropertyInfo)m).GetValue(value);
            // A null partway along stops the walk and returns null, so "get X a.b" prints "null"
            // when a is null.
            if (value == null)
            {
                break;
            }
            type = value.GetType();
            spec = name;
        }
        return value;
    }

    /// <summary>
    /// Presses at the middle of a 1080 x 1920 screen, moves 200 px over 3 frames (y up is up),
    /// then releases.
    /// </summary>
    static void Swipe(string direction)
    {
        // The index selects the unit direction from the two tables below; for example, "left" is
        // 2, giving dx -1 and dy 0.
        int d = Array.IndexOf(new[] { "up", "down", "left", "right" }, direction);
        if (d < 0)
        {
            throw new Exception("swipe up, down, left or right");
        }
        float dx = new[] { 0f, 0f, -1f, 1f }[d], dy = new[] { 1f, -1f, 0f, 0f }[d];
        Vector3 position = new Vector3(540, 960, 0);
        // Presses at the centre and holds for one frame, so the press is seen before any motion.
        Input.SetMouse(true, position);
        Host.Frame(FrameTime);
        for (int i = 1; i <= 3; i++)
        {
            // For "up", the three steps put y at about 1026.7, 1093.3 and 1160, ending 200 px
            // above the centre.
            position = new Vector3(540 + dx * 200 * i / 3, 960 + dy * 200 * i / 3, 0);
            Input.SetMouse(true, position);
            Host.Frame(FrameTime);
        }
        // Releases at the last position, not at the centre.
        Input.SetMouse(false, position);
        Host.Frame(FrameTime);
    }

    static Type FindType(string name)
    {
        // Searches the game's assembly, then the engine's. The first type matching by short or
        // full name wins, so a short name shared by two types resolves to whichever GetTypes lists
        // first.
        foreach (Assembly a in new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly })
        {
            foreach (Type t in a.GetTypes())
            {
                if (t.Name == name || t.FullName == name)
                {
                    return t;
                }
            }
        }
        throw new Exception("no type " + name);
    }

    /// <summary>
    /// The n-th active component of the type, or null when there is none (static members only).
    /// </summary>
    static object Target(string spec, out Type type)
    {
        string[] parts = spec.Split('#');
        type = FindType(parts[0]);
        // "Player#2" picks index 2, the third instance; without # it picks the first. Text after #
        // that is not a number throws FormatException.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        // Types that are not components, such as a static class, get no instance, so only their
        // static members can be used.
        Object[] found = typeof(Component).IsAssignableFrom(type) ? Object.FindObjectsOfType(type) : new Object[0];
        if (n >= found.Length)
        {
            return null;
        }
        // Narrows the type to the instance's runtime type, so members of a subclass are reachable.
        type = found[n].GetType();
        return found[n];
    }

    static IEnumerable<MemberInfo> Members(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MemberInfo m in t.GetMember(name, Declared))
            {
                yield return m;
            }
        }
    }

    static MemberInfo Member(Type type, string name, object target, string spec)
    {
        // Takes the first field or property of that name, nearest type first; methods of the same
        // name are ignored.
        MemberInfo m = Members(type, name).FirstOrDefault(x => x is FieldInfo || x is PropertyInfo);
        if (m == null)
        {
            throw new Exception("no field or property " + name);
        }
        // A property with only a setter is judged static or not by its setter.
        bool isStatic = m is FieldInfo ? ((FieldInfo)m).IsStatic : (((PropertyInfo)m).GetMethod ?? ((PropertyInfo)m).SetMethod).IsStatic;
        if (!isStatic && target == null)
        {
            throw new Exception("no active " + spec);
        }
        return m;
    }

    static bool Arguments(ParameterInfo[] parameters, string[] args, out object[] values)
    {
        int n = parameters.Length;
        // A params array in the last position takes all remaining arguments.
        bool rest = n > 0 && parameters[n - 1].IsDefined(typeof(ParamArrayAttribute), false);
        values = new object[n];
        // Too many arguments rule out the overload unless it has a params array.
        if (args.Length > n && !rest)
        {
            return false;
        }
        try
        {
            for (int i = 0; i < n; i++)
            {
                if (rest && i == n - 1)
                {
                    Type element = parameters[i].ParameterType.GetElementType();
                    // Max keeps the length at zero when there are fewer arguments than fixed
                    // parameters; for Log(string f, params object[] a) with one argument, the
                    // array is empty.
                    Array array = Array.CreateInstance(element, Math.Max(0, args.Length - i));
                    for (int j = 0; j < array.Length; j++)
                    {
                        array.SetValue(Parse(args[i + j], element), j);
                    }
                    values[i] = array;
                }
                else if (i < args.Length)
                {
                    values[i] = Parse(args[i], parameters[i].ParameterType);
                }
                else if (parameters[i].IsOptional)
                {
                    // A missing optional parameter takes its declared default.
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    // A missing required parameter rules out this overload.
                    return false;
                }
            }
        }
        catch (Exception)
        {
            // A conversion failure, such as "abc" for an int, also rules out only this overload,
            // so the next one is tried.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Numbers and bools in invariant form, enums by name, lists of strings comma-separated; an
    /// object parameter takes an int when the text is one.
    /// </summary>
    static object Parse(string text, Type type)
    {
        int i;
        if (type == typeof(string))
        {
            return text;
        }
        if (type == typeof(object))
        {
            // "5" becomes a boxed int 5; "five" stays a string.
            return int.TryParse(text, out i) ? (object)i : text;
        }
        if (type.IsEnum)
        {
            // Enum names are matched case-insensitively.
            return Enum.Parse(type, text, true);
        }
        if (type == typeof(List<string>))
        {
            // "a,b,c" gives three strings; items are not trimmed, so "a, b" keeps the space.
            return text.Split(',').ToList();
        }
        // Any other type goes through Convert.ChangeType, which throws for types it cannot build
        // from a string; Arguments treats that throw as no match.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Format(object value)
    {
        // A destroyed engine object compares equal to null through the engine's overloaded ==, so
        // it prints "null" too.
        if (value == null || (value is Object && (Object)value == null))
        {
            return "null";
        }
        // Strings are checked before IEnumerable because a string is also an enumerable of chars.
        if (value is string)
        {
            return (string)value;
        }
        if (value is IEnumerable)
        {
            List<string> items = new List<string>();
            foreach (object o in (IEnumerable)value)
            {
                items.Add(Format(o));
            }
            // A list holding 1 and 2 prints "2: 1, 2"; nested collections are formatted
            // recursively.
            return items.Count + ": " + string.Join(", ", items);
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    static string Rest(string[] words, int start)
    {
        return string.Join(" ", words.Skip(start));
    }
}
