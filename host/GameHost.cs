// The host: does the part of the Unity player that the scripts need and no more. It builds the first scene and the
// root objects of each scene the states load (from Scenes/<name>.scene), runs the frame loop, and turns the typed
// commands of a player into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        /// <summary>The scenes in build order; Init is the first scene, Editor is the level editor's own.</summary>
        public static readonly string[] SceneOrder = { "Init", "Menu", "Map", "Game", "Story", "Totem", "Bestiary", "AppleWatch", "Editor" };

        /// <summary>Virtual seconds let pass after each input, for the game to answer it.</summary>
        public float SettleTime = 1f;

        public const string Help = "commands: click <Handler> [arg] | tap <object> [n] | type <field> <text> | drag x,y x,y ... | turn | back | pause | resume | wait <seconds> | look | quit";

        /// <summary>Starts the game in its first scene (or the level editor's) and lets it run its first seconds.</summary>
        public void Boot(bool editor = false, float seconds = 5f)
        {
            EngineLoop.Scenes = SceneOrder;
            EngineLoop.SceneHook = LoadScene;
            EngineLoop.Invoke(() => Application.LoadLevel(editor ? "Editor" : "Init"));
            EngineLoop.Run(seconds);
        }

        private static void LoadScene(string name)
        {
            EngineLoop.LoadSceneFile(Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".scene"));
        }

        /// <summary>Runs one typed command and returns what it has to say.</summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            switch (words[0])
            {
                case "click":
                    return words.Length < 2 ? Help : Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                case "tap":
                    return words.Length < 2 ? Help : Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                case "type":
                    return words.Length < 2 ? Help : Type(words[1], string.Join(" ", words.Skip(2)));
                case "drag":
                    return Drag(words.Skip(1).Select(ParseCell).ToList());
                case "turn":
                    Screen.Turn();
                    EngineLoop.Run(SettleTime);
                    return Screen.width > Screen.height ? "turned to landscape" : "turned to portrait";
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    EngineLoop.Run(SettleTime);
                    return "back";
                case "pause":
                case "resume":
                    EngineLoop.SendApplicationPause(words[0] == "pause");
                    EngineLoop.Run(SettleTime);
                    return words[0] == "pause" ? "left the game" : "back in the game";
                case "wait":
                    EngineLoop.Run(words.Length < 2 ? SettleTime : float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "waited";
                case "look":
                    return Look();
                case "quit":
                    EngineLoop.Invoke(Application.Quit);
                    return "quit";
                default:
                    return Help;
            }
        }

        #region Input

        /// <summary>Presses the button (or toggle) wired to the public method <paramref name="handler"/>, the top-most a finger
        /// can reach; given an argument, the one wired with that argument. Refused if a finger can't reach it.</summary>
        private string Click(string handler, string arg)
        {
            List<Selectable> wired = Shown().Where(s => Listeners(s, handler).Any()).ToList();
            List<Selectable> chosen = wired.Where(s => arg == null || Listeners(s, handler).Any(l => string.Equals(l.Value, arg, StringComparison.OrdinalIgnoreCase))).ToList();
            int nth;
            if (chosen.Count == 0 && int.TryParse(arg, out nth) && wired.All(s => Listeners(s, handler).All(l => l.Value == null)))
            {
                // A handler that takes nothing, given a number: the n-th such button in list order (a store's products).
                chosen = Enumerable.Reverse(wired).Skip(nth - 1).Take(1).ToList();
            }
            if (chosen.Count == 0)
            {
                return "no button for " + handler;
            }
            Selectable pressed = chosen.FirstOrDefault(Reachable);
            if (pressed == null)
            {
                return "can't press " + handler;
            }
            string target = Listeners(pressed, handler).First().Key.GetType().Name;
            Send(() => ((IPointerClickHandler)pressed).OnPointerClick(new PointerEventData(EventSystem.current)));
            EngineLoop.Run(SettleTime);
            return "clicked " + target + "." + handler;
        }

        /// <summary>Runs an input through to the handlers it is wired to.</summary>
        private static void Send(Action input)
        {
            try
            {
                EngineLoop.Invoke(input);
            }
            catch (TargetInvocationException e)
            {
                // As the engine does for a handler of the UI: logged, and the game goes on.
                EngineLoop.Errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>The targets of a button's or toggle's listeners to <paramref name="handler"/> (or to the setter of a property
        /// of that name), with the argument each is given (null: none, or the toggle's value).</summary>
        private static IEnumerable<KeyValuePair<UnityEngine.Object, string>> Listeners(Selectable selectable, string handler)
        {
            UnityEventBase wiring = selectable is Button button ? button.onClick : selectable is Toggle toggle ? toggle.onValueChanged : null;
            for (int i = 0; wiring != null && i < wiring.GetPersistentEventCount(); i++)
            {
                string method = wiring.GetPersistentMethodName(i);
                if ((method == handler || method == "set_" + handler) && wiring.GetPersistentTarget(i) != null)
                {
                    object argument = wiring.GetPersistentArgument(i);
                    yield return new KeyValuePair<UnityEngine.Object, string>(wiring.GetPersistentTarget(i),
                        argument == null ? null : System.Convert.ToString(argument, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>The active buttons, toggles, sliders and fields shown, top-most first.</summary>
        private static List<Selectable> Shown()
        {
            return UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s.IsActive() && Shown(s, false))
                .OrderByDescending(s => HierarchyPath(s.transform), new PathOrder()).ToList();
        }

        /// <summary>True where a finger can reach it: interactable, and under no popup but its own.</summary>
        private static bool Reachable(Selectable selectable)
        {
            List<int> path = HierarchyPath(selectable.transform);
            return selectable.IsInteractable() && Shown(selectable, true)
                && !OpenPopupControls().Any(p => new PathOrder().Compare(HierarchyPath(p.transform), path) > 0);
        }

        /// <summary>Touches a world object by name; of several with that name, the n-th in the world's order (from 1).</summary>
        private string Tap(string name, int nth)
        {
            GameObject target = Touchable().Where(g => g.name == name).Skip(nth - 1).FirstOrDefault();
            if (target == null)
            {
                return "nothing called " + name;
            }
            EngineLoop.Tap(target);
            EngineLoop.Run(SettleTime);
            return "tapped " + name;
        }

        /// <summary>The world objects a finger can touch: active, with a collider, in the world's order.</summary>
        private static List<GameObject> Touchable()
        {
            return UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy)
                .Select(c => c.gameObject).Distinct().OrderBy(g => HierarchyPath(g.transform), new PathOrder()).ToList();
        }

        /// <summary>Types into an input field and ends the edit, or moves a slider to a value as a finger's drag does (pressed,
        /// moved, released), found by its object's name or the end of its path (Music/Volume).</summary>
        private string Type(string name, string text)
        {
            foreach (Selectable field in Shown())
            {
                string path = "";
                for (Transform t = field.transform; t != null; t = t.parent)
                {
                    path = "/" + t.name + path;
                }
                if (!path.EndsWith("/" + name) || !Reachable(field))
                {
                    continue;
                }
                if (field is InputField input)
                {
                    input.text = text;
                    Send(() => input.onEndEdit.Invoke(input.text));
                }
                else if (field is Slider slider)
                {
                    Input.SetMouse(Input.mousePosition, true);
                    EngineLoop.Frame();
                    EngineLoop.Invoke(() => slider.value = float.Parse(text, CultureInfo.InvariantCulture));
                    EngineLoop.Frame();
                    Input.SetMouse(Input.mousePosition, false);
                }
                else
                {
                    continue;
                }
                EngineLoop.Run(SettleTime);
                return "typed " + name;
            }
            return "no field " + name;
        }

        /// <summary>Draws a finger through grid cells, through the main camera onto the tiles; with no puzzle grid (the map),
        /// through screen points (pixels, origin bottom-left).</summary>
        private string Drag(List<IntVector2> cells)
        {
            if (cells.Count == 0 || Camera.main == null)
            {
                return Help;
            }
            bool grid = UnityEngine.Object.FindObjectOfType<Grid>() != null;
            Vector3 last = Vector3.zero;
            foreach (IntVector2 cell in cells)
            {
                GridElement tile = grid ? Grid.Get(cell.x, cell.y) : null;
                if (grid && tile == null)
                {
                    break;
                }
                last = grid ? EngineLoop.WorldToScreenPoint(Camera.main, tile.transform.position) : new Vector3(cell.x, cell.y);
                Input.SetMouse(last, true);
                EngineLoop.Frame();
                EngineLoop.Frame();
            }
            Input.SetMouse(last, false);
            EngineLoop.Frame();
            EngineLoop.Run(SettleTime);
            return "dragged " + cells.Count;
        }

        private static IntVector2 ParseCell(string text)
        {
            string[] parts = text.Split(',');
            return new IntVector2(int.Parse(parts[0]), int.Parse(parts[1]));
        }

        #endregion

        #region Look

        /// <summary>The state, the open popups and the texts shown.</summary>
        public string Look()
        {
            var text = new StringBuilder();
            var state = UserInterface.System.StateMachine.State;
            text.AppendLine("state: " + (state == null ? "none" : state.GetType().Name) + " scene: " + EngineLoop.SceneName);
            text.AppendLine("popups: " + string.Join(", ", OpenPopups()));
            foreach (string shown in TextsShown())
            {
                text.AppendLine("text: " + shown);
            }
            List<string> world = Touchable().Where(g => g.GetComponents<MonoBehaviour>().Any(b => Touched(b))).Select(g => g.name).ToList();
            if (world.Count > 0 && UnityEngine.Object.FindObjectOfType<Grid>() == null)
            {
                text.AppendLine("world: " + string.Join(", ", world.GroupBy(n => n).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
            }
            foreach (string row in GridShown())
            {
                text.AppendLine("grid: " + row);
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>The popups on screen, top-most first.</summary>
        public List<string> OpenPopups()
        {
            return OpenPopupControls().Select(p => p.gameObject.name.Replace("(Clone)", "")).Distinct().ToList();
        }

        private static IEnumerable<UserInterface.System.PopupControl> OpenPopupControls()
        {
            return TopMostFirst().OfType<UserInterface.System.PopupControl>().Where(p => Shown(p, false));
        }

        /// <summary>Every text of an active Text on screen, in the order they are drawn.</summary>
        public List<string> TextsShown()
        {
            return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text) && Shown(t, false))
                .OrderBy(t => HierarchyPath(t.transform), new PathOrder()).Select(t => t.text).ToList();
        }

        /// <summary>False under a canvas group that hides it, or, for a press, that lets no touch through.</summary>
        private static bool Shown(Component component, bool touched)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && (group.alpha <= 0f || touched && (!group.interactable || !group.blocksRaycasts)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True for a behaviour that answers a touch.</summary>
        private static bool Touched(MonoBehaviour behaviour)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                if (type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Any(m => m.Name == "OnMouseDown" || m.Name == "OnMouseUp"))
                {
                    return behaviour.enabled;
                }
            }
            return false;
        }

        /// <summary>The puzzle's grid, a row of cells for each y: what each cell is (S start, H home, M shared home,
        /// F food, B bridge, # blocked, . empty) and the lines through it.</summary>
        private static List<string> GridShown()
        {
            var rows = new List<string>();
            if (UnityEngine.Object.FindObjectOfType<Grid>() == null || Grid.GridSize.x == 0)
            {
                return rows;
            }
            for (int y = 0; y < Grid.GridSize.y; y++)
            {
                var row = new StringBuilder();
                for (int x = 0; x < Grid.GridSize.x; x++)
                {
                    GridElement tile = Grid.Get(x, y);
                    string kind = tile == null ? "?" : CellKinds.FirstOrDefault(k => tile.node.GetType().Name.StartsWith(k.Key)).Value ?? ".";
                    string lines = tile == null ? "" : string.Join("/", tile.node.LineIds.Where(id => id >= 0));
                    row.Append((kind + lines).PadRight(5));
                }
                rows.Add(row.ToString().TrimEnd());
            }
            return rows;
        }

        private static readonly Dictionary<string, string> CellKinds = new Dictionary<string, string>
        {
            { "GridStart", "S" }, { "GridEnd", "H" }, { "GridMultiEnd", "M" }, { "GridCollection", "F" },
            { "GridBridge", "B" }, { "GridHorizontal", "B" }, { "GridVertical", "B" }, { "GridBlocked", "#" }
        };

        /// <summary>Active behaviours, the UI first, top-most first: later depths and later siblings are drawn on top.</summary>
        private static List<MonoBehaviour> TopMostFirst()
        {
            return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy)
                .OrderByDescending(b => HierarchyPath(b.transform), new PathOrder()).ToList();
        }

        /// <summary>Sibling indices from the root down; objects under the UI canvas rank above the world.</summary>
        private static List<int> HierarchyPath(Transform transform)
        {
            var path = new List<int>();
            Transform root = transform;
            for (Transform t = transform; t != null; t = t.parent)
            {
                path.Insert(0, t.GetSiblingIndex());
                root = t;
            }
            path[0] = root.name == "UI" ? 1 : 0;
            return path;
        }

        private class PathOrder : IComparer<List<int>>
        {
            public int Compare(List<int> a, List<int> b)
            {
                for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
                {
                    if (a[i] != b[i])
                    {
                        return a[i].CompareTo(b[i]);
                    }
                }
                return a.Count.CompareTo(b.Count);
            }
        }

        #endregion
    }
}
