// The start: does Unity's part. Builds the scene, runs the frame loop (60 frames a second) and hands the
// commands read from standard input to the scripts:
//   open NAME [ARG] | tap NAME METHOD [ARG...] | set NAME FIELD VALUE... | touch NAME | wait SECONDS | show NAME
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const BindingFlags AnyField = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.GetFullPath(args[0]));
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Command(line);
    }

    public static void Start()
    {
        PlayerLoop.Run(Scene.Build);
        PlayerLoop.Frame();
    }

    /// <summary>Runs one command line; each command but wait and show is followed by one frame.</summary>
    public static void Command(string line)
    {
        // Text after the first # is dropped, even inside quotes, and a quoted run becomes one word
        // without its quotes. For example, set PublishSong inputFieldName "My Song" # note gives
        // the four words set, PublishSong, inputFieldName and My Song.
        string[] words = Regex.Matches(line.Split('#')[0], "\"([^\"]*)\"|\\S+")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        // Blank lines and comment-only lines run nothing and advance no frame.
        if (words.Length == 0)
            return;
        try
        {
            if (words[0] == "wait")
            {
                // The seconds are turned into a frame count at 60 a second and rounded. wait 0.5
                // gives 30 frames, and wait 0.01 gives round(0.6) = 1. Zero or a negative value
                // gives none.
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); i > 0; i--)
                    PlayerLoop.Frame();
                return;
            }
            // show skips the extra frame, so it reports the state without moving time forward.
            PlayerLoop.Run(() => Do(words));
            if (words[0] != "show")
                PlayerLoop.Frame();
        }
        catch (Exception e)
        {
            // Reflection's Invoke wraps a method's own exception in TargetInvocationException, so
            // the inner one is printed to show the method's real message. A failing command prints
            // one error line and the input loop goes on.
            Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
    }

    /// <summary>
    /// A command with too few words throws IndexOutOfRangeException here, and Command reports it as
    /// an error.
    /// </summary>
    static void Do(string[] w)
    {
        switch (w[0])
        {
            case "open":
                // All words after the name are joined back with single spaces, so runs of spaces
                // collapse to one.
                Scene.Open(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                break;
            case "tap":
                Tap(Find(w[1]), w[2], w.Skip(3).ToArray());
                break;
            case "set":
                // The words after the field name are joined with spaces, so a Vector3 can be given
                // unquoted as 1 2 3.
                Set(Find(w[1]), w[2], string.Join(" ", w.Skip(3)));
                break;
            case "touch":
                // This relies on Ball.b, which Ball's Awake sets, and on the Collider that
                // Scene.Build adds to the Ball.
                Find(w[1]).SendMessage("OnTriggerEnter", Ball.b.GetComponent<Collider>());
                break;
            case "show":
                Show(Find(w[1]).transform, w[1]);
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>An object of the scene by name, or a child of one by its path, such as PublishSong/HelpOverlay.</summary>
    static GameObject Find(string name)
    {
        GameObject found;
        // Only the first slash splits the name. PublishSong/HelpOverlay/Message gives PublishSong
        // and HelpOverlay/Message, and Transform.Find then takes the rest as a child path.
        string[] path = name.Split('/', 2);
        if (!Scene.objects.TryGetValue(path[0], out found))
            throw new ArgumentException("no object named " + name);
        // A destroyed Unity object compares equal to null, so a popup that PopupUI.Close has
        // destroyed still has its key here and is reported as closed.
        if (found == null)
            throw new ArgumentException(name + " is closed");
        if (path.Length > 1 && (found = found.transform.Find(path[1])?.gameObject) == null)
            throw new ArgumentException("no object named " + name);
        return found;
    }

    /// <summary>Calls the public method as its button would, and prints what it returns, out values included.</summary>
    static void Tap(GameObject target, string name, string[] args)
    {
        // Components are tried in order. For each one the type chain is walked from the most
        // derived type up to Component, and DeclaredOnly makes each level report only its own
        // methods. So a derived method wins over a base one of the same name.
        foreach (Component c in target.GetComponents<Component>())
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                // A method fits when its required parameters, those that are neither optional nor
                // out, number no more than the arguments given. M(string a, int b = 0, out int c)
                // fits tap X M foo.
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional && !p.IsOut) <= args.Length);
                if (method == null)
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                // An out slot starts as null. The arguments given are converted in order, and the
                // missing optional ones take their defaults. Arguments beyond the parameter list
                // are ignored.
                object[] values = parameters.Select((p, i) => p.IsOut ? null : i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                object result = method.Invoke(method.IsStatic ? null : c, values);
                // Invoke writes the out values back into values, which is why they are read after
                // the call. They are printed with their ToString, not Format.
                string outs = string.Concat(parameters.Where(p => p.IsOut).Select(p => " " + p.Name + "=" + values[p.Position]));
                // A void method with an out c = 3 prints "M =>  c=3", since the null Format result
                // adds nothing. A void method with no outs prints nothing.
                if (method.ReturnType != typeof(void) || outs != "")
                    Console.WriteLine(name + " => " + Format(result) + outs);
                return;
            }
        throw new ArgumentException(target.name + " has no method " + name);
    }

    /// <summary>An InputField's text, a Slider's value, a Toggle's isOn, a Text's text, or a plain value.</summary>
    static void Set(GameObject target, string name, string value)
    {
        foreach (Component c in target.GetComponents<Component>())
        {
            // The first component with a field of that name, public or not, receives the value.
            FieldInfo field = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field == null)
                continue;
            // The switch is on the field's current value. A field holding a UI widget gets the
            // widget's shown value changed, and its reference stays. A null field matches no
            // pattern and falls to default, so a null InputField field is set to the InputField of
            // the object named by value.
            switch (field.GetValue(c))
            {
                case InputField input: input.text = value; break;
                case Slider slider: slider.value = float.Parse(value, CultureInfo.InvariantCulture); break;
                // bool.Parse ignores case, so true and True both work.
                case Toggle toggle: toggle.isOn = bool.Parse(value); break;
                case Text text: text.text = value; break;
                default: field.SetValue(c, Convert(value, field.FieldType)); break;
            }
            return;
        }
        throw new ArgumentException(target.name + " has no field " + name);
    }

    /// <summary>Numbers, true/false, enum names, a song path for an Item, an object's name for an object.</summary>
    static object Convert(string value, Type type)
    {
        if (type == typeof(Item))
        {
            Item song;
            // The path is looked up in the player's local songs first, then in the remote list.
            if (RemoteFilesData.instance.localSongList.TryGetValue(value, out song) || RemoteFilesData.instance.songList.TryGetValue(value, out song))
                return song;
            throw new ArgumentException("no song " + value);
        }
        if (type == typeof(GameObject))
            return Find(value);
        if (typeof(Component).IsAssignableFrom(type))
            return Find(value).GetComponent(type);
        if (type == typeof(Vector3))
        {
            // Use spaces or commas, one between each number, as in 1,2,3 or 1 2 3. Only the first
            // three numbers are used.
            float[] xyz = value.Split(' ', ',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        // Enum names must match their case. Other values go through ChangeType with the invariant
        // culture, so 2.5 becomes a float.
        return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Each object under NAME with its path: inactive, or active with its texts, values and script fields.</summary>
    static void Show(Transform t, string path)
    {
        // activeInHierarchy is false under an inactive parent too. Such an object prints one line
        // and its children are not listed.
        if (!t.gameObject.activeInHierarchy)
        {
            Console.WriteLine(path + " inactive");
            return;
        }
        string line = path + " active";
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                // The position is compared by its printed form, so a position that prints as (0,
                // 0, 0) is left out.
                case Transform transform: line += transform.position.ToString() == "(0, 0, 0)" ? "" : " position=" + transform.position; break;
                case Text text: line += " text=\"" + text.text + "\" color=" + text.color; break;
                case InputField input: line += " text=\"" + input.text + "\""; break;
                case Slider slider: line += " value=" + Format(slider.value); break;
                case Toggle toggle: line += " isOn=" + toggle.isOn; break;
                case TextMesh mesh: line += " text=\"" + mesh.text + "\""; break;
                case Image image: line += " fill=" + Format(image.fillAmount) + " alpha=" + Format(image.canvasRenderer.GetAlpha()) + " color=" + image.color + " sprite=" + image.sprite?.name; break;
            }
            // The walk goes up the chain while a type comes from the same assembly as Item, so
            // inherited script fields are shown but engine component fields are not. Constants are
            // skipped, and so is any field that Format returns null for.
            for (Type type = c.GetType(); type.Assembly == typeof(Item).Assembly; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(AnyField).Where(f => !f.IsLiteral))
                {
                    string value = Format(field.GetValue(c));
                    if (value != null)
                        line += " " + field.Name + "=" + value;
                }
        }
        Console.WriteLine(line);
        // Each child path is NAME/child/…, the same form that Find takes, so a printed path can be
        // used in later commands.
        foreach (Transform child in t)
            Show(child, path + "/" + child.gameObject.name);
    }

    /// <summary>Numbers, strings, bools and enums as they are, a song by its name, lists item by item; other objects not.</summary>
    static string Format(object value)
    {
        // A null result means "leave out". Show drops such fields.
        switch (value)
        {
            case null: return null;
            case UnityEngine.Object _: return null;
            case Delegate _: return null;
            // A string matches here before the IEnumerable case, so it is never printed as a list
            // of chars.
            case string s: return "\"" + s + "\"";
            // At most three decimals: 0.33333 prints as 0.333 and 2 prints as 2.
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            case Item song: return "\"" + song.name + "\"";
            case IEnumerable list:
                string[] items = list.Cast<object>().Select(Format).ToArray();
                // One unprintable item hides the whole list. A list holding a GameObject gives
                // null, while [1, 2] prints as is and an empty list prints [].
                return items.Contains(null) ? null : "[" + string.Join(", ", items) + "]";
        }
        Type type = value.GetType();
        if (type.IsPrimitive || type.IsEnum)
            return value.ToString();
        // Types from other libraries are left out, Color among them. This is why Show prints a
        // Text's color itself.
        if (type.Assembly != typeof(Item).Assembly)
            return null;
        // Objects from the game assembly print their public fields in brackets, with each field
        // going through Format again. A field whose value can't be printed shows as name= with
        // nothing after it.
        return "(" + string.Join(" ", type.GetFields().Select(f => f.Name + "=" + Format(f.GetValue(value)))) + ")";
    }
}
